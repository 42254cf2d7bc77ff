/*
 * Tracks a cursor over an equation's element tree for step-by-step navigation, raising an event
 * through Global.events after most moves to report success or failure. Position is kept as the
 * current element plus a stack of child indices leading down from the root. Root-level moves go
 * through the private GoTo helpers, which keep the element and the stack in step. Searches and
 * restores call Initialize first, then SetCurrentToElement. Once Enter has put a TableNavigator in
 * place, every public move except the group-alignment and JumpToElement methods is handed to it
 * until Leave removes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MathServer
{
    /// <summary>
    /// Navigates an Element tree whose root is never itself a position; the cursor always sits on
    /// one of the root's descendants.
    /// </summary>
    class EquationNavigator : INavigator
    {
        readonly Element m_root;
        Element m_currentElement;
        /// <summary>
        /// Non-null only between a successful Enter and the Leave that clears it; while set, it
        /// owns mode, currentElement, contextElement and most moves.
        /// </summary>
        INavigator m_embeddedNavigator;
        /// <summary>
        /// Holds each ancestor's child index from the root down to the current element, with the
        /// current element's own index on top, so Count equals depth below the root (a top-level
        /// child gives Count 1, for example [0]).
        /// </summary>
        Stack<int> m_indexStack = new Stack<int>();

        public EquationNavigator(Element root) {
            m_root = root;
            Initialize();
        }

        /// <summary>
        /// Throws if the root is null or has no children; otherwise leaves the cursor on the root's
        /// first child with a stack of exactly [0], which is the start state that Home, End, First
        /// and the searches rely on.
        /// </summary>
        [MemberNotNull(nameof(m_currentElement))]
        void Initialize() {
            if (m_root == null) {
                throw new Exception("Element parameter to Navigator constructor should not be null.");
            }

            m_currentElement = m_root;
            m_indexStack.Clear();

            // Start navigation on first child.
            if (!GoToFirstChild()) {
                throw new Exception("Expected root item to have children.");
            }
        }

        public NavigationMode mode {
            get {
                if (m_embeddedNavigator != null) {
                    return m_embeddedNavigator.mode;
                }

                return NavigationMode.Equation;
            }
        }

        public Element currentElement {
            get {
                if (m_embeddedNavigator != null) {
                    return m_embeddedNavigator.currentElement;
                }

                return m_currentElement;
            }
        }

        /// <summary>
        /// At the top level this is the root itself, since top-level elements have the root as
        /// parent.
        /// </summary>
        public Element contextElement {
            get {
                if (m_embeddedNavigator != null) {
                    return m_embeddedNavigator.contextElement;
                }

                return m_currentElement.parent;
            }
        }

        public bool Up() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.Up();
            }

            // We're navigating the root equation...

            if (!GoToParent()) {
                Global.events.RaiseNoParentSubequationEvent();
                return false;
            }

            Global.events.RaiseOnParentSubequationEvent();
            return true;
        }

        /// <summary>
        /// A table is not entered by Down; Enter must be used, so Down on a table fails with its
        /// own event and does not move.
        /// </summary>
        public bool Down() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.Down();
            }

            // We're navigating the root equation...

            if (currentElement.type == ElementType.Table) {
                Global.events.RaiseNoTableNavigationInEquationModeEvent();
                return false;
            }

            if (!GoToFirstChild()) {
                Global.events.RaiseNoFirstChildSubequationEvent();
                return false;
            }

            Global.events.RaiseOnFirstChildSubequationEvent();
            return true;
        }

        public bool Right() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.Right();
            }

            // We're navigating the root equation...

            if (!GoToNextSibling()) {
                Global.events.RaiseNoNextSubequationEvent();
                return false;
            }

            Global.events.RaiseOnNextSubequationEvent();
            return true;
        }

        public bool Left() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.Left();
            }

            // We're navigating the root equation...

            if (!GoToPriorSibling()) {
                Global.events.RaiseNoPriorSubequationEvent();
                return false;
            }

            Global.events.RaiseOnPriorSubequationEvent();
            return true;
        }

        /// <summary>
        /// Only embedded navigators support vertical jumps; at equation level this returns false
        /// and raises no event.
        /// </summary>
        public bool JumpUp() {
            // We're navigating an embedded structure - i.e entering a table.
            return m_embeddedNavigator != null && m_embeddedNavigator.JumpUp();
        }

        public bool JumpDown() {
            // We're navigating an embedded structure - i.e entering a table.
            return m_embeddedNavigator != null && m_embeddedNavigator.JumpDown();
        }

        /// <summary>
        /// Moves to the next leaf in document order: into the current element's first leaf if it
        /// has children, otherwise into the leftmost leaf of the next sibling, or of the next
        /// sibling of the nearest ancestor that has one.
        /// </summary>
        public bool JumpRight() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.JumpRight();
            }

            // We're navigating the root equation...

            Element current = currentElement;
            // Captured before descending, because GoToLeftmostDescendant would otherwise hide
            // whether the starting element had children.
            bool hasOperand = currentElement.childCount > 0;

            GoToLeftmostDescendant();
            if (hasOperand) {
                Global.events.RaiseOnNextEquationLeafElementEvent();
                return true;
            }

            if (GoToNextSibling()) {
                GoToLeftmostDescendant();
                Global.events.RaiseOnNextEquationLeafElementEvent();
                return true;
            }

            // Climbing stops at depth 1, because GoToParent refuses to reach the root, so
            // ancestors are tried only up to the top-level elements.
            while (GoToParent()) {
                if (GoToNextSibling()) {
                    GoToLeftmostDescendant();
                    Global.events.RaiseOnNextEquationLeafElementEvent();
                    return true;
                }
            }

            // On failure the cursor has climbed to the last top-level element, whose subtree
            // contains the start, so the forward search in SetCurrentToElement can find it again.
            SetCurrentToElement(current);
            Global.events.RaiseNoNextSubequationEvent();
            return false;
        }

        /// <summary>
        /// Unlike JumpRight, this never descends into the current element; it goes to the rightmost
        /// leaf of the prior sibling, or of the prior sibling of the nearest ancestor that has one.
        /// </summary>
        public bool JumpLeft() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.JumpLeft();
            }

            // We're navigating the root equation...

            if (GoToPriorSibling()) {
                GoToRightmostDescendant();
                Global.events.RaiseOnPriorEquationLeafElementEvent();
                return true;
            }

            Element current = currentElement;

            while (GoToParent()) {
                if (GoToPriorSibling()) {
                    GoToRightmostDescendant();
                    Global.events.RaiseOnPriorEquationLeafElementEvent();
                    return true;
                }
            }

            // Climbing has left the cursor on the first top-level element, which contains the
            // start, so the forward search restores it.
            SetCurrentToElement(current);
            Global.events.RaiseNoPriorSubequationEvent();
            return false;
        }

        public bool Home() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.Home();
            }

            // We're navigating the root equation...

            Element before = currentElement;
            // Reset places the cursor on the first top-level element; if it was already there,
            // nothing changes and the "already" event is raised instead.
            Initialize();

            if (currentElement == before) {
                Global.events.RaiseAlreadyOnFirstEquationElementEvent();
                return false;
            }

            Global.events.RaiseOnFirstEquationElementEvent();
            return true;
        }

        /// <summary>
        /// Goes to the last top-level element, not to a leaf; Last handles leaves.
        /// </summary>
        public bool End() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.End();
            }

            // We're navigating the root equation...

            Element before = currentElement;
            Initialize();

            while (GoToNextSibling()) {

            }

            if (currentElement == before) {
                Global.events.RaiseAlreadyOnLastEquationElementEvent();
                return false;
            }

            Global.events.RaiseOnLastEquationElementEvent();
            return true;
        }

        /// <summary>
        /// Goes to the first top-level element, then follows first children down to a leaf.
        /// </summary>
        public bool First() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.First();
            }

            // We're navigating the root equation...

            Element before = currentElement;
            Initialize();
            GoToLeftmostDescendant();

            if (currentElement == before) {
                Global.events.RaiseAlreadyOnFirstEquationLeafElementEvent();
                return false;
            }

            Global.events.RaiseOnFirstEquationLeafElementEvent();
            return true;
        }

        public bool Last() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.Last();
            }

            // We're navigating the root equation...

            Element before = currentElement;
            // Starts from the root with an empty stack instead of calling Initialize, so that the
            // rightmost descent begins with the root's last child rather than staying inside the
            // first one.
            m_currentElement = m_root;
            m_indexStack.Clear();
            GoToRightmostDescendant();

            if (currentElement == before) {
                Global.events.RaiseAlreadyOnLastEquationLeafElementEvent();
                return false;
            }

            Global.events.RaiseOnLastEquationLeafElementEvent();
            return true;
        }

        /// <summary>
        /// Sections exist only in embedded navigators; at equation level this returns false
        /// silently.
        /// </summary>
        public bool NextSection() {
            // We're navigating an embedded structure - i.e entering a table.
            return m_embeddedNavigator != null && m_embeddedNavigator.NextSection();
        }

        public bool PriorSection() {
            // We're navigating an embedded structure - i.e entering a table.
            return m_embeddedNavigator != null && m_embeddedNavigator.PriorSection();
        }

        /// <summary>
        /// Only a table can be entered; the new TableNavigator receives the table element, and
        /// afterwards all moves go to it.
        /// </summary>
        public bool Enter() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator != null) {
                return m_embeddedNavigator.Enter();
            }

            // We're navigating the root equation...

            if (currentElement.type == ElementType.Table) {
                m_embeddedNavigator = new TableNavigator(currentElement);
                Global.events.RaiseOnNavigationModeChangedEvent((int)m_embeddedNavigator.mode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A nested navigator gets the first chance to leave its own inner level; only when it
        /// reports nothing to leave is it dropped, returning control to this equation.
        /// </summary>
        public bool Leave() {
            // We're navigating an embedded structure - i.e entering a table.
            if (m_embeddedNavigator == null) {
                // We're navigating the root equation...
                return false;
            }

            // Leave the deepest embedded structure we're in first, if applicable.
            if (m_embeddedNavigator.Leave()) {
                return true;
            }

            // Get back to the navigator for the root equation.
            m_embeddedNavigator = null;
            // With the embedded navigator cleared, mode now reports Equation.
            Global.events.RaiseOnNavigationModeChangedEvent((int)mode);

            return true;
        }

        /// <summary>
        /// Counts group-align elements in pre-order up to and including the current element. For a
        /// pre-order of A(align), B, C(align) with the cursor on B, the result is 1. The result is
        /// 0 if no such element comes first or the cursor is not found. This uses this navigator's
        /// own cursor, even while a table is embedded.
        /// </summary>
        public int GetGroupAlignmentIndex() {
            List<Element> descendants = GetDescendants(m_root);
            if (descendants == null) {
                return 0;
            }

            if (descendants.Count < 1) {
                return 0;
            }

            int index = 0;
            foreach (Element descendant in descendants) {
                if (descendant.data.HasGroupAlign) {
                    index++;
                }

                if (descendant == m_currentElement) {
                    return index;
                }
            }

            return 0;
        }

        /// <summary>
        /// An index with no matching element leaves the cursor where it was.
        /// </summary>
        public void SetCurrentToGroupAlignmentIndex(int index) {
            Element element = GetElementFromGroupAlignmentIndex(index);
            if (element == null) {
                return;
            }

            Initialize();
            SetCurrentToElement(element);
        }

        /// <summary>
        /// Refuses at depth 1, so the root can never become current; a missing parent while the
        /// stack says there is one is treated as a broken tree and throws.
        /// </summary>
        bool GoToParent() {
            if (m_currentElement == null) {
                return false;
            }

            // There should be a minimum of 2 indices in the stack.
            if (m_indexStack.Count < 2) {
                return false;
            }

            if (m_currentElement.parent == null) {
                throw new Exception("Element does not have a parent, but index stack indicates there should be one.");
            }
            m_currentElement = m_currentElement.parent;

            m_indexStack.Pop();

            return true;
        }

        /// <summary>
        /// Pushes index 0 so the stack grows by one level in step with the descent.
        /// </summary>
        bool GoToFirstChild() {
            if (m_currentElement == null) {
                return false;
            }

            if (m_currentElement.childCount < 1) {
                return false;
            }

            m_currentElement = m_currentElement[0];
            m_indexStack.Push(0);

            return true;
        }

        /// <summary>
        /// The sibling index comes from the stack top rather than from searching the parent, and
        /// only the top entry is replaced, so depth is unchanged.
        /// </summary>
        bool GoToNextSibling() {
            if (m_currentElement == null) {
                return false;
            }

            if (m_indexStack.Count < 1) {
                return false;
            }

            if (m_currentElement.parent == null) {
                throw new Exception("Element does not have a parent, but index stack indicates there should be one.");
            }

            int index = m_indexStack.Peek();

            // This is the last sibling.
            if (index + 1 == m_currentElement.parent.childCount) {
                return false;
            }

            // Get the next sibling.
            index++;
            m_indexStack.Pop();
            m_indexStack.Push(index);
            m_currentElement = m_currentElement.parent[index];

            return true;
        }

        /// <summary>
        /// Mirrors GoToNextSibling, failing at index 0 and decrementing the stack top.
        /// </summary>
        bool GoToPriorSibling() {
            if (m_currentElement == null) {
                return false;
            }

            if (m_indexStack.Count < 1) {
                return false;
            }

            if (m_currentElement.parent == null) {
                throw new Exception("Element does not have a parent, but index stack indicates there should be one.");
            }

            int index = m_indexStack.Peek();

            // This is the first sibling.
            if (index == 0) {
                return false;
            }

            // Get the prior sibling sibling.
            index--;
            m_indexStack.Pop();
            m_indexStack.Push(index);
            m_currentElement = m_currentElement.parent[index];

            return true;
        }

        /// <summary>
        /// Follows first children until reaching an element with none; it stays put if already on a
        /// leaf.
        /// </summary>
        void GoToLeftmostDescendant() {
            while (GoToFirstChild()) {

            }
        }

        /// <summary>
        /// At each level it takes the first child, slides to the last sibling, then repeats. For
        /// example, a parent with children x, y, z where z has children p, q ends on q.
        /// </summary>
        void GoToRightmostDescendant() {
            if (!GoToFirstChild()) {
                return;
            }

            while (GoToNextSibling()) {

            }
            GoToRightmostDescendant();
        }

        /// <summary>
        /// Returns the n-th group-align element in pre-order, counting from 1, or null if there are
        /// fewer than n; negative indices throw.
        /// </summary>
        Element GetElementFromGroupAlignmentIndex(int index) {
            if (index < 0) {
                throw new Exception("Invalid index passed to EquationNavigator.GetElementFromGroupAlignmentIndex");
            }

            List<Element> descendants = GetDescendants(m_root);
            if (descendants == null) {
                return null;
            }

            if (descendants.Count < 1) {
                return null;
            }

            // Index 0 is treated as 1, so both select the first group-align element.
            if (index == 0) {
                index = 1;
            }

            int groupAlignIndex = 0;
            foreach (Element descendant in descendants) {
                if (descendant.data.HasGroupAlign) {
                    groupAlignIndex++;

                    if (groupAlignIndex == index) {
                        return descendant;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The event is raised only on success; on failure the previous element is found again by a
        /// fresh search from the start, which leaves the cursor where it was.
        /// </summary>
        public bool JumpToElement(Element e) {
            Element before = currentElement;
            Initialize();

            if (SetCurrentToElement(e)) {
                Global.events.RaiseOnJumpedToElementEvent();
                return true;
            }

            Initialize();
            SetCurrentToElement(before);
            return false;
        }

        /// <summary>
        /// Pre-order search from the current position: it checks the current element, its subtree,
        /// then each following sibling and its subtree, but never climbs above its starting depth.
        /// Callers therefore call Initialize first so the whole tree is covered. A failed subtree
        /// search calls GoToParent to restore the level before moving on to the next sibling.
        /// </summary>
        bool SetCurrentToElement(Element e) {
            if (currentElement == e) {
                return true;
            }

            if (GoToFirstChild()) {
                if (SetCurrentToElement(e)) {
                    return true;
                }
                else {
                    GoToParent();
                }
            }

            if (!GoToNextSibling()) {
                return false;
            }

            return SetCurrentToElement(e);
        }

        /// <summary>
        /// Builds a pre-order list of every element below the given one, excluding that element
        /// itself; a null argument gives an empty list.
        /// </summary>
        static List<Element> GetDescendants(Element parent) {
            List<Element> descendants = new List<Element>();
            if (parent == null) {
                return descendants;
            }

            foreach (Element child in parent) {
                descendants.Add(child);
                descendants.AddRange(GetDescendants(child));
            }

            return descendants;
        }
    }
}
