/*
 * Tracks a column position within one stack row, moving left, right or to either end and reporting
 * whether the position changed. Each move returns false and leaves the column unchanged when it is
 * already at the limit.
 */
using System;

namespace MathServer
{
    class StackColumnNavigator
    {
        /// <summary>
        /// Holds at least one child, checked in the constructor, so CurrentElement is valid at
        /// column 0.
        /// </summary>
        Element m_row;
        int m_currentColumn;

        public StackColumnNavigator(Element row) {
            if (row == null) {
                throw new Exception("Expected Element parameter not to be null.");
            }

            if (row.childCount < 1) {
                throw new Exception("Expected row to contain children.");
            }

            m_row = row;
        }

        /// <summary>
        /// Starts at a given column, which must lie in 0 to childCount - 1; any value outside that
        /// range throws.
        /// </summary>
        public StackColumnNavigator(Element row, int column) : this(row) {
            if (column < 0) {
                throw new Exception("Expected column to be greater than 0.");
            }

            if (column >= row.childCount) {
                throw new Exception("Invalid column passed to StackColumnNavigator constructor.");
            }

            m_currentColumn = column;
        }

        public Element CurrentElement {
            get { return m_row[m_currentColumn]; }
        }

        public int CurrentColumn {
            get { return m_currentColumn; }
        }

        public bool First() {
            // Current column is already 0.
            if (CurrentColumn == 0) {
                return false;
            }

            m_currentColumn = 0;

            return true;
        }

        public bool Last() {
            // For a row of 4 cells the last column is 3.
            int lastColumn = m_row.childCount - 1;

            // Current column is already last.
            if (CurrentColumn == lastColumn) {
                return false;
            }

            m_currentColumn = lastColumn;

            return true;
        }

        public bool Left() {
            // We're already at the first column.
            if (m_currentColumn == 0) {
                return false;
            }

            m_currentColumn--;

            return true;
        }

        public bool Right() {
            // We're already at the last column.
            if (m_currentColumn + 1 >= m_row.childCount) {
                return false;
            }

            m_currentColumn++;

            return true;
        }
    }
}
