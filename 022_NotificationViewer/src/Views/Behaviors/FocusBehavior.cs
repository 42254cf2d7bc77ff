/*
 * Defines an attached boolean property that, once set to true on a framework element, waits for
 * its window's ContentRendered event and then moves keyboard focus to that element. A non-empty
 * ListBox instead gets focus on the item container at its current selection.
 */
using System.Windows;
using System.Windows.Controls;

namespace NotificationViewer.Views.Behaviors
{
    internal static class FocusBehavior
    {
        public static readonly DependencyProperty IsFirstFocusProperty =
            DependencyProperty.RegisterAttached(
                "IsFirstFocus", typeof(bool), typeof(FocusBehavior),
                new PropertyMetadata(false, OnIsFirstFocusChanged));

        public static bool GetIsFirstFocus(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFirstFocusProperty);
        }

        public static void SetIsFirstFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFirstFocusProperty, value);
        }

        private static void OnIsFirstFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement control && (bool)e.NewValue)
            {
                Window? w = Window.GetWindow(control);
                w?.ContentRendered += (_, _) =>
                {
                    if (control is ListBox lb && lb.Items.Count > 0)
                    {
                        // A SelectedIndex of -1 (nothing selected) becomes 0, while 3 stays 3; if
                        // that item has no generated container, the cast yields null and nothing
                        // gets focus.
                        int selectedIndex = lb.SelectedIndex > 0 ? lb.SelectedIndex : 0;
                        (lb.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListBoxItem)?.Focus();
                    }
                    else
                    {
                        control.Focus();
                    }
                };
            }
        }
    }
}
