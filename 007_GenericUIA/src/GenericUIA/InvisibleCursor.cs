/*
 * Cursor tagged Ace_CursorInvisibleUIA. Its page moves do not step by page: next page jumps to the
 * end of the document and prior page to its beginning.
 */
using Interop.Ace;
using Interop.UIAutomation;

namespace GenericUIA
{
    public class InvisibleCursor : Cursor, IAceCursor, IAcePosition
    {
        public InvisibleCursor(IUIAutomationElement element) : base(element)
        {
            this.CursorType = Ace_CursorTypes.Ace_CursorInvisibleUIA;
        }

        public bool MoveToNextPage()
        {
            return MoveToEndOfDocument();
        }

        public bool MoveToPriorPage()
        {
            return MoveToBeginningOfDocument();
        }
    }
}
