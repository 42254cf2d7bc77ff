/*
 * Code-behind of a dialog that asks for a rule name and talks to its view model through a
 * messenger. Message handlers are registered, and the view model marked active, each time the
 * window is activated; both are undone when it is deactivated, so messages arriving while another
 * window is active go unhandled here. A duplicate-name or empty-name message shows an error box
 * and returns focus to the name box, while a success message closes the dialog with a true result,
 * after which ChosenRuleName still reads the name from the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CommunityToolkit.Mvvm.Messaging;

using SyraRex;

using NotificationViewer.Localization;
using NotificationViewer.ViewModels;
using NotificationViewer.ViewModels.Messages;

namespace NotificationViewer.Views
{
    public partial class NameYourRuleWindow : Window
    {
        public NameYourRuleWindow(NameYourRuleViewModel viewModel, IMessenger messenger)
        {
            ArgumentNullException.ThrowIfNull(messenger);
            InitializeComponent();
            m_messenger = messenger;
            DataContext = viewModel;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Using this window as the recipient lets UnregisterAll in OnDeactivated drop all
            // three handlers in one call.
            m_messenger.Register<RuleWithDuplicateNameAlreadyExistsMessage>(this, (_, msg) => Receive(msg));
            m_messenger.Register<RuleNameIsEmptyMessage>(this, (_, msg) => Receive(msg));
            m_messenger.Register<RuleNamedSucessfullyMessage>(this, (_, msg) => Receive(msg));
            ViewModel.IsActive = true;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            m_messenger.UnregisterAll(this);
            ViewModel.IsActive = false;
        }

        private NameYourRuleViewModel ViewModel => DataContext as NameYourRuleViewModel ?? throw new InvalidOperationException("DataContext is not a NameYourRuleViewModel.");

        public string ChosenRuleName => ViewModel.Name;

        private void Receive(RuleWithDuplicateNameAlreadyExistsMessage msg)
        {
            Logging.FSLog(Logger.General, "Rule with duplicate name already exists.");
            MessageBox.Show(msg.Message, LocalizedStrings.RuleWithDuplicateNameAlreadyExistsErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            RuleNameTextBox.Focus();
        }

        private void Receive(RuleNameIsEmptyMessage msg)
        {
            Logging.FSLog(Logger.General, "Rule name is Empty.");
            MessageBox.Show(msg.Message, LocalizedStrings.RuleNameIsEmptyErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            RuleNameTextBox.Focus();
        }

        private void Receive(RuleNamedSucessfullyMessage _)
        {
            DialogResult = true;
            Close();
        }

        private readonly IMessenger m_messenger;
    }
}
