/*
 * Declares checking and clearing an interim focus change, and repositioning to an element.
 */
using Interop.UIAutomation;

namespace GenericUIA
{
    public interface IAceTabOrderNavigableArea
    {
        bool IsInterimFocusChange();

        void ClearInterimFocusChange();

        void UpdatePosition(IUIAutomationElement element);
    }
}
