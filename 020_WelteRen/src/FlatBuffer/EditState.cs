/*
 * A flags enum whose single member, Mandatory, is the bit 1.
 */
namespace WelteRen {

[System.FlagsAttribute]
public enum EditState : int
{
  Mandatory = 1,
};


}
