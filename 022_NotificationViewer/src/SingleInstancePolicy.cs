/*
 * Lets only one copy of the application run at a time and passes control back to the running copy.
 * Every process opens the same named mutex and the same named auto-reset event. The process that
 * creates the mutex starts a background thread that waits on the event and, on each signal, brings
 * the main window forward on the UI thread. A later process signals the event once and returns
 * false.
 */
using System.Threading;
using System.Windows;

namespace NotificationViewer;

internal class SingleInstancePolicy(Application app)
{
    private Mutex? m_singleInstanceMutex;
    private EventWaitHandle? m_singleInstanceEvent;
    private readonly Application m_app = app;

    // Unique identifier for this application.
    private static readonly string MutexName = "FS_NotificationViewer_Instance_mutex";
    private static readonly string EventName = "FS_NotificationViewer_Instance_event";

    public bool TryEnforce()
    {
        // firstInstance is true only when this call created the named mutex. The mutex and the
        // event stay referenced in fields for the life of this object.
        m_singleInstanceMutex = new Mutex(true, MutexName, out var firstInstance);
        m_singleInstanceEvent = new EventWaitHandle(false, EventResetMode.AutoReset, EventName);

        if(firstInstance)
        {
            // start a thread waiting for another instance to ask us to use the main window.
            var thr = new Thread(() => {
                while(m_singleInstanceEvent.WaitOne())
                {
                    m_app.Dispatcher.BeginInvoke(() => {
                        BringWindowToForeground(m_app.MainWindow!);
                    });
                }
            }){ IsBackground = true };

            thr.Start();

            return true;
        }
        else
        {
            // tell the first process to show its window.
            m_singleInstanceEvent.Set();
            return false;
        }
    }

    private static void BringWindowToForeground(Window window)
    {
        // Minimizing first and then restoring leaves the window in Normal state, whatever its
        // state was, before Activate gives it focus.
        window.WindowState = WindowState.Minimized;
        window.Show();
        window.WindowState = WindowState.Normal;
        window.Activate();
    }
}
