/*
 * Converts an app name for display, replacing the exact name Global with its localized label and
 * passing other names through unchanged; non-string values, including null, become an empty
 * string. The conversion is one way, so ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using NotificationViewer.Localization;

namespace NotificationViewer.Views.Converters
{
    internal class AppNameToFriendlyAppNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string appName)
            {
                return appName == "Global" ? LocalizedStrings.GlobalRuleAppName : appName;
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Converting from friendly AppName to AppName is unsupported.");
        }
    }
}
