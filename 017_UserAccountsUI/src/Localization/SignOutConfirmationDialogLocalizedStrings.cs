/*
 * Builds every text shown by the sign-out confirmation dialog, plus its width, from localized
 * resources looked up by dotted key with an English fallback. Initialize must run before the
 * properties are read; until then each one is an empty string. The title and the first three
 * message lines are format strings into which the product name goes at {0}. The fourth line and
 * the three button captions are used as looked up. The only choice made is which fallback the
 * first line uses, depending on whether Cloud Sync is available.
 */
using UserAccountsUI;

namespace UserAccountsUI.Localization
{
    public class SignOutConfirmationDialogLocalizedStrings
    {
        public string Title { get; private set; } = string.Empty;

        public string MessageLine1 { get; private set; } = string.Empty;

        public string MessageLine2 { get; private set; } = string.Empty;

        public string MessageLine3 { get; private set; } = string.Empty;

        public string MessageLine4 { get; private set; } = string.Empty;

        public string KeepMeSignedInButtonText { get; private set; } = string.Empty;

        public string SignOutButtonText { get; private set; } = string.Empty;

        public string SignOutAndExitButtonText { get; private set; } = string.Empty;

        /// <summary>
        /// Unlike the feature-unavailable dialog, the width is kept as the raw localized string and
        /// is never parsed here.
        /// </summary>
        public string DialogWidth { get; private set; } = string.Empty;

        /// <summary>
        /// Initializes localized strings with dynamic substitution of product name.
        /// </summary>
        public void Initialize(string product, bool cloudSyncFeatureAvailable)
        {
            // Compose localized strings
            
            string titleFormat = GetTitleFormat();
            // The product name fills {0}, so a product of "Editor" turns the fallback into "Editor
            // - Sign Out Confirmation".
            Title = string.Format(titleFormat, product);

            // The flag only changes the first line; lines two to four and the buttons are the same
            // in both cases.
            string messageLine1Format = GetMessageLine1Format(cloudSyncFeatureAvailable);
            MessageLine1 = string.Format(messageLine1Format, product);

            string messageLine2Format = GetMessageLine2Format();
            MessageLine2 = string.Format(messageLine2Format, product);

            string messageLine3Format = GetMessageLine3Format();
            MessageLine3 = string.Format(messageLine3Format, product);

            // The fourth line and the button captions contain no placeholder, so they skip
            // string.Format.
            MessageLine4 = GetMessageLine4();
            KeepMeSignedInButtonText = GetKeepMeSignedInButtonText();
            SignOutButtonText = GetSignOutButtonText();
            SignOutAndExitButtonText = GetSignOutAndExitButtonText();
            DialogWidth = GetDialogWidth();
        }

        private static string GetTitleFormat() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.Title",
                "{0} - Sign Out Confirmation");

        private static string GetMessageLine1Format(bool cloudSyncFeatureAvailable)
        {
            // Both branches look up the same key, MessageLine1Format, and differ only in the
            // fallback text passed.
            if (cloudSyncFeatureAvailable)
            {
                return LocalizerDotNetAPI.Localizer.Localize(
                    "UserAccountsUI.SignOutConfirmationDialog.MessageLine1Format",
                    "A Draviza Portal account is required to run {0} and access account features like Cloud Sync.");
            }

            return LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.MessageLine1Format",
                "A Draviza Portal account is required to run {0}.");
        }

        private static string GetMessageLine2Format() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.MessageLine2Format",
                "If you need to switch accounts, please do so before shutting down {0}.");

        private static string GetMessageLine3Format() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.MessageLine3Format",
                "Signing out means you will be asked to sign in again the next time {0} starts.");

        private static string GetMessageLine4() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.MessageLine4",
                "What would you like to do?");

        /// <summary>
        /// The underscore before a letter in these captions marks the access key when the text is
        /// used as WPF button content; "Sign Out And _Exit" puts it on E.
        /// </summary>
        private static string GetKeepMeSignedInButtonText() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.KeepMeSignedInButtonText",
                "_Keep Me Signed In");

        private static string GetSignOutButtonText() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.SignOutButtonText",
                "_Sign Out");

        private static string GetSignOutAndExitButtonText() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.SignOutAndExitButtonText",
                "Sign Out And _Exit");

        /// <summary>
        /// Returns a string such as "350"; any conversion to a number is left to the caller.
        /// </summary>
        private static string GetDialogWidth() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignOutConfirmationDialog.DialogWidth",
                "350");
    }
}
