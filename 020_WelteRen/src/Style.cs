/*
 * Wraps a single style type and renders it as a labelled debug string between "Style {" and "}".
 */
using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{

  public class Style
  {
    public StyleType Type { get; set; }

    override public string ToString()
    {
      string val = "Style {\n";
      val += "Type: "+MemberString(Type)+"\n";
      val += "}";
      return val;
    }

    #region ToString Content
    /// <summary>
    /// Each overload falls back to an empty string if ToString returns null. The object and list
    /// overloads also print "{null}" for a null argument.
    /// </summary>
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
