/*
 * Exposes user-facing messages as static properties. Each property passes its English text to
 * LocalizerDotNetAPI.Localizer.Localize on every read, so nothing is cached and the returned text
 * is whatever the localizer yields at that moment. ResultsBuilder reads the server error, upgrade
 * and additional-info labels from here.
 */
namespace ImageRecognition
{
    public static class LocalizedStrings
    {
        public static string FileFormatNotSupported
        {
            get { return LocalizerDotNetAPI.Localizer.Localize("File format not supported"); }
        }
        public static string UnexpectedErrorOccurred
        {
            get { return LocalizerDotNetAPI.Localizer.Localize("An unexpected error has occurred."); }
        }
        public static string ServiceUnavailable
        {
            get { return LocalizerDotNetAPI.Localizer.Localize("The service is unavailable at this time.  Please try again later."); }
        }
        public static string ServerError
        {
            get { return LocalizerDotNetAPI.Localizer.Localize("The server returned an unexpected error."); }
        }
        public static string UpgradeRequired
        {
            get { return LocalizerDotNetAPI.Localizer.Localize("The Picture Smart feature is not available for this version of your software. Please upgrade to a later version."); }
        }
        public static string ImageTooSmallWarning
        {
            get { return LocalizerDotNetAPI.Localizer.Localize("This image is very small, so descriptions may be less accurate."); }
        }

        /// <summary>
        /// ResultsBuilder chooses between this label and the next one, depending on whether the
        /// additional info starts with its important marker.
        /// </summary>
        public static string AdditionalInfoDefaultLabel
        {
            get { return LocalizerDotNetAPI.Localizer.Localize("Problems analyzing image"); }
        }

        public static string AdditionalInfoImportantLabel
        {
            get { return LocalizerDotNetAPI.Localizer.Localize("Important Notice"); }
        }
    }
}
