/*
 * Navigates a stack layout as a grid: a row navigator picks the row and, when that row is a stack
 * row or carries row, a column navigator picks the cell within it. Row moves rebuild the column
 * navigator for the new row, and column moves act only on such column rows; any other row is
 * treated as a single element. Each successful move raises an event saying what happened, and each
 * refused one raises an event saying why. The boolean result tells the caller whether the cursor
 * moved.
 */
using System;

namespace MathServer
{
    class StackNavigator : INavigator
    {
        StackRowNavigator m_rowNavigator;
        /// <summary>
        /// Bound to a single row; null only after First or Last lands on a row without columns, and
        /// rebuilt when a later move reaches a column row.
        /// </summary>
        StackColumnNavigator m_columnNavigator;

        public StackNavigator(Element root) {
            if (root == null) {
                throw new Exception("Element parameter to Navigator constructor should not be null.");
            }

            m_rowNavigator = new StackRowNavigator(root);
            // Starts at column 0 of the first row; this throws if that first row has no children.
            m_columnNavigator = new StackColumnNavigator(m_rowNavigator.currentElement);
        }

        /// <summary>
        /// Lets an Element be used where a StackNavigator is expected, each conversion producing a
        /// fresh navigator at the element's first row and column.
        /// </summary>
        public static implicit operator StackNavigator(Element element) {
            // We don't need to be concerned about the current position within
            // a navigation if we're converting from an Element.
            return new StackNavigator(element);
        }


        public NavigationMode mode {
            get { return NavigationMode.Stack; }
        }

        public Element currentElement {
            get {
                // On rows without columns the row itself is the cursor position; otherwise the
                // cell under the column navigator is.
                if (!ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement)) {
                    return m_rowNavigator.currentElement;
                }

                return m_columnNavigator.CurrentElement;
            }
        }

        public Element contextElement {
            get { return m_rowNavigator.currentElement; }
        }

        public bool Up() {
            if (!m_rowNavigator.Up()) {
                Global.events.RaiseNoStackPriorRowEvent();
                return false;
            }

            // Always make sure we're not off the end of the new row.
            if (ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement)) {
                // Keeps the horizontal position: the new column navigator opens the new row at the
                // old column index, or at 0 when none exists. On rows without columns the old
                // navigator is kept, so its column carries on to the next column row.
                int columnIndex = m_columnNavigator != null ? m_columnNavigator.CurrentColumn : 0;

                StackColumnNavigator updatedColumnNavigator =
                    new StackColumnNavigator(m_rowNavigator.currentElement, columnIndex);

                m_columnNavigator = updatedColumnNavigator;
            }

