using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NotificationViewer.Localization;
using NotificationViewer.Services;
using NotificationViewer.ViewModels.Messages;
using System.Windows.Input;

namespace NotificationViewer.ViewModels
{
    /// <summary>
    /// Provides view model functionality for managing rules.
    /// </summary>
    public class ManageRulesViewModel : ObservableRecipient, IRecipient<CreateRuleSeedRequestMessage>, IRecipient<RetrieveInitialRuleNameRequestMessage>
    {
        /// <summary>Provides rule data services.</summary>
        private readonly IRuleProvider m_ruleProvider;

        /// <summary>Provides behaior for telemetry data management.</summary>
        private readonly ITelemetry m_telemetry;

        /// <summary>The currently selected rule.</summary>
        private ObservableRule? m_selectedRule;

        /// <summary>The collection of rules being managed.</summary>
        private ObservableCollection<ObservableRule> m_rules = [];

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageRulesViewModel"/> class.
        /// </summary>
        /// <param name="ruleProvider">Provides rule data services.</param>
        /// <param name="telemetry">Provides behaior for telemetry data management.</param>
        /// <param name="messenger">The messaging API.</param>
        public ManageRulesViewModel(IRuleProvider ruleProvider, ITelemetry telemetry, IMessenger messenger)
            : base(messenger)
        {
            ArgumentNullException.ThrowIfNull(ruleProvider, nameof(ruleProvider));
            ArgumentNullException.ThrowIfNull(telemetry, nameof(telemetry));
            ArgumentNullException.ThrowIfNull(messenger, nameof(messenger));

            m_ruleProvider = ruleProvider;
            m_telemetry = telemetry;

            // Initialize bindable propety values.
            Initialize();

            // Configure commands for modifying the data.
            ModifyRuleCommand = new RelayCommand(ModifyRule, CanExecuteModifyRuleCommand);
            DeleteRuleCommand = new RelayCommand(DeleteRule, CanExecuteDeleteRuleCommand);
            RenameRuleCommand = new RelayCommand(RenameRule, CanExecuteRenameRuleCommand);
            ToggleRuleStateCommand = new RelayCommand(ToggleRuleState, CanExecuteToggleRuleStateCommand);
            MoveRuleDownCommand = new RelayCommand(MoveRuleDown, CanExecuteMoveRuleDownCommand);
            MoveRuleUpCommand = new RelayCommand(MoveRuleUp, CanExecuteMoveRuleUpCommand);

            // Send initial data
            SendTelemetrySummary();
        }

        /// <summary>
        /// Gets the command for modifying a rule.
        /// </summary>
        public ICommand ModifyRuleCommand { get; }

        /// <summary>
        /// Gets the command for deleting a rule.
        /// </summary>
        public ICommand DeleteRuleCommand { get; }

        /// <summary>
        /// Gets the command for renaming a rule.
        /// </summary>
        public ICommand RenameRuleCommand { get; }

        /// <summary>
        /// Gets the command for toggling a rule's state.
        /// </summary>
        public ICommand ToggleRuleStateCommand { get; }

        /// <summary>
        /// Gets the command for moving a rule up.
        /// </summary>
        public ICommand MoveRuleUpCommand { get; }

        /// <summary>
        /// Gets the command for moving a rule down.
        /// </summary>
        public ICommand MoveRuleDownCommand { get; }

