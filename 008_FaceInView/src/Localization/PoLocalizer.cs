/*
 * Sets up message localization and the WPF UI culture from a three-letter language abbreviation.
 * InitializeAssembly points the localizer library at the application directory and looks up a
 * product locale directory and domain, falling back to that directory and "JAWS". It then sets the
 * default domain and locale before SetUICulture runs. Any exception is logged, not rethrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace FaceInView.Localization;

internal class PoLocalizer
{
    public void InitializeAssembly(string language)
    {
        try
        {
            string assemblyDirectory = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
            LocalizerDotNetAPI.Localizer.SetLocalizerDLLDirectory(assemblyDirectory);
            LocalizerDotNetAPI.Localizer.FindProductLocaleDirectory(out string productLocaleDirectory,
                out string productLocaleDomain, language, new[] { "JAWS" });
            if (string.IsNullOrEmpty(productLocaleDirectory))
            {
                productLocaleDirectory = assemblyDirectory;
            }

            if (string.IsNullOrEmpty(productLocaleDomain))
            {
                productLocaleDomain = "JAWS";
            }

            LocalizerDotNetAPI.Localizer.SetDefaultMessageDomain(productLocaleDomain, productLocaleDirectory);
            LocalizerDotNetAPI.Localizer.SetLocaleFromThreeLetterAbbrev(language);
            SetUICulture(language);
        }
        catch (Exception ex)
        {
            SyraRex.Logging.FSLogError(Logger.General, "Error initializing Localization: {0}", ex);
        }
    }

    private void SetUICulture(string language)
    {
        var cultureToSet = CultureInfo.CurrentCulture;
        // Matches on the first two letters against each neutral culture's Windows three-letter
        // name; input shorter than two characters throws, and the caller logs it.
        string twoLetterLanguageCode = language[..2];
        foreach (var culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
        {
            if (string.Equals(twoLetterLanguageCode, culture.ThreeLetterWindowsLanguageName[..2],
                StringComparison.OrdinalIgnoreCase))
            {
                // A match that is already the current language leaves the culture untouched;
                // otherwise the first match becomes current and UI culture.
                if (string.Equals(culture.TwoLetterISOLanguageName,
                    cultureToSet.TwoLetterISOLanguageName,
                    StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = culture;
                break;
            }
        }

        // Makes the resulting culture's IETF tag the default Language for every FrameworkElement.
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(
                System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
    }
}
