/*
 * Cursor tagged Ace_CursorJawsUIA, a tag that makes Position.UpdatePositionInfo set a caret range
 * and move the mouse. Next and prior page map to the document end and beginning.
 */
using Interop.Ace;
using Interop.UIAutomation;

namespace GenericUIA;

public class JAWSCursor : Cursor, IAceCursor, IAcePosition
{
    public JAWSCursor(IUIAutomationElement element) : base(element)
    {
        this.CursorType = Ace_CursorTypes.Ace_CursorJawsUIA;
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
