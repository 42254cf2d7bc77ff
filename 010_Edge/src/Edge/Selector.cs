/*
 * Extends or shrinks a UI Automation text selection by a character, word, line or paragraph, or
 * out to the edge of the line or document around it, and reports what changed. Every public move
 * goes through SelectNext, SelectPrior or SelectTo, which choose the active endpoint when the
 * range is empty, and then through a try wrapper that turns any exception into null. Select and
 * SelectToBoundary clone m_range, move its active endpoint and take the span between the old and
 * new endpoint as the changed text. They then push a possibly widened copy of the range to the
 * control with Select() and pack a SelectorResult and that text through
 * FatBuffers.CreateFlatBuffer. m_range and m_activeEndpoint persist between calls, so successive
 * moves on a non-empty selection keep working from the same end.
 */
using System.Buffers;
using Interop.Ace;
using WelteRen;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using Microsoft.VisualBasic;
using UIAExtensions;
using Interop.UIAutomation;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Nodes;
using System.Data.SqlTypes;
using System.Data.Common;
using System.ComponentModel.Design;
using System.Data;
using System.Reflection.PortableExecutable;
using System.Runtime.InteropServices.Marshalling;

namespace Edge
{
    public class Selector : Collections, IAceSelector, IAceSelection
    {
        /// <summary>
        /// Which end of m_range the next move shifts. It changes only when an operation starts on
        /// an empty range, so once a selection exists, later moves keep acting on the same end,
        /// growing or shrinking it.
        /// </summary>
        private TextPatternRangeEndpoint m_activeEndpoint = TextPatternRangeEndpoint.TextPatternRangeEndpoint_End;

        public Selector(IUIAutomationTextRange3 range, IUIAutomationTextPattern textPattern) : base(range, textPattern)
        {
        }

        /// <summary>
        /// The eight unit methods below move the active endpoint one unit forward or back; each
        /// returns null when nothing moved or a call failed.
        /// </summary>
        public byte[] SelectNextCharacter()
        {
            return SelectNext(TextUnit.TextUnit_Character);
        }

        public byte[] SelectPriorCharacter()
        {
            return SelectPrior(TextUnit.TextUnit_Character);
        }

        public byte[] SelectNextWord()
        {
            return SelectNext(TextUnit.TextUnit_Word);
        }

        public byte[] SelectPriorWord()
        {
            return SelectPrior(TextUnit.TextUnit_Word);
        }

        public byte[] SelectNextLine()
        {
            return SelectNext(TextUnit.TextUnit_Line);
        }

        public byte[] SelectPriorLine()
        {
            return SelectPrior(TextUnit.TextUnit_Line);
        }

        public byte[] SelectNextParagraph()
        {
            return SelectNext(TextUnit.TextUnit_Paragraph);
        }

        public byte[] SelectPriorParagraph()
        {
            return SelectPrior(TextUnit.TextUnit_Paragraph);
        }

        /// <summary>
        /// The four To methods move the active endpoint to the start (-1) or end (1) of the line or
        /// document that contains it.
        /// </summary>
        public byte[] SelectToBeginningOfLine()
        {
            return SelectTo(TextUnit.TextUnit_Line, -1);
        }

        public byte[] SelectToEndOfLine()
        {
            return SelectTo(TextUnit.TextUnit_Line, 1);
        }

        public byte[] SelectToBeginningOfDocument()
        {
            return SelectTo(TextUnit.TextUnit_Document, -1);
        }

        public byte[] SelectToEndOfDocument()
        {
            return SelectTo(TextUnit.TextUnit_Document, 1);
        }

        private byte[] SelectTo(TextUnit textUnit, int count)
        {
            // With an empty range either end could become active; End for forward and Start for
            // backward makes the selection grow in the requested direction.
            if (m_range.IsDegenerate())
            {
                m_activeEndpoint = count > 0 ? TextPatternRangeEndpoint.TextPatternRangeEndpoint_End : TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start;
            }

            // A failure in any UI Automation call is swallowed and reported as null, the same
            // result as a move that changed nothing.
            try
            {
                return SelectToBoundary(textUnit, count);
            }
            catch (Exception)
            {
            }
            return null;
        }

