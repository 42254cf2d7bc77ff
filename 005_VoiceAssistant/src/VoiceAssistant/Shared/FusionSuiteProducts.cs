/*
 * Recognizes the three suite product names held as constants, comparing without regard to letter
 * case, so a name that differs from a constant only in case still matches it.
 */
using System;
using System.Collections.Generic;

namespace VoiceAssistant.Shared
{
  public static class FusionSuiteProducts
  {
    public const string JAWS = "JAWS";
    public const string ZoomText = "ZoomText";
    public const string Fusion = "Fusion";
    static readonly List<string> _fusionSuiteProducts = new List<string>() { JAWS, ZoomText, Fusion };

    public static bool IsJAWS(string product)
    {
      return IsSameProduct(product, JAWS);
    }

    public static bool IsZoomText(string product)
    {
      return IsSameProduct(product, ZoomText);
    }

    public static bool IsFusion(string product)
    {
      return IsSameProduct(product, Fusion);
    }

    public static bool IsFusionSuiteProduct(string product)
    {
      foreach (var el in _fusionSuiteProducts)
      {
        if(IsSameProduct(el, product))
          return true;
      }
      return false;
    }

    static bool IsSameProduct(string product1, string product2)
    {
      // String.Compare with ignoreCase true uses the current culture; a null product compares
      // unequal to every constant.
      if(0 == String.Compare(product1, product2, true))
        return true;
      return false;
    }
  }
}
