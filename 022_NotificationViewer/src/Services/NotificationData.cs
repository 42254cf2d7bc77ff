using System;

namespace NotificationViewer.Services
{
    // A notification that the screen reader kept in its history.
    public class NotificationData
    {
        public string Id { get; set; } = string.Empty;
        public string Content { get; set; } = string.Empty;
        public string AppName { get; set; } = string.Empty;
        public DateTime Timestamp { get; set; }
    }
}
