/*
 * Moves a cursor through text and UI Automation elements for the Ace cursor interface. Character,
 * word and line steps change a text offset and a line index. When those steps run out, they spill
 * over to the prior or next element through the element navigator. Every character and word step
 * goes through Move, which checks bounds and turns any exception into false. MoveToPoint hit-tests
 * screen coordinates, first taking the focused element as current if there is none. It keeps the
 * hit only when it comes from the same process and the navigator accepts it.
 */
using Interop.Ace;
using System;
using UIAConstants;

namespace GenericUIA
{
    public class Cursor : QuickNav, IAceCursor
    {
        public Cursor(Interop.UIAutomation.IUIAutomationElement element) : base(element) { }

        /// <summary>
        /// Applies one text step to the current offset and reports whether it moved. Unit and
        /// direction pairs not handled below, such as a line Next, fall through to false, as does
        /// any exception thrown while reading or setting the position.
        /// </summary>
        internal bool Move(Interop.UIAutomation.TextUnit textUnit, MoveDirection moveDirection)
        {
            try
            {
                int pos = 0;

                switch (textUnit)
                {
                    case Interop.UIAutomation.TextUnit.TextUnit_Character:
                        switch (moveDirection)
                        {
                            case MoveDirection.Next:
                                {
                                    // The offset may reach TextLength, the position just past the
                                    // last character: with a length of 5, Next from 4 gives 5 and
                                    // true, then Next from 5 gives false.
                                    if (m_textPosition.Offset >= m_textPosition.TextLength)
                                        return false;
                                    m_textPosition.Offset++;
                                    return true;
                                }
                            case MoveDirection.Previous:
                                {
                                    if (m_textPosition.Offset <= 0)
                                        return false;
                                    m_textPosition.Offset--;
                                    return true;
                                }
                        }
                        break;
                    case Interop.UIAutomation.TextUnit.TextUnit_Line:
                        switch (moveDirection)
                        {
                            case MoveDirection.BeginningOf:
                            {
                                m_textPosition.Offset = 0;
                                return true;
                            }
                            case MoveDirection.EndOf:
                            {
                                // End of line is the offset just past the last character, the same
                                // upper bound a character Next may reach.
                                m_textPosition.Offset = m_textPosition.TextLength;
                                return true;
                            }
                        }
                        break;
                    case Interop.UIAutomation.TextUnit.TextUnit_Word:
                        switch(moveDirection)
                        {
                            case MoveDirection.Next:
                                {
                                    pos = m_textPosition.NextWordPos;
                                    // Unlike a character step, a word target equal to TextLength
                                    // or negative is rejected, so word moves never land on the end
                                    // position.
                                    if (pos >= 0 && pos < m_textPosition.TextLength)
                                    {
                                        m_textPosition.Offset = pos;
                                        return true;
                                    }
                                    return false;
                                }
                            case MoveDirection.Previous:
                                {
                                    pos = m_textPosition.PreviousWordPos;
                                    if (pos >= 0 && pos < m_textPosition.TextLength)
                                    {
                                        m_textPosition.Offset = pos;
                                        return true;
                                    }
                                    return false;
                                }
                        }
                        break;
                }
            }
            catch (Exception) { }

            return false;
        }

