/*
 * When a caller moves a text range, AfterMove checks whether the range landed in a tree item that
 * is neither selected nor focused. If so, it moves the range to the nearest selected tree item in
 * the direction of travel, or just outside the tree if there is none. The caller's range object is
 * stored in m_range and every move acts on that object, so the caller sees the new position.
 * m_tree is resolved from the range's enclosing element. Cleanup clears both fields before
 * AfterMove returns normally.
 */
using System;
using Interop.UIAutomation;
using UIAConditions;
using UIAConstants;
using UIAExtensions;

namespace Edge
{
    internal class TreeNavigator
    {
        /// <summary>
        /// Holds the caller's range only for the duration of AfterMove; the move helpers reposition
        /// this object directly.
        /// </summary>
        private IUIAutomationTextRange3? m_range;
        /// <summary>
        /// The tree that encloses the current range; GetTreeDescendants throws if it is unset.
        /// </summary>
        private IUIAutomationElement? m_tree;

        public TreeNavigator()
        {
        }

        private void Cleanup()
        {
            m_range = null;
            m_tree = null;
        }

        private bool IsSelectedOrFocused(IUIAutomationElement element)
        {
            // CurrentHasKeyboardFocus is an integer flag, so any nonzero value counts as focused.
            return IsSelected(element) || element.CurrentHasKeyboardFocus != 0;
        }

        private bool IsSelected(IUIAutomationElement element)
        {
            if (element == null)
                throw new Exception($"IsSelected expected 'element' not to be null");
            // Elements without the SelectionItem pattern yield null through the cast and are
            // treated as not selected.
            var pattern = element.GetCurrentPattern((int)UIAConstants.UIAPatternID.SelectionItem) as IUIAutomationSelectionItemPattern;
            if (pattern == null)
                return false;
            return pattern.CurrentIsSelected != 0;
        }

        public void AfterMove(ref IUIAutomationTextRange3? range, bool forward)
        {
            if (range == null)
                return;
            // Store the m_range.
            m_range = range;
            // A range with no enclosing element cannot be inside a tree, so it is left unchanged.
            var element = range.GetEnclosingElement();
            if (element == null)
            {
                Cleanup();
                return;
            }

            // If we're in a tree item that is selected or focused,
            // leave the range where it is.
            if (element.CurrentControlType == (int)UIAControlType.TreeItem && IsSelectedOrFocused(element))
            {
                Cleanup();
                return;
            }

            // If the element is not inside a tree, no tree navigation applies and the range stays
            // where it is.
            m_tree = NavServices.GetEnclosingTree(element);
            if (m_tree == null)
            {
                Cleanup();
                return;
            }

            try
            {
                var condition = NavServices.CreateConditionFromControlType(UIAControlType.TreeItem);
                // Matches tree items that are selected or focused, but the find methods also
                // require IsSelected, so an item that is only focused is skipped.
                condition &= NavServices.CreateSelectedOrFocusedCondition();
                if (forward)
                {
                    // False means no selected item starts after the range, so the range is placed
                    // just past the tree instead.
                    if (!MoveToNextTreeItem(condition))
                    {
                        MoveAfterTree();
                    }
                }
                else
                {
                    if (!MoveToPreviousTreeItem(condition))
                    {
                        MoveBeforeTree();
                    }
                }
            }
            catch (Exception)
            {
                Cleanup();
                return;
            }
            Cleanup();
        }

