/*
 * Watches a folder named by m_customPath under the user's Pictures directory and passes each newly
 * written file to the controller for analysis once writes have settled. Created and Changed events
 * go through QueueItem, which records only the latest path and a timestamp under m_lastLock and
 * restarts a SignalTimer. When the timer fires, OnSettleTimer runs WaitProc, which checks the
 * quiet period, whether the file exists and whether it is locked before calling AnalyzeFile. The
 * pending name, retry count, timestamp and timer-start counter are shared by event and timer
 * threads and are changed under m_lastLock. Start must run first, because QueueItem drops events
 * while no timer exists.
 */
using SyraRex;
using System;
using System.IO;

namespace ImageRecognition
{
    internal class ImageWatcher
    {
        private const string m_customPath = "PictureSmart";
        /// <summary>
        /// A file still locked when checked is retried this many times, each retry after a full
        /// settling delay, before the watcher gives up on it.
        /// </summary>
        internal const int MaxLockedRetries = 10;
        /// <summary>
        /// Short poll used when the timer fires before the quiet period has passed, so the check
        /// repeats until it has.
        /// </summary>
        private const int EarlyTimerRecheckDelay = 50; // milliseconds

        private readonly IController m_controller;
        private readonly IFileSystem m_fileSystem;
        private readonly IFileSystemWatcherFactory m_fileSystemWatcherFactory;
        private readonly ITelemetry m_telemetry;
        private readonly TimeProvider m_timeProvider;
        private int m_lockedRetries;
        /// <summary>
        /// Bumped by every StartTimer call so OnSettleTimer can tell whether WaitProc re-armed the
        /// timer itself.
        /// </summary>
        private int m_timerStarts;
        private IFileSystemWatcher m_fileSystemWatcher;
        /// <summary>
        /// Path waiting for analysis, or null when nothing is pending; each new event overwrites
        /// it, so in a burst of files only the last one is analysed.
        /// </summary>
        private string m_lastFileName;
        private SignalTimer m_timerImageWatcher;
        private long m_lastUpdateTimestamp;
        private readonly object m_lastLock = new object();

