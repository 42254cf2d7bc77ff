using System.Text.RegularExpressions;
using Ace = Interop.Ace;
using UIA = Interop.UIAutomation;
using IAceCursor = Interop.Ace.IAceCursor;
using UIAExtensions;

namespace Edge
{
    /*
    // ICursor, Extends IPosition
    */
    public class Cursor : Selector, IAceCursor
    {
        /// <summary>
        /// Moves by line, paragraph or page, and to a line's start or end, are passed through this
        /// navigator so it can adjust the range afterwards.
        /// </summary>
        private readonly TreeNavigator m_treeNavigator = new();

        public Cursor(UIA.IUIAutomationTextRange3 range, UIA.IUIAutomationTextPattern textPattern) : base(range, textPattern)
        {
            // Collapse the range to its start so a new cursor is a point, not a selection.
            m_range.MoveEndToStart();
        }

        public bool MoveToNextCharacter()
        {
            return MoveToNextCharacterOrWord(() => m_range.Move(UIA.TextUnit.TextUnit_Character, 1) == 1);
        }

        public bool MoveToPriorCharacter()
        {
            return MoveTo(() => m_range.Move(UIA.TextUnit.TextUnit_Character, -1) == -1, MoveToBeginningOfElement);
        }

        public bool MoveToNextWord()
        {
            return MoveToNextCharacterOrWord(() => m_range.Move(UIA.TextUnit.TextUnit_Word, 1) == 1);
        }

        public bool MoveToPriorWord()
        {
            return MoveTo(() => m_range.Move(UIA.TextUnit.TextUnit_Word, -1) == -1, MoveToBeginningOfElement);
        }

        public bool MoveToNextLine()
        {
            return MoveByUnit(UIA.TextUnit.TextUnit_Line, 1);
        }

        public bool MoveToPriorLine()
        {
            return MoveByUnit(UIA.TextUnit.TextUnit_Line, -1);
        }

        public bool MoveToNextParagraph()
        {
            return MoveByUnit(UIA.TextUnit.TextUnit_Paragraph, 1);
        }

        public bool MoveToPriorParagraph()
        {
            return MoveByUnit(UIA.TextUnit.TextUnit_Paragraph, -1);
        }

        public bool MoveToNextPage()
        {
            return MoveByUnit(UIA.TextUnit.TextUnit_Page, 1);
        }

        public bool MoveToPriorPage()
        {
            return MoveByUnit(UIA.TextUnit.TextUnit_Page, -1);
        }

        // Lines, paragraphs and pages: collapse a selection, move, then let the tree navigator
        // skip tree items that are neither selected nor focused (as MoveToBeginningOfLine/EndOfLine do).
        private bool MoveByUnit(UIA.TextUnit textUnit, int count)
        {
            if (IsSelectingForward())
            {
                m_range.MoveStartToEnd();
            }

            // Move returns the number of units actually moved, so a partial move (for example 0 of
            // 1 at the document end) reports false and skips the navigator fix-up.
            bool didMove = m_range.Move(textUnit, count) == count;
            if (didMove)
            {
                // Passed by ref because the navigator may put a different range object in m_range.
                // The bool tells it the direction of travel.
                m_treeNavigator.AfterMove(ref m_range, count > 0);
            }
            return didMove;
        }

        public bool MoveToBeginningOfLine()
        {
            bool didMove = m_range.BeginningOfLine();
            if (didMove)
            {
                m_treeNavigator.AfterMove(ref m_range, false);
            }
            return didMove;
        }

        public bool MoveToEndOfLine()
        {
            bool didMove = m_range.EndOfLine();
            if (didMove)
            {
                m_treeNavigator.AfterMove(ref m_range, true);
            }
            return didMove;
        }

        public bool MoveToNextSentence()
        {
            // Supported only in Word
            return false;
        }

        public bool MoveToPriorSentence()
        {
            // Supported only in Word
            return false;
        }

        public bool MoveToBeginningOfDocument()
        {
            m_range.ExpandToEnclosingUnit(UIA.TextUnit.TextUnit_Document);
            // Expanding the whole-document range to Line leaves the first line selected, not a
            // collapsed point. This method always reports success.
            m_range.ExpandToEnclosingUnit(UIA.TextUnit.TextUnit_Line);
            m_range.ScrollIntoView(0);
            return true;
        }

        public bool MoveToEndOfDocument()
        {
            m_range.ExpandToEnclosingUnit(UIA.TextUnit.TextUnit_Document);
            m_range.MoveStartToEnd(m_range);

            // For PDF, after performing move start to end, UIA automatically moves end point to the end.
            // For DOM, after performing move start to end, UIA does not automatically move end point to the end.
            m_range.MoveEndpointByUnit(UIA.TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start, UIA.TextUnit.TextUnit_Line, -1);
            m_range.ScrollIntoView(0);
            return true;
        }

        public bool MoveToNextElement()
        {
            return false;
        }

        public bool MoveToPriorElement()
        {
            return false;
        }

        public bool MoveToPoint(ref Ace.tagPOINT pt)
        {
            // Currently unsupported
            return false;
        }

