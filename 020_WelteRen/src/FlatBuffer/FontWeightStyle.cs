/*
 * Int-backed enum of font weights, Thin to Heavy, with Any at zero.
 */
namespace WelteRen {

public enum FontWeightStyle : int
{
  Any = 0,
  Thin = 1,
  ExtraLight = 2,
  Light = 3,
  Normal = 4,
  Medium = 5,
  SemiBold = 6,
  Bold = 7,
  ExtraBold = 8,
  Heavy = 9,
};


}
