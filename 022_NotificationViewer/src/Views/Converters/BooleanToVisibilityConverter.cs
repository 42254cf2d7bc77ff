/*
 * Shows true as Visible and anything else as Collapsed, so hidden elements take no layout space.
 */
using System.Windows;
using System.Windows.Data;

namespace NotificationViewer.Views.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class BooleanToVisibilityConverter() : BooleanConverter<Visibility>(Visibility.Visible, Visibility.Collapsed)
    {
    }
}
