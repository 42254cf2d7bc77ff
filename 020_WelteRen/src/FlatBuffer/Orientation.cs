/*
 * Int-backed enum; None is zero, so default(Orientation) yields None.
 */
namespace WelteRen {

public enum Orientation : int
{
  None = 0,
  Horizontal = 1,
  Vertical = 2,
};


}
