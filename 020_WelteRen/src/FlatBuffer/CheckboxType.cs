/*
 * Checkbox kind as an int; Normal (0) is its only value.
 */
namespace WelteRen {

public enum CheckboxType : int
{
  Normal = 0,
};


}
