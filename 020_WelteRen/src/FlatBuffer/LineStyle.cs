/*
 * Int-backed enum of nineteen line styles numbered 0 to 18, with None at zero and Other as the
 * last value.
 */
namespace WelteRen {

public enum LineStyle : int
{
  None = 0,
  Single = 1,
  WordsOnly = 2,
  Double = 3,
  Dot = 4,
  Dash = 5,
  DashDot = 6,
  DashDotDot = 7,
  Wavy = 8,
  ThickSingle = 9,
  DoubleWavy = 10,
  ThickWavy = 11,
  LongDash = 12,
  ThickDash = 13,
  ThickDashDot = 14,
  ThickDashDotDot = 15,
  ThickDot = 16,
  ThickLongDash = 17,
  Other = 18,
};


}
