/*
 * Hosts a web sign-in page in a WebView2 control and reports through UserAction how the user left
 * it. The constructor records the monitor under the cursor. OnLoaded then builds a WebView2
 * environment over a per-user data folder, locks down browser settings, hooks navigation, message
 * and resource events, and loads the sign-in URL over HTTPS. After each navigation, an injected
 * script and OnWebMessageReceived exchange RequestHeight, HeightResponse and Loaded messages to
 * size the page, and ClampToScreen places the window within that monitor's work area. An fsapp
 * query parameter on a navigation closes the window with a result, switches to the status page or
 * opens the link in the default browser.
 */
using SyraRex;
using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace UserAccountsUI
{
    internal partial class SignInDialog : Window
    {
        /// <summary>
        /// Shape of the RequestHeight message posted by the injected script; ReportedWidth is only
        /// used for horizontal centering in ClampToScreen, never to set a width.
        /// </summary>
        internal sealed class HeightRequest
        {
            public string Name { get; set; }

            public double ReportedHeight { get; set; }

            public double ReportedWidth { get; set; }

            /// <summary>
            /// Only messages named RequestHeight, in any letter case, count as height requests; any
            /// other name makes TryHandleHeightRequest return false so the message is then tried as
            /// Loaded.
            /// </summary>
            public bool IsValid =>
                string.Equals(Name, "RequestHeight", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reply posted back to the page; the script sets its container to ContentHeight pixels and
        /// then reports Loaded.
        /// </summary>
        internal sealed class HeightResponse
        {
            public string Name { get; set; } = "HeightResponse";

            public double ContentHeight { get; set; }
        }
        /// <summary>
        /// The sign-in URL is loaded first; the status URL replaces it when a navigation carries
        /// fsapp=external-status.
        /// </summary>
        private readonly string _signInUrl;
        private readonly string _statusUrl;
        /// <summary>
        /// Profile folder handed to the WebView2 environment, so browser state such as cookies is
        /// kept there between dialogs.
        /// </summary>
        private readonly string _userDataFolder;

        private CoreWebView2Environment _environment;

        /// <summary>
        /// Defaults to Status, so a close that bypasses Close(result), such as the title bar,
        /// reports Status.
        /// </summary>
        public Interop.UserAction UserAction { get; private set; } = Interop.UserAction.Status;

        // Sizing constants (tweak if desired)
        private const double ScreenUsageRatio = 0.90;      // Max fraction of work area height
        /// <summary>
        /// Example: a reported content height of 600 becomes 630, unless 90% of the work area is
        /// smaller.
        /// </summary>
        private const double ExtendHeightRatio = 1.05;      // Allow 5% beyond content if space permits
        /// <summary>
        /// Spliced into the injected script as the delay before it posts Loaded without having
        /// received a HeightResponse.
        /// </summary>
        private const int HeightResponseTimeoutMs = 1200;   // Fallback timeout
        /// <summary>
        /// Reports above this cap, or non-positive, NaN or infinite ones, are logged and get no
        /// reply.
        /// </summary>
        private const double MaxReportedContentHeight = 20000; // Safety cap

        /// <summary>
        /// Height at the end of the last ClampToScreen, compared with the current Height to tell
        /// growth from shrinking.
        /// </summary>
        private double _lastWindowHeight;
        /// <summary>
        /// False until the first ClampToScreen centers the window vertically; later calls only
        /// adjust the top for growth or shrinkage.
        /// </summary>
        private bool _positionInitialized;
        /// <summary>
        /// Set when a Loaded message resizes the WebView; the next SizeChanged clears it and
        /// repositions, so other size changes leave the position alone.
        /// </summary>
        private bool _layoutSizeChangePending;

        /// <summary>
        /// Only grows: TryHandleHeightRequest recomputes it only when a larger height arrives or
        /// none is stored; zero means not yet set.
        /// </summary>
        private double _desiredContentHeight; // Height requested from web content
        private double _reportedContentWidth;

        /// <summary>
        /// Monitor nearest the cursor at construction; Zero means capture failed, and GetWorkArea
        /// then uses the monitor nearest the window.
        /// </summary>
        private IntPtr _initialMonitor = IntPtr.Zero;

        public SignInDialog(string signInUrl, string statusUrl)
        {
            _signInUrl = signInUrl;
            _statusUrl = statusUrl;
            _userDataFolder = UserDataFolder();
            InitializeComponent();

            // OnLoaded sets up the browser once the window is loaded, and OnClosed tears it down.
            Loaded += OnLoaded;
            Closed += OnClosed;

            // Close this window when the user presses Escape
            KeyDown += OnKeyDown;

            SizeChanged += OnSizeChanged;
            // Captured before the window is shown, so sizing uses the monitor the user was
            // pointing at.
            CaptureInitialMonitor();
        }

        private string UserDataFolder()
        {
            // Fixed location under the local application data folder, shared by every instance of
            // this dialog.
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"NordaVo\User Accounts\7E49985673BC4C0C8F31A158BC434B38");
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only size changes that follow a Loaded message reposition the window.
            if (!_layoutSizeChangePending)
            {
                return;
            }

            // Cleared first, so one Loaded message yields exactly one reposition.
            _layoutSizeChangePending = false;
            ClampToScreen();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape reports Status, the same result as a close that bypasses Close(result).
                Close(Interop.UserAction.Status);
                e.Handled = true;
            }

            if(e.Handled == false)
            {
                base.OnKeyDown(e);
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            try
            {
                // Handlers exist only if initialization completed; they are detached and loading
                // is stopped before disposal.
                if (_webView?.CoreWebView2 != null)
                {
                    _webView.CoreWebView2.NavigationStarting -= OnNavigationStarting;
                    _webView.CoreWebView2.NavigationCompleted -= OnNavigationCompleted;
                    _webView.CoreWebView2.WebMessageReceived -= OnWebMessageReceived;
                    _webView.CoreWebView2.Stop();
                }

                // Dispose has its own try so that a failure is logged and the fields below are
                // still cleared.
                try
                {
                    _webView?.Dispose();
                }
                catch (Exception ex)
                {
                    Logging.FSLogError(Logger.General, $"WebView2 dispose failed: {ex}");
                }

                _webView = null;
                _environment = null;
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"Exception {ex}");
            }
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists, so later dialogs
                // reuse the same profile.
                Directory.CreateDirectory(_userDataFolder);
                _environment = await CoreWebView2Environment.CreateAsync(null, _userDataFolder);
                // CoreWebView2 is null until this completes, so settings and handlers must come
                // after it; any failure in these steps closes the dialog with Error.
                await _webView.EnsureCoreWebView2Async(_environment);

                // Status bar, context menus, dev tools, script dialogs and host objects are turned
                // off, while password saving and form autofill stay on for the sign-in form.
                _webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                _webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                _webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
                _webView.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
                _webView.CoreWebView2.Settings.AreHostObjectsAllowed = false;
                _webView.CoreWebView2.Settings.IsPasswordAutosaveEnabled = true;
                _webView.CoreWebView2.Settings.IsGeneralAutofillEnabled = true;
                // Suffix appended to the default user agent, sent to the server with each request.
                _webView.CoreWebView2.Settings.UserAgent += " fsapp/1.0";

                // The filter matches every request of every kind, so OnWebResourceRequested can
                // answer external-open requests itself.
                _webView.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
                _webView.CoreWebView2.WebResourceRequested += OnWebResourceRequested;
                _webView.CoreWebView2.NavigationStarting += OnNavigationStarting;
                _webView.CoreWebView2.NavigationCompleted += OnNavigationCompleted;
                _webView.CoreWebView2.WebMessageReceived += OnWebMessageReceived;

                // The URL is forced to HTTPS on port 443 whatever scheme or port it was given; a
                // malformed URL throws here and the dialog closes with Error.
                var builder = new UriBuilder(_signInUrl);
                builder.Scheme = Uri.UriSchemeHttps;
                builder.Port = 443;
                _webView.Source = new Uri(builder.ToString());
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"SignInDialog WebView2 init failed:\n{ex}");
                Close(Interop.UserAction.Error);
            }
        }

        private void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                // A message is first tried as a height request; if that returns false it is read
                // as Loaded, and anything else is logged as unknown and closes with Error.
                string rawJson = e.WebMessageAsJson;
                if (TryHandleHeightRequest(rawJson))
                {
                    return;
                }

                var loaded = JsonSerializer.Deserialize(rawJson, UserAccountsJsonContext.Default.Loaded);
                if (loaded?.IsValid == true)
                {
                    // Loaded carries the page's final size; the pending flag makes the next
                    // SizeChanged reposition the window.
                    Title = loaded.Title;
                    _webView.Width = loaded.Width;
                    _webView.Height = loaded.Height;

                    _layoutSizeChangePending = true;
                    // Restores a minimized or maximized window so the new size and position take
                    // effect.
                    WindowState = WindowState.Normal;

                    // Only the first Loaded message activates the window and focuses the page;
                    // later navigations resize without taking focus.
                    if (_firstResize)
                    {
                        _firstResize = false;
                        Activate();
                        _webView.Focus();
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // A message that fails to parse as Loaded also closes the dialog with Error.
                Logging.FSLogError(Logger.General, $"Exception: {e.WebMessageAsJson}\n{ex}");
                Close(Interop.UserAction.Error);
                return;
            }

            Logging.FSLogError(Logger.General, "Unknown message: " + e.WebMessageAsJson);
            Close(Interop.UserAction.Error);
        }

        /// <summary>
        /// Returns true for any RequestHeight, even one with a rejected height, so the caller stops
        /// there; false passes the message on to the Loaded check.
        /// </summary>
        private bool TryHandleHeightRequest(string json)
        {
            HeightRequest request = null;
            try
            {
                // A parse failure returns false and leaves the Loaded parse to decide.
                request = JsonSerializer.Deserialize(json, UserAccountsJsonContext.Default.HeightRequest);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, "HeightRequest deserialization failed: " + ex.Message);
                return false;
            }

            if (request?.IsValid != true)
            {
                return false;
            }

            double height = request.ReportedHeight;
            // Rejected heights get no reply, so the script's fallback timer posts Loaded after
            // HeightResponseTimeoutMs.
            if (double.IsNaN(height) || double.IsInfinity(height) || height <= 0 || height > MaxReportedContentHeight)
            {
                Logging.FSLogError(Logger.General, $"Invalid reported height: {height}");
                return true;
            }

            // Store width but don't apply it - only height management
            _reportedContentWidth = request.ReportedWidth;

            // Example: with 630 stored, a report of 500 keeps 630; a report of 800 on a 1000-high
            // work area gives min(840, 900) = 840.
            if (height > _desiredContentHeight || _desiredContentHeight <= 0)
            {
                ApplyLayoutConstraints(height, GetWorkArea());
            }

            // Replies with the stored height, or with the raw report if no positive height is
            // stored.
            var response = new HeightResponse
            {
                ContentHeight = _desiredContentHeight > 0 ? _desiredContentHeight : height
            // Width is managed entirely by the website - no width response needed
            };

            try
            {
                // The WebView may be gone if the dialog closed meanwhile; a posting failure is
                // logged, and the request still counts as handled.
                if (_webView?.CoreWebView2 != null)
                {
                    _webView.CoreWebView2.PostWebMessageAsJson(JsonSerializer.Serialize(response, UserAccountsJsonContext.Default.HeightResponse));
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, "Posting HeightResponse failed: " + ex.Message);
            }
            return true;
        }

        private void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // After each navigation the script measures the body's first element (or the body),
            // posts RequestHeight, and on the first message back applies ContentHeight if it is a
            // HeightResponse, then posts Loaded with the final size; a timer posts Loaded anyway
            // after HeightResponseTimeoutMs.
            _webView.ExecuteScriptAsync($@"
                (function() {{
                    if (!window.chrome || !window.chrome.webview) return;
                    const container = document.body.firstElementChild || document.body;
                    const rect = container.getBoundingClientRect();
                    window.chrome.webview.postMessage({{
                        Name: 'RequestHeight',
                        Title: document.title,
                        ReportedHeight: rect.height,
                        ReportedWidth: rect.width
                    }});
                    const handler = (ev) => {{
                        const msg = ev.data;
                        if (msg && msg.Name === 'HeightResponse')
                            container.style.height = msg.ContentHeight + 'px';
                        const finalRect = container.getBoundingClientRect();
                        window.chrome.webview.postMessage({{
                            Name: 'Loaded',
                            Title: document.title,
                            Width: finalRect.width,
                            Height: finalRect.height
                        }});
                        window.chrome.webview.removeEventListener('message', handler);
                        clearTimeout(fallbackTimer);
                    }};
                    window.chrome.webview.addEventListener('message', handler);
                    const fallbackTimer = setTimeout(() => {{
                        try {{
                            const finalRect = container.getBoundingClientRect();
                            window.chrome.webview.postMessage({{
                                Name: 'Loaded',
                                Title: document.title,
                                Width: finalRect.width,
                                Height: finalRect.height
                            }});
                            window.chrome.webview.removeEventListener('message', handler);
                        }} catch(_){{
                        }}
                    }}, {HeightResponseTimeoutMs});
                }})();")
                    .ContinueWith(t =>
                    {
                        // The continuation runs on the UI context; script failures are only logged
                        // and the dialog stays open.
                        if (t.IsFaulted)
                        {
                            Logging.FSLogError(Logger.General, "Script injection failed: " + t.Exception?.GetBaseException().Message);
                        }
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Query parameter name whose value drives OnNavigationStarting and OnWebResourceRequested.
        /// </summary>
        private const string FsAppId = "fsapp";
        private const string FsAppAction_ExternalOpen = "external-open";

        private void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            var uri = e?.Request?.Uri;
            if (e == null || uri == null)
                return;

            // A missing parameter gives an empty string, so the request proceeds; matching
            // requests get an empty 204 reply, so the WebView loads nothing while
            // OnNavigationStarting opens the link externally.
            if (GetQueryParameter(uri, FsAppId).StartsWith(FsAppAction_ExternalOpen, StringComparison.OrdinalIgnoreCase))
            {
                e.Response = _webView.CoreWebView2.Environment.CreateWebResourceResponse(
                    null,               // empty body
                    204,                // No Content
                    "No Content",
                    null                // no headers needed
                );
            }
        }

        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // Prefixes match in any letter case; a navigation with no fsapp value or an unmatched
            // one proceeds unchanged.
            string fsapp = GetQueryParameter(e.Uri, FsAppId);
            // The close branches leave the navigation uncancelled and simply close with the
            // matching result.
            if (fsapp.StartsWith("success-close", StringComparison.OrdinalIgnoreCase))
            {
                Close(Interop.UserAction.Status);
            }
            else if (fsapp.StartsWith("close", StringComparison.OrdinalIgnoreCase))
            {
                Close(Interop.UserAction.NoAction);
            }
            else if (fsapp.StartsWith("fail", StringComparison.OrdinalIgnoreCase))
            {
                Close(Interop.UserAction.Error);
            }
            else if (fsapp.StartsWith("external-status", StringComparison.OrdinalIgnoreCase))
            {
                // Opens the link externally, then points the WebView at the status URL, which
                // starts a new navigation through this handler.
                UIHelper.TryLaunchInDefaultBrowser(e.Uri);
                _webView.Source = new Uri(_statusUrl);
            }
            else if (fsapp.StartsWith("external-close", StringComparison.OrdinalIgnoreCase))
            {
                UIHelper.TryLaunchInDefaultBrowser(e.Uri);
                Close(Interop.UserAction.NoAction);
            }
            else if (fsapp.StartsWith(FsAppAction_ExternalOpen, StringComparison.OrdinalIgnoreCase))
            {
                // Cancelled so the page stays where it is while the link opens in the default
                // browser.
                e.Cancel = true; // Prevent navigation
                UIHelper.TryLaunchInDefaultBrowser(e.Uri); // Open in default browser
                return;
            }
        }

        /// <summary>
        /// Returns the unescaped value of the first pair whose name matches key in any letter case;
        /// for example, the query ?fsapp=close&amp;x=1 with key fsapp gives close. Pairs without
        /// '=' are skipped, and a missing key or an unparsable URI gives an empty string, never
        /// null.
        /// </summary>
        private static string GetQueryParameter(string uri, string key)
        {
            try
            {
                var query = new Uri(uri).Query;
                if (string.IsNullOrEmpty(query))
                    return string.Empty;

                foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    // Splitting at the first '=' only keeps any '=' that appears inside the value.
                    var kv = pair.Split('=', 2);
                    if (kv.Length == 2 && string.Equals(kv[0], key, StringComparison.OrdinalIgnoreCase))
                        return Uri.UnescapeDataString(kv[1]);
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Every programmatic close in this dialog goes through here, so UserAction is set before
        /// Closed fires.
        /// </summary>
        private void Close(Interop.UserAction result)
        {
            UserAction = result;
            Close();
        }

        /// <summary>
        /// Cleared by the first Loaded message, so activation and focus happen only once.
        /// </summary>
        private bool _firstResize = true;

        /// <summary>
        /// Centers horizontally, using the page's reported width when known; for example, a work
        /// area from 0 wide 1920 and a width of 500 gives Left 710. The first call also centers
        /// vertically; later calls keep the bottom edge fixed when the window grows and only clamp
        /// when it shrinks.
        /// </summary>
        private void ClampToScreen()
        {
            Rect wa = GetWorkArea();

            // Use ACTUAL reported width instead of Width property (which might be constrained)
            double actualWidth = _reportedContentWidth > 0 ? _reportedContentWidth : Width;
            double workCenter = wa.Left + (wa.Width - actualWidth) / 2.0;
            if (workCenter < wa.Left)
                workCenter = wa.Left;
            else if (workCenter + actualWidth > wa.Right)
                workCenter = wa.Right - actualWidth;
            Left = workCenter;

            if (!_positionInitialized)
            {
                // Centered, then moved up if it overruns the bottom and down if it is taller than
                // the area, so the top edge stays visible.
                double top = wa.Top + (wa.Height - Height) / 2.0;
                if (top + Height > wa.Bottom)
                    top = wa.Bottom - Height;
                if (top < wa.Top)
                    top = wa.Top;
                Top = top;

                _positionInitialized = true;
                _lastWindowHeight = Height;
                return;
            }

            // Successive positions: the window grows upward while space permits
            if (Height > _lastWindowHeight)  // Window grew taller
            {
                // Keep the bottom edge fixed so the window grows upward
                double newTop = Top + (_lastWindowHeight - Height);

                // If expansion would push top above work area...
                if (newTop < wa.Top)
                {
                    // Top position is maxed out, window grows DOWNWARD
                    newTop = wa.Top;
                }

                // Check if bottom would go beyond work area
                double newBottom = newTop + Height;
                // Example: Top 300 with height 400 growing to 500 gives newTop 200; had that been
                // -50 with a work-area top of 0, the top pins at 0 and the extra 50 extends
                // downward, pulled back up if it crosses the bottom.
                if (newBottom > wa.Bottom)
                {
                    // Shift up so the bottom stays inside the work area
                    newTop -= (newBottom - wa.Bottom);
                }

                // Ensure top doesn't go below work area (safety check)
                if (newTop < wa.Top)
                    newTop = wa.Top;

                Top = newTop;
            }
            // Handle shrinking (rare but possible)
            else if (Height < _lastWindowHeight)
            {
                // When shrinking, only keep the window inside the work area vertically
                if (Top < wa.Top) Top = wa.Top;
                if (Top + Height > wa.Bottom) Top = wa.Bottom - Height;
            }

            // Final safety checks
            if (Top + Height > wa.Bottom)
                Top = wa.Bottom - Height;

            // Checked after the bottom clamp, so a window taller than the work area keeps its top
            // visible.
            if (Top < wa.Top)
                Top = wa.Top;

            // Recorded for the next call to compare against.
            _lastWindowHeight = Height;
        }

        private void ApplyLayoutConstraints(double contentHeight, Rect wa)
        {
            // Adds 5% to the content height and caps it at 90% of the work area; for example, a
            // 1000-high area and 900 of content give min(945, 900) = 900.
            double maxAllowed = wa.Height * ScreenUsageRatio;
            _desiredContentHeight = Math.Min(contentHeight * ExtendHeightRatio, maxAllowed);
        }

        private Rect GetWorkArea()
        {
            // Uses the monitor captured at construction if there is one, otherwise the one nearest
            // this window; if GetMonitorInfo fails, the primary work area from SystemParameters is
            // used.
            var hWnd = new WindowInteropHelper(this).Handle;
            var mi = new NativeMethods.MONITORINFO
            {
                cbSize = Marshal.SizeOf(typeof(NativeMethods.MONITORINFO))
            };
            if (NativeMethods.GetMonitorInfo(_initialMonitor != IntPtr.Zero ? _initialMonitor : NativeMethods.MonitorFromWindow(hWnd, NativeMethods.MONITOR_DEFAULTTONEAREST), ref mi))
            {
                NativeMethods.RECT r = mi.rcWork;

                // Convert to WPF DIPs
                var dpi = VisualTreeHelper.GetDpi(this);
                double scaleX = dpi.DpiScaleX;
                double scaleY = dpi.DpiScaleY;

                // GetMonitorInfo reports physical pixels; dividing by the DPI scale gives WPF
                // units, so 2880 pixels at scale 1.5 become 1920.
                return new Rect(r.Left / scaleX, r.Top / scaleY, (r.Right - r.Left) / scaleX, (r.Bottom - r.Top) / scaleY);
            }
            return new Rect(SystemParameters.WorkArea.Left, SystemParameters.WorkArea.Top,
                            SystemParameters.WorkArea.Width, SystemParameters.WorkArea.Height);
        }

        /// <summary>
        /// Records the monitor nearest the cursor; if the cursor position can't be read, the field
        /// stays Zero.
        /// </summary>
        private void CaptureInitialMonitor()
        {
            try
            {
                if (NativeMethods.GetCursorPos(out var pt))
                {
                    _initialMonitor = NativeMethods.MonitorFromPoint(pt, NativeMethods.MONITOR_DEFAULTTONEAREST);
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"CaptureInitialMonitor failed: {ex}");
            }
        }
    }
}
