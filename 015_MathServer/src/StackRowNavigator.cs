/*
 * Moves a cursor among the rows of a stack, which are the children of the stack element. The
 * constructor descends from the given root through first children until it reaches a stack
 * element, then steps to that stack's first row. Later moves go only between siblings under the
 * same parent.
 */
using System;

namespace MathServer
{
    class StackRowNavigator
    {
        Element m_currentElement;
        /// <summary>
        /// Position of m_currentElement among its parent's children; each move updates both
        /// together, and sibling lookups rely on them agreeing.
        /// </summary>
        int m_index;

        public StackRowNavigator(Element root) {
            if (root == null) {
                throw new Exception("Element parameter to Navigator constructor should not be null.");
            }

            m_currentElement = root;

            // Any element above the stack must be reached through first children; a childless
            // element on the way throws.
            while (m_currentElement.type != ElementType.Stack) {
                if (!GoToFirstChild()) {
                    throw new Exception("Expected to find a stack element as the decendent of a lineage of only-children.");
                }
            }

            // A stack with no rows throws, so a constructed navigator always has a current row.
            if (!GoToFirstChild()) {
                throw new Exception("Expected the stack element to have children.");
            }
        }

        public Element currentElement {
            get { return m_currentElement; }
        }

        public bool Up() {
            return GoToPriorSibling();
        }

        public bool Down() {
            return GoToNextSibling();
        }

        public bool First() {
            if (m_currentElement == null) {
                return false;
            }

            if (m_currentElement.parent == null) {
                throw new Exception("Expected the current element to have a parent.");
            }

            // Returns false when already on the first row, so callers can tell a real move from
            // none.
            if (m_index == 0) {
                return false;
            }

            m_index = 0;
            m_currentElement = m_currentElement.parent[0];

            return true;
        }

        public bool Last() {
            if (m_currentElement == null) {
                return false;
            }

            if (m_currentElement.parent == null) {
                throw new Exception("Expected the current element to have a parent.");
            }

            // For a stack of 3 rows the last index is 2.
            int lastIndex = m_currentElement.parent.childCount - 1;

            if (m_index == lastIndex) {
                return false;
            }

            m_index = lastIndex;
            m_currentElement = m_currentElement.parent[lastIndex];

            return true;
        }

        bool GoToFirstChild() {
            if (m_currentElement == null) {
                return false;
            }

            if (m_currentElement.childCount < 1) {
                return false;
            }

            m_currentElement = m_currentElement[0];
            // Resets the index because the new element is a first child.
            m_index = 0;

            return true;
        }

        bool GoToNextSibling() {
            if (m_currentElement == null) {
                return false;
            }

            if (m_currentElement.parent == null) {
                throw new Exception("Expected the current element to have a parent.");
            }

            // This is the last element
            if (m_index + 1 == m_currentElement.parent.childCount) {
                // With 3 rows at index 2, 2 + 1 equals 3, so the move is refused without changing
                // state.
                return false;
            }

            m_index++;
            m_currentElement = m_currentElement.parent[m_index];

            return true;
        }

        bool GoToPriorSibling() {
            if (m_currentElement == null) {
                return false;
            }

            if (m_currentElement.parent == null) {
                throw new Exception("Expected the current element to have a parent.");
            }

            // The first row has no prior sibling, so Up there returns false.
            if (m_index == 0) {
                return false;
            }

            m_index--;
            m_currentElement = m_currentElement.parent[m_index];

            return true;
        }
    }
}
