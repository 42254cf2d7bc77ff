/*
 * Shows true as the localized enabled string and anything else as the localized disabled string.
 */
using System.Windows.Data;

using NotificationViewer.Localization;

namespace NotificationViewer.Views.Converters
{
    [ValueConversion(typeof(bool), typeof(string))]
    public sealed class BooleanToEnabledConverter() : BooleanConverter<string>(LocalizedStrings.EnabledStateString, LocalizedStrings.DisabledStateString)
    {
    }
}
