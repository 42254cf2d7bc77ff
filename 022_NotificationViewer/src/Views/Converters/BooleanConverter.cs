/*
 * Maps a bool to one of two values of type T that subclasses fix through the primary constructor.
 * Anything but true, including null or a non-bool, converts to False; ConvertBack returns true
 * only for a value equal to True.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using System.Windows.Data;

namespace NotificationViewer.Views.Converters
{
    public class BooleanConverter<T>(T trueValue, T falseValue) : IValueConverter
    {
        public T True { get; set; } = trueValue;
        public T False { get; set; } = falseValue;

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? True : False;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T t && EqualityComparer<T>.Default.Equals(t, True);
        }
    }
}
