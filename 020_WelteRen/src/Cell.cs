/*
 * Holds a table cell's row and column position, spans and header text, and renders them as a
 * labelled multi-line debug string. ToString appends one "Name: value" line per property, and the
 * MemberString overloads choose the formatting from each argument's static type.
 */
using System.Collections.Generic;
using AceTextEngine;

namespace WelteRen
{

  public class Cell
  {
    public string? RowHeaders { get; set; }
    public string? ColumnHeaders { get; set; }
    public int Row { get; set; }
    public int RowSpan { get; set; }
    public int Column { get; set; }
    public int ColumnSpan { get; set; }

    override public string ToString()
    {
      // Output order differs from declaration order: positions and spans come first, then headers.
      // For Row 2, RowSpan 1, Column 3 and ColumnSpan 1 with no headers set, the final two lines
      // read "RowHeaders: {null}" and "ColumnHeaders: {null}".
      string val = "Cell {\n";
      val += "Row: " + MemberString(Row) + "\n";
      val += "RowSpan: " + MemberString(RowSpan) + "\n";
      val += "Column: " + MemberString(Column) + "\n";
      val += "ColumnSpan: " + MemberString(ColumnSpan) + "\n";
      val += "RowHeaders: " + MemberString(RowHeaders) + "\n";
      val += "ColumnHeaders: " + MemberString(ColumnHeaders) + "\n";
      val += "}";
      return val;
    }

    #region ToString Content
    /// <summary>
    /// The int properties bind here because ValueType is a closer match than object, so they never
    /// reach the null branch.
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
