using System.Windows;

namespace GateManagerManaged
{
    /// <summary>
    /// Base of the Gate Manager windows: lays the window out in the reading direction of the product's locale.
    /// </summary>
    public class GateManagerWindowBase : Window
    {
        public GateManagerWindowBase(GateManagerConfig gateManagerConfig)
        {
            if (gateManagerConfig?.Locale?.TextInfo.IsRightToLeft == true)
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
        }
    }
}
