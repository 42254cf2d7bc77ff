/*
 * Exposes the notification history file to the viewer. GetAllNotifications parses the whole file
 * on each call, and DeleteAll overwrites it with an empty array. A FileSystemWatcher on that one
 * file name turns every create, change, delete or rename into NotificationsChanged. Listeners
 * reload by calling GetAllNotifications again, so a change made by DeleteAll also comes back to
 * them as an event. Dispose stops the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using SyraRex;

namespace NotificationViewer.Services
{
    // Reads the notification history that the screen reader keeps in <UserSettingsPath>\NotificationHistory.json
    // (a JSON array of NotificationData) and raises NotificationsChanged whenever that file changes.
    public class NotificationProvider : INotificationProvider, IDisposable
    {
        private const string FileName = "NotificationHistory.json";
        private readonly string m_path;
        private readonly FileSystemWatcher m_watcher;

        public NotificationProvider(IAppConfig appConfig)
        {
            m_path = Path.GetFullPath(Path.Combine(appConfig.UserSettingsPath, FileName));
            string directory = Path.GetDirectoryName(m_path)!;
            // FileSystemWatcher throws when its directory does not exist, so the folder is created
            // first even if the history file is not there yet.
            Directory.CreateDirectory(directory);

            m_watcher = new FileSystemWatcher(directory, FileName);
            // The watcher raises these on a thread-pool thread, so handlers of
            // NotificationsChanged run off the UI thread.
            m_watcher.Changed += (_, _) => NotificationsChanged(this, EventArgs.Empty);
            m_watcher.Created += (_, _) => NotificationsChanged(this, EventArgs.Empty);
            m_watcher.Deleted += (_, _) => NotificationsChanged(this, EventArgs.Empty);
            m_watcher.Renamed += (_, _) => NotificationsChanged(this, EventArgs.Empty);
            m_watcher.EnableRaisingEvents = true;
        }

        public event EventHandler NotificationsChanged = delegate { };

        public List<NotificationData> GetAllNotifications()
        {
            if (!File.Exists(m_path))
            {
                return [];
            }

            try
            {
                return JsonSerializer.Deserialize<List<NotificationData>>(File.ReadAllText(m_path)) ?? [];
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                // The screen reader may be writing the file right now; its next change raises NotificationsChanged again.
                Logging.FSLogError(Logger.General, "Error reading notification history {0}: {1}", m_path, e.Message);
                return [];
            }
        }

        public void DeleteAll()
        {
            File.WriteAllText(m_path, "[]");
        }

        public void Dispose()
        {
            m_watcher.Dispose();
        }
    }
}
