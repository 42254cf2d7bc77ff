using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{
  //This particular object is a spreadsheet grid or a grid composite
  public class Grid
  {
    public string? Label { get; set; } //only for tables with labels
    public int RowCount { get; set; } //Total number of rows
    public int ColumnCount { get; set; } //Total number of columns

    override public string ToString()
    {
      string val = "Grid {\n";
      val += "RowCount: "+MemberString(RowCount)+"\n";
      val += "ColumnCount: "+MemberString(ColumnCount)+"\n";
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
