/*
 * Defines an attached boolean property that switches a window to right-to-left layout when it is
 * set to true under a right-to-left UI culture.
 */
using System.Globalization;
using System.Windows;

namespace NotificationViewer.Views.Behaviors
{
    internal static class WindowBehavior
    {
        public static readonly DependencyProperty FlowDirectionFollowsCultureProperty =
            DependencyProperty.RegisterAttached(
                "FlowDirectionFollowsCulture", typeof(bool), typeof(WindowBehavior),
                new PropertyMetadata(false, OnFlowDirectionFollowsCultureChanged));

        public static bool GetFlowDirectionFollowsCulture(DependencyObject obj)
        {
            return (bool)obj.GetValue(FlowDirectionFollowsCultureProperty);
        }

        public static void SetFlowDirectionFollowsCulture(DependencyObject obj, bool value)
        {
            obj.SetValue(FlowDirectionFollowsCultureProperty, value);
        }

        private static void OnFlowDirectionFollowsCultureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The culture is checked only when the value becomes true; a left-to-right culture, or
            // setting false later, leaves FlowDirection as it was.
            if (d is Window w && (bool)e.NewValue && CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                w.FlowDirection = FlowDirection.RightToLeft;
            }
        }
    }
}
