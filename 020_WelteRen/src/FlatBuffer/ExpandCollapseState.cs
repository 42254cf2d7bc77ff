/*
 * Int-backed enum of expand and collapse states, with None at zero.
 */
namespace WelteRen {

public enum ExpandCollapseState : int
{
  None = 0,
  Collapsed = 1,
  Expanded = 2,
};


}