        /// <summary>
        /// Quiet period that must pass after the latest event before the file is examined; it is
        /// also the wait between locked-file retries.
        /// </summary>
        public int FileSystemSettlingDelay { get; set; } = 3000; //milliseconds
        private readonly string m_pictureSmartWatchDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), m_customPath);

        public ImageWatcher(IController controller, IFileSystem fileSystem, IFileSystemWatcherFactory fileSystemWatcherFactory, ITelemetry telemetry, TimeProvider timeProvider = null)
        {
            m_controller = controller;
            m_fileSystem = fileSystem;
            m_fileSystemWatcherFactory = fileSystemWatcherFactory;
            m_telemetry = telemetry;
            m_timeProvider = timeProvider ?? TimeProvider.System;
        }

        public string PictureSmartWatchDirectory
        {
            get { return m_pictureSmartWatchDir; }
        }

        public void Start()
        {
            // Calling Start again replaces the existing watcher, so the handlers are not attached
            // twice.
            if (m_fileSystemWatcher != null)
            {
                m_fileSystemWatcher.EnableRaisingEvents = false;
                m_fileSystemWatcher.Dispose();
                m_fileSystemWatcher = null;
            }
            // A failure to create the folder is ignored; the existence check below then leaves no
            // watcher in place, but the timer is still created.
            try
            {
                if (!m_fileSystem.DirectoryExists(m_pictureSmartWatchDir))
                {
                    m_fileSystem.CreateDirectory(m_pictureSmartWatchDir);
                }
            }
            catch { }
            if (m_fileSystem.DirectoryExists(m_pictureSmartWatchDir))
            {
                m_fileSystemWatcher = m_fileSystemWatcherFactory.Make();
                m_fileSystemWatcher.Path = m_pictureSmartWatchDir;
                m_fileSystemWatcher.Filter = "*.*";
                // Both events feed the same queue because writing one file can raise several
                // events, and the debounce collapses them into one analysis.
                m_fileSystemWatcher.Created += new FileSystemEventHandler(ImageWatcher_Created);
                m_fileSystemWatcher.Changed += new FileSystemEventHandler(ImageWatcher_Changed);
                m_fileSystemWatcher.EnableRaisingEvents = true;
            }
            m_timerImageWatcher = new SignalTimer(m_timeProvider);
        }

        public void Stop()
        {
            // Clearing the timer under the lock stops a concurrent QueueItem or timer callback
            // from restarting it, since StartTimer uses null-conditional calls.
            lock (m_lastLock)
            {
                m_timerImageWatcher?.Dispose();
                m_timerImageWatcher = null;
            }
            if (m_fileSystemWatcher != null)
            {
                m_fileSystemWatcher.EnableRaisingEvents = false;
                m_fileSystemWatcher.Dispose();
                m_fileSystemWatcher = null;
            }
        }

        private void LogTelemetryComponent()
        {
            m_telemetry?.Submit(
                "IRAnalyze",
                new[] { ("Type", "watcher") }
            );
        }

        private static void WaitProc(object state, bool timedOut)
        {
            ImageWatcher me = state as ImageWatcher;
            if (me == null) { return; }
            string lastName;
            lock (me.m_lastLock)
            {
                // Returning here leaves the name set, so OnSettleTimer sees an unchanged start
                // count and schedules the short recheck.
                if (string.IsNullOrEmpty(me.m_lastFileName)) { return; }
                if (me.m_timeProvider.GetElapsedTime(me.m_lastUpdateTimestamp) < TimeSpan.FromMilliseconds(me.FileSystemSettlingDelay)) { return; }
                lastName = me.m_lastFileName;
                // Clearing the name claims the file, so another callback cannot analyse it a
                // second time.
                me.m_lastFileName = null;
            }
            if (!me.m_fileSystem.FileExists(lastName)) { return; }
            if (me.m_fileSystem.IsFileLocked(lastName))
            {
                lock (me.m_lastLock)
                {
                    // A new event that arrived while the lock was released owns the pending name
                    // and its own timer, so this retry is dropped.
                    if (me.m_lastFileName != null) { return; }       // Another change event occurred
                    // Example: with 10 retries and a 3000 ms delay, a file that stays locked is
                    // checked 11 times over about 33 seconds before the warning is logged.
                    if (++me.m_lockedRetries <= MaxLockedRetries)
                    {
                        me.m_lastFileName = lastName;
                        me.StartTimer(me.FileSystemSettlingDelay);
                        return;
                    }
                }
                Logging.FSLogWarning(ImageRecognition.Logger.Controller, "Picture Smart watcher gave up on locked file " + lastName);
                return;
            }
            // Telemetry failures are swallowed so they cannot prevent the analysis call below.
            try
            {
                me.LogTelemetryComponent();
            }
            catch (System.Exception) { }

            me.m_controller.AnalyzeFile(lastName, Interop.ImageRecognition.PSServiceOptions.PSServiceOptions_Single, "", "");
        }

        private void QueueItem(FileSystemEventArgs e)
        {
            // Events for directories are ignored.
            if (m_fileSystem.IsDirectory(e.FullPath)) { return; }
            if (m_timerImageWatcher == null) { return; }
            lock (m_lastLock)
            {
                // The pending timer is stopped first so it cannot fire on the old state while the
                // notification setting is queried.
                m_timerImageWatcher?.Stop();
            }
            try
            {
                int notify = 0;
                m_controller.Notification?.OnQueryEnabled(out notify);
                // A zero result, or a missing Notification object that leaves notify at 0, drops
                // the event.
                if (notify == 0)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(ImageRecognition.Logger.Controller, ex);
                return;
            }

            lock (m_lastLock)
            {
                // Each new event gets the full retry budget.
                m_lockedRetries = 0;
                m_lastFileName = e.FullPath;
                m_lastUpdateTimestamp = m_timeProvider.GetTimestamp();
            }
            lock (m_lastLock)
            {
                StartTimer(FileSystemSettlingDelay);
            }
        }

        // Assumes surrounding code holds lock on m_lastLock
        private void StartTimer(int milliseconds)
        {
            m_timerStarts++;
            m_timerImageWatcher?.Stop();
            // Stopping before starting discards any earlier expiry, so only the newest schedule
            // fires; the callback ignores its arguments and calls OnSettleTimer.
            m_timerImageWatcher?.Start(milliseconds, this, (state, timedOut) => OnSettleTimer());
        }

        private void OnSettleTimer()
        {
            int starts;
            lock (m_lastLock)
            {
                // A snapshot of the counter; if WaitProc calls StartTimer, the counter moves on
                // and no recheck is added.
                starts = m_timerStarts;
            }
            WaitProc(this, true);
            lock (m_lastLock)
            {
                // A name that is still pending while the count is unchanged means WaitProc
                // returned early because the quiet period had not yet passed.
                if (m_lastFileName != null && starts == m_timerStarts)
                {
                    // No new event and timer is expiring, re-check lock state quickly
                    StartTimer(EarlyTimerRecheckDelay);
                }
            }
        }

        private void ImageWatcher_Created(object sender, FileSystemEventArgs e)
        {
            QueueItem(e);
        }

        private void ImageWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            QueueItem(e);
        }
    }
}
