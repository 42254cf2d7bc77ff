/*
 * Int-backed enum that tells plain text entry from password entry.
 */
namespace WelteRen {

public enum EditType : int
{
  Plaintext = 0,
  Password = 1,
};


}
