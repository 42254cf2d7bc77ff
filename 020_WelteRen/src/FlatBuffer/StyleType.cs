/*
 * Int-backed enum of text styles: Generic at zero, then heading levels one to six, each numbered
 * by its level.
 */
namespace WelteRen {

public enum StyleType : int
{
  Generic = 0,
  Heading1 = 1,
  Heading2 = 2,
  Heading3 = 3,
  Heading4 = 4,
  Heading5 = 5,
  Heading6 = 6,
};


}
