using UIA = Interop.UIAutomation;
using Ace = Interop.Ace;
using IAceFind = Interop.Ace.IAceFind;
using UIAExtensions;

namespace Edge
{
    /*
    // IFind, Extends Quicknav
    */
    public class Find : QuickNav, IAceFind
    {
        public Find(UIA.IUIAutomationTextRange3 range, UIA.IUIAutomationTextPattern textPattern) : base(range, textPattern)
        {
        }

        public bool FindText(string searchText, Ace.Ace_Direction direction, bool caceSensitive)
        {
            if (m_range == null)
            {
                return false;
            }

            try
            {
                UIA.IUIAutomationTextRange? foundRange = GetFindScopeRange(direction).FindText(searchText, (uint)direction != 0 ? 1 : 0, !caceSensitive ? 1 : 0);
                if (foundRange == null)
                {
                    return false;
                }

                m_range.MoveToRange(foundRange);
                return true;
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        // Find():
        // DOM/EDGE Spec where anchor represents the start of the range,
        // focus represents the end of the range, and collapsed 
        // represents the anchor whether the selection range is collapsed
        // or not expanded.  In the case of Find, the selection will automatically
        // grow the end point to include search text.  As such, it is necessary
        // to adjust the anchor (start) to include the find text to avoid having
        // repeatative finds where the find text always matches what is already selected.
        // 
        // This solution is different from other uses of EDGE like QuickNav because
        // the limited features needed by Find (no need to support creation of secondary
        // cursors) allows for this.
        // Specifically, this solution might not work for Find:
        // FIND(searchText) { while(text is found) { search for next occurrence of text }}
        // because once text is found, we need to search starting after the last word of the text that was
        // found.  Otherwise, we would be finding the same instance of matched serach text over and over.
        private UIA.IUIAutomationTextRange3 GetFindScopeRange(Ace.Ace_Direction direction)
        {
            UIA.IUIAutomationTextRange3 scopeRange = m_range.CloneOrThrow();

            if (direction == Ace.Ace_Direction.Ace_Direction_Forward)
            {
                // Move endpoint by one document unit to include text of one / last edited line at the end for find operations with null scope.
                scopeRange.MoveEndpointByUnit(UIA.TextPatternRangeEndpoint.TextPatternRangeEndpoint_End, UIA.TextUnit.TextUnit_Document, 1);
                scopeRange.MoveStartToEnd(m_range);
            }
            else
            {
                scopeRange.ExpandToEnclosingUnit(UIA.TextUnit.TextUnit_Document);
                scopeRange.MoveEndToStart(m_range);
            }

            return scopeRange;
        }
    }
}
