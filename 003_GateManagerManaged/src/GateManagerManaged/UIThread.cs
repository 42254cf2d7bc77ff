/*
 * Runs a WPF window on a dedicated STA thread with its own dispatcher loop, and reports when that
 * window appears and when it goes away. ShowWindow reuses the current window if one is set.
 * Otherwise it starts a thread that applies the culture, wraps the GateManager in a
 * CompositeGateManager, builds the window through the subclass's CreateWindow and runs the
 * dispatcher until the window closes. WindowStateChanged passes (handle, true) on load or reshow
 * and (handle, false) after close. The subclasses supply the window type and its flags.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

using SyraRex;

using Exc = System.Exception;
using WP = System.Windows.Threading;
using CultureInfo = System.Globalization.CultureInfo;

namespace GateManagerManaged
{
    abstract class UIThread<T> where T : Window
    {
        private GateManager _gateManager;
        private bool _useGateManagerLocale;
        private IntPtr _windowHandle; // Cache because WPF has special behavior after window handle is disposed.

        protected abstract T CreateWindow(CompositeGateManager compositeGateManager);

        public event Action<IntPtr, bool> WindowStateChanged;

        public UIThread(GateManager gateManager, IntPtr hWndParent, bool useGateManagerLocale = true)
        {
            _gateManager = gateManager;
            _useGateManagerLocale = useGateManagerLocale;
            HWndParent = hWndParent;
        }

        public IntPtr HWndParent { get; private set; }
        protected T Window { get; private set; }
        protected CompositeGateManager CompositeGateManager { get; private set; }

        public bool ShowWindow()
        {
            // Window is created on the UI thread, so reactivating it has to go through that
            // window's Dispatcher rather than touching it from the caller's thread.
            if (Window != null)
            {
                Logging.FSLog(LogGateManager.General, "Gate Manager Diagnostic UI is already running.");

                // This function activates and displays the window. The window is restored if minimized.
                Window.Dispatcher.Invoke(() =>
                {
                    if (Window.WindowState == WindowState.Minimized)
                    {
                        Window.WindowState = WindowState.Normal;
                    }

                    WindowStateChanged?.Invoke(WindowHandle, true);
                });

                return true;
            }

            var uiThread = new System.Threading.Thread(() =>
            {
                // The locale is applied only when the constructor flag is true and the config has
                // a Locale; DiagnosticUIThread passes false, so its thread keeps the default
                // culture.
                CultureInfo cultureInfo = _useGateManagerLocale ? _gateManager.GateManagerConfig?.Locale : null;
                if (cultureInfo != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                }

                // The CompositeGateManager is disposed only after Dispatcher.Run returns, which is
                // after the window has closed and the dispatcher has shut down.
                using (CompositeGateManager = new CompositeGateManager(_gateManager))
                {
                    Window = CreateWindow(CompositeGateManager);

                    // Handlers are attached before Show so that Loaded is not missed.
                    Window.Loaded += OnWindowLoaded;
                    Window.Closed += OnWindowClosed;

                    if (HWndParent != IntPtr.Zero)
                    {
                        try
                        {
                            // If the parent handle is not a WPF HwndSource whose root visual is a
                            // Window, the cast yields null and the window simply has no owner.
                            Window.Owner = HwndSource.FromHwnd(HWndParent)?.RootVisual as Window;
                        }
                        catch (Exception ex)
                        {
                            Logging.FSLogWarning(LogGateManager.General, "Failed to set window owner. Exception: {0}", ex.Message);
                            // CenterOwner has nothing to centre on without an owner, so the window
                            // falls back to Manual placement.
                            if (Window.WindowStartupLocation == WindowStartupLocation.CenterOwner)
                            {
                                Window.WindowStartupLocation = WindowStartupLocation.Manual;
                            }
                        }
                    }

                    Window.Show();
                    // This blocks until OnWindowClosed requests dispatcher shutdown; without it
                    // the window would get no message loop.
                    WP.Dispatcher.Run();
                }

                // Calling back to user from this thread, not from window thread.
                IntPtr closedHandle = WindowHandle;
                // The handle is captured before the field is cleared below, so the closed callback
                // still receives the old window's handle.
                _ = System.Threading.Tasks.Task.Run(() => WindowStateChanged?.Invoke(closedHandle, false))
                    .ConfigureAwait(continueOnCapturedContext: false);

                // Clearing the cache makes the getter read a fresh handle for the next window this
                // instance shows.
                WindowHandle = IntPtr.Zero;
            });

            // Change apartment state to STA before calling WPF component.
            // https://learn.microsoft.com/en-us/dotnet/standard/threading/threads-and-apartments
            // https://stackoverflow.com/questions/1153088/when-using-multithreading-with-wpf-how-to-set-the-thread-to-sta
            uiThread.SetApartmentState(System.Threading.ApartmentState.STA);
            uiThread.Start();

            return true;
        }

        public void CloseWindow()
        {
            if (Window == null)
            {
                Logging.FSLog(LogGateManager.General, "No window to close.");
                return;
            }

            // The dispatcher is captured first because Close raises Closed, and OnWindowClosed
            // sets Window to null.
            Dispatcher dispatcher = Window.Dispatcher;
            dispatcher.Invoke(() =>
            {
                Window.Close();
            });

            try
            {
                // Waits up to 15000 ms for the UI thread to leave its dispatcher loop and run its
                // cleanup; on timeout it only logs.
                if (!dispatcher.Thread.Join((int)TimeSpan.FromSeconds(15).TotalMilliseconds))
                {
                    Logging.FSLogError(LogGateManager.General, "UI thread is not exiting after specified timeout.");
                }
            }
            catch (Exc exception)
            {
                Logging.FSLogError(LogGateManager.General, exception);
            }
        }

        public IntPtr WindowHandle
        {
            get
            {
                // The handle stays zero until the window's native handle exists; once read it is
                // kept even after Window is cleared.
                if (_windowHandle == IntPtr.Zero
                    && Window != null)
                {
                    _windowHandle = new WindowInteropHelper(Window).Handle;
                }
                return _windowHandle;
            }
            set
            {
                _windowHandle = value;
            }
        }

        protected virtual void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            WindowStateChanged?.Invoke(WindowHandle, true);
        }

        protected virtual void OnWindowClosed(object sender, EventArgs e)
        {
            // Ending the dispatcher lets the UI thread return from Run. Clearing Window lets the
            // next ShowWindow create a new window instead of reactivating this one.
            Window?.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
            Window = null;
        }
    }

    class DiagnosticUIThread : UIThread<DiagnosticWindow>
    {
        public DiagnosticUIThread(GateManager gateManager, IntPtr hWndParent, DiagUIFlags diagUIFlags) :
            base(gateManager, hWndParent, useGateManagerLocale: false)
        {
            // The flags are stored but not used by CreateWindow here.
            DiagUIFlags = diagUIFlags;
        }

        public DiagUIFlags DiagUIFlags { get; private set; }

        protected override DiagnosticWindow CreateWindow(CompositeGateManager compositeGateManager)
        {
            return new DiagnosticWindow(compositeGateManager);
        }
    }

    class EarlyAdopterProgramUIThread : UIThread<GateManagerUI>
    {
        private readonly bool _allowFeedback;
        public EarlyAdopterProgramUIThread(GateManager gateManager, IntPtr hWndParent, UIFlags uiFlags, bool allowFeedback) :
            base(gateManager, hWndParent)
        {
            UIFlags = uiFlags;
            _allowFeedback = allowFeedback;
        }

        public UIFlags UIFlags { get; private set; }
        public bool RestartRequested { get; private set; }

        protected override GateManagerUI CreateWindow(CompositeGateManager compositeGateManager)
        {
            return new GateManagerUI(compositeGateManager, _allowFeedback, UIFlags);
        }

        protected override void OnWindowClosed(object sender, EventArgs e)
        {
            if (Window != null)
            {
                // The value is copied before the base call, because the base clears Window.
                RestartRequested = Window.RestartRequested;
            }

            base.OnWindowClosed(sender, e);
        }
    }
}
