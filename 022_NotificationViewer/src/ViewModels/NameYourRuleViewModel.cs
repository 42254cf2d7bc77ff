using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using NotificationViewer.Localization;
using NotificationViewer.Services;
using NotificationViewer.ViewModels.Messages;
using System.Windows.Input;

namespace NotificationViewer.ViewModels
{
    /// <summary>
    /// Provides view model functionality for naming a rule.
    /// </summary>
    public class NameYourRuleViewModel : ObservableRecipient
    {
        /// <summary>Provides rule data services.</summary>
        private readonly IRuleProvider m_ruleProvider;

        /// <summary>Provide behavior for messaging features.</summary>
        private readonly IMessenger m_messenger;

        /// <summary>The name of th rule.</summary>
        private string m_name;

        /// <summary>Initializes a new instance of the <see cref="NameYourRuleViewModel"/> class.</summary>
        /// <param name="ruleProvider">Provides rule data services.</param>
        /// <param name="messenger">Provide behavior for messaging features.</param>
        public NameYourRuleViewModel(IRuleProvider ruleProvider, IMessenger messenger)
        {
            ArgumentNullException.ThrowIfNull(ruleProvider, nameof(ruleProvider));
            ArgumentNullException.ThrowIfNull(messenger, nameof(messenger));

            m_ruleProvider = ruleProvider;
            m_messenger = messenger;
            m_name = messenger.Send<RetrieveInitialRuleNameRequestMessage>();
            SaveRuleNameCommand = new RelayCommand(NameRule);
        }

        /// <summary>
        /// Gets or sets the name of the rule.
        /// </summary>
        public string Name
        {
            get => m_name;
            set => SetProperty(ref m_name, value);
        }

        /// <summary>
        /// Gets the command for saving the name for the rule.
        /// </summary>
        public ICommand SaveRuleNameCommand { get; }

        /// <summary>
        /// Named the rule based on the setup.
        /// </summary>
        private void NameRule()
        {
            // When another rule with the same name already exists.
            if (m_ruleProvider.RuleWithDuplicateNameExists(Name))
            {
                _ = m_messenger.Send(new RuleWithDuplicateNameAlreadyExistsMessage(LocalizedStrings.RuleWithDuplicateNameAlreadyExistsMessage));
            }
            else if (string.IsNullOrEmpty(Name))
            {
                _ = m_messenger.Send(new RuleNameIsEmptyMessage(LocalizedStrings.RuleNameIsEmptyErrorMessage));
            }
            else
            {
                _ = m_messenger.Send<RuleNamedSucessfullyMessage>();
            }
        }
    }
}