        /// <summary>
        /// Gets or sets the currently selected rule.
        /// </summary>
        public ObservableRule? SelectedRule
        {
            get => m_selectedRule;
            set
            {
                SetProperty(ref m_selectedRule, value);
                (MoveRuleDownCommand as IRelayCommand)?.NotifyCanExecuteChanged();
                (MoveRuleUpCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets the collection of rules being managed.
        /// </summary>
        public ObservableCollection<ObservableRule> Rules
        {
            get => m_rules;
            set => SetProperty(ref m_rules, value);
        }

        /// <inheritdoc />
        public void Receive(CreateRuleSeedRequestMessage message)
        {
            message.Reply(SelectedRule?.ToRuleData() ?? new RuleData());
        }

        /// <inheritdoc />
        public void Receive(RetrieveInitialRuleNameRequestMessage request)
        {
            request.Reply(SelectedRule?.Name ?? string.Empty);
        }

        /// <summary>
        /// Determines whether a rule can be modified.
        /// </summary>
        /// <returns>True if a rule can be modified, false otherwise.</returns>
        private bool CanExecuteModifyRuleCommand()
        {
            return Rules.Any();
        }

        /// <summary>
        /// Determines whether a rule can be deleted.
        /// </summary>
        /// <returns>True if a rule can be deleted, false otherwise.</returns>
        private bool CanExecuteDeleteRuleCommand()
        {
            return Rules.Any();
        }

        /// <summary>
        /// Determines whether a rule can be renamed.
        /// </summary>
        /// <returns>True if a rule can be renamed, false otherwise.</returns>
        private bool CanExecuteRenameRuleCommand()
        {
            return Rules.Any();
        }

        /// <summary>
        /// Determines whether a rule state can be toggled.
        /// </summary>
        /// <returns>True if a rule state can be toggled, false otherwise.</returns>
        private bool CanExecuteToggleRuleStateCommand()
        {
            return Rules.Any();
        }

        /// <summary>
        /// Determines whether a rule can be moved up.
        /// </summary>
        /// <returns>True if a rule can be moved up, false otherwise.</returns>
        private bool CanExecuteMoveRuleUpCommand()
        {
            return SelectedRule != null && Rules.Any() && Rules.IndexOf(SelectedRule) > 0;
        }

        /// <summary>
        /// Determines whether a rule can be moved down.
        /// </summary>
        /// <returns>True if a rule can be moved down, false otherwise.</returns>
        private bool CanExecuteMoveRuleDownCommand()
        {
            return SelectedRule != null && Rules.Any() && Rules.IndexOf(SelectedRule) < Rules.Count() - 1;
        }

        /// <summary>
        /// Initializes the model for presentation.
        /// </summary>
        private void Initialize()
        {
            SyraRex.Logging.FSLog(Logger.General, "Initializing rules");
            var rules = m_ruleProvider.GetAllRules();
            SyraRex.Logging.FSLog(Logger.General, $"Got {rules.Count} rules.");

            // Configure the data.
            Rules = new ObservableCollection<ObservableRule>(rules.Select((r) => new ObservableRule(r)));
            SelectedRule = Rules.FirstOrDefault();

            // Ensure commands are enabled.
            (ModifyRuleCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (DeleteRuleCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (RenameRuleCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (ToggleRuleStateCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (MoveRuleDownCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (MoveRuleUpCommand as IRelayCommand)?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Re-initializes the model for presentation.
        /// </summary>
        private void Reinitialize()
        {
            SyraRex.Logging.FSLog(Logger.General, "Reinitializing rules");
            var rules = m_ruleProvider.GetAllRules();
            SyraRex.Logging.FSLog(Logger.General, $"Got {rules.Count} rules.");

            // Loop through the existing items.
            for (var idx = 0; idx < Rules.Count; idx++)
            {
                // Remove extra items.
                if (idx >= rules.Count)
                {
                    for (var extraidx = idx; extraidx < Rules.Count; extraidx++)
                    {
                        Rules.RemoveAt(extraidx);
                    }

                    break;
                }

                // Swap the existing item out only if it's not matching.
                var newRule = new ObservableRule(rules[idx]);
                if (newRule != Rules[idx])
                {
                    Rules[idx] = newRule;
                }
            }

            // Ensure commands are enabled.
            (ModifyRuleCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (DeleteRuleCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (RenameRuleCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (ToggleRuleStateCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (MoveRuleDownCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            (MoveRuleUpCommand as IRelayCommand)?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Starts the process of modifying a rule.
        /// </summary>
        private void ModifyRule()
        {
            if (SelectedRule == null)
            {
                _ = Messenger.Send(new ErrorMessage(LocalizedStrings.NoRuleSelectedError));
            }
            else
            {
                // Request modification of the rule.
                if (Messenger.Send<UserCreateRuleRequestMessage>())
                {
                    SyraRex.Logging.FSLog(Logger.General, $"User modified rule");

                    // Re-initialize the page to represent new data.
                    var currentRuleIndex = Rules.IndexOf(SelectedRule);
                    Initialize();

                    // Select the rule at the same position as before.
                    SelectedRule = Rules[currentRuleIndex];

                    // Track that the rule was modified.
                    SendTelemetryForRuleChange("modify", SelectedRule.ToRuleData());
                }
            }
        }

        /// <summary>
        /// Starts the process of deleting a rule.
        /// </summary>
        private void DeleteRule()
        {
            if (SelectedRule == null)
            {
                _ = Messenger.Send(new ErrorMessage(LocalizedStrings.NoRuleSelectedError));
            }
            else
            {
                if (Messenger.Send<UserConfirmDeleteRuleRequestMessage>())
                {
                    // Determine the position of the current item in the collection.
                    var currentRuleIndex = Rules.IndexOf(SelectedRule);
                    var ruleIdxToSelect = currentRuleIndex > 1 ? currentRuleIndex - 1 : 0;
                    SyraRex.Logging.FSLog(Logger.General, $"User confirmed, deleting rule {SelectedRule.Id}");

                    // Delete the currently selected rule.
                    m_ruleProvider.DeleteRule(SelectedRule.Id);

                    // Track that the rule was deleted.
                    SendTelemetryForRuleChange("delete", SelectedRule.ToRuleData());

                    // Re-initialize the page to represent new data.
                    Reinitialize();

                    // Select the rule above what we found, if possible.
                    if (ruleIdxToSelect < Rules.Count)
                    {
                        SelectedRule = Rules[ruleIdxToSelect];
                    }
                }
            }
        }

        /// <summary>
        /// Starts the process of renaming a rule.
        /// </summary>
        private void RenameRule()
        {
            if (SelectedRule == null)
            {
                _ = Messenger.Send(new ErrorMessage(LocalizedStrings.NoRuleSelectedError));
            }
            else
            {
                // Prompt the user with what they want the name to be.
                var newRuleName = Messenger.Send<UserRuleNameRequestMessage>();

                // If the user has not intentionally canceled the operation.
                if (!string.IsNullOrEmpty(newRuleName))
                {
                    SelectedRule.Name = newRuleName;
                    m_ruleProvider.SaveRule(SelectedRule.ToRuleData());
                }
            }
        }

        /// <summary>
        /// Starts the process of toggling the state of a rule.
        /// </summary>
        private void ToggleRuleState()
        {
            if (SelectedRule == null)
            {
                _ = Messenger.Send(new ErrorMessage(LocalizedStrings.NoRuleSelectedError));
            }
            else
            {
                SelectedRule.Enabled = !SelectedRule.Enabled;
                m_ruleProvider.SaveRule(SelectedRule.ToRuleData());

                _ = Messenger.Send<ToggleRuleStateNotificationMessage>();
            }
        }

        /// <summary>
        /// Starts the process of moving a rule up.
        /// </summary>
        private void MoveRuleUp()
        {
            if (SelectedRule == null)
            {
                _ = Messenger.Send(new ErrorMessage(LocalizedStrings.NoRuleSelectedError));
            }
            else
            {
                // Determine the position of the current item in the collection.
                var currentRuleIndex = Rules.IndexOf(SelectedRule);

                // Abort if we are trying to move the precedence of the first rule.
                if (currentRuleIndex == 0)
                {
                    SyraRex.Logging.FSLog(Logger.General, $"Trying to move the first rule up, aborting...");
                    return;
                }

                // Swap the rules.
                m_ruleProvider.SwapRules(currentRuleIndex, currentRuleIndex - 1);

                // Re-initialize the page to represent new data.
                Reinitialize();

                // Select the rule previously selected.
                SelectedRule = Rules[currentRuleIndex - 1];

                // Let other parties know the rules have been moved around.
                _ = Messenger.Send<RuleMovedNotificationMessage>();
            }
        }

        /// <summary>
        /// Starts the process of moving a rule down.
        /// </summary>
        private void MoveRuleDown()
        {
            if (SelectedRule == null)
            {
                _ = Messenger.Send(new ErrorMessage(LocalizedStrings.NoRuleSelectedError));
            }
            else
            {
                // Determine the position of the current item in the collection.
                var currentRuleIndex = Rules.IndexOf(SelectedRule);

                // Abort if we are trying to move the precedence of the last rule.
                if ((currentRuleIndex + 1) >= Rules.Count)
                {
                    SyraRex.Logging.FSLog(Logger.General, $"Trying to move the last rule down, aborting...");
                    return;
                }

                // Swap the rules.
                m_ruleProvider.SwapRules(currentRuleIndex, currentRuleIndex + 1);

                // Re-initialize the page to represent new data.
                Reinitialize();

                // Select the rule previously selected.
                SelectedRule = Rules[currentRuleIndex + 1];

                // Let other parties know the rules have been moved around.
                _ = Messenger.Send<RuleMovedNotificationMessage>();
            }
        }

        /// <summary>
        /// Sends setup summary information
        /// </summary>
        private void SendTelemetrySummary()
        {
            m_telemetry.Submit(TelemetryDataPointName.ManageRules, ("Count", Rules.Count.ToString()));
        }

        /// <summary>
        /// Sends change information.
        /// </summary>
        /// <param name="description">A string describing the change.</param>
        /// <param name="rule">Data related to the rule.</param>
        private void SendTelemetryForRuleChange(string description, RuleData rule)
        {
            m_telemetry.Submit(TelemetryDataPointName.RulesChanged,
                ("Change", description),
                ("App", rule.AppName),
                ("SpeechAction", rule.SpeechAction.ActionType.ToString()),
                ("BrailleAction", rule.BrailleAction.ActionType.ToString()));
        }
    }
}
