/*
 * Points the localizer at the application's base directory and resolves a message directory and
 * domain for a language code. If either comes back empty, it falls back to the base directory or a
 * fixed domain. It then sets the locale and aligns the process culture and WPF's default language
 * with it. Any exception is logged and swallowed, leaving whatever state was reached.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Markup;

using SyraRex;

using LocalizerDotNetAPI;

namespace NotificationViewer.Localization
{
    class PoLocalizer
    {
        public void InitializeAssembly(string language)
        {
            try
            {
                string JAWSDir = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);

                Localizer.SetLocalizerDLLDirectory(JAWSDir);
                Localizer.FindProductLocaleDirectory(out string messageDirectory, out string domain, language, ["JAWS"]);

                if (string.IsNullOrEmpty(messageDirectory))
                {
                    messageDirectory = JAWSDir ?? string.Empty;
                }

                if (string.IsNullOrEmpty(domain))
                {
                    domain = "JAWS";
                }

                Localizer.SetDefaultMessageDomain(domain, messageDirectory);
                Localizer.SetLocaleFromThreeLetterAbbrev(language);

                SetUICulture(language);
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Error initializing Localization: {0}", e);
            }
        }

        void SetUICulture(string language)
        {
            CultureInfo currentCulture  = CultureInfo.CurrentCulture;
            // Throws for a code shorter than two characters, which the caller's catch logs. For
            // example, "enu" becomes "en".
            string      abbrev          = language[..2];

            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                
                // Compares against the first two letters of each neutral culture's Windows name,
                // for example ENU to EN. The first match wins.
                if (string.Equals(abbrev, culture.ThreeLetterWindowsLanguageName[..2], StringComparison.OrdinalIgnoreCase))
                {
                    // Switches only when the language differs, so a regional culture such as en-US
                    // is kept rather than replaced by neutral en.
                    if (!string.Equals(culture.TwoLetterISOLanguageName, currentCulture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
                    {
                        CultureInfo.CurrentCulture = culture;
                        CultureInfo.CurrentUICulture = culture;
                    }
                    break;
                }
            }

            // Apply the new culture globally if necessary
            // We always apply this because it doesn't hurt
            FrameworkElement.LanguageProperty.OverrideMetadata(  
                typeof(FrameworkElement), 
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }
    }
}
