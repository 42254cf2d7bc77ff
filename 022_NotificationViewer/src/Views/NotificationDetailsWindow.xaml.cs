/*
 * Fills the details window for one notification. The constructor sends a request message through
 * the messenger, takes the returned notification data, and copies its content, app name and
 * timestamp into three text boxes, the timestamp formatted with the current culture.
 */
using System;
using System.Windows;

using CommunityToolkit.Mvvm.Messaging;

using NotificationViewer.Services;
using NotificationViewer.ViewModels.Messages;

namespace NotificationViewer.Views
{
    public partial class NotificationDetailsWindow : Window
    {
        public NotificationDetailsWindow(IMessenger messenger)
        {
            ArgumentNullException.ThrowIfNull(messenger);
            InitializeComponent();
            NotificationData data = messenger.Send<NotificationDetailDataRequestMessage>();
            NotificationTextBox.Text = data.Content;
            ApplicationTextBox.Text = data.AppName;
            TimeTextBox.Text = data.Timestamp.ToString();
        }
    }
}
