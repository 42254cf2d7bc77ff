/*
 * Forwards lookups to LocalizerDotNetAPI.Localizer and hands the message back unchanged in design
 * mode. Design mode is checked against a private static DependencyObject, because these static
 * methods have no element of their own to ask.
 */
using System.ComponentModel;
using System.Windows;

namespace GetVoices.Localization
{
    class Localizer
    {
        private static DependencyObject designTester = new DependencyObject();

        private static bool DesignMode => DesignerProperties.GetIsInDesignMode(designTester);

        public static string Localize(string message)
        {
            if (!DesignMode)
            {
                return LocalizerDotNetAPI.Localizer.Localize(message);
            }

            return message;
        }

        public static string Localize(string context, string message)
        {
            if (!DesignMode)
            {
                return LocalizerDotNetAPI.Localizer.Localize(context, message);
            }

            return message;
        }
    }
}
