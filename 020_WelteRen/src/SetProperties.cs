/*
 * Holds a widget's position, size and level within a set as plain integers, and renders them as a
 * labelled multi-line debug string.
 */
using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{
  public class SetProperties
  {
    // EDGE CASE TRACKING:
    // The set-size property for widgets in a composite widget doesn't affect the set size for things INSIDE those widgets.
    public int Position { get; set; }
    public int Size { get; set; }
    public int Level { get; set; }

    override public string ToString()
    {
      // All three are ints, so each line is just the number. Position 2 of size 5 at level 1
      // renders as "Position: 2", "Size: 5" and "Level: 1", with no range checks applied.
      string val = "SetProperties {\n";
      val += "Position: "+MemberString(Position)+"\n";
      val += "Size: "+MemberString(Size)+"\n";
      val += "Level: "+MemberString(Level)+"\n";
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
