using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{

  public class Button
  {
    public CommonControlProperties? ControlProperties { get; set; } //only for HTML input buttons
    public string? Label { get; set; } //only for HTML input buttons
    public bool IsLabelFromAria { get; set; } // if true, label is set using aria-label as the element is visually clear

    // label is explicitly defined by the author, using aria-label, aria-labelled-by, or a native HTML <label> element.
    // ViewModel should override the default button acccessible name with its literal text.
    public bool IsLabelExplicitlyDefined { get; set; }
    public ButtonToggleState ToggleState { get; set; }

    override public string ToString()
    {
      string val = "Button {\n";
      val += "ControlProperties: " + MemberString(ControlProperties) + "\n";
      val += "Label: " + MemberString(Label) + "\n";
      val += "IsLabelFromAria: " + MemberString(IsLabelFromAria) + "\n";
      val += "IsLabelExplicitlyDefined: " + MemberString(IsLabelExplicitlyDefined) + "\n";
      val += "ToggleState: " + MemberString(ToggleState) + "\n";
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
