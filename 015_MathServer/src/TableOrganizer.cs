using System;
using System.Linq;

namespace MathServer
{
    /// <summary>
    /// Organizes the cells in the table.
    /// </summary>
    static class TableOrganizer
    {
        /// <summary>
        /// Calculates the column count for the given row based on the
        /// total column span values for the given row's cell elements.
        /// </summary>
        /// <param name="row">A row from a table.</param>
        /// <returns>The number of columns in the given row.</returns>
        private static int CalculateRowColumnCount(Element row)
        {
            #region Code Contracts

            // Code contracts is best used in public methods, not private ones.
            // In some cases, this may make sense, but in most cases,
            // one should trust the caller to pass along valid inputs
            // the function expects.

            #endregion

            var columnCount = 0;
            foreach (Element child in row)
            {
                columnCount += child.data.TableColumnSpan;
            }

            return columnCount;
        }

        /// <summary>
        /// Calculates the column count for the given table based on the
        /// respective table row element's total column span values for
        /// each table cell element.
        /// </summary>
        /// <param name="table">A table.</param>
        /// <returns>The number of columns in the given table.</returns>
        private static int CalculateTableColumnCount(Element table)
        {
            #region Code Contracts

            // Code contracts is best used in public methods, not private ones.
            // In some cases, this may make sense, but in most cases,
            // one should trust the caller to pass along valid inputs
            // the function expects.

            #endregion

            var tableColumnCount = 0;
            foreach (var child in table)
            {
                var row = (Element)child;
                var rowColumnCount = CalculateRowColumnCount(row);
                tableColumnCount = Math.Max(tableColumnCount, rowColumnCount);
            }

            return tableColumnCount;
        }

        /// <summary>
        /// Pads the given row columns with empty cells until the given
        /// row reaches the total count specified or surpasses the 
        /// total count specified. (The latter case is most definitely
        /// an indication the total column after padding would be 
        /// greater than the desired total column count due to properties 
        /// such as column span for one or more elments).
        /// </summary>
        /// <param name="row">A row from a table.</param>
        /// <param name="count">The total column count to reach for the specified table.</param>
        /// <remarks>Because we stipulate that empty cupcakes have a
        /// column span of 1, we know we can just iterate this way.</remarks>
        private static void PadRowColumns(Element row, int count)
        {
            for (var i = CalculateRowColumnCount(row); i < count; i++)
            {
                var cell = new Element(ElementType.TableEmptyCell, null);
                cell.data.TableColumnSpan = 1; // always 1
                row.AddChild(cell);
            }
        }

        /// <summary>
        /// Pads the given table columns with empty cells, using the table
        /// column count as the target to pad to for each row in the table.
        /// </summary>
        /// <param name="table">A table.</param>
        private static void PadTableColumns(Element table)
        {
            foreach (var child in table)
            {
                var row = (Element)child;
                PadRowColumns(row, table.data.TableColumnCount);
            }
        }

        /// <summary>
        /// Populates the table data we have so far calculated for the 
        /// given table's cell elements.
        /// </summary>
        /// <param name="table">A table.</param>
        private static void PopulateTableData(Element table)
        {
            var tableRowIndex = 1;
            foreach (var child in table)
            {
                var tableRow = (Element)child;

                var tableColumnIndex = 1;
                foreach (Element tableCell in tableRow)
                {
                    // Start populating cell values for table cells.
                    tableCell.data.TableColumnCount = table.data.TableColumnCount;
                    tableCell.data.TableColumnIndex = tableColumnIndex;
                    tableCell.data.TableRowCount = table.data.TableRowCount;
                    tableCell.data.TableRowIndex = tableRowIndex;

                    tableColumnIndex += tableCell.data.TableColumnSpan;
                }

                tableRowIndex++;
            }
        }

        /// <summary>
        /// Organizes the cells in the given table.
        /// </summary>
        /// <param name="table">A table.</param>
        /// <remarks>This method assumes that groups (ElementTypeGroups.IsTableGroup(e)) have been processed.</remarks>
        public static void Organize(Element table)
        {
            #region Code Contracts

            if (table == null) { return; }
            if (table.type != ElementType.Table) { throw new System.Exception("Expected an element of type table."); }

            #endregion

            // To determine how to organize the given table, we must
            // populate at the table level the maximum usable column 
            // count the data.TableColumnCount property.
            table.data.TableColumnCount = CalculateTableColumnCount(table);

            // Now, we can populate the data.TableRowCount property at the 
            // table level because we now know how to compare the total 
            // amount of rows we'll have to process with with the total 
            // usable column count.
            table.data.TableRowCount = table.childCount;

            // For each table row, pad the row with empty table cells.
            // Per the user experience standard set forth (as of 9/15/13), 
            // the user will still be able to know that the number of columns 
            // in each row remains the same.
            // That way, we can distinguish between empty cells that are 
            // truely empty and empty cells used to preserve the number 
            // of columns from a table.
            PadTableColumns(table);

            // Finally, populate rest of the table data that we have
            // determined we should keep track of when we have
            // reached a point where we can no longer change
            // anything about the cells in the table, but 
            // it's valued information to persist through the layers
            // of the MathML parsing.
            PopulateTableData(table);
        }
    }

}
