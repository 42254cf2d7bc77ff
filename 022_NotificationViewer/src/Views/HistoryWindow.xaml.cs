using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NotificationViewer.Localization;
using NotificationViewer.Services;
using NotificationViewer.Utils;
using NotificationViewer.ViewModels;
using NotificationViewer.ViewModels.Messages;
using NotificationViewer.Views.Controls;
using CommunityToolkit.Mvvm.Messaging;
using SyraRex;

namespace NotificationViewer.Views
{
    /// <summary>
    /// Interaction logic for HistoryWindow.xaml.
    /// <para/>
    /// Represents a view of history of received notifications.
    /// <para/>
    /// MUST have datacontext that is HistoryViewModel. Throws InvalidOperationException if not.
    /// <para/>
    /// The act of running this window should be limited to the <see cref="IWindowManager"/>
    /// service which enforces a single instance of <see cref="HistoryWindow"/> running at any
    /// given time.
    /// </summary>
    public partial class HistoryWindow
    {
        private readonly IWindowManager m_windowManager;
        private bool m_refreshOnNextActivate;

        // Constructor.
        public HistoryWindow(HistoryViewModel viewModel, IMessenger messenger, IWindowManager windowManager)
        {
            // Parameter validation.
            ArgumentNullException.ThrowIfNull(viewModel);
            ArgumentNullException.ThrowIfNull(messenger);
            ArgumentNullException.ThrowIfNull(windowManager);

            // Initialize the component and our specially tagged properties.
            InitializeComponent();
            DataContext = viewModel;
            Messenger = messenger;
            m_windowManager = windowManager;

            // Subscribe to view model event for refreshing (Listview.ItemsSource is not
            // automatically updated in this case).
            ViewModel.RefreshNeeded += (o, e) =>
            {
                Dispatcher.BeginInvoke(() => RunOrScheduleRefresh());
            };
        }

        // Event handler to subscribe to messages when activated.
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            Messenger!.Register<ErrorMessage>(this, (object _, ErrorMessage msg) =>
            {
                Receive(msg);
            });

            Messenger!.Register<UserCreateRuleRequestMessage>(this, (object _, UserCreateRuleRequestMessage msg) =>
            {
                Receive(msg);
            });

            Messenger.Register<UserManageRulesRequestMessage>(this, (object _, UserManageRulesRequestMessage msg) =>
            {
                Receive(msg);
            });

            Messenger.Register<UserConfirmDeleteAllNotificationsRequestMessage>(this, (object _, UserConfirmDeleteAllNotificationsRequestMessage msg) =>
            {
                Receive(msg);
            });

            Messenger.Register<ViewNotificationDetailMessage>(this, (object _, ViewNotificationDetailMessage msg) =>
            {
                Receive(msg);
            });

            // Mark window active.
            ViewModel.IsActive = true;

            // If we need full refresh, do it when we become active.
            if (m_refreshOnNextActivate)
            {
                m_refreshOnNextActivate = false;
                Dispatcher.BeginInvoke(() => RefreshHistory());
            }
        }

        // Event handler to unsubscribe from all messages when deactivated.
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            Messenger!.UnregisterAll(this);

            // Mark window inactive.
            ViewModel.IsActive = false;
        }

        private IMessenger Messenger { get; set; }

        private HistoryViewModel ViewModel
        {
            get { return DataContext as HistoryViewModel ?? throw new InvalidOperationException("DataContext is not a HistoryViewModel."); }
        }

        // User clicked Close, close window.
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // User opening (right-click, applications key or alt+down arrow) context menu for History listview item.
        private void ListViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Prevent context menu from opening when we want rules disabled.
            if (!ViewModel.ShouldEnableRules)
            {
                e.Handled = true;
            }
        }

        // User asked for Notification Details via hitting Enter key on focused History Listview item.
        private void ListViewItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ViewModel.ViewNotificationDetailsCommand.Execute(null);
            }
        }

        /// <summary>
        /// Show an error message - we got a request.
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(ErrorMessage msg)
        {
            SyraRex.Logging.FSLog(Logger.General, $"Error: {msg.Message}");
            MessageBox.Show(
                msg.Message,
                LocalizedStrings.GenericErrorTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }

        /// <summary>
        /// Notification Viewer has requested user to finish final details for
        /// new notification rule (rule name, which application it applies to, what actions
        /// it should take, when the actions should be taken).
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(UserCreateRuleRequestMessage msg)
        {
            // Request pending rule that has been sitting patiently waiting to get
            // finish creating rule.
            (CreateRuleWindow _, bool val) response = m_windowManager.ShowDialog<CreateRuleWindow>(this);

            // Replay with user confirmation value.
            msg.Reply(response.val);
        }

        /// <summary>
        /// Request user manage rules.
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(UserManageRulesRequestMessage msg)
        {
            // Show Manage Rules Window.
            (ManageRulesWindow _, bool val) response = m_windowManager.ShowDialog<ManageRulesWindow>(this);
            
            // Reply back to messager.
            msg.Reply(response.val);
        }

        /// <summary>
        /// User is being prompted to confirm history deletion. Reply back
        /// with their answer.
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(UserConfirmDeleteAllNotificationsRequestMessage msg)
        {
            MessageBoxResult response = MessageBox.Show(
                LocalizedStrings.ConfirmDeleteAllNotificationsMessage,
                LocalizedStrings.ConfirmDeleteAllNotificationsTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No // Default answer
            );
            msg.Reply(response == MessageBoxResult.Yes);
        }

        /// <summary>
        /// Request user view notification details.
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(ViewNotificationDetailMessage msg)
        {
            // Show Notification Details Window.
            _ = m_windowManager.ShowDialog<NotificationDetailsWindow>(this);
        }

        // Called on a event-driven basis with a view model EventArgs (which are useless at this point).
        private void RunOrScheduleRefresh()
        {
            // If we are active right now, lets run now.
            // If not, lets schedule to run when we become active next time.
            if (ViewModel.IsActive)
            {
                RefreshHistory();
            }
            else
            {
                m_refreshOnNextActivate = true;
            }
        }

        private void RefreshHistory()
        {
            // Before we begin, let's record whether we had focus or not.
            bool hasFocus = HistoryList.IsKeyboardFocusWithin;

            // Refresh history (get newest list).
            ViewModel.RefreshHistoryCommand.Execute(null);

            // WPF Doc says to update MainWindow.UpdateLayout() after changing Listview.ItemsSource
            // (even though this was auto updated in WinForms...)
            HistoryList.UpdateLayout();
            
            // Ensure any base Selected ListViewItem is visible.
            HistoryList.ScrollIntoView(HistoryList.SelectedItem);

            // If we had focus earlier (before the refresh), make sure
            // we have it again.
            if (hasFocus)
            {
                Dispatcher.BeginInvoke(() => EnsureSelectedNotificationIsFocused());
            }
        }

        // Called after window is refreshed. Since the refresh may move focus away from the listview...
        // This ensures we get focus back as expected.
        private void EnsureSelectedNotificationIsFocused()
        {
            int index = HistoryList.SelectedIndex > 0 ? HistoryList.SelectedIndex : 0;

            ListBoxItem? item = HistoryList.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            item?.Focus();
        }
    }
}
