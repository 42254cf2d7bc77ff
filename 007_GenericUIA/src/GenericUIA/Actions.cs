using Interop.Ace;
using Interop.UIAutomation;
using UIAExtensions;

namespace GenericUIA
{
    /// <summary>
    /// Actions on the element at the cursor (IAceActions). It sits on ElementEventCallbacksSetup so that every
    /// cursor can register the element-change callbacks that mark its own navigator's cache dirty.
    /// </summary>
    public class Actions : ElementEventCallbacksSetup, IAceActions
    {
        public Actions(IUIAutomationElement element) : base(element)
        {
        }

        public void Click()
        {
            m_elementNavigator.Element?.Click();
        }

        public void RightClick()
        {
            m_elementNavigator.Element?.RightClick();
        }
    }
}
