using System;
using System.Globalization;
using System.Windows.Data;

using NotificationViewer.Localization;

namespace NotificationViewer.Views.Converters
{
    /// <summary>
    /// Converts a DateTime to a string. From today on only the time is returned; for yesterday the time with a
    /// yesterday suffix; otherwise the time with the month and day.
    /// </summary>
    internal class DateTimeToFriendlyTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                string timeFormat = LocalizedStrings.FriendlyTimeFormat;
                string yesterdayTimeSuffix = LocalizedStrings.YesterdayTimeSuffix;

                string friendlyTime = date.ToString("t");
                DateTime yesterday = DateTime.Today.AddDays(-1);
                return date.Date > yesterday ? friendlyTime : date.Date == yesterday ? string.Format(timeFormat, friendlyTime, yesterdayTimeSuffix) : string.Format(timeFormat, friendlyTime, date.ToString("M"));
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Converting from friendly time to DateTime is unsupported.");
        }
    }
}
