using System;
using System.Collections.Generic;

namespace NotificationViewer.Services
{
    // This interface lets the main application access the history of notifications.
    public interface INotificationProvider
    {
        // Raised whenever the set of notifications changes
        event EventHandler NotificationsChanged;

        // Gets all notifications.
        List<NotificationData> GetAllNotifications();

        // Deletes all notifications.
        void DeleteAll();
    }
}
