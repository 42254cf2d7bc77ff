using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{

  public class ComboBox
  {
    // This represents an HTML select dropdown element, which does not support the ARIA combobox role.
    // It does not include an input disguised as a combobox or listbox combobox.
    public CommonControlProperties? ControlProperties { get; set; }

    // The <select> itself will have a label.
    public string? Label { get; set; }

    // Content will populate the list with options.
    // If the value is populated, it indicates a <select> dropdown without the `multiple` attribute.
    // If it is not, the <select> has the multiple attribute and will display multiple selections.
    public string? Value { get; set; }

    public ExpandCollapseState ExpandCollapse { get; set; }

    // This represents an HTML datalist disguised as a combobox, which in true comboboxes are typically just inputs.
    public bool IsEditable { get; set; }

    override public string ToString()
    {
      string val = "ComboBox {\n";
      val += "ControlProperties: "+MemberString(ControlProperties)+"\n";
      val += "ExpandCollapse: "+MemberString(ExpandCollapse)+"\n";
      val += "IsEditable: "+MemberString(IsEditable)+"\n";
      val += "Label: "+MemberString(Label)+"\n";
      val += "Value: "+MemberString(Value)+"\n";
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
