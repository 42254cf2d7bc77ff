/*
 * Tracks a reading position inside a UI Automation element and answers queries about it: the text
 * at the current character, word or line, the element's rectangle, and its keyboard focus. It owns
 * an ElementNavigator, which holds the current element and cursor type, and a TextPosition, which
 * holds offsets into that element's text; both receive this object when they are built. The text
 * getters pass the navigator's element plus one TextPosition value to ContentGenerator.
 * UpdatePositionInfo resets the text position to a new offset and then, depending on the cursor
 * type, either scrolls the element into view or sets a one-character caret range and moves the
 * mouse to the element.
 */
using System;
using Interop.Ace;
using Interop.UIAutomation;
using UIAExtensions;
using UIAConstants;
using UIAConditions;
using WinApiWrappers;

namespace GenericUIA
{
    public class Position : IAcePosition, IAceRects, IAceKeyboardFocus
    {
        /// <summary>
        /// A single automation object is shared by every instance and created when the class is
        /// first used; the constructor refuses to run if it is null.
        /// </summary>
        protected static readonly CUIAutomation m_UIA = new CUIAutomation();
        protected ElementNavigator m_elementNavigator;

        public ElementNavigator ElementNavigator { get { return m_elementNavigator; } }

        protected int m_currentControlType;
        protected int m_currentLine;
        protected int m_lineCount = 1;
        protected int m_processId;
        protected TextPosition m_textPosition;
        /// <summary>
        /// One-character text range, set only by SetCaretRange. It stays null when the element has
        /// no text pattern or no range could be obtained, which HasCaretRange and
        /// DetermineCharacterPoint test for.
        /// </summary>
        protected IUIAutomationTextRange3 m_caretRange;
        public int ProcessID
        {
            get
            {
                return m_processId;
            }
        }

        /// <summary>
        /// Reads CachedProcessId, so the element must come from a cache request that includes the
        /// process id. The TextPosition is reset at once, so it starts from a known state.
        /// </summary>
        public Position(IUIAutomationElement element)
        {
            if (m_UIA == null)
            {
                throw new Exception("Expected m_UIA not to be null");
            }

            m_processId = element.CachedProcessId;

            m_elementNavigator = new ElementNavigator(element, this);
            m_textPosition = new TextPosition(this);
            m_textPosition.Reset();
        }

        public Ace_CursorTypes CursorType
        {
            get
            {
                return m_elementNavigator.CursorType;
            }
            set
            {
                m_elementNavigator.CursorType = value;
            }
        }

        /// <summary>
        /// Each of these three helpers compares the navigator's current cursor type with one value,
        /// so their answers change whenever CursorType is set.
        /// </summary>
        protected bool IsJawsUIACursor()
        {
            return m_elementNavigator.CursorType == Ace_CursorTypes.Ace_CursorJawsUIA;
        }

        protected bool IsInvisibleUIAScanCursor()
        {
            return m_elementNavigator.CursorType == Ace_CursorTypes.Ace_CursorInvisibleUIA;
        }

        protected bool IsVirtualUIACursor()
        {
            return m_elementNavigator.CursorType == Ace_CursorTypes.Ace_CursorVirtualUIA;
        }

        /// <summary>
        /// The setter goes through SetRestrictionType rather than assigning a property, so the
        /// navigator can act on the change.
        /// </summary>
        public Ace_RestrictionTypes RestrictionType
        {
            get
            {
                return m_elementNavigator.RestrictionType;
            }
            set
            {
                m_elementNavigator.SetRestrictionType(value);
            }
        }

        /// <summary>
        /// Secondary cursors are not supported, and callers always get null.
        /// </summary>
        public IAceCursor CreateSecondaryCursor()
        {
            return null;
        }

        public byte[] GetCharacter()
        {
            return GetText(TextUnit.TextUnit_Character);
        }

        public byte[] GetWord()
        {
            return GetText(TextUnit.TextUnit_Word);
        }


        public byte[] GetLine()
        {
            return GetText(TextUnit.TextUnit_Line);
        }

        /// <summary>
        /// The current element is read as the current line, giving the same result as GetLine.
        /// </summary>
        public byte[] GetCurrentElement()
        {
            return GetText(TextUnit.TextUnit_Line);
        }

        public byte[] GetSentence()
        {
            // Unsupported
            return null;
        }

        public byte[] GetParagraph()
        {
            return GetText(TextUnit.TextUnit_Paragraph);
        }

