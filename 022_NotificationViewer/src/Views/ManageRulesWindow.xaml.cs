using System;
using System.Windows;
using System.Windows.Automation.Peers;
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
    /// Interaction logic for ManageRulesWindow.xaml.
    /// <para/>
    /// Represents a window that has the abillity to manage notification rules,
    /// creating new rule, delete rule, modify rule, etc.
    /// <para/>
    /// MUST have datacontext that is ManageRulesViewModel. Throws InvalidOperation if not.
    /// </summary>
    public partial class ManageRulesWindow
    {
        private readonly IWindowManager m_windowManager;

        // Constructor.
        public ManageRulesWindow(ManageRulesViewModel viewModel, IMessenger messenger, IWindowManager windowManager)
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
        }

        // Event handler to subscribe to messages when activated.
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Subscribe to messages.
            Messenger.Register<ErrorMessage>(this, (object _, ErrorMessage msg) =>
            {
                Receive(msg);
            });

            Messenger.Register<UserCreateRuleRequestMessage>(this, (object _, UserCreateRuleRequestMessage msg) =>
            {
                Receive(msg);
            });

            Messenger.Register<UserConfirmDeleteRuleRequestMessage>(this, (object _, UserConfirmDeleteRuleRequestMessage msg) =>
            {
                Receive(msg);
            });

            Messenger.Register<UserRuleNameRequestMessage>(this, (object _, UserRuleNameRequestMessage msg) =>
            {
                Receive(msg);
            });

            Messenger.Register<ToggleRuleStateNotificationMessage>(this, (object _, ToggleRuleStateNotificationMessage msg) =>
            {
                Receive(msg);
            });

            Messenger.Register<RuleMovedNotificationMessage>(this, (object _, RuleMovedNotificationMessage msg) =>
            {
                Receive(msg);
            });

            // Mark window active.
            ViewModel.IsActive = true;
        }

        // Event handler to unsubscribe from all messages when deactivated.
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            Messenger.UnregisterAll(this);

            // Mark window inactive.
            ViewModel.IsActive = false;
        }

        private IMessenger Messenger { get; set; }

        private ManageRulesViewModel ViewModel
        {
            get { return DataContext as ManageRulesViewModel ?? throw new InvalidOperationException("DataContext is not a ManageRulesViewModel."); }
        }

        /// <summary>
        /// Show a error message - the message has been sent to us asking for it.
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
            bool ruleHasFocus = RulesList.IsKeyboardFocusWithin;

            // Request pending rule that has been sitting patiently waiting to get
            // finish creating rule.
            (CreateRuleWindow _, bool val) response = m_windowManager.ShowDialog<CreateRuleWindow>(this);

            // Replay with user confirmation value.
            msg.Reply(response.val);

            // If we had focus when we started, reestablish focus.
            if (ruleHasFocus)
            {
                Dispatcher.BeginInvoke(() => EnsureSelectedRuleIsFocused());
            }
        }

        /// <summary>
        /// Request to confirm whether user wants to delete the rule they have selected.
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(UserConfirmDeleteRuleRequestMessage msg)
        {
            bool ruleHasFocus = RulesList.IsKeyboardFocusWithin;

            MessageBoxResult response = MessageBox.Show(
                LocalizedStrings.ConfirmRuleDeleteMessage,
                LocalizedStrings.ConfirmRuleDeleteTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );

            // Reply back with confirmation answer.
            msg.Reply(response == MessageBoxResult.Yes);

            // If we had focus when we started, reestablish focus.
            if (ruleHasFocus)
            {
                Dispatcher.BeginInvoke(() => EnsureSelectedRuleIsFocused());
            }
        }

        /// <summary>
        /// Request for the selected rule to have its name modified.
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(UserRuleNameRequestMessage msg)
        {
            // Show the Rule Name dialog window.
            (NameYourRuleWindow wnd, bool val) response = m_windowManager.ShowDialog<NameYourRuleWindow>(this);

            // If nothing, let's end processing.
            if (!response.val)
            {
                msg.Reply(null); // User canceled naming.
                return;
            }

            // Grab the modified naming.
            NameYourRuleWindow namingWindow = response.wnd;

            // Reply back with new name.
            msg.Reply(namingWindow.ChosenRuleName);
        }

        /// <summary>
        /// User has asked to toggle the state of one or more rules, send appropriate
        /// accessibility notification.
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(ToggleRuleStateNotificationMessage msg)
        {
            // See which item we actually had selected...
            int index = RulesList.SelectedIndex > 0 ? RulesList.SelectedIndex : 0;
            
            // Trigger automation notification this has changed state.
            AutomationPeer? peer = UIElementAutomationPeer.FromElement(RulesList.ItemContainerGenerator.ContainerFromIndex(index) as UIElement);
            
            peer?.RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
        }

        /// <summary>
        /// User has asked to move one or more rules, send appropriate
        /// accessibility notification.
        /// </summary>
        /// <param name="msg"></param>
        private void Receive(RuleMovedNotificationMessage msg)
        {
            // Let's make sure the moved rule is visible to user.
            // This is necessary since focus will be on listview and we call for
            // an update to listview.
            bool ruleHasFocus = RulesList.IsKeyboardFocusWithin;
            
            RulesList.ScrollIntoView(RulesList.SelectedItem);

            // If we had focus when we started, reestablish focus.
            if (ruleHasFocus)
            {
                Dispatcher.BeginInvoke(() => EnsureSelectedRuleIsFocused());
            }
        }

        // User clicked Close, close window.
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // Called after window is refreshed. Since the refresh may move focus away from the listview...
        // This ensures we get focus back as expected.
        private void EnsureSelectedRuleIsFocused()
        {
            RulesList.UpdateLayout();

            int index = RulesList.SelectedIndex > 0 ? RulesList.SelectedIndex : 0;

            var focusItem = RulesList.ItemContainerGenerator.ContainerFromIndex(index) as UIElement;
            focusItem?.Focus();
        }

        // User tapped on key in Rule List View.
        private void RulesList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Current command key mapping:
            // Delete: delete selected rule
            // Ctrl + Shift + Up: move rule up
            // Ctrl + Shift + Down: Move rule down
            // F2: Rename rule

            // Check if user is requesting Delete Rule.
            if (e.Key == Key.Delete)
            {
                ViewModel.DeleteRuleCommand.Execute(null);
                return;
            }

            // Check if user is requesting Rename Rule.
            if (e.Key == Key.F2)
            {
                ViewModel.RenameRuleCommand.Execute(null);
                return;
            }

            // Check if user is requesting Move Rule Up.
            if (e.Key == Key.Up)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        ViewModel.MoveRuleUpCommand.Execute(null);
                        return;
                    }
                }
            }

            // Check if user is requesting Move Rule Down.
            if (e.Key == Key.Down)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        ViewModel.MoveRuleDownCommand.Execute(null);
                        return;
                    }
                }
            }
        }
    }
}
