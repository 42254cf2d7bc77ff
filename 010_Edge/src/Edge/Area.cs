using System;
using Interop.Ace;
using Interop.UIAutomation;
using UIAExtensions;

namespace Edge
{
    /// <summary>
    /// The root of the Edge provider: the host creates one area for the document that holds 'element'
    /// (an Edge web page or PDF document, or an element inside it) and asks it for its cursors.
    /// </summary>
    public class Area : IAceArea
    {
        private readonly IUIAutomationElement m_element;
        private readonly IUIAutomationTextPattern m_textPattern;
        private Cursor? m_browseCursor;

        public Area(IUIAutomationElement element)
        {
            if (element == null)
            {
                throw new Exception("Area expected 'element' not to be null");
            }

            m_element = element;
            m_textPattern = element.FindTextPatternOrThrow();
        }

        public IAceCursor BrowseCursor
        {
            get
            {
                return m_browseCursor ??= new Cursor(GetCaretRange(), m_textPattern);
            }
        }

        public IAcePosition CaretPosition
        {
            get
            {
                return new Position(GetCaretRange(), m_textPattern);
            }
        }

        public Ace_Providers ProviderID
        {
            get
            {
                return Ace_Providers.Ace_ProviderEdge;
            }
        }

        // Edge has one kind of cursor over the whole document: the type and restriction do not change it.
        public Ace_CursorTypes CursorType
        {
            set
            {
            }
        }

        public Ace_RestrictionTypes CursorRestriction
        {
            set
            {
            }
        }

        // The caret: the first selected range of the document, else the start of the element.
        private IUIAutomationTextRange3 GetCaretRange()
        {
            IUIAutomationTextRangeArray? selection = m_textPattern.GetSelection();
            if (selection != null && selection.Length > 0 && selection.GetElement(0) is IUIAutomationTextRange3 selectedRange)
            {
                return selectedRange;
            }

            IUIAutomationTextRange3 range = m_textPattern.RangeFromChildOrThrow(m_element);
            range.MoveEndToStart();
            return range;
        }
    }
}
