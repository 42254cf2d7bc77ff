/*
 * Checkbox state as an int; Mixed (2) is the third, partial state.
 */
namespace WelteRen {

public enum CheckboxState : int
{
  NotChecked = 0,
  Checked = 1,
  Mixed = 2,
};


}