        public bool MoveToNextCharacter()
        {
            // When the offset is already at the end, the step spills into the next line, which in
            // turn may spill into the next element.
            if (Move(Interop.UIAutomation.TextUnit.TextUnit_Character, MoveDirection.Next))
                return true;

            return MoveToNextLine();
        }
        public bool MoveToPriorCharacter()
        {
            if (Move(Interop.UIAutomation.TextUnit.TextUnit_Character, MoveDirection.Previous))
                return true;

            // At offset 0 the cursor goes back a line, or an element, and is placed at the end of
            // that line rather than its start.
            if (!MoveToPriorLine())
                return false;

            return MoveToEndOfLine();
        }
        public bool MoveToNextWord()
        {
            if (Move(Interop.UIAutomation.TextUnit.TextUnit_Word, MoveDirection.Next))
                return true;

            return MoveToNextLine();
        }
        public bool MoveToPriorWord()
        {
            if (Move(Interop.UIAutomation.TextUnit.TextUnit_Word, MoveDirection.Previous))
                return true;

            if (!MoveToPriorLine())
                return false;

            // The result of going to the end is ignored; the return value comes from the word step
            // back taken from that end offset.
            MoveToEndOfLine();

            return Move(Interop.UIAutomation.TextUnit.TextUnit_Word, MoveDirection.Previous);
        }
        public bool MoveToNextLine()
        {
            // With m_lineCount of 3 the index can rise to 2; from 2 the move passes to the next
            // element instead.
            if (m_currentLine < (m_lineCount - 1)) // Line numbers are 0 based
            {
                m_currentLine++;
                return true;
            }

            return MoveToNextElement();
        }
        public bool MoveToPriorLine()
        {
            if(m_currentLine > 0)
            {
                m_currentLine--;
                return true;
            }

            return MoveToPriorElement();
        }
        public bool MoveToBeginningOfLine()
        {
            return Move(Interop.UIAutomation.TextUnit.TextUnit_Line, MoveDirection.BeginningOf);
        }
        public bool MoveToEndOfLine()
        {
            return Move(Interop.UIAutomation.TextUnit.TextUnit_Line, MoveDirection.EndOf);
        }
        public bool MoveToNextSentence()
        {
            // Sentence, paragraph and page moves are not handled here, and each reports that no
            // move happened.
            return false;
        }
        public bool MoveToPriorSentence()
        {
            return false;
        }
        public bool MoveToNextParagraph()
        {
            return false;
        }
        public bool MoveToPriorParagraph()
        {
            return false;
        }
        public bool MoveToNextPage()
        {
            return false;
        }
        public bool MoveToPriorPage()
        {
            return false;
        }
        public bool MoveToBeginningOfDocument()
        {
            // Beginning and end of document map to the first and last navigable element, the same
            // calls that MoveToFirstElement and MoveToLastElement make.
            return m_elementNavigator.NavigateToFirstElement();
        }
        public bool MoveToEndOfDocument()
        {
            return m_elementNavigator.NavigateToLastElement();
        }

        public bool MoveToNextElement()
        {
            return m_elementNavigator.NavigateToNextElement();
        }
        public bool MoveToPriorElement()
        {
            return m_elementNavigator.NavigateToPriorElement();
        }
        public bool MoveToFirstElement()
        {
            return m_elementNavigator.NavigateToFirstElement();
        }
        public bool MoveToLastElement()
        {
            return m_elementNavigator.NavigateToLastElement();
        }
        public bool MoveToPoint(ref tagPOINT pt)
        {
            // The Ace point is copied field by field into the UI Automation point type before
            // hit-testing.
            Interop.UIAutomation.tagPOINT point = new();
            point.x = pt.x;
            point.y = pt.y;

			// With no current element, the focused element becomes current at offset 0 and its
			// process id is kept, so the hit test below has a process to compare against.
			if (m_elementNavigator.Element == null)
			{
				Interop.UIAutomation.IUIAutomationElement focusedElement = m_UIA.GetFocusedElementBuildCache(m_elementNavigator.CacheRequest);
				if (focusedElement != null)
				{
					m_elementNavigator.Element = focusedElement;
					this.UpdatePositionInfo(0);
                    m_processId = focusedElement.CachedProcessId;
				}
			}

			// At this point we should have an element or be out of luck
			Interop.UIAutomation.IUIAutomationElement element = m_UIA.ElementFromPointBuildCache(point, m_elementNavigator.CacheRequest);

            // If the pt is outside the bounds of the HP element (e.g. notepad or something) then windows will hit a parent element
            if(element != null && element.CachedProcessId != m_processId)
            {
                // A hit in another process is dropped; if no current element could be set from
                // focus either, the move fails instead of falling back.
                element = null;
                if (m_elementNavigator.Element == null)
                {
                    return false;
                }
            }

            // Without a usable hit, the cursor falls back to the first element.
            if (element == null)
                return MoveToFirstElement();

            // Only an element the navigator accepts becomes current, placed at offset 0; anything
            // else also falls back to the first element.
            if (m_elementNavigator.IsWantedElement(element))
            {
                m_elementNavigator.Element = element;
                return UpdatePositionInfo(0);
            }

            return MoveToFirstElement();
        }
    }
}
