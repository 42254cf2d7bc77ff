using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using LocalizerDotNetAPI;

/// <summary>
/// Initializes WPF/.Net culture, language, and LocalizerDll paths.
/// </summary>
internal static class LocalizationInitializer
{
    public static string Language { get; private set; } = "enu";

    private static bool FrameworkLanguageMetadataInitialized;
    private static readonly object FrameworkLanguageMetadataLock = new object();

    private static readonly string[] DefaultPossibleProducts = { "JAWS", "ZoomText", "Fusion" };

    /// <summary>
    /// Initializes localization using current thread culture or environment defaults.
    /// </summary>
    public static void InitializeLocalization() => InitializeLocalization(cultureInfo: null);

    /// <summary>
    /// Initializes localization using the provided culture.
    /// </summary>
    /// <param name="cultureInfo">Culture to use.
    /// Falls back to current culture/environment when null or invariant.
    /// </param>
    /// <returns><c>true</c> when localization could be initialized.</returns>
    public static bool InitializeLocalization(CultureInfo cultureInfo) =>  InitializeLocalization(cultureInfo, DefaultPossibleProducts);

    /// <summary>
    /// Initializes localization using the provided culture and possible products.
    /// </summary>
    /// <param name="cultureInfo">Culture to use.
    /// Falls back to current culture/environment when null or invariant.
    /// </param>
    /// <returns><c>true</c> when localization could be initialized.</returns>
    public static bool InitializeLocalization(CultureInfo cultureInfo, string[] possibleProducts)
    {
        try
        {
            // Get the resolved culture and if we have a culture, set the Thread's culture.
            var resolvedCulture = ResolveCultureInfo(cultureInfo);
            if (resolvedCulture == null)
            {
                return false;
            }

            CultureInfo.CurrentCulture = resolvedCulture;
            CultureInfo.CurrentUICulture = resolvedCulture;

            lock (FrameworkLanguageMetadataLock)
            {
                if (!FrameworkLanguageMetadataInitialized)
                {
                    FrameworkElement.LanguageProperty.OverrideMetadata(
                        typeof(FrameworkElement),
                        new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(resolvedCulture.IetfLanguageTag)));
                    FrameworkLanguageMetadataInitialized = true;
                }
            }

            var languageFromCulture = GetLanguageFromCulture(resolvedCulture);
            if (!string.IsNullOrEmpty(languageFromCulture))
            {
                Language = languageFromCulture;
            }

            // setup the path for the LocalizerDotNetAPI.dll, which is where our Localizer dll's will be
            var localizerDllDirectory = GetLocalizerDllDirectory();
            Localizer.SetLocalizerDLLDirectory(localizerDllDirectory);

            string productRootDirectory = string.Empty;
            string localeDirectory = string.Empty;

            // call this method, which returns the product root folder and locale folder.
            Localizer.FindProductLocaleDirectory (out productRootDirectory, out localeDirectory, Language, possibleProducts);

            // if either of these 2 vars is empty, then no language files were found
            if (string.IsNullOrEmpty (localeDirectory) || string.IsNullOrEmpty (productRootDirectory))
                return false;

            // sets the default product and locale so that Localizer can find and load them
            Localizer.SetDefaultMessageDomain(localeDirectory, productRootDirectory);

            // sets our locale so that it will always be used, regardless of the locale used in the app that calls us
            Localizer.SetLocaleFromThreeLetterAbbrev(Language);

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the culture matching a 3 letter language code, first by Windows
    /// language name and then by ISO language name.
    /// </summary>
    public static CultureInfo? GetCultureInfoFromProductLanguage(string threeLetterCode, bool specificCultures = false)
    {
        if (specificCultures)
        {
            var temp = GetCultureInfoFromProductLanguage(threeLetterCode, CultureTypes.SpecificCultures);
            if (temp != null)
                return temp;
        }

        return GetCultureInfoFromProductLanguage(threeLetterCode, CultureTypes.AllCultures);
    }

    private static CultureInfo GetCultureInfoFromProductLanguage(string threeLetterCode, CultureTypes type)
    {
        CultureInfo[] allProductLanguages = CultureInfo.GetCultures(type);
        if (allProductLanguages.Length == 0)
        {
            return null;
        }

        var cultureMatch = allProductLanguages.FirstOrDefault(c => c.ThreeLetterWindowsLanguageName.Equals(threeLetterCode, StringComparison.OrdinalIgnoreCase));
        if (cultureMatch == null)
        {
            cultureMatch = allProductLanguages.FirstOrDefault(c => c.ThreeLetterISOLanguageName.Equals(threeLetterCode, StringComparison.OrdinalIgnoreCase));
        }

        return cultureMatch != null ? new CultureInfo(cultureMatch.Name) : null;
    }

    private static CultureInfo ResolveCultureInfo(CultureInfo cultureInfo)
    {
        // If the caller explicitly provides a real culture, respect it.
        if (cultureInfo != null && !cultureInfo.Equals(CultureInfo.InvariantCulture))
        {
            return cultureInfo;
        }

        // If the UI culture exists, use it.
        var currentUICulture = CultureInfo.CurrentUICulture;
        if (currentUICulture != null && !currentUICulture.Equals(CultureInfo.InvariantCulture))
        {
            return currentUICulture;
        }

        var currentCultureInfo = CultureInfo.CurrentCulture;
        if (currentCultureInfo != null && !currentCultureInfo.Equals(CultureInfo.InvariantCulture))
        {
            return currentCultureInfo;
        }

        // Fall back to US English.
        return CultureInfo.GetCultureInfo("en-US");
    }

  
    private static string GetLanguageFromCulture(CultureInfo cultureInfo)
    {
        if (cultureInfo == null || cultureInfo.Equals(CultureInfo.InvariantCulture))
        {
            return null;
        }

        var productLanguageCode = cultureInfo.ThreeLetterWindowsLanguageName;
        if (productLanguageCode.Equals("ZZZ", StringComparison.OrdinalIgnoreCase))
        {
            productLanguageCode = cultureInfo.ThreeLetterISOLanguageName;
        }

        if (string.IsNullOrEmpty(productLanguageCode))
        {
            return null;
        }

        var normalized = productLanguageCode.ToLowerInvariant();
        // Localizer resource folder is arb for Arabic while runtime thread culture uses ara.
        if (normalized == "ara")
        {
            normalized = "arb";
        }

        return normalized;
    }

    private static string GetLocalizerDllDirectory()
    {
        // Application base directory with trailing separator trimmed.
        return Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
    }
}
