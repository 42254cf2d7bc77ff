/*
 * Asks the user to confirm sign-out and records the choice in UserAction: keep signed in, sign
 * out, or sign out and exit. Strings are localized from the product name and language before the
 * XAML is built. An optional-account mode rewrites the message and hides the exit option.
 */
using System.Windows;
using System.Windows.Controls;
using Interop;
using LocalizerDotNetAPI;
using UserAccountsUI.Localization;

namespace UserAccountsUI
{
    public partial class SignOutConfirmationDialog : CustomWindow
    {
        public UserAccountsUI.Localization.SignOutConfirmationDialogLocalizedStrings LocalizedStrings { get; set; } = new UserAccountsUI.Localization.SignOutConfirmationDialogLocalizedStrings();

        public SignOutConfirmationAction UserAction { get; private set; }

        public SignOutConfirmationDialog(string productName, string productLanguageTLA, bool cloudSyncFeatureAvailable, bool optionalAccount) : base(false)
        {
            // Localization and strings are prepared before InitializeComponent; the message edits
            // and UpdateComponents run after it because they touch named elements it creates.
            InitializeLocalization(productLanguageTLA);
            InitializeLocalizedStrings(productName, cloudSyncFeatureAvailable);
            InitializeComponent();

            if (optionalAccount)
                ShowOptionalAccountMessage(productName);

            UpdateComponents();

            // Width comes from a localized string parsed with the current culture; a non-numeric
            // value throws and the dialog is not created.
            Width = double.Parse(LocalizedStrings.DialogWidth);
            Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
            Loaded += new RoutedEventHandler(OnLoaded);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once the dialog is loaded, so the padding is sized for both button labels on
            // one row.
            UIHelper.ResizeButtonPaddingToFitOnSameRow(ref _keepMeSignedInButton, ref _signOutButton);
        }

        private void KeepMeSignedIn_Click(object sender, RoutedEventArgs e)
        {
            UserAction = SignOutConfirmationAction.KeepMeSignedIn;
            Close();
        }

        private void SignOut_Click(object sender, RoutedEventArgs e)
        {
            UserAction = SignOutConfirmationAction.SignOut;
            Close();
        }

        private void SignOutAndExit_Click(object sender, RoutedEventArgs e)
        {
            UserAction = SignOutConfirmationAction.SignOutAndExit;
            Close();
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If no button set a choice and UserAction is still Unknown, the result becomes
            // NoAction.
            if (UserAction == SignOutConfirmationAction.Unknown)
                UserAction = SignOutConfirmationAction.NoAction;
        }

        private void InitializeLocalizedStrings(string productName, bool cloudSyncFeatureAvailable)
        {
            LocalizedStrings.Initialize(productName, cloudSyncFeatureAvailable);
        }

        private void ShowOptionalAccountMessage(string productName)
        {
            // Replaces the first line with a message that the product stays available after
            // sign-out.
            _messageLine1.Text = string.Format(LocalizerDotNetAPI.Localizer.Localize("If you choose to sign out, {0} will still be available. You must remain signed in to continue using AI and cloud-based services."), productName);

            // Takes the inline after line two, removes the one after it, then it, then line two;
            // each NextInline is read before anything is removed.
            var inline = _messageLine2.NextInline;
            _message.Inlines.Remove(inline.NextInline);
            _message.Inlines.Remove(inline);
            _message.Inlines.Remove(_messageLine2);

            // The exit option is hidden in this mode.
            _signOutAndExitButton.Visibility = Visibility.Collapsed;
        }
    }
}
