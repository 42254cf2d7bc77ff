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
    /// Viewmodel for the history, so we can view what notifications have been captured or report one.
    /// </summary>
    public class HistoryViewModel : ObservableRecipient, IRecipient<CreateRuleSeedRequestMessage>, IRecipient<NotificationDetailDataRequestMessage>
    {
        /// <summary>
        /// Provides app configuration information.
        /// </summary>
        private readonly IAppConfig m_appConfig;

        /// <summary>
        /// Provides saved notifications.
        /// </summary>
        private readonly INotificationProvider m_notificationProvider;

        /// <summary>
        /// Provides saved rules.
        /// </summary>
        private readonly IRuleProvider m_ruleProvider;

        /// <summary>
        /// Provides behavior for communicating with jaws for notification information.
        /// </summary>
        private readonly IJawsCommunicator m_jawsCommunicator;

        /// <summary>
        /// Provides behaior for telemetry data management.
        /// </summary>
        private readonly ITelemetry m_telemetry;

        /// <summary>
        /// The selected notification.
        /// </summary>
        private NotificationData? m_selectedNotification;

        /// <summary>
        /// The history of notifications.
        /// </summary>
        private ObservableCollection<NotificationData> m_notifications = [];

        /// <summary>
        /// Whether we should enable new rules.
        /// </summary>
        private bool m_shouldEnableRules;

        /// <summary>
        /// The seed data required for a new rule.
        /// </summary>
        private RuleData? m_seedData;

        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryViewModel"/> class.
        /// </summary>
        /// <param name="appConfig">Provides app configuration information.</param>
        /// <param name="notificationProvider">Provides saved notifications.</param>
        /// <param name="ruleProvider">Provides saved rules.</param>
        /// <param name="jawsCommunicator">Provides behavior for communicating with jaws for notification information.</param>
        /// <param name="telemetry">Provides behaior for telemetry data management.</param>
        /// <param name="messenger">The messaging API.</param>
        public HistoryViewModel(IAppConfig appConfig, INotificationProvider notificationProvider, IRuleProvider ruleProvider, IJawsCommunicator jawsCommunicator, ITelemetry telemetry, IMessenger messenger)
            : base(messenger)
        {
            ArgumentNullException.ThrowIfNull(appConfig, nameof(appConfig));
            ArgumentNullException.ThrowIfNull(notificationProvider, nameof(notificationProvider));
            ArgumentNullException.ThrowIfNull(ruleProvider, nameof(ruleProvider));
            ArgumentNullException.ThrowIfNull(jawsCommunicator, nameof(jawsCommunicator));
            ArgumentNullException.ThrowIfNull(telemetry, nameof(telemetry));
            ArgumentNullException.ThrowIfNull(messenger, nameof(messenger));

            m_appConfig = appConfig;
            m_notificationProvider = notificationProvider;
            m_ruleProvider = ruleProvider;
            m_jawsCommunicator = jawsCommunicator;
            m_telemetry = telemetry;

            // Initialize the propety values.
            Initialize();

            // Configure the commands.
            CreateRuleCommand = new RelayCommand(CreateRule, CanExecuteCreateRuleCommand);
            ManageRulesCommand = new RelayCommand(ManageRules, CanExecuteManageRulesCommand);
            RefreshHistoryCommand = new RelayCommand(RefreshHistory);
            DontShowInHistoryCommand = new RelayCommand(DontShowInHistory, CanExecuteDontShowInHistoryCommand);
            DeleteAllNotificationsCommand = new RelayCommand(DeleteAllNotifications, CanExecuteDeleteAllNotificationsCommand);
            ViewNotificationDetailsCommand = new RelayCommand(ViewNotificationDetails, CanExecuteViewNotificationDetailsCommand);

            // Subscribe to notification changes.
            m_notificationProvider.NotificationsChanged += (object? o, EventArgs e) => RaiseRefreshNeeded();

            // Configure app specific properties.
            m_shouldEnableRules = m_appConfig.EnableRules;

            // Send telemetry data.
            SendTelemetrySummary();
        }

        /// <summary>
        /// Gets the command for creating a rule.
        /// </summary>
        public ICommand CreateRuleCommand { get; }

        /// <summary>
        /// Gets the command for managing rules.
        /// </summary>
        public ICommand ManageRulesCommand { get; }

        /// <summary>
        /// Gets the command for refreshing historical data.
        /// </summary>
        public ICommand RefreshHistoryCommand { get; }

        /// <summary>
        /// Gets the command for creating a rule which keeps this notification out of the history.
        /// </summary>
        public ICommand DontShowInHistoryCommand { get; }

        /// <summary>
        /// Gets the command for deleting all notifications from history.
        /// </summary>
        public ICommand DeleteAllNotificationsCommand { get; }

        /// <summary>
        /// Gets the command for viewing details about a particular notification.
        /// </summary>
        public ICommand ViewNotificationDetailsCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether it is safe to interact with the rules experience.
        /// </summary>
        public bool ShouldEnableRules
        {
            get => m_shouldEnableRules;
            set
            {
                SetProperty(ref m_shouldEnableRules, value);
                // This runs on every set, even when the value is unchanged. The constructor writes
                // the field directly, so the configured startup value is never passed on here.
                m_jawsCommunicator.SetEnableRules(value);
                (CreateRuleCommand as IRelayCommand)?.NotifyCanExecuteChanged();
                (ManageRulesCommand as IRelayCommand)?.NotifyCanExecuteChanged();
                (DontShowInHistoryCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected notification.
        /// </summary>
        public NotificationData? SelectedNotification
        {
            get => m_selectedNotification;
            set
            {
                SetProperty(ref m_selectedNotification, value);
                (ViewNotificationDetailsCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets the history of all notifications.
        /// </summary>
        public ObservableCollection<NotificationData> NotificationHistory
        {
            get => m_notifications;
            set
            {
                // Initialize runs in the constructor before the commands are created, so during
                // construction the command is still null and the null-conditional skips the
                // notification.
                SetProperty(ref m_notifications, value);
                (DeleteAllNotificationsCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            }
        }

        /// <inheritdoc />
        public void Receive(CreateRuleSeedRequestMessage message)
        {
            // With no prepared seed, reply with an empty rule. A seed stays set after use, so a
            // later request returns the last one prepared.
            message.Reply(m_seedData ?? new RuleData());
        }

        /// <summary>
        /// Event indicating that we need a refresh.
        /// </summary>
        public event EventHandler? RefreshNeeded;

        /// <summary>
        /// Raises the refresh needed event.
        /// </summary>
        protected virtual void RaiseRefreshNeeded()
        {
            // Listeners do the actual reload; raising this with no subscribers does nothing.
            RefreshNeeded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Initializes the model for presentation.
        /// </summary>
        private void Initialize()
        {
            SyraRex.Logging.FSLog(Logger.General, "Initializing history");

            // Order the notifications by date.
            var notifications = m_notificationProvider.GetAllNotifications().OrderByDescending(item => item.Timestamp);
            // Count() runs the sorted query once, and building the collection below runs it a
            // second time.
            SyraRex.Logging.FSLog(Logger.General, $"Got {notifications.Count()} notifications");

            // Configure the data.
            NotificationHistory = new ObservableCollection<NotificationData>(notifications);
            // This is the newest notification because of the descending sort, or null when the
            // history is empty.
            SelectedNotification = NotificationHistory.FirstOrDefault();
        }

        /// <summary>
        /// Indicates whether we can create a new rule.
        /// </summary>
        /// <returns>True if we should enable the control, otherwise false.</returns>
        private bool CanExecuteCreateRuleCommand()
        {
            return ShouldEnableRules;
        }

        /// <summary>
        /// Indicates whether we can manage rules.
        /// </summary>
        /// <returns>True if we should enable the control, otherwise false.</returns>
        private bool CanExecuteManageRulesCommand()
        {
            // The rule provider is queried on every evaluation, so callers must re-notify this
            // command whenever rules may have been added or removed.
            return ShouldEnableRules && m_ruleProvider.GetAllRules().Any();
        }

        /// <summary>
        /// Indicates whether we can not show a notification.
        /// </summary>
        /// <returns>True if we should enable the control, otherwise false.</returns>
        private bool CanExecuteDontShowInHistoryCommand()
        {
            return ShouldEnableRules;
        }

        /// <summary>
        /// Indicates whether we can delete all notifications.
        /// </summary>
        /// <returns>True if we should enable the control, otherwise false.</returns>
        private bool CanExecuteDeleteAllNotificationsCommand()
        {
            // Initialize replaces the whole collection instead of editing it, so the
            // NotificationHistory setter is what re-evaluates this check.
            return NotificationHistory.Any();
        }

        /// <summary>
        /// Indicates whether we can view notification details.
        /// </summary>
        /// <returns>True if we should enable the control, otherwise false.</returns>
        private bool CanExecuteViewNotificationDetailsCommand()
        {
            return SelectedNotification != null;
        }

        /// <summary>
        /// Requests creation of a new rule.
        /// </summary>
        private void CreateRule()
        {
            // This can run with no selection, in which case both fields become empty strings.
            m_seedData = new RuleData
            {
                MatchText = SelectedNotification?.Content ?? string.Empty,
                AppName = SelectedNotification?.AppName ?? string.Empty
            };

            // The request message converts to its bool reply, and that conversion throws if no
            // recipient replied. Rule availability is only re-checked when the reply is true.
            if (Messenger.Send<UserCreateRuleRequestMessage>())
            {
                (ManageRulesCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Requests management of rules.
        /// </summary>
        private void ManageRules()
        {
            // Rules may have been deleted while managing them, so re-evaluate whether any remain.
            Messenger.Send<UserManageRulesRequestMessage>();
            (ManageRulesCommand as IRelayCommand)?.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Refreshes the history.
        /// </summary>
        private void RefreshHistory()
        {
            // Capture the Id first, because Initialize replaces the collection and resets the
            // selection to the newest item.
            string? selectedId = SelectedNotification?.Id;
            Initialize();

            if (selectedId != null)
            {
                // If the previously selected notification no longer exists, the selection becomes
                // null rather than staying on the newest item.
                SelectedNotification = NotificationHistory.FirstOrDefault(n => n.Id == selectedId);
            }
        }

        /// <summary>
        /// Requests a new rule based on the current selected notification.
        /// </summary>
        private void DontShowInHistory()
        {
            // Seeds a rule that keeps matching notifications out of history while still speaking
            // them in full.
            m_seedData = new RuleData
            {
                MatchText = SelectedNotification?.Content ?? string.Empty,
                AppName = SelectedNotification?.AppName ?? string.Empty,
                ExcludeFromHistory = true,
                SpeechAction = new SpeechActionData { ActionType = SpeechActionType.SpeakFull }
            };

            if (Messenger.Send<UserCreateRuleRequestMessage>())
            {
                (ManageRulesCommand as IRelayCommand)?.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Requests deletion of all notifications.
        /// </summary>
        private void DeleteAllNotifications()
        {
            // Only delete after the user confirms. The list is not reloaded here; it updates when
            // the provider raises NotificationsChanged and a RefreshNeeded subscriber refreshes.
            if (Messenger.Send<UserConfirmDeleteAllNotificationsRequestMessage>())
            {
                m_notificationProvider.DeleteAll();
            }
        }

        /// <summary>
        /// Sends telemetry for summarizing the history state.
        /// </summary>
        private void SendTelemetrySummary()
        {
            // Sent once from the constructor, after Initialize has loaded the history; later
            // refreshes send nothing.
            m_telemetry.Submit(TelemetryDataPointName.History, ("Count", NotificationHistory.Count.ToString()));
        }

        /// <summary>
        /// Request navigation to notification detail.
        /// </summary>
        private void ViewNotificationDetails()
        {
            _ = Messenger.Send<ViewNotificationDetailMessage>();
        }

        /// <summary>
        /// Recieves the details of the current item.
        /// </summary>
        public void Receive(NotificationDetailDataRequestMessage message)
        {
            // Reply with a placeholder whose fields are all empty strings when nothing is
            // selected, so a reply is always given.
            message.Reply(SelectedNotification ?? new NotificationData { Id = string.Empty, Content = string.Empty, AppName = string.Empty });
        }
    }
}
