/*
 * Presents the displayable feature gates as checkboxes so the user can turn them on or off. The
 * constructor reads the UI flags and localized strings, then builds one FeatureGateControl per
 * gate from a fresh copy of the manager's gates. OK compares each checkbox with the live gate
 * state, writes overrides only for changes, starts telemetry if anything changed, prompts for a
 * restart when the manager needs one and closes. OnClosed then waits briefly for that telemetry.
 * RestartRequested carries the user's restart choice back to the caller.
 */
using System.Windows;
using System.Windows.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using SyraRex;
using static SyraRex.Logging;
namespace GateManagerManaged
{
    internal partial class GateManagerUI : GateManagerWindowBase
    {
        IntPtr _handle;
        bool _noAutoRestart; // Only tell the user that a restart is required, do not offer to restart
        GateManagerConfig _managerConfig;
        CompositeGateManager _compositeGateManager;
        bool _allowFeedback;
        System.Threading.Tasks.Task _taskTelemetry;


        public GateManagerUI(CompositeGateManager compositeGateManager, bool allowFeedback, UIFlags uiFlags)
            : base(compositeGateManager.PrimaryGateManager.GateManagerConfig)
        {
            _managerConfig = compositeGateManager.PrimaryGateManager.GateManagerConfig;
            _compositeGateManager = compositeGateManager;
            // Feedback is offered only when the caller allows it and the NoSendFeedback flag is
            // clear.
            _allowFeedback = allowFeedback && ((uiFlags & UIFlags.NoSendFeedback) != UIFlags.NoSendFeedback);
            _noAutoRestart = (uiFlags & UIFlags.NoAutoRestart) == UIFlags.NoAutoRestart;
            // Set before InitializeComponent so content created from the markup inherits the
            // current UI culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag);
            InitializeComponent();
            SetupComponents();
        }

        /// <summary>
        /// Stays false unless the restart dialog was shown and the user chose to restart now.
        /// </summary>
        public bool RestartRequested
        {
            get;
            private set;
        }

        public void SetupComponents()
        {
            string key = _allowFeedback ? "FeatureGateDialog_Description" : "FeatureGateDialog_DescriptionNoFeedback";

            // Each localized string replaces the markup text only when a config exists and holds
            // the key. Otherwise the markup default stays.
            if (_managerConfig?.LocalizedStrings.TryGetValue("FeatureGateDialog_Title", out string localeString) == true)
            {
                Title = localeString;
            }
            if (_managerConfig?.LocalizedStrings.TryGetValue(key, out localeString) == true)
            {
                _headerText.Text = localeString;
            }
            if (_managerConfig?.LocalizedStrings.TryGetValue("FeatureGateDialog_EmptyWarning", out localeString) == true)
            {
                _emptyWarningTextBox.Text = localeString;
            }
            if (_managerConfig?.LocalizedStrings.TryGetValue("OkButton", out localeString) == true)
            {
                this._okButton.Content = localeString;
            }
            if (_managerConfig?.LocalizedStrings.TryGetValue("CancelButton", out localeString) == true)
            {
                this._cancelButton.Content = localeString;
            }
            if (_managerConfig?.LocalizedStrings.TryGetValue("DisableAllButton", out localeString) == true)
            {
                this._disableAllButton.Content = localeString;
            }
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Buttons are wired after the stack is built. The stack decides whether Disable All
            // and Cancel are enabled.
            InitializeFeatureStack();
            this._disableAllButton.Click += new RoutedEventHandler(this.DisableAllClick);
            this._okButton.Click += new RoutedEventHandler(this.OkButtonClick);
            this._cancelButton.Click += new RoutedEventHandler(this.OnCancelButtonClick);
        }


        private void InitializeFeatureStack()
        {
            _featureStack.Children.Clear();
            IReadOnlyDictionary<string, ComplexFeatureGate> CFGS = _compositeGateManager.GetComplexFeatureGatesCopy(true, true);
            // Returning early leaves the empty warning visible and the buttons in their markup
            // state.
            if (CFGS.Count <= 0)
            {
                FSLog(LogGateManager.General, "InitializeFeatureStack: No features in feature list.");
                return;
            }

            FeatureGateControl fgc;
            string readString;
            foreach (ComplexFeatureGate cfg in CFGS.Values)
            {
                // Gates that are not displayed get no control, so OK and Disable All never touch
                // them.
                if (cfg.ShouldBeDisplayed)
                {
                    fgc = new FeatureGateControl();
                    fgc.FeatureGateID = cfg.FeatureId;
                    fgc.FeatureGateName = cfg.DisplayName;
                    fgc.FeatureGateDesc = cfg.Description;
                    fgc.AllowFeedback = _allowFeedback;
                    // The checkbox starts from the live state, including any stored user override,
                    // not the cached snapshot.
                    fgc.IsFeatureEnabled = cfg.IsEnabledRealTime;
                    if (_managerConfig?.LocalizedStrings.TryGetValue("SendFeedbackButton", out readString) == true)
                    {
                        fgc.SendFeedbackText = readString;
                    }
                    fgc.SendFeedback += new FeatureGateControl.FeatureGateControlEventHandler(this.OnSendFeedback);
                    _featureStack.Children.Add(fgc);
                }
            }
            // This is also false when no gate was displayable, which keeps the empty warning
            // shown.
            if (_featureStack.Children.Count > 0) // These items get turned off by the emptyWarning.
            {
                _emptyWarningTextBox.Visibility = Visibility.Hidden;
                _disableAllButton.IsEnabled = true;
                _cancelButton.IsEnabled = true;
            }
        }

