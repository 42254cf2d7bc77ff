/*
 * Wraps a UI Automation element as an Ace cursor, reusing Collections and setting its type to
 * virtual.
 */
using Interop.Ace;
using Interop.UIAutomation;
using UIAExtensions;
using static UIAExtensions.UIAExtensions;

namespace GenericUIA
{
    public class VirtualCursor : Collections, IAceCursor
    {
        public VirtualCursor(IUIAutomationElement element) : base(element)
        {
            CursorType = Ace_CursorTypes.Ace_CursorVirtualUIA;
        }
    }
}