        // Moves the active endpoint to the start (count < 0) or end (count > 0) of the unit that encloses it.
        private byte[] SelectToBoundary(TextUnit textUnit, int count)
        {
            // This untouched clone is compared against afterwards to detect a no-op and to cut out
            // the changed text.
            var clonedRange = m_range.CloneOrThrow();

            var unitRange = m_range.CloneOrThrow();
            // unitRange is collapsed onto the active endpoint so that expanding it finds the unit
            // holding that point. Example: for a selection [3,20) where 20 starts the next line,
            // stepping back to [19,20) expands to the line ending at 20, so SelectToEndOfLine
            // leaves the end in place and returns null.
            if (m_activeEndpoint == TextPatternRangeEndpoint.TextPatternRangeEndpoint_End)
            {
                unitRange.MoveStartToEnd();

                // A selection that ends where a unit starts ends in the unit before it.
                if (!m_range.IsDegenerate())
                {
                    unitRange.MoveEndpointByUnit(TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start, TextUnit.TextUnit_Character, -1);
                }
            }
            else
            {
                unitRange.MoveEndToStart();
            }
            unitRange.ExpandToEnclosingUnit(textUnit);

            var boundary = count > 0 ? TextPatternRangeEndpoint.TextPatternRangeEndpoint_End : TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start;
            // Only the active endpoint of m_range itself moves, onto the chosen boundary of the
            // unit; the other endpoint stays put.
            m_range.MoveEndpointByRange(m_activeEndpoint, unitRange, boundary);
            // If the endpoint already sat on the boundary, nothing is selected and null is
            // returned.
            if (m_range.CompareEndpoints(m_activeEndpoint, clonedRange, m_activeEndpoint) == 0)
            {
                return null;
            }

            var result = DetermineSelectorResult(count);
            // Example: an old range [10,15) whose End moved to 20 gives the diff [15,20), whose
            // text is the part just added.
            var diffRange = m_activeEndpoint == TextPatternRangeEndpoint.TextPatternRangeEndpoint_End ? GetRangeDiffAtEnd(m_range, clonedRange) : GetRangeDiffAtStart(m_range, clonedRange);
            if (diffRange == null)
            {
                throw new Exception("SelectToBoundary expected 'diffRange' not to be null");
            }

            // selectionRange is a copy, so m_range keeps its unwidened endpoints for the next
            // move.
            var selectionRange = GetNormalizedRangeForSelection(textUnit);
            selectionRange.Select();

            return CreateSelectorOutput(result, diffRange.GetText());
        }

        private byte[] SelectNext(TextUnit textUnit)
        {
            if (m_range.IsDegenerate())
            {
                m_activeEndpoint = TextPatternRangeEndpoint.TextPatternRangeEndpoint_End;
            }

            return TrySelect(textUnit, 1);
        }

        private byte[] SelectPrior(TextUnit textUnit)
        {
            if (m_range.IsDegenerate())
            {
                m_activeEndpoint = TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start;
            }

            return TrySelect(textUnit, -1);
        }

        private byte[] TrySelect(TextUnit textUnit, int count)
        {
            try
            {
                return Select(textUnit, count);
            }
            catch (Exception)
            {
            }
            return null;
        }

        private byte[] Select(TextUnit textUnit, int count)
        {
            var clonedRange = m_range.CloneOrThrow();

            // MoveEndpointByUnit returns how many units were actually moved; 0 means the endpoint
            // could not move, such as moving forward at the document's end, and leaves m_range
            // unchanged.
            if (m_range.MoveEndpointByUnit(m_activeEndpoint, textUnit, count) == 0)
            {
                return null;
            }

            var result = DetermineSelectorResult(count);
            var diffRange = m_activeEndpoint == TextPatternRangeEndpoint.TextPatternRangeEndpoint_End ? GetRangeDiffAtEnd(m_range, clonedRange) : GetRangeDiffAtStart(m_range, clonedRange);
            if (diffRange == null)
            {
                throw new Exception("Select expected 'newRange' not to be null");
            }

            var selectionRange = GetNormalizedRangeForSelection(textUnit);
            selectionRange.Select();

            return CreateSelectorOutput(result, diffRange.GetText());
        }

        private IUIAutomationTextRange3 GetNormalizedRangeForSelection(TextUnit textUnit)
        {
            var selectionRange = m_range.CloneOrThrow();

            // Only a non-empty selection whose End is active is widened; other selections are
            // selected exactly as m_range stands.
            if (!IsSelectingForward())
            {
                return selectionRange;
            }

            // For character and word moves the copy's end is pushed one more character, while
            // line, paragraph and document units fall through unchanged. Example: m_range [10,15)
            // after a word step is selected as [10,16).
            switch(textUnit)
            {
                case TextUnit.TextUnit_Character:
                case TextUnit.TextUnit_Word:
                    selectionRange.MoveEndpointByUnit(m_activeEndpoint, TextUnit.TextUnit_Character, 1);
                    break;
            }

            return selectionRange;
        }

        private SelectorResult DetermineSelectorResult(int count)
        {
            // A count of 0 is treated as backward; the callers here pass only 1 or -1.
            if (count <= 0)
            {
                return DetermineSelectorResultMovingBackward();
            }
            return DetermineSelectorResultMovingForward();
        }