        private delegate bool RangeMoveDelegate();

        private delegate void ElementBoundaryDelecgate(UIA.IUIAutomationElement element);
        private bool MoveToNextCharacterOrWord(RangeMoveDelegate move)
        {
            if (IsSelectingForward())
            {
                m_range.MoveStartToEnd();
            }

            MoveToElementBoundaryIfNecessary(MoveToEndOfElement);

            return move();
        }

        private bool MoveTo(RangeMoveDelegate move, ElementBoundaryDelecgate moveToBoundary)
        {
            // If a cursor has a non-empty selection, the start will be the anchor
            // and the end of the cursor is the focus point.
            if (IsSelectingForward())
            {
                // Move the Start to the End so the selection is collapsed before performing the navigation
                m_range.MoveStartToEnd();
            }

            MoveToElementBoundaryIfNecessary(moveToBoundary);

            return move();
        }

        private static bool IsRenderableText(string? text)
        {
            if (text==null)
            {
                return false;
            }
            // Text made only of whitespace, C0 controls, private-use code points (E000-F8FF) or
            // noncharacters (FDD0-FDEF, FFFE, FFFF) counts as not renderable. An empty string
            // matches zero repetitions, so it also returns false here.
            return !Regex.IsMatch(text, @"^(\s|[\u0000-\u001F\uE000-\uF8FF\uFDD0-\uFDEF\uFFFE\uFFFF])*$", RegexOptions.IgnoreCase);
        }

        private bool ShouldMoveToElementBoundary(UIA.IUIAutomationElement? element)
        {
            if (element == null)
            {
                return false;
            }

            // This reads the cached value, so the cache request must include ControlType. If that
            // property is removed from the request, this line fails.
            UIAConstants.UIAControlType controlType = (UIAConstants.UIAControlType)element.CachedControlType;

            switch (controlType)
            {
                case UIAConstants.UIAControlType.Button:
                case UIAConstants.UIAControlType.Hyperlink:
                    if (element.CachedHasAriaLabel())
                    {
                        return true;
                    }

                    // If the text that enslosed in a button/link is identical to aria label, VoiceOver does not announce aria label.
                    // Dereference to acquire enclosed text to ensure aria label should not be announced.
                    UIA.IUIAutomationTextRange? childTextRange = m_textPattern.RangeFromChild(element);
                    if (childTextRange == null)
                    {
                        // If the element has no text range, it is not treated as a boundary.
                        return false;
                    }
                    string? buttonOrLinkText = childTextRange.GetText();
                    // A button or link without an aria label is a boundary only when its enclosed
                    // text has nothing visible to speak.
                    return !IsRenderableText(buttonOrLinkText);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Before a character or word move, a cursor inside a labelled or empty button or link is
        /// first placed at that element's edge. The move then steps over the element instead of
        /// into its text.
        /// </summary>
        private void MoveToElementBoundaryIfNecessary(ElementBoundaryDelecgate moveToBoundary)
        {
            // A fresh cache request is built on every move, and it must carry the properties read
            // in ShouldMoveToElementBoundary.
            UIA.IUIAutomationCacheRequest request = Position.m_UIA.CreateCacheRequest();
            request.AddProperty(UIAConstants.UIAPropertyID.ControlType);
            request.AddProperty(UIAConstants.UIAPropertyID.AriaProperties);
            UIA.IUIAutomationElement? element = m_range.GetEnclosingElementBuildCache(request);

            if (element == null)
            {
                return;
            }

            if (!ShouldMoveToElementBoundary(element))
            {
                return;
            }

            moveToBoundary(element);
        }

        private void MoveToEndOfElement(UIA.IUIAutomationElement? element)
        {
            if (element == null)
            {
                return;
            }

            UIA.IUIAutomationTextRange? textRange = m_textPattern.RangeFromChild(element);
            if (textRange == null)
            {
                return;
            }

            m_range.MoveStartToEnd(textRange);
            m_range.MoveEndToEnd(textRange);

            // Eliminate unnecessary ending letter.
            m_range.MoveEndpointByUnit(UIA.TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start, UIA.TextUnit.TextUnit_Character, -1);

            // Collapse at the element's end so the caller's move starts from there.
            m_range.MoveStartToEnd();
        }

        private void MoveToBeginningOfElement(UIA.IUIAutomationElement? element)
        {
            if (element == null)
            {
                return;
            }

            UIA.IUIAutomationTextRange? textRange = m_textPattern.RangeFromChild(element);
            if (textRange == null)
            {
                return;
            }
            // Context: Context ensure that complete first letter is spoken.
            // Currently EDGE does not support speaking partial capital words.
            // As a result, when word begins with lower case letter, 
            // capital letter of the word will be missed while navigation.
            textRange.ExpandToEnclosingUnit(UIA.TextUnit.TextUnit_Character);
            m_range.MoveToRange(textRange);
            // Collapse at the element's start so the prior-character or prior-word move steps out
            // before the element.
            m_range.MoveEndToStart();
        }
    }
}