        private IUIAutomationTextRange? RangeFromTree()
        {
            if (m_tree == null)
                return null;
            var pattern = m_tree.FindTextPatternOrThrow();
            // The returned range spans the whole tree and is used to find its start and end.
            return pattern.RangeFromChildOrThrow(m_tree);
        }
        private void MoveBeforeTree()
        {
            if (m_tree == null || m_range == null)
                return;
            var range = RangeFromTree();
            if (range == null)
                return;
            // These steps collapse m_range to the tree's start, move its start back one character,
            // then collapse the end onto it, leaving an empty range one character before the tree.
            m_range.MoveEndToStart(range);
            m_range.MoveStartToStart(range);
            m_range.MoveEndpointByUnit(TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start, TextUnit.TextUnit_Character, -1);
            m_range.MoveEndToStart();
        }
        private void MoveAfterTree()
        {
            if (m_tree == null || m_range == null)
                return;
            var range = RangeFromTree();
            if (range == null)
                return;
            // This mirrors MoveBeforeTree: the range collapses at the tree's end and its start
            // moves forward one character, which also pushes the end past it. It is then
            // collapsed, leaving an empty range one character after the tree.
            m_range.MoveStartToEnd(range);
            m_range.MoveEndToEnd(range);
            m_range.MoveEndpointByUnit(TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start, TextUnit.TextUnit_Character, 1);
            m_range.MoveStartToEnd();
        }
        private void UpdatePositionToRange(IUIAutomationTextRange range)
        {
            if (m_range == null)
                return;
            m_range.MoveToRange(range);
            // Expanding to one character lets HasVisibleText test the character at the target. If
            // it is not visible, the range shifts one character forward, and it is then collapsed
            // to its start.
            m_range.ExpandToEnclosingUnit(TextUnit.TextUnit_Character);
            if (!m_range.HasVisibleText())
                m_range.Move(TextUnit.TextUnit_Character, 1);
            m_range.MoveEndToStart();
        }
        private void MoveIntoElement(IUIAutomationElement element, IUIAutomationTextRange range)
        {
            var textChildPattern = element.GetTextChildPattern();
            // Prefers the element's own text-child range when it has one, and otherwise uses the
            // range found through the document's text pattern.
            IUIAutomationTextRange? inRange = textChildPattern == null ? range : textChildPattern.TextRange;
            if (inRange == null)
                return;
            UpdatePositionToRange(inRange);
            if (m_range == null)
                return;
            m_range.EnsureVisible(true);
        }
        private bool MoveToPreviousTreeItem(UIACondition condition)
        {
            if (condition == null)
                throw new Exception($"MoveToPreviousElement expected '{nameof(condition)}' not to be null");
            var elementAndRange = FindPreviousElement(condition.Value);
            if (elementAndRange == null)
                return false;
            MoveIntoElement(elementAndRange.Item1, elementAndRange.Item2);
            return true;
        }
        private bool MoveToNextTreeItem(UIACondition condition)
        {
            if (condition == null)
                throw new Exception($"MoveToNextElement expected '{nameof(condition)}' not to be null");
            var elementAndRange = FindNextElement(condition.Value);
            if (elementAndRange == null)
                return false;
            MoveIntoElement(elementAndRange.Item1, elementAndRange.Item2);
            return true;
        }
        private IUIAutomationElementArray GetTreeDescendants(IUIAutomationCondition condition)
        {
            if (condition == null)
                throw new Exception($"MoveToNextElement expected '{nameof(condition)}' not to be null");
            var cacheRequest = NavServices.CreateCacheRequest();
            if (m_tree == null)
                throw new Exception($"GetTreeDescendants expected '{nameof(m_tree)}' not to be null");
            var descendants = NavServices.GetDescendants(m_tree, condition, cacheRequest);
            if (descendants == null)
                throw new Exception($"GetTreeDescendants expected descendants' not to be null");
            return descendants;
        }
        private Tuple<IUIAutomationElement, IUIAutomationTextRange3>? FindPreviousElement(IUIAutomationCondition condition)
        {
            if (m_range == null)
                return null;
            // Candidate ranges come from the text pattern of the element enclosing the current
            // range, so their positions can be compared with m_range.
            var pattern = m_range.GetEnclosingElementOrThrow().FindTextPatternOrThrow();
            var descendants = GetTreeDescendants(condition);
            if (descendants == null)
                return null;
            // Walking backwards makes the first match the nearest earlier item. For example, with
            // selected items starting before, at and after the range, only the one before passes
            // the < 0 test.
            foreach (IUIAutomationElement element in descendants.ReverseIterate())
            {
                var range = pattern.RangeFromChildOrThrow(element);
                if (range.CompareStartToStart(m_range) < 0 && IsSelected(element))
                {
                    return new Tuple<IUIAutomationElement, IUIAutomationTextRange3>(element, range);
                }
            }
            return null;
        }
        private Tuple<IUIAutomationElement, IUIAutomationTextRange3>? FindNextElement(IUIAutomationCondition condition)
        {
            if (m_range == null)
                return null;
            var pattern = m_range.GetEnclosingElementOrThrow().FindTextPatternOrThrow();
            var descendants = GetTreeDescendants(condition);
            if (descendants == null)
                return null;
            // Walking in document order makes the first item starting after m_range the nearest
            // selected item ahead.
            foreach (IUIAutomationElement element in descendants.Iterate())
            {
                var range = pattern.RangeFromChildOrThrow(element);
                if (range.CompareStartToStart(m_range) > 0 && IsSelected(element))
                {
                    return new Tuple<IUIAutomationElement, IUIAutomationTextRange3>(element, range);
                }
            }

            return null;
        }
    }
}
