/*
 * Supplies the title, message, OK-button caption and width for the dialog shown after the user has
 * been signed out, each looked up by dotted key with an English fallback. Initialize must be
 * called with the product name before the properties are read, since they start as empty strings.
 * The title and message are format strings that receive the product name at {0}.
 */
using UserAccountsUI;

namespace UserAccountsUI.Localization
{
    public class SignedOutDialogLocalizedStrings
    {
        public string Title { get; private set; } = string.Empty;

        public string Message { get; private set; } = string.Empty;

        public string OkButtonText { get; private set; } = string.Empty;

        public string DialogWidth { get; private set; } = string.Empty;

        /// <summary>
        /// Initializes localized strings with dynamic substitution of product name.
        /// </summary>
        public void Initialize(string product)
        {
            // Each format gets the same product value, so "Editor" yields the message "You have
            // been signed out. Please sign in again to continue using Editor."
            string titleFormat = GetTitleFormat();
            Title = string.Format(titleFormat, product);

            string messageFormat = GetMessageFormat();
            Message = string.Format(messageFormat, product);

            OkButtonText = GetOkButtonText();
            DialogWidth = GetDialogWidth();
        }

        /// <summary>
        /// The fallback title is the same text the sign-out confirmation dialog uses, but it sits
        /// under this dialog's own key, so the two can be translated separately.
        /// </summary>
        private static string GetTitleFormat() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignedOutDialog.Title",
                "{0} - Sign Out Confirmation");

        private static string GetMessageFormat() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignedOutDialog.MessageFormat",
                "You have been signed out. Please sign in again to continue using {0}.");

        private static string GetOkButtonText() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignedOutDialog.OkButtonText",
                "OK");

        /// <summary>
        /// Kept as a string, like the confirmation dialog's width.
        /// </summary>
        private static string GetDialogWidth() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.SignedOutDialog.DialogWidth",
                "350");
    }
}
