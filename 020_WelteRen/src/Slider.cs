/*
 * Describes a slider's label, control properties, numeric range, current value and orientation,
 * and renders them as a labelled multi-line debug string.
 */
using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{

  public class Slider
  {
    public string? Label { get; set; } //only for HTML sliders
    public CommonControlProperties? ControlProperties { get; set; }
    /// <summary>
    /// Nothing here keeps Value between MinimumValue and MaximumValue, or the minimum below the
    /// maximum; each is set independently.
    /// </summary>
    public double MinimumValue { get; set; }
    public double MaximumValue { get; set; }
    public double Value { get; set; }
    public Orientation orientation { get; set; }

    override public string ToString()
    {
      string val = "Slider {\n";
      val += "ControlProperties: "+MemberString(ControlProperties)+"\n";
      val += "Label: "+MemberString(Label)+"\n";
      // Doubles format with the current culture, so 0.5 may print as "0,5" in some locales.
      val += "MinimumValue: "+MemberString(MinimumValue)+"\n";
      val += "MaximumValue: "+MemberString(MaximumValue)+"\n";
      val += "Value: "+MemberString(Value)+"\n";
      // The label keeps the lowercase property name, so this line reads "orientation:" unlike the
      // others.
      val += "orientation: "+MemberString(orientation)+"\n";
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
