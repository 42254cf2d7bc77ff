/*
 * Builds the title, message, close-button text and width for a dialog shown when a feature cannot
 * be used, looking each value up through LocalizerDotNetAPI.Localizer.Localize. Callers call
 * Initialize once with the product name and a reason, then read the properties, which hold empty
 * strings and a width of 350 until then. The reason picks one of two message formats, and the
 * product name is substituted into the chosen one.
 */
using UserAccountsUI;

namespace UserAccountsUI.Localization
{
    public class FeatureUnavailableDialogLocalizedStrings
    {
        public string Title { get; private set; } = string.Empty;

        public string MessageText { get; private set; } = string.Empty;

        public string CloseButtonText { get; private set; } = string.Empty;

        public int Width { get; private set; } = 350;

        /// <summary>
        /// Initializes localized strings with dynamic substitution of product name.
        /// </summary>
        public void Initialize(string product, Interop.FeatureUnavailableReason reason)
        {
            Title = GetTitle();
            MessageText = GetMessageText(product, reason);
            CloseButtonText = GetCloseButtonText();
            Width = GetWidth();
        }

        private string GetMessageText(string product, Interop.FeatureUnavailableReason reason)
        {
            // The AiRestricted text has no {0}, so string.Format returns it unchanged and the
            // product name is ignored; the other text gets the name at {0}. Literal braces in a
            // translated format must be doubled, or string.Format throws FormatException.
            string format = GetMessageTextFormat(reason);
            return string.Format(format, product);
        }

        /// <summary>
        /// The title and both messages pass only the English text to Localize, while the close
        /// button and width pass a dotted key plus a fallback.
        /// </summary>
        private string GetTitle() =>
            LocalizerDotNetAPI.Localizer.Localize("Action Required: Feature Currently Unavailable");

        private string GetMessageTextFormat(Interop.FeatureUnavailableReason reason)
        {
            // Only AiRestricted gets its own text; every other reason value falls through to the
            // sign-in message.
            if (reason == Interop.FeatureUnavailableReason.AiRestricted)
            {
                return LocalizerDotNetAPI.Localizer.Localize("This AI feature is not available for your account.\n\nIf you believe this is incorrect, please contact Draviza Technical Support at (727) 803-8600 for assistance.");
            }

            return LocalizerDotNetAPI.Localizer.Localize("This feature is currently unavailable for users without an account. To access this feature, please sign in or create a Draviza account.\n\nIf you already have an account, you can open the {0} Help menu, select “License and Account,” and then choose “Sign In.”\n\nIf you don’t have an account yet, you can create one at the following link: portal.draviza.com.\n\nIf you have any questions about creating an account, please contact Draviza Technical Support at (727) 803-8600 for assistance.");
        }

        private string GetCloseButtonText() =>
            LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.FeatureUnavailableDialog.CloseButtonText",
                "Close");

        private int GetWidth()
        {
            // int.Parse throws FormatException unless the localized value is a plain integer, so
            // the DialogWidth entry must stay numeric; the fallback "350" matches the property's
            // initial value.
            return int.Parse(LocalizerDotNetAPI.Localizer.Localize(
                "UserAccountsUI.FeatureUnavailableDialog.DialogWidth",
                "350"));
        }
    }
}