        /// <summary>
        /// Together with the backward case, this maps growing moves (End forward, Start backward)
        /// to SliceEnd and shrinking moves (Start forward, End backward) to SliceStart.
        /// </summary>
        private SelectorResult DetermineSelectorResultMovingForward()
        {
            if (m_activeEndpoint != TextPatternRangeEndpoint.TextPatternRangeEndpoint_End) {
                return SelectorResult.SliceStart;
            }
            return SelectorResult.SliceEnd;
        }

        private SelectorResult DetermineSelectorResultMovingBackward()
        {
            if (m_activeEndpoint != TextPatternRangeEndpoint.TextPatternRangeEndpoint_End) {
                return SelectorResult.SliceEnd;
            }
            return SelectorResult.SliceStart;
        }

        static private IUIAutomationTextRange3 GetRangeDiffAtStart(IUIAutomationTextRange3 range1, IUIAutomationTextRange3 range2)
        {
            if (range1 == null)
            {
                throw new Exception("GetDiffRangeStart expected 'range1' not to be null");
            }

            if (range2 == null)
            {
                throw new Exception("GetDiffRangeStart expected 'range2' not to be null");
            }

            // Orders the two ranges by start so the helper gets the earlier start first; equal
            // starts keep the given order and give an empty diff.
            if (range1.CompareStartToStart(range2) > 0)
            {
                return GetRangeDiffAtStartPresorted(range2, range1);
            }

            return GetRangeDiffAtStartPresorted(range1, range2);
        }

        static private IUIAutomationTextRange3 GetRangeDiffAtStartPresorted(IUIAutomationTextRange3 leftRange, IUIAutomationTextRange3 rightRange)
        {
            if (leftRange == null)  
            {
                throw new Exception(" expected 'leftRange' not to be null");
            }

            if (rightRange == null)
            {
                throw new Exception("GetDiffRangeStartHelper expected 'rightRange' not to be null");
            }

            // A clone of the earlier-starting range has its end pulled to the later start: ranges
            // starting at 4 and 9 give [4,9).
            var resultRange = leftRange.CloneOrThrow();
            resultRange.MoveEndToStart(rightRange);

            return resultRange;
        }

        static private IUIAutomationTextRange3 GetRangeDiffAtEnd(IUIAutomationTextRange3 range1, IUIAutomationTextRange3 range2)
        {
            if (range1 == null)
            {
                throw new Exception("GetDiffRangeStart expected 'range1' not to be null");
            }

            if (range2 == null)
            {
                throw new Exception("GetDiffRangeStart expected 'range2' not to be null");
            }

            // Orders by end so the helper receives the range with the smaller or equal end first.
            if (range1.CompareEndToEnd(range2) > 0)
            {
                return GetRangeDiffAtEndPresorted(range2, range1);
            }

            return GetRangeDiffAtEndPresorted(range1, range2);
        }

        static private IUIAutomationTextRange3 GetRangeDiffAtEndPresorted(IUIAutomationTextRange3 leftRange, IUIAutomationTextRange3 rightRange)
        {
            if (leftRange == null)  
            {
                throw new Exception(" expected 'leftRange' not to be null");
            }

            if (rightRange == null)
            {
                throw new Exception("GetDiffRangeStartHelper expected 'rightRange' not to be null");
            }

            // A clone of the later-ending range has its start pushed to the earlier end: ends at
            // 15 and 20 give [15,20).
            var resultRange = rightRange.CloneOrThrow();
            resultRange.MoveStartToEnd(leftRange);

            return resultRange;
        }

        private byte[] CreateSelectorOutput(SelectorResult selectorResult, string? text)
        {
            // A null text from GetText yields null rather than an output with no text.
            if (text == null)
            {
                return null;
            }
            
            SelectorOutput selectorOutput = new SelectorOutput();
            selectorOutput.Result = selectorResult;
            selectorOutput.Text = text;
            // The result and the changed text are serialized by FatBuffers.CreateFlatBuffer into
            // the returned bytes.
            return FatBuffers.CreateFlatBuffer(selectorOutput);
        }

        protected bool IsSelectingForward()
        {
            // An empty range counts as not forward even with End active, so
            // GetNormalizedRangeForSelection never widens a caret.
            return !m_range.IsDegenerate() && m_activeEndpoint == TextPatternRangeEndpoint.TextPatternRangeEndpoint_End;
        }
    
        public string? SelectedText
        {
            get
            {
                // An empty range reports null rather than empty text.
                return m_range.IsDegenerate() ? null : m_range.GetText();
            }
        }
    };
}
