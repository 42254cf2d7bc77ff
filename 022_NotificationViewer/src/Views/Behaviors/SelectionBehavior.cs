/*
 * Defines an attached boolean property that, once set to true on a TextBox, selects all its text
 * after the containing window's content first renders, so any initial value appears highlighted.
 */
using System.Windows;
using System.Windows.Controls;

namespace NotificationViewer.Views.Behaviors
{
    internal static class SelectionBehavior
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.RegisterAttached(
                "IsSelected", typeof(bool), typeof(SelectionBehavior),
                new PropertyMetadata(false, OnIsSelected));

        public static bool GetIsSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectedProperty);
        }

        public static void SetIsSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectedProperty, value);
        }

        public static void OnIsSelected(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting false later does not clear the selection, and a TextBox that is not yet
            // inside a window gets no handler.
            if (d is TextBox control && (bool)e.NewValue)
            {
                Window? w = Window.GetWindow(control);
                w?.ContentRendered += (_, _) =>
                {
                    control.SelectAll();
                };
            }
        }
    }
}
