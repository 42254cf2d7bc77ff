using System;

namespace MathServer {
  /// <summary>
  /// A <see cref="TableCellNavigator"/> is responsibile for navigating the
  /// cells of a Markup Math table. The main difference between this navigator
  /// and other navigators is that when it is told to move up or down it will
  /// try to move to the cell in the prior or next row which is in the same
  /// column as the cell you left. So if you are navigating a table like this:
  /// 
  /// R C1  C2  C3
  /// 1  1,1 1,2 1,3
  /// 2  2,1 2,2 2,3
  /// 3  3,1 3,2 3,3
  /// 
  /// It would navigate column by column until it reached the end of the row.
  /// However, if you had made it as far as the (2,1) cell and then moved down
  /// a row it would continue at the (3,1) cell, not (3,2). Moving between rows
  /// keeps the navigator as close to the original column as possible while
  /// still staying within the table.
  /// </summary>
  internal class TableCellNavigator {
    private Element m_table;
    /// <summary>
    /// m_column is a child position within the current row, not a table column, and the two differ
    /// when cells span. Both indexes start at 0.
    /// </summary>
    private int m_column;
    private int m_row;

    public TableCellNavigator(Element table) {
      if(table == null) {
        throw new Exception("Expected 'table' not to be null.");
      }
      if(table.type != ElementType.Table) {
        throw new Exception("Expected 'table' to be of type ElementType.Table.");
      }
      // Counts of at least one are required because the navigator starts at row 0, cell 0.
      if(table.data.TableColumnCount < 1) {
        throw new Exception("Table has no columns.");
      }
      if(table.data.TableRowCount < 1) {
        throw new Exception("Table has no rows.");
      }
      m_table = table;
    }

    /// <summary>
    /// Returns the element the cell navigator is currently pointing at.
    /// </summary>
    public Element currentElement {
      get {
        // In general tables should have the same number of elements in
        // each row, but if THIS table does not leave this navigator
        // pointed to a valid element. So this navigator needs to inform
        // the element what column index it is currently set to. We can
        // index rows directly but have to use helper methods to set and
        // get the column index (since a cell could use a span and
        // occupy multiple columns).
        return m_table[m_row][m_column];
      }
    }

    /// <summary>
    /// Messages the navigator to move "up" a row. The navigator will try to
    /// keep the column as close to the same as possible as it moves rows.
    /// </summary>
    /// <returns>True if it was able to move to a cell in a different row,
    /// false otherwise.</returns>
    public bool Up() {
      if(!UpWithoutEvents()) {
        // When the move fails the position is unchanged, and only the failure event is raised.
        Global.events.RaiseNoTablePriorRowEvent();
        return false;
      }
      Global.events.RaiseOnTablePriorRowEvent();
      return true;
    }

    /// <summary>
    /// The same as the regular <see cref="Up"/> method only it
    /// does not fire any navigation events.
    /// </summary>
    /// <returns></returns>
    public bool UpWithoutEvents() {
      if(m_row == 0) {
        return false;
      }
      // The column is read from the row being left, before m_row changes, because it sums that
      // row's spans. It is then mapped onto the cells of the new row.
      int col = GetCurrentColumnIndexRespectingSpan();
      m_row--;
      SetCurrentColumnIndexRespectingSpan(col);
      return true;
    }

    /// <summary>
    /// Messages the navigator to move "down" a row. The navigator will try to
    /// keep the column as close to the same as possible as it moves rows.
    /// </summary>
    /// <returns>True if it was able to move to a cell in a different row,
    /// false otherwise.</returns>
    public bool Down() {
      if(!DownWithoutEvents()) {
        Global.events.RaiseNoTableNextRowEvent();
        return false;
      }
      Global.events.RaiseOnTableNextRowEvent();
      return true;
    }

    /// <summary>
    /// The same as the regular <see cref="Down"/> only it does not
    /// fire any navigation events. 
    /// </summary>
    /// <returns></returns>
    public bool DownWithoutEvents() {
      // Bounded by the table's TableRowCount, so the last row index is TableRowCount - 1.
      if(m_row + 1 == m_table.data.TableRowCount) {
        return false;
      }
      int col = GetCurrentColumnIndexRespectingSpan();
      m_row++;
      SetCurrentColumnIndexRespectingSpan(col);
      return true;
    }

    /// <summary>
    /// Messages the table navigator to move to the next column in the table.
    /// </summary>
    /// <returns>True if it successfully moved to a different column,
    /// false otherwise.</returns>
    public bool Right() {
      // You can't rely just on the number of children of a row to determine how many
      // columns it has. Each cell could have a column span greater than one.
      Element elem = m_table[m_row][m_column];
      // Either condition stops the move. The position stays unchanged and only the failure event
      // is raised.
      if(m_column + 1 == m_table[m_row].childCount ||
         (elem.data.TableColumnIndex + elem.data.TableColumnSpan) > m_table.data.TableColumnCount) {
        Global.events.RaiseNoTableNextColumnEvent();
        return false;
      }
      m_column++;
      Global.events.RaiseOnTableNextColumnEvent();
      return true;
    }