        /// <summary>
        /// Passes LineFromBeginning with the absolute Offset, whereas GetToEndOfLine passes
        /// LineToEnd with 0. Unlike GetText, neither checks for a dirty cache first.
        /// </summary>
        public byte[] GetFromBeginningOfLine()
        {
            return ContentGenerator.CreateWelteRenBuffer(m_elementNavigator.Element, m_textPosition.LineFromBeginning, m_textPosition.Offset);
        }

        public byte[] GetToEndOfLine()
        {
            return ContentGenerator.CreateWelteRenBuffer(m_elementNavigator.Element, m_textPosition.LineToEnd, 0);
        }


        /// <summary>
        /// Refreshes a stale element first, then picks the TextPosition property for the unit;
        /// Paragraph shares Line's branch. Any exception is swallowed, and units not listed, such
        /// as Sentence, fall through to null. For example, GetWord yields CurrentWord together with
        /// OffsetInUnit.
        /// </summary>
        private byte[] GetText(TextUnit textUnit)
        {
            try
            {
                if (m_elementNavigator.IsCacheDirty())
                {
                    m_elementNavigator.RefreshElement();
                }

                switch (textUnit)
                {
                    case TextUnit.TextUnit_Character:
                        return ContentGenerator.CreateWelteRenBuffer(m_elementNavigator.Element, m_textPosition.CurrentChar, m_textPosition.OffsetInUnit);
                    case TextUnit.TextUnit_Word:
                        return ContentGenerator.CreateWelteRenBuffer(m_elementNavigator.Element, m_textPosition.CurrentWord, m_textPosition.OffsetInUnit);
                    case TextUnit.TextUnit_Line:
                    case TextUnit.TextUnit_Paragraph:
                        return ContentGenerator.CreateWelteRenBuffer(m_elementNavigator.Element, m_textPosition.CurrentLine, m_textPosition.OffsetInUnit);
                }

            }
            catch (Exception)
            {
            }

            return null;

        }

        public byte[] GetTextProperties()
        {
            // Unsupported
            return null;
        }

        /// <summary>
        /// A live query, not a cached one; true only when the provider reports 1.
        /// </summary>
        public bool IsWithinFocusElementRange()
        {
            return m_elementNavigator.Element.CurrentHasKeyboardFocus == 1;
        }

        /// <summary>
        /// Set while a focus change started by EnsureElementHasKeyboardFocus is in effect; it stays
        /// set until ClearInterimFocusChange is called.
        /// </summary>
        bool m_IsInterimFocusChange = false;
        internal bool IsInterimFocusChange()
        {
            return m_IsInterimFocusChange;
        }
        internal void ClearInterimFocusChange()
        {
            m_IsInterimFocusChange = false;
        }

        /// <summary>
        /// Only the virtual UIA cursor moves focus; any other cursor returns true without acting.
        /// Returns true if the element already has focus, and false if it is not focusable or
        /// SetFocus throws. Otherwise the result is true only when the element reports focus after
        /// SetFocus.
        /// </summary>
        public bool EnsureElementHasKeyboardFocus()
        {
            // Actions should not propagate to other UI cursors.
            if (!IsVirtualUIACursor())
            {
                return true;
            }

            if (m_elementNavigator.Element.CurrentHasKeyboardFocus == 1)
            {
                return true;
            }

            if (m_elementNavigator.Element.IsFocusable() == false)
            {
                return false;
            }

            try
            {
                m_IsInterimFocusChange = true;

                // This will change the focus (actionable)
                m_elementNavigator.Element.SetFocus();
            }
            catch (System.Exception)
            {
                m_IsInterimFocusChange = false;
                return false;
            }

            // Focus did not land, so the flag is cleared and the method returns false.
            if (m_elementNavigator.Element.CurrentHasKeyboardFocus == 0)
            {
                m_IsInterimFocusChange = false;
            }

            return m_IsInterimFocusChange;
        }

        /// <summary>
        /// Copies each field between the two interop RECT types, which have the same members.
        /// </summary>
        private static Interop.Ace.tagRECT ConvertRect(Interop.UIAutomation.tagRECT oldRect)
        {
            return new Interop.Ace.tagRECT()
            {
                bottom = oldRect.bottom,
                left = oldRect.left,
                right = oldRect.right,
                top = oldRect.top
            };
        }

        /// <summary>
        /// Tries the cached bounding rectangle first; if reading it throws, it falls back to a live
        /// query, whose own failure is not caught.
        /// </summary>
        public Interop.Ace.tagRECT GetRect()
        {
            try
            {
                return ConvertRect(m_elementNavigator.Element.CachedBoundingRectangle);
            }
            catch (Exception)
            {
            }

            return ConvertRect(m_elementNavigator.Element.CurrentBoundingRectangle);
        }