            Global.events.RaiseOnStackPriorRowEvent();
            return true;
        }

        public bool Down() {
            if (!m_rowNavigator.Down()) {
                Global.events.RaiseNoStackNextRowEvent();
                return false;
            }

            // Always make sure we're not off the end of the new row.
            if (ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement)) {
                // Same column carrying as Up, applied to the next row.
                int columnIndex = m_columnNavigator != null ? m_columnNavigator.CurrentColumn : 0;

                StackColumnNavigator updatedColumnNavigator =
                    new StackColumnNavigator(m_rowNavigator.currentElement, columnIndex);

                m_columnNavigator = updatedColumnNavigator;
            }

            Global.events.RaiseOnStackNextRowEvent();
            return true;
        }

        public bool Right() {
            // Short-circuit order matters: the column navigator is asked to move only when the row
            // has columns and the navigator exists, so a row without columns fails without
            // touching it.
            if (!ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement) ||
                (m_columnNavigator == null || !m_columnNavigator.Right())) {
                Global.events.RaiseNoStackNextColumnEvent();
                return false;
            }

            Global.events.RaiseOnStackNextColumnEvent();
            return true;
        }

        public bool Left() {
            if (!ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement) ||
                (m_columnNavigator == null || !m_columnNavigator.Left())) {
                Global.events.RaiseNoStackPriorColumnEvent();
                return false;
            }

            Global.events.RaiseOnStackPriorColumnEvent();
            return true;
        }

        public bool JumpUp() {
            return false;
        }

        public bool JumpDown() {
            return false;
        }

        public bool JumpRight() {
            if (!ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement) ||
                (m_columnNavigator == null || !m_columnNavigator.Right())) {
                Global.events.RaiseNoStackNextColumnEvent();
                return false;
            }

            // After the first step, keeps stepping right over empty columns and can stop on an
            // empty column at the row end. Example: cells [5, empty, empty, 3] from column 0 step
            // to 1, then 2, and settle on 3.
            while (m_columnNavigator.CurrentElement.type == ElementType.StackEmptyColumn &&
                   m_columnNavigator.Right()) {

            }

            Global.events.RaiseOnStackJumpNextColumnEvent();
            return true;
        }

        public bool JumpLeft() {
            if (!ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement) ||
                (m_columnNavigator == null || !m_columnNavigator.Left())) {
                Global.events.RaiseNoStackPriorColumnEvent();
                return false;
            }

            // Mirror of JumpRight: skips empty columns leftward and can stop on one at column 0.
            while (m_columnNavigator.CurrentElement.type == ElementType.StackEmptyColumn &&
                   m_columnNavigator.Left()) {

            }

            Global.events.RaiseOnStackJumpPriorColumnEvent();
            return true;
        }

        public bool JumpToElement(Element e) {
            return false;
        }

        public bool Home() {
            // Home and End move only within the current row; they never change rows.
            if (!ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement) ||
                (m_columnNavigator == null || !m_columnNavigator.First())) {
                Global.events.RaiseAlreadyOnStackFirstColumnEvent();
                return false;
            }

            Global.events.RaiseOnStackFirstColumnEvent();
            return true;
        }

        public bool End() {
            if (!ElementTypeGroups.IsStackRowOrCarries(m_rowNavigator.currentElement) ||
                (m_columnNavigator == null || !m_columnNavigator.Last())) {
                Global.events.RaiseAlreadyOnStackLastColumnEvent();
                return false;
            }

            Global.events.RaiseOnStackLastColumnEvent();
            return true;
        }

        public bool First() {
            // Tries to reach the first row first; only when already there does it fall back to the
            // first column of that row.
            if (m_rowNavigator.First()) {
                // The old column navigator belongs to another row, so it is dropped and, for a
                // column row, replaced by one at column 0.
                m_columnNavigator = null;
                if (ElementTypeGroups.IsStackRowOrCarries(
                        m_rowNavigator.currentElement)) {
                    m_columnNavigator = new StackColumnNavigator(m_rowNavigator.currentElement);
                }

                Global.events.RaiseOnStackFirstEvent();
                return true;
            }
            else if (ElementTypeGroups.IsStackRowOrCarries(
                        m_rowNavigator.currentElement)) {
                if (m_columnNavigator == null) {
                    // On a column row the column navigator should exist, since the constructor and
                    // every row move build one whenever they reach such a row.
                    throw new Exception("Expected m_columnNavigator not to be null.");
                }

                if (!m_columnNavigator.First()) {
                    Global.events.RaiseAlreadyOnStackFirstEvent();
                    return false;
                }
                Global.events.RaiseOnStackFirstEvent();
                return true;
            }
            Global.events.RaiseAlreadyOnStackFirstEvent();
            return false;
        }

        public bool Last() {
            if (m_rowNavigator.Last()) {
                m_columnNavigator = null;
                if (ElementTypeGroups.IsStackRowOrCarries(
                        m_rowNavigator.currentElement)) {
                    m_columnNavigator = new StackColumnNavigator(m_rowNavigator.currentElement);
                    // Unlike First, the new navigator is moved to the last column, so Last ends on
                    // the bottom right cell.
                    m_columnNavigator.Last();
                }

                Global.events.RaiseOnStackLastEvent();
                return true;
            }
            else if (ElementTypeGroups.IsStackRowOrCarries(
                        m_rowNavigator.currentElement)) {
                if (m_columnNavigator == null) {
                    throw new Exception("Expected m_columnNavigator not to be null.");
                }

                if (!m_columnNavigator.Last()) {
                    Global.events.RaiseAlreadyOnStackLastEvent();
                    return false;
                }
                Global.events.RaiseOnStackLastEvent();
                return true;
            }
            Global.events.RaiseAlreadyOnStackLastEvent();
            return false;
        }

        // sections are handled at the top level - ignored here
        public bool NextSection() {
            // Sections belong to LongDivisionNavigator, which switches between whole stack
            // navigators.
            return false;
        }

        // sections are handled at the top level - ignored here
        public bool PriorSection() {
            return false;
        }

        // not applicable to navigation
        public bool Enter() {
            return false;
        }

        // not applicable to navigation
        public bool Leave() {
            return false;
        }
    }
}
