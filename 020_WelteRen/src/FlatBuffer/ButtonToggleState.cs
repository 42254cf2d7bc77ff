/*
 * Button toggle state, stored as an int: None, On or Off.
 */
namespace WelteRen {

public enum ButtonToggleState : int
{
  None = 0,
  On = 1,
  Off = 2,
};


}
