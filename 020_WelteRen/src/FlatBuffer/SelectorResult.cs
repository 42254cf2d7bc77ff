/*
 * Int-backed enum with two values for a slice's start and end.
 */
namespace WelteRen {

public enum SelectorResult : int
{
  SliceStart = 0,
  SliceEnd = 1,
};


}
