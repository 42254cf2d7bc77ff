/*
 * Describes a checkbox by its shared control properties, type, state and optional label, and
 * renders them as a labelled multi-line debug string.
 */
using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{

  public class Checkbox
  {
    public CommonControlProperties? ControlProperties { get; set; }
    public string? Label { get; set; } //only for HTML <input type="checkbox" />
    public CheckboxType Type { get; set; }

    // Essentially, this indicates if it has been activated by the user.
    public CheckboxState State { get; set; }

    override public string ToString()
    {
      string val = "Checkbox {\n";
      // ControlProperties is inlined through its own ToString, so a nested block appears after the
      // colon; a null reference prints "{null}" instead.
      val += "ControlProperties: "+MemberString(ControlProperties)+"\n";
      val += "Type: "+MemberString(Type)+"\n";
      val += "State: "+MemberString(State)+"\n";
      // Label is a string, so it takes the object overload: an unset label shows as "{null}",
      // while an empty one leaves nothing after the colon.
      val += "Label: "+MemberString(Label)+"\n";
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
