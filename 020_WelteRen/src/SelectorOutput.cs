/*
 * Pairs a selector result with optional replacement text and renders both as a short labelled
 * debug string.
 */
using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{
  public class SelectorOutput
  {
    public string? Text { get; set; } //The replacement text
    public SelectorResult Result { get; set; }

    override public string ToString()
    {
      string val = "SelectorOutput {\n";
      // Result comes before Text regardless of declaration order. A missing Text prints "{null}",
      // so an absent replacement and an empty one stay distinguishable in the output.
      val += "Result: "+MemberString(Result)+"\n";
      val += "Text: "+MemberString(Text)+"\n";
      val += "}";
      return val;
    }

    #region ToString Content
    private static string MemberString(System.ValueType value) {
      return value.ToString() ?? string.Empty;
    }

    private static string MemberString(object? o) {
      if (o == null) {
        return "{null}";
      }
      return o.ToString() ?? string.Empty;
    }
    private static string MemberString<T>(List<T> l) {
      if (l == null) {
        return "{null}";
      }
      if (l.Count < 1) {
        return "(empty)";
      }
      string val = "[\n";
      foreach (T item in l) {
        val += $"{item}\n";
      }
      val += "]";
      return val;
    }
    #endregion
  }
}