        public IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero)
                {
                    _handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                }
                return _handle;
            }
        }

        private void OnSendFeedback(FeatureGateControl featureGateControl)
        {
            if (_managerConfig == null)
            {
                return;
            }

            // Builds the feedback page address from the product and locale plus the escaped gate
            // ID and name. A missing ID or name becomes empty.
            string url = string.Format("https://www.vendor.example/eap?product={0}&lang={1}&id={2}&feature={3}",
                _managerConfig.Product,
                _managerConfig.Locale,
                Uri.EscapeDataString(featureGateControl.FeatureGateID ?? string.Empty),
                Uri.EscapeDataString(featureGateControl.FeatureGateName ?? string.Empty));

            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = url;
            // Shell execution lets the system open the address in the default browser.
            startInfo.UseShellExecute = true;
            System.Diagnostics.Process.Start(startInfo);
        }


        private void DisableAllClick(object sender, RoutedEventArgs routedEventArgs)
        {
            foreach (FeatureGateControl fgc in _featureStack.Children.OfType<FeatureGateControl>())
            {
                // Only unchecks the boxes. Nothing is stored until OK.
                fgc.IsFeatureEnabled = false;
            }
        }

        // Saves the updated items to the list after "OK" is clicked.
        private void OkButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // A fresh copy is read so the comparison uses the current live state rather than the
            // state when the dialog opened.
            IReadOnlyDictionary<string, ComplexFeatureGate> updatedFeatureGates = _compositeGateManager.GetComplexFeatureGatesCopy(true,true);

            // Compare changes to gates
            bool featureGateChanged = false;
            foreach (FeatureGateControl fgc in _featureStack.Children.OfType<FeatureGateControl>())
            {
                // Controls whose gate is no longer in the copy are skipped.
                if (updatedFeatureGates.TryGetValue(fgc.FeatureGateID, out ComplexFeatureGate updateFeatureGate))
                {
                    bool isEnabled = fgc.IsFeatureEnabled;
                    // Only boxes that differ are written, so an untouched gate never gains an
                    // explicit override here.
                    if (isEnabled != updateFeatureGate.IsEnabledRealTime)
                    {
                        featureGateChanged = true;
                        _compositeGateManager.OverrideFeatureGate(fgc.FeatureGateID, isEnabled);
                    }
                }
            }

            if (featureGateChanged)
            {
                // The task is kept so OnClosed can wait for it. Its result is not used here.
                _taskTelemetry = _compositeGateManager.SendTelemetryAsync(GateManagerTelemetryReasons.EAPFeaturesStateChanged, true, true);
            }
            else
            {
                FSLog(LogGateManager.General, "No Telemetry will be sent.");
            }
            // Checked after the overrides are written, so the manager sees the new state.
            if (_compositeGateManager.IsRestartRequired)
            {
                PromptToRestart();
            }

            Close();
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_taskTelemetry != null)
            {
                try
                {
                    // Blocks the closing window for up to five seconds. A timeout is logged, and
                    // the send is not cancelled.
                    if (!_taskTelemetry.Wait(5000))
                    {
                        FSLogError(LogGateManager.General, "Timeout sending telemetry. Product={0}, Version={1}", _managerConfig?.Product, _managerConfig?.Version.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // Wait wraps a faulted task's exception. It is logged rather than rethrown, so
                    // closing does not fail because of it.
                    FSLogError(LogGateManager.General, ex, 0xC6);
                }
                _taskTelemetry = null;
            }
        }

        private void PromptToRestart()
        {
            // Fall back to the control's title
            if (_managerConfig?.LocalizedStrings.TryGetValue("FeatureGateDialog_RestartPromptTitle", out string title) != true)
            {
                title = Title;
            }
            // With NoAutoRestart, only an OK box is shown and RestartRequested stays false.
            if (_noAutoRestart)
            {
                // Right-to-left cultures get right-to-left reading in the message box.
                MessageBoxOptions options = System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft ? MessageBoxOptions.RtlReading : MessageBoxOptions.None;
                string message = GetLocalizedString("RestartRequiredDialog_Message", "You must restart to apply these changes.");
                MessageBox.Show(this, message, title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, options);
            }
            else
            {
                var dialog = new RestartPrompt(_managerConfig);
                dialog.Owner = this;
                dialog.Title = title;
                if (_managerConfig?.LocalizedStrings.TryGetValue("RestartRequiredDialog_Message", out string text) == true)
                {
                    dialog.RestartMessage = text;
                }
                if (_managerConfig?.LocalizedStrings.TryGetValue("RestartRequiredDialog_RestartNow", out text) == true)
                {
                    dialog.RestartNowText = text;
                }
                if (_managerConfig?.LocalizedStrings.TryGetValue("RestartRequiredDialog_RestartLater", out text) == true)
                {
                    dialog.RestartLaterText = text;
                }
                // ShowDialog blocks until the prompt closes, so RestartRequested is read after the
                // user's choice.
                _ = dialog.ShowDialog();
                RestartRequested = dialog.RestartRequested;
            }
        }

        private string GetLocalizedString(string keyString, string defaultString)
        {
            // Falls back to the default text when there is no config or the key is missing.
            if (_managerConfig != null && _managerConfig.LocalizedStrings.ContainsKey(keyString))
            {
                return _managerConfig.LocalizedStrings[keyString];
            }
            else
            {
                return defaultString;
            }
        }
    }
}
