/*
 * Int-backed enum of ten region kinds, from Application at zero to Search at nine.
 */
namespace WelteRen {

public enum RegionType : int
{
  Application = 0,
  Article = 1,
  Banner = 2,
  Complementary = 3,
  ContentInfo = 4,
  Form = 5,
  Main = 6,
  Navigation = 7,
  Region = 8,
  Search = 9,
};


}
