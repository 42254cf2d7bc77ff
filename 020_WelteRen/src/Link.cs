/*
 * Describes a hyperlink by its shared control properties, label text, target URL, whether the
 * label came from aria-label, and visited state. ToString lists these as "Name: value" lines
 * inside "Link { ... }", formatting each one through a MemberString overload.
 */
using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{

  public class Link
  {
    public CommonControlProperties? ControlProperties { get; set; }
    public string? Label { get; set; } //only for HTML <a> elements
    public string? URL { get; set; } //only for HTML <a> elements
    public bool IsLabelFromAria { get; set; } // if true, label is set using aria-label as the element is visually clear
    public bool IsVisited { get; set; }

    override public string ToString()
    {
      string val = "Link {\n";
      val += "ControlProperties: "+MemberString(ControlProperties)+"\n";
      val += "Label: "+MemberString(Label)+"\n";
      val += "IsLabelFromAria: "+MemberString(IsLabelFromAria)+"\n";
      val += "URL: "+MemberString(URL)+"\n";
      // The bools print as "True" or "False" through the ValueType overload, and an unset URL
      // prints "{null}".
      val += "IsVisited: "+MemberString(IsVisited)+"\n";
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
    /// <summary>
    /// For a list, null gives "{null}" and no items give "(empty)". Otherwise each item goes on its
    /// own line between "[" and "]".
    /// </summary>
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
