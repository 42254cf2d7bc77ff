/*
 * Navigates a long division by keeping one stack navigator for each of its three parts and
 * forwarding cursor moves to whichever part is current. The constructor walks down first children
 * to the long division element and builds the three navigators, each starting at its own first
 * row. NextSection and PriorSection cycle through divisor, dividend and quotient and raise a
 * section change event. Every other move either acts inside the current part or returns false, and
 * a part keeps its position while another part is current.
 */
using System;

namespace MathServer
{
    class LongDivisionNavigator : INavigator
    {

        /// <summary>
        /// Always the entry of m_navigators at m_currentNavigatorIndex; the two must change
        /// together.
        /// </summary>
        StackNavigator m_currentNavigator;
        /// <summary>
        /// Defaults to 0, so navigation starts on the divisor.
        /// </summary>
        int m_currentNavigatorIndex;

        /// <summary>
        /// Ordered for section cycling, which differs from child order: the children are divisor,
        /// quotient, dividend, but the sections run divisor, dividend, quotient.
        /// </summary>
        StackNavigator[] m_navigators = new StackNavigator[3];

        public LongDivisionNavigator(Element root) {
            // Descends through first children until a long division element is found, so the root
            // may wrap it; a null or childless element on the way throws.
            while (root == null || root.type != ElementType.LongDivision) {
                if (root == null) {
                    throw new Exception("Element parameter to Navigator constructor should not be null.");
                }

                if (root.childCount < 1) {
                    throw new Exception("Expected to find a first child of ElementType.LongDivision.");
                }

                root = root[0];
            }

            if (root.childCount != 3) {
                throw new Exception("Expected the LongDivision root to have 3 children.");
            }

            // Each cast builds a new StackNavigator from the child element through
            // StackNavigator's implicit conversion.
            m_navigators[0] = (StackNavigator)(root[0]);        // divisor
            m_navigators[1] = (StackNavigator)(root[2]);        // dividend
            m_navigators[2] = (StackNavigator)(root[1]);        // quotient

            m_currentNavigator = m_navigators[m_currentNavigatorIndex];
        }

        public NavigationMode mode {
            get { return NavigationMode.LongDivision; }
        }

        public Element currentElement {
            get { return m_currentNavigator.currentElement; }
        }

        public Element contextElement {
            get { return m_currentNavigator.contextElement; }
        }

        public bool Up() {
            return m_currentNavigator.Up();
        }

        public bool Down() {
            return m_currentNavigator.Down();
        }

        public bool Right() {
            return m_currentNavigator.Right();
        }

        public bool Left() {
            return m_currentNavigator.Left();
        }

        /// <summary>
        /// Jumping across rows, and jumping to a given element, are not supported here; these
        /// return false without moving.
        /// </summary>
        public bool JumpUp() {
            return false;
        }

        public bool JumpDown() {
            return false;
        }

        public bool JumpRight() {
            return m_currentNavigator.JumpRight();
        }

        public bool JumpLeft() {
            return m_currentNavigator.JumpLeft();
        }

        public bool JumpToElement(Element e) {
            return false;
        }

        public bool Home() {
            return m_currentNavigator.Home();
        }

        public bool End() {
            return m_currentNavigator.End();
        }

        public bool First() {
            return m_currentNavigator.First();
        }

        public bool Last() {
            return m_currentNavigator.Last();
        }

        // Jump to the next "section" of this long division, which would be,
        // the divisor, the dividend, or the quotient
        public bool NextSection() {
            // Wraps around: from index 2 (quotient) the next section is index 0 (divisor).
            m_currentNavigatorIndex++;

            if (m_currentNavigatorIndex >= m_navigators.Length) {
                m_currentNavigatorIndex = 0;
            }

            m_currentNavigator = m_navigators[m_currentNavigatorIndex];

            Global.events.RaiseOnLongDivisionSectionChangeEvent();

            return true;
        }

        // Jump to the prior "section" of this long division, which would be,
        // the divisor, the dividend, or the quotient
        public bool PriorSection() {
            // Wraps around: from index 0 (divisor) the prior section is index 2 (quotient).
            m_currentNavigatorIndex--;

            if (m_currentNavigatorIndex < 0) {
                m_currentNavigatorIndex = m_navigators.Length - 1;
            }

            m_currentNavigator = m_navigators[m_currentNavigatorIndex];

            Global.events.RaiseOnLongDivisionSectionChangeEvent();

            return true;
        }

        // Nothing to enter
        public bool Enter() {
            return false;
        }

        // There is nothing to leave
        public bool Leave() {
            return false;
        }
    }
}