        /// <summary>
        /// Returns false only when there is no element. The reset comes before the offset is
        /// stored, so no unit data from the old position survives.
        /// </summary>
        public bool UpdatePositionInfo(int offset)
        {
            if (m_elementNavigator.Element == null)
            {
                return false;
            }

            m_textPosition.Reset();
            m_textPosition.Offset = offset;

            m_currentControlType = m_elementNavigator.Element.CachedControlType;

            if (IsVirtualUIACursor())
            {
                // If the element isn't visible, make it visible
                if (UIAElementUtilities.IsElementVisible(m_elementNavigator.Element) == false)
                {
                    UIAElementUtilities.ScrollElementIntoView(m_elementNavigator.Element);
                    // Re-fetches the element with the navigator's cache request, so its cached
                    // values reflect the scrolled position.
                    m_elementNavigator.Element = m_elementNavigator.Element.BuildUpdatedCache(m_elementNavigator.CacheRequest);
                }
            }

            if (IsJawsUIACursor())
            {
                // Only the JAWS UIA cursor sets the caret and moves the mouse; other cursor types
                // leave m_caretRange as it was.
                SetCaretRange(offset);
                MouseMove(m_elementNavigator.Element);
            }

            return true;
        }

        /// <summary>
        /// The range is cleared first, so every early return below leaves it null.
        /// </summary>
        private void SetCaretRange(int offset)
        {
            // JAWS default cursor should always have a caret range set
            // this method will accept an 'offset' which the caret range will be moved to

            m_caretRange = null;

            Interop.UIAutomation.IUIAutomationElement element = m_elementNavigator.Element;
            if (element == null)
            {
                return;
            }

            Interop.UIAutomation.IUIAutomationTextPattern textPattern = UIAElementUtilities.GetTextPattern(element);
            if (textPattern == null)
            {
                return;
            }

            try
            {
                // When the element has cached children, it asks for the range of the element
                // itself; failing that, or when the "as" cast gives null because the range lacks
                // the TextRange3 interface, the document range is used.
                if (element.GetCachedChildren()?.Length > 0)
                {
                    m_caretRange = textPattern.RangeFromChild(element) as IUIAutomationTextRange3;
                }

                m_caretRange = m_caretRange ?? textPattern.DocumentRange as IUIAutomationTextRange3;
            }
            catch (Exception)
            {
                m_caretRange = null;
            }

            if (m_caretRange == null)
            {
                return;
            }

            // Collapses the range to its start, moves the end forward by offset characters and
            // collapses the start onto it, then expands to one character. For example, offset 3
            // leaves a range over the fourth character, while an offset of 0 or less covers the
            // first.
            m_caretRange.MoveEndToStart();
            if (offset > 0)
            {
                m_caretRange.MoveEndpointByUnit(TextPatternRangeEndpoint.TextPatternRangeEndpoint_End, TextUnit.TextUnit_Character, offset);
                m_caretRange.MoveStartToEnd();
            }
            m_caretRange.ExpandToEnclosingUnit(TextUnit.TextUnit_Character);
        }

        public bool HasCaretRange()
        {
            return m_caretRange != null;
        }

        /// <summary>
        /// Needs a caret range. Gives the left edge of the caret character's rectangle at its
        /// vertical middle, using integer division: top 100, bottom 121 and left 40 give the point
        /// (40, 110).
        /// </summary>
        protected bool DetermineCharacterPoint(out Interop.UIAutomation.tagPOINT point)
        {
            point = default(Interop.UIAutomation.tagPOINT);

            if (m_caretRange == null)
            {
                return false;
            }

            m_caretRange.ExpandToEnclosingUnit(TextUnit.TextUnit_Character);
            var rect = m_caretRange.GetRect();
            point.x = rect.left;
            point.y = (rect.top + rect.bottom) / 2;

            return true;
        }


        /// <summary>
        /// Returns false for a null element or when GetElementPoint finds no point; otherwise it
        /// moves the pointer there through InputWrapper and returns true.
        /// </summary>
        protected bool MouseMove(IUIAutomationElement element)
        {
            if (element == null)
            {
                return false;
            }

            Interop.UIAutomation.tagPOINT point;
            if (UIAElementUtilities.GetElementPoint(element, out point))
            {
                InputWrapper.MoveMouse(point.x, point.y);
                return true;
            }

            return false;
        }
    }
}
