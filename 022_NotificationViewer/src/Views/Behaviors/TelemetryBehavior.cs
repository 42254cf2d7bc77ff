/*
 * Attaches navigation telemetry to buttons and menu items. Setting a non-null tracking name
 * subscribes the control's Click to a shared handler, which reports a Navigation data point
 * through the static TelemetryService. Each report carries the tracking name, the control's type
 * name, whether the most recent input came from keyboard or mouse, and the name of the enclosing
 * window. While TelemetryService is null, clicks are ignored.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using NotificationViewer.Services;

namespace NotificationViewer.Views.Behaviors
{
    internal class TelemetryBehavior
    {
        public static readonly DependencyProperty NavigationTrackingNameProperty =
        DependencyProperty.RegisterAttached(
            "NavigationTrackingName", typeof(string), typeof(TelemetryBehavior),
            new PropertyMetadata(defaultValue: null, propertyChangedCallback: OnNavigationTrackingNameChanged));

        /// <summary>
        /// Shared by every tracked control; the null-forgiving initializer leaves it null until
        /// assigned, which TrackNavigation checks before reporting.
        /// </summary>
        public static ITelemetry TelemetryService { get; set; } = null!;

        public static string GetNavigationTrackingName(DependencyObject obj)
        {
            return obj != null ? (string)obj.GetValue(NavigationTrackingNameProperty) : string.Empty;
        }

        public static void SetNavigationTrackingName(DependencyObject obj, string value)
        {
            obj.SetValue(NavigationTrackingNameProperty, value);
        }

        private static void OnNavigationTrackingNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) { return; }

            if (d is Button button)
            {
                // Each change to a non-null name adds another subscription, so renaming the same
                // control makes each click report once per subscription.
                button.Click += TrackNavigation;
            }
            else if (d is MenuItem menuItem)
            {
                menuItem.Click += TrackNavigation;
            }
        }

        private static void TrackNavigation(object sender, RoutedEventArgs e)
        {
            if (TelemetryService == null) { return; }

            string target = GetNavigationTrackingName(sender as DependencyObject);
            if (string.IsNullOrEmpty(target)) { return; }

            Window? window = VisualTreeInspector.FindAncestor<Window>(sender as DependencyObject);
            // Items of a ContextMenu sit in a popup tree with no Window ancestor, so the window is
            // searched from the element the menu was opened on.
            if (window == null && sender is MenuItem menuItem
                && menuItem.Parent is ContextMenu cm
                && cm.PlacementTarget is not null)
            {
                window = VisualTreeInspector.FindAncestor<Window>(cm.PlacementTarget);
            }
            string windowName = window?.Name ?? string.Empty;
            string controlType = sender.GetType().Name;
            // A stylus, or no recorded device, reports unknown.
            string input = InputManager.Current?.MostRecentInputDevice switch
            {
                KeyboardDevice => "keyboard",
                MouseDevice => "mouse",
                _ => "unknown"
            };

            TelemetryService.Submit(
                TelemetryDataPointName.Navigation, new List<(string, string)>
                {
                    ("Target", target),
                    ("ControlType", controlType),
                    ("InteractionType", input),
                    ("Window", windowName),
                });
        }
    }
}