    /// <summary>
    /// Messages the table navigator to move to the prior column in the table.
    /// </summary>
    /// <returns>True if it successfully moved to a different column,
    /// false otherwise.</returns>
    public bool Left() {
      if(m_column == 0) {
        Global.events.RaiseNoTablePriorColumnEvent();
        return false;
      }
      m_column--;
      Global.events.RaiseOnTablePriorColumnEvent();
      return true;
    }

    /// <summary>
    /// Messages the navigator to move to the first column in the current row.
    /// </summary>
    /// <returns>True if it successfully moved, false otherwise.</returns>
    public bool Home() {
      if(m_column == 0) {
        Global.events.RaiseAlreadyOnTableFirstColumnEvent();
        return false;
      }
      m_column = 0;
      Global.events.RaiseOnTableFirstColumnEvent();
      return true;
    }

    /// <summary>
    /// Messages the navigator to move to the last column in the current row.
    /// </summary>
    /// <returns>True if it successfully moved, false otherwise.</returns>
    public bool End() {
      // Rows may hold different numbers of cells, so the last column comes from the current row's
      // childCount.
      if(m_column + 1 == m_table[m_row].childCount) {
        Global.events.RaiseAlreadyOnTableLastColumnEvent();
        return false;
      }
      m_column = m_table[m_row].childCount - 1;
      Global.events.RaiseOnTableLastColumnEvent();
      return true;
    }

    /// <summary>
    /// Messages the navigator to move to the first cell in the table.
    /// </summary>
    /// <returns>True if the navigator successfully moved to the first cell,
    /// false otherwise.</returns>
    public bool First() {
      if(m_row == 0 && m_column == 0) {
        Global.events.RaiseAlreadyOnTableFirstEvent();
        return false;
      }
      m_column = 0;
      m_row = 0;
      Global.events.RaiseOnTableFirstEvent();
      return true;
    }

    /// <summary>
    /// Messages the navigator to move to the last cell in the table.
    /// </summary>
    /// <returns>True if the navigator successfully moved to the last cell,
    /// false otherwise.</returns>
    public bool Last() {
      if(m_row + 1 == m_table.data.TableRowCount &&
         m_column + 1 == m_table[m_row].childCount) {
        Global.events.RaiseAlreadyOnTableLastEvent();
        return false;
      }
      // The last cell is the last child of the last row, which may fall short of the table's full
      // width.
      m_row = m_table.data.TableRowCount - 1;
      m_column = m_table[m_row].childCount - 1;
      Global.events.RaiseOnTableLastEvent();
      return true;
    }

    /// <summary>
    /// The columns this navigator is tracking internally are indexed with the
    /// assumption that every cell occupies one column. In reality, a cell
    /// could occupy multiple columns using a span if it is a <mtd> element
    /// that has a columnspan attribute. This method calculates the real
    /// column index by taking into account any spans that might exist.
    /// </summary>
    /// <returns></returns>
    private int GetCurrentColumnIndexRespectingSpan() {
      // Returns the 1-based table column where the current cell starts: 1 plus the spans of the
      // cells before it. With spans [2, 1, 1] and m_column 2, the result is 1 + 1 + 2 = 4.
      int columnIndex = 1;
      for(int ii = m_column - 1; ii >= 0; ii--) {
        columnIndex += m_table[m_row][ii].data.TableColumnSpan;
      }
      return columnIndex;
    }

    /// <summary>
    /// Sets the column the navigator is currently pointing at in a way that takes
    /// into account any spanned cells that might exist in the row.
    /// </summary>
    /// <param name="spannedIndex">The columns index presuming every single cell
    /// took up exactly one column.</param>
    private void SetCurrentColumnIndexRespectingSpan(int spannedIndex) {
      // This method sets the current index of the navigator using the column as
      // it would be without considering spans in the current row. We need to convert
      // that to the real index accounting for any spans that might exist.
      m_column = m_table[m_row].childCount - 1;
      // m_column was preset to the last cell, so a column beyond the row's total span lands on the
      // row's final cell.
      for(int ii = 0; ii < m_table[m_row].childCount; ii++) {
        spannedIndex -= m_table[m_row][ii].data.TableColumnSpan;
        // Picks the first cell whose cumulative span reaches the target. For target 4 with spans
        // [1, 3, 1]: 4 - 1 = 3, then 3 - 3 = 0, giving cell 1, which covers columns 2 to 4.
        if(spannedIndex <= 0) {
          m_column = ii;
          break;
        }
      }
    }
  }
}
