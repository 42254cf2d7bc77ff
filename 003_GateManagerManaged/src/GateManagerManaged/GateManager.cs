/*
 * Keeps the run-time state of a product's feature gates and decides whether each one is on.
 * Initialize validates the caller's configuration and calls LoadFeaturesStates. That builds a
 * ComplexFeatureGate per configured gate from stored settings, suppression flags and admin flags,
 * then queries the feature flag service, synchronously or on a background task. Service answers,
 * user overrides and service push events all go through the shared _featureStates dictionary under
 * its lock, are saved back through FeatureGateSettingsFactory, and are reported to registered
 * callbacks and the ComplexFeatureGateStateChanged event. Destroy, run from Dispose or the
 * finalizer, closes the UI windows, waits for the background tasks and releases the service.
 */
namespace GateManagerManaged
{
    using FeatureFlagService;
    using SyraRex;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using static FeatureFlagService.FeatureFlagServiceFactory;

    /// <summary>
    /// One instance serves one product configuration; the dictionary, callback list and service are
    /// reached from caller threads, thread-pool tasks, UI threads and service events, so each is
    /// guarded by its own lock.
    /// </summary>
    public sealed class GateManager : IDisposable
    {
        /// <summary>
        /// Gate Manager configuration which is provided by the caller during Gate Manager initialization.
        /// </summary>
        private GateManagerConfig _gateManagerConfig;

        /// <summary>
        /// Object used to lock between threads.
        /// </summary>
        private readonly object _serviceLock = new object();

        /// <summary>
        /// Interface to a feature flag client object used to get the Feature Gates.
        /// </summary>
        private IFeatureFlagService _featureFlagService;

        /// <summary>
        /// A dictionary of the Feature Gate objects that were dynamically received during the Feature Gate Manager process execution.
        /// </summary>
        private readonly Dictionary<string, ComplexFeatureGate> _featureStates = new Dictionary<string, ComplexFeatureGate>();

        /// <summary>
        /// A list of callback methods provided by the clients of the Feature Gate Manager for raising events from this DLL.
        /// </summary>
        private readonly List<IGateManagerCallback> _gateManagerCallbacks = new List<IGateManagerCallback>();

        /// <summary>
        /// Loaded feature gate settings.
        /// </summary>
        private FeatureGateSettings _featureGateSettings;

        /// <summary>
        /// Early Adopter Program UI thread object reference.
        /// </summary>
        private EarlyAdopterProgramUIThread _earlyAdopterProgramUIThread;

        /// <summary>
        /// Diagnostic UI thread object reference.
        /// </summary>
        private DiagnosticUIThread _diagnosticUIThread;

        /// <summary>
        /// Gate Manager interactive user indicator.
        /// </summary>
        internal GateManager(bool isInteractiveUser) { IsInteractiveUser = isInteractiveUser; }

        /// <summary>
        /// When false, feature states are neither saved nor dumped, the service is not queried, and
        /// the feedback option is not offered in the UI.
        /// </summary>
        internal bool IsInteractiveUser { get; private set; }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~GateManager()
        {
            // Destroy nulls each reference it tears down, so a run here after Dispose finds little
            // left to do.
            Destroy();
        }

        /// <summary>
        /// IDisposable.Dispose()
        /// </summary>
        public void Dispose()
        {
            // Shares the same teardown path as the finalizer; each stage of Destroy checks for
            // null first, so calling it more than once does not fail.
            Destroy();
        }

        /// <summary>
        /// GateManagerStates property uses a static backing field because of the use of static methods for getting and setting the states.
        /// </summary>
        internal static GateManagerStates GateManagerStates{ get; set; } = new GateManagerStatesFromStorage();

        /// <summary>
        /// AsyncQueryFeatureGateService property uses a static backing field because of the use of a static method for querying the states.
        /// </summary>
        internal static bool AsyncQueryFeatureGateService { get; set; } = true;

        /// <summary>
        /// Dump feature gates diagnostics to a file. Can be used in performance measurements.
        /// </summary>
        internal static bool DumpFeatureGatesDiagnostics { get; set; } = true;

        /// <summary>
        /// Process-wide one-shot user suppression requests: null means storage has not been read
        /// yet in this process, so only the first LoadFeaturesStates in the process reads and
        /// consumes them.
        /// </summary>
        private static bool? _eapFeaturesUserSuppressed = null;
        private static bool? _productionFeaturesUserSuppressed = null;

        /// <summary>
        /// Initialization.
        /// </summary>
        internal bool Initialize(GateManagerConfig gateManagerConfig)
        {
            // Each failed check returns false before the config is stored, so a rejected call
            // leaves any earlier config in place.
            if (gateManagerConfig == null)
            {
                Logging.FSLogError(LogGateManager.General, "Gate Manager Config is not initialized.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(gateManagerConfig.Product))
            {
                Logging.FSLogError(LogGateManager.General, "Gate Manager Config Product name is empty.");
                return false;
            }

            if (gateManagerConfig.Version == null)
            {
                Logging.FSLogError(LogGateManager.General, "Gate Manager Config Product version is not set.");
                return false;
            }

            // Use the initial _gateManagerConfig even if the config fails because 
            // it needs to be used in the Destroy method during the failure clean up.
            _gateManagerConfig = gateManagerConfig;

            // Loading also starts the service query, so when the query runs synchronously or the
            // version has changed, Initialize can block until it finishes.
            LoadFeaturesStates();

            return true;
        }

        /// <summary>
        /// Called to update configuration (e.g. UI Locale).
        /// </summary>
        public bool UpdateConfiguration(GateManagerConfig gateManagerConfig)
        {
            // Both configs are needed: the stored one is edited in place and the new one only
            // supplies values.
            if (_gateManagerConfig == null || gateManagerConfig == null)
            {
                Logging.FSLogError(LogGateManager.General, "Gate Manager Config is null.");
                return false;
            }

            // Locale is compared with Equals, so an equal locale leaves the config, gate texts and
            // windows untouched and only the loop below runs, without changing anything.
            bool localeChanged = !_gateManagerConfig.Locale.Equals(gateManagerConfig.Locale);

            if (localeChanged)
            {
                Logging.FSLogInformation(LogGateManager.General,
                    $"{_gateManagerConfig.Product} {_gateManagerConfig.Version} - Change locale from {_gateManagerConfig.Locale} to {gateManagerConfig.Locale}");

                _gateManagerConfig.Locale = gateManagerConfig.Locale;
                _gateManagerConfig.LocalizedStrings = gateManagerConfig.LocalizedStrings;
            }

            // Gate IDs in the new config that were not loaded at initialization are ignored; this
            // method never adds or removes gates.
            foreach (var featureGate in gateManagerConfig.FeatureGates)
            {
                ComplexFeatureGate complexFeatureGate = null;

                if (_featureStates.TryGetValue(featureGate.FeatureId, out complexFeatureGate))
                {
                    if (localeChanged)
                    {
                        // Update only information that is locale dependent.
                        complexFeatureGate.DisplayName = featureGate.DisplayName;
                        complexFeatureGate.Description = featureGate.Description;
                    }
                }
            }

            // Open windows are closed and rebuilt so they show the new locale; windows that are
            // not open stay closed.
            if (localeChanged && OperatingSystem.IsWindows())
            {
                ReshowUI();
                ReshowDiagUI();
            }

            return true;
        }

        /// <summary>
        /// Destroy the Gate Manager instance.
        /// </summary>
        internal bool Destroy()
        {
            // The UI thread types are WPF types: touch them only where the Windows desktop runtime is.
            if (OperatingSystem.IsWindows())
            {
                // Windows go first so no UI thread is left reading feature states that are cleared
                // further down.
                CloseUIThreads();
            }

            // The query task is waited on before the telemetry task because it is the query task
            // that assigns _taskTelemetry; waiting first gives it a chance to do so before the
            // check below.
            if (_taskQueryFeatureGateService != null)
            {
                try
                {
                    // Wait throws if the task faulted; the catch logs that, and the reference is
                    // dropped either way, so a hung or failed task never stops teardown.
                    if (!_taskQueryFeatureGateService.Wait(5000))
                    {
                        Logging.FSLogError(LogGateManager.General,
                            "Timeout query feature flag service. Product={0}, Version={1}",
                            _gateManagerConfig?.Product, _gateManagerConfig?.Version);
                    }
                }
                catch (Exception exception)
                {
                    Logging.FSLogError(LogGateManager.General, exception);
                }
                _taskQueryFeatureGateService = null;
            }

            if (_taskTelemetry != null)
            {
                try
                {
                    if (!_taskTelemetry.Wait(5000))
                    {
                        Logging.FSLogError(LogGateManager.General,
                            "Timeout sending telemetry. Product={0}, Version={1}",
                            _gateManagerConfig?.Product, _gateManagerConfig?.Version);
                    }
                }
                catch (Exception exception)
                {
                    Logging.FSLogError(LogGateManager.General, exception);
                }
                _taskTelemetry = null;
            }

            // Taken so teardown cannot overlap UpdateFeaturesServiceEnabled creating or using the
            // service on another thread.
            lock (_serviceLock)
            {
                _featureFlagService?.Destroy();
                _featureFlagService = null;
            }

            // After this, IsFeatureEnabled and the other lookups return their not-found result
            // until Initialize is called again.
            lock (_featureStates)
            {
                _featureStates.Clear();
            }

            // Without loaded settings, SaveFeatureStatesAndDumpDiagnostics returns at once, so no
            // save can follow teardown.
            _featureGateSettings = null;

            return true;
        }

        /// <summary>
        /// Both windows are closed in the same way; clearing the references lets a later ShowUI or
        /// ShowDiagUI build new UI threads.
        /// </summary>
        private void CloseUIThreads()
        {
            _earlyAdopterProgramUIThread?.CloseWindow();
            _earlyAdopterProgramUIThread = null;

            _diagnosticUIThread?.CloseWindow();
            _diagnosticUIThread = null;
        }

        /// <summary>
        /// Returns false when Initialize has not stored a config.
        /// </summary>
        internal bool IsForProduct(string product, Version version)
        {
            bool isMatch;

            if (_gateManagerConfig == null)
            {
                Logging.FSLogError(LogGateManager.General, "Feature Flag Config is not set.");
                return false;
            }

            // The product names are compared ignoring case, so "Word" and "WORD" match.
            isMatch = String.Compare(_gateManagerConfig.Product, product, true) == 0;
            return isMatch;
        }

        /// <summary>
        /// Get a reference to the Gate Manager configuration.
        /// </summary>
        internal GateManagerConfig GateManagerConfig
        {
            get { return _gateManagerConfig; }
        }

        /// <summary>
        /// Register a Gate Manager callback object.
        /// </summary>
        public bool RegisterCallback(IGateManagerCallback gateManagerCallback)
        {
            // Contains uses the callback's equality, so registering the same object twice returns
            // false and leaves a single entry.
            lock (_gateManagerCallbacks)
            {
                if (_gateManagerCallbacks.Contains(gateManagerCallback))
                {
                    Logging.FSLogError(LogGateManager.General, "Gate Manager Callback already exists. {0}", gateManagerCallback.ToString());
                    return false;
                }

                _gateManagerCallbacks.Add(gateManagerCallback);
            }

            return true;
        }

        /// <summary>
        /// Unregister a Gate Manager callback object.
        /// </summary>
        public bool UnregisterCallback(IGateManagerCallback gateManagerCallback)
        {
            lock (_gateManagerCallbacks)
            {
                // An unknown callback is logged and reported as false; the list stays as it was.
                if (!_gateManagerCallbacks.Contains(gateManagerCallback))
                {
                    Logging.FSLogError(LogGateManager.General, "Gate Manager Callback doesn't exist. {0}", gateManagerCallback.ToString());
                    return false;
                }

                _gateManagerCallbacks.Remove(gateManagerCallback);
            }

            return true;
        }

        /// <summary>
        /// Returns a snapshot so callbacks run without the lock held, and a callback that registers
        /// or unregisters during a notification does not change the list being walked.
        /// </summary>
        private IGateManagerCallback[] GetCallbacks()
        {
            lock (_gateManagerCallbacks)
            {
                return _gateManagerCallbacks.ToArray();
            }
        }

        /// <summary>
        /// Get an internal reference to the complex feature gate class.
        /// </summary>
        private ComplexFeatureGate GetComplexFeatureGate(string featureId)
        {
            ComplexFeatureGate complexFeatureGate;

            // Null, empty and whitespace IDs are rejected before the lookup; callers treat the
            // null result as "unknown gate".
            if (string.IsNullOrWhiteSpace(featureId))
            {
                Logging.FSLogError(LogGateManager.General, "Feature Gate ID is empty.");
                return null;
            }

            // Returns the live stored object, not a copy; callers that change it do so outside
            // this lock.
            lock (_featureStates)
            {
                if (!_featureStates.TryGetValue(featureId, out complexFeatureGate))
                {
                    Logging.FSLogError(LogGateManager.General, "Feature Gate ID was not found in known Feature Gates. ID = {0}", featureId);
                    return null;
                }
            }

            return complexFeatureGate;
        }

        /// <summary>
        /// Gives callers the result of Clone() rather than the stored instance; null when the ID is
        /// unknown.
        /// </summary>
        internal ComplexFeatureGate GetComplexFeatureGateCopy(string featureId)
        {
            ComplexFeatureGate complexFeatureGate = GetComplexFeatureGate(featureId);
            return complexFeatureGate?.Clone();
        }

        /// <summary>
        /// With both filters left at their defaults, only user-overridable EAP gates whose group is
        /// not admin-suppressed are returned, as clones keyed by feature ID.
        /// </summary>
        internal IReadOnlyDictionary<string, ComplexFeatureGate> GetComplexFeatureGatesCopy(bool eapFeaturesOnly = true, bool overridableFeaturesOnly = true)
        {
            Dictionary<string, ComplexFeatureGate> complexFeatureGates = new Dictionary<string, ComplexFeatureGate>();

            lock (_featureStates)
            {
                foreach (var featureState in _featureStates)
                {
                    ComplexFeatureGate complexFeatureGate = featureState.Value;

                    // With eapFeaturesOnly, production gates are skipped before the other checks.
                    if (eapFeaturesOnly && !(complexFeatureGate.IsEAPFeature))
                    {
                        continue;
                    }

                    if (overridableFeaturesOnly)
                    {
                        // A gate is dropped when an admin has suppressed its group: an EAP gate
                        // under EAP suppression, or a production gate under production
                        // suppression.
                        if (complexFeatureGate.IsEAPFeature && GateManagerStates.EAPFeaturesAdminSuppressed ||
                           !complexFeatureGate.IsEAPFeature && GateManagerStates.ProductionFeaturesAdminSuppressed)
                        {
                            continue;
                        }

                        // Gates that do not allow a user override are left out of the overridable
                        // set.
                        if (!complexFeatureGate.CanUserOverride)
                        {
                            continue;
                        }
                    }

                    // The clones are taken under the lock, so the caller can read them while other
                    // threads keep changing the live gates.
                    complexFeatureGates.Add(featureState.Key, complexFeatureGate.Clone());
                }
            }

            return complexFeatureGates;
        }

        /// <summary>
        /// Override a feature gate.
        /// </summary>
        internal void OverrideFeatureGate(string featureId, bool? userEnabled)
        {
            // Wraps the single ID in a list so it goes through the same path as a batch override.
            var featureIds = new List<string>() { featureId };
            OverrideFeatureGates(featureIds, userEnabled);
        }

        /// <summary>
        /// Override feature gates.
        /// </summary>
        private void OverrideFeatureGates(List<string> featureIds, bool? userEnabled)
        {
            // Collects only gates whose effective enabled state flips; callbacks are told about
            // these after the save.
            List<ComplexFeatureGate> complexFeatureGates = new List<ComplexFeatureGate>();

            foreach (var featureId in featureIds)
            {
                var complexFeatureGate = GetComplexFeatureGate(featureId);

                if (complexFeatureGate != null)
                {
                    // Setting the same override again does nothing for that gate: no event, no
                    // callback.
                    if (complexFeatureGate.UserEnabled != userEnabled)
                    {
                        // The effective state is captured before the change because a new override
                        // need not change it, for example when the default already agrees with the
                        // override.
                        var isEnabled = complexFeatureGate.IsEnabled;

                        complexFeatureGate.UserEnabled = userEnabled;

                        if (complexFeatureGate.IsEnabled != isEnabled)
                        {
                            complexFeatureGates.Add(complexFeatureGate);
                        }

                        // Raised whenever the override changes, even if the effective state does
                        // not, so the UI can show the new override.
                        InvokeComplexFeatureStateChangedEventAsync(complexFeatureGate);
                    }
                }
            }

            // Saves after every batch, including one where no gate changed.
            SaveFeatureStatesAndDumpDiagnostics(false);

            foreach (var complexFeatureGate in complexFeatureGates)
            {
                // Callbacks are told only about gates a caller has asked about through
                // IsFeatureEnabledExternal.
                if (complexFeatureGate.IsFeatureStateQueried)
                {
                    InvokeFeatureStateChangedCallback(complexFeatureGate.FeatureId, complexFeatureGate.IsEnabled);
                }
            }
        }

        /// <summary>
        /// Resets the user override of every EAP gate to null, letting service and default values
        /// decide again; production gates keep their overrides.
        /// </summary>
        internal void ClearFeatureGatesOverride()
        {
            List<string> featureIds = new List<string>();

            lock (_featureStates)
            {
                foreach (var featureState in _featureStates)
                {
                    ComplexFeatureGate complexFeatureGate = featureState.Value;

                    // Clear override only for the EAP features.
                    if (complexFeatureGate.IsEAPFeature)
                    {
                        featureIds.Add(complexFeatureGate.FeatureId);
                    }
                }

                // Runs with _featureStates still locked; the lookups inside OverrideFeatureGates
                // take the same lock again on this thread, which Monitor allows.
                OverrideFeatureGates(featureIds, null);
            }
        }

        /// <summary>
        /// IsFeatureEnabled exposed to further DLLs.
        /// </summary>
        public bool IsFeatureEnabledExternal(string featureId)
        {
            // Unknown gates come back as false.
            bool enabled = IsFeatureEnabled(featureId, true).GetValueOrDefault();

            Logging.FSLogInformation(LogGateManager.General, "Feature {0} enabled = {1}", featureId, enabled);

            return enabled;
        }

        /// <summary>
        /// External calls also mark the gate as queried, which is what makes later flips reach the
        /// callbacks; internal callers read the state without marking it.
        /// </summary>
        internal bool? IsFeatureEnabled(string featureId, bool isExternalCall = false)
        {
            var complexFeatureGate = GetComplexFeatureGate(featureId);

            // An unknown ID answers false rather than null, so the nullable result is always set.
            if (complexFeatureGate == null)
            {
                Logging.FSLogWarning(LogGateManager.General, "Requested Feature Gate not found. ID = {0}", featureId);
                return false;
            }

            if (!isExternalCall)
            {
                return complexFeatureGate.IsEnabled;
            }

            // Only the first external query of a gate sets the flag and raises the changed event.
            if (!complexFeatureGate.IsFeatureStateQueried)
            {
                complexFeatureGate.IsFeatureStateQueried = true;

                InvokeComplexFeatureStateChangedEventAsync(complexFeatureGate);
            }

            return complexFeatureGate.IsEnabled;
        }

        /// <summary>
        /// Unknown IDs are ignored; nothing is saved and no event is raised.
        /// </summary>
        public void HideFeature(string featureId, bool hidden)
        {
            var complexFeatureGate = GetComplexFeatureGate(featureId);

            if (complexFeatureGate != null)
            {
                complexFeatureGate.IsHidden = hidden;
            }
        }

        public bool ShowUI(IntPtr hWndParent, UIFlags uiFlags)
        {
            // Only one EAP UI thread exists at a time; a later call reuses it and just asks it to
            // show its window.
            if (_earlyAdopterProgramUIThread == null)
            {
                bool sendFeedback = false;

                // Feedback is enabled only for an online, interactive session, where a
                // GateManagerFeatureGates instance is created just long enough to read
                // AllowSendFeedback.
                if (_gateManagerConfig?.IsOnline == true && IsInteractiveUser)
                {
                    using (GateManagerFeatureGates gateManagerFeatureGates = new GateManagerFeatureGates(isOnline: true, isInteractiveUser: IsInteractiveUser))
                    {
                        sendFeedback = gateManagerFeatureGates.AllowSendFeedback;
                    }
                }

                // Subscribing before showing means the first visibility change already reaches
                // OnEarlyAdopterProgramUIStateChanged.
                _earlyAdopterProgramUIThread = new EarlyAdopterProgramUIThread(this, hWndParent, uiFlags, sendFeedback);
                _earlyAdopterProgramUIThread.WindowStateChanged += OnEarlyAdopterProgramUIStateChanged;
            }

            return _earlyAdopterProgramUIThread.ShowWindow();
        }

        /// <summary>
        /// Works like ShowUI for the diagnostics window, without the feedback check.
        /// </summary>
        public bool ShowDiagUI(IntPtr hWndParent, DiagUIFlags diagUIFlags)
        {
            if (_diagnosticUIThread == null)
            {
                _diagnosticUIThread = new DiagnosticUIThread(this, hWndParent, diagUIFlags);
                _diagnosticUIThread.WindowStateChanged += OnDiagUIStateChanged;
            }

            return _diagnosticUIThread.ShowWindow();
        }

        private void ReshowUI()
        {
            if (_earlyAdopterProgramUIThread != null)
            {
                // Parent window and flags are read before the thread is closed and dropped, so the
                // new window opens in the same place with the same options.
                IntPtr hWndParent = _earlyAdopterProgramUIThread.HWndParent;
                UIFlags uiFlags = _earlyAdopterProgramUIThread.UIFlags;

                _earlyAdopterProgramUIThread?.CloseWindow();
                _earlyAdopterProgramUIThread = null;

                // Creates a new UI thread because the reference was cleared just above.
                ShowUI(hWndParent, uiFlags);
            }
        }

        private void ReshowDiagUI()
        {
            if (_diagnosticUIThread != null)
            {
                IntPtr hWndParent = _diagnosticUIThread.HWndParent;
                DiagUIFlags diagUIFlags = _diagnosticUIThread.DiagUIFlags;

                _diagnosticUIThread?.CloseWindow();
                _diagnosticUIThread = null;

                ShowDiagUI(hWndParent, diagUIFlags);
            }
        }

        /// <summary>
        /// Runs on the UI thread when the EAP window is shown or hidden; callbacks are told through
        /// the thread pool.
        /// </summary>
        private void OnEarlyAdopterProgramUIStateChanged(IntPtr hWnd, bool visible)
        {
            InvokeUIStateChangedEventAsync(UIType.EarlyAdopterProgram, hWnd, visible);

            // The WindowStateChanged event is raised from the UI thread Dispose method,
            // so it is enough to destroy here the object reference.
            // Closing the window from the UI thread will block.
            if (!visible)
            {
                // RestartRequested is read before the reference is cleared; the restart request
                // runs on the thread pool so callbacks do not run on the UI thread that is
                // closing.
                if (_earlyAdopterProgramUIThread?.RestartRequested == true)
                {
                    Task.Run(() =>
                    {
                        Logging.FSLog(LogGateManager.General, "Features require restart in order to take effect. Requesting Restart of product.");
                        RequestRestart();

                    }).ConfigureAwait(continueOnCapturedContext: false);
                }

                // Dropping the reference lets the next ShowUI build a new UI thread.
                _earlyAdopterProgramUIThread = null;
            }
        }

        /// <summary>
        /// Same pattern as OnEarlyAdopterProgramUIStateChanged, but the reference is cleared before
        /// callbacks are told, and no restart is checked.
        /// </summary>
        private void OnDiagUIStateChanged(IntPtr hWnd, bool visible)
        {
            // The WindowStateChanged event is raised from the UI thread Dispose method,
            // so it is enough to destroy here the object reference.
            // Closing the window from the UI thread will block.
            if (!visible)
            {
                _diagnosticUIThread = null;
            }

            InvokeUIStateChangedEventAsync(UIType.Diagnostics, hWnd, visible);
        }

        /// <summary>
        /// True as soon as any loaded gate reports IsRestartRequired; false when no gates are
        /// loaded.
        /// </summary>
        internal bool IsRestartRequired
        {
            get
            {
                lock (_featureStates)
                {
                    foreach (var featureState in _featureStates)
                    {
                        if (featureState.Value.IsRestartRequired) { return true; }
                    }
                }
                return false;
            }
        }

        internal async Task SendTelemetryAsync(GateManagerTelemetryReasons reason, bool eapFeaturesOnly = true, bool overridableFeaturesOnly = true)
        {
            // Snapshots the filtered gates first, so telemetry works on copies while live states
            // keep changing.
            IReadOnlyDictionary<string, ComplexFeatureGate> complexFeatureGates = GetComplexFeatureGatesCopy(eapFeaturesOnly, overridableFeaturesOnly);

            await GateManagerTelemetry.Instance.SendTelemetryAsync(reason, _gateManagerConfig, complexFeatureGates).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Builds every gate from config, storage and suppression flags, and then queries the
        /// service; it is reached from Initialize after the config is stored.
        /// </summary>
        private void LoadFeaturesStates()
        {
            var featureGates = _gateManagerConfig?.FeatureGates;

            if (featureGates == null)
            {
                Logging.FSLogError(LogGateManager.General, "No Feature Gates found.");
                return;
            }

            // A suppression request found in storage is cleared there once read, so it applies to
            // this process only; the cached value keeps it in force for later loads and service
            // updates.
            if (_eapFeaturesUserSuppressed == null)
            {
                _eapFeaturesUserSuppressed = GateManagerStates.EAPFeaturesUserSuppressed;
                if (_eapFeaturesUserSuppressed == true)
                {
                    GateManagerStates.EAPFeaturesUserSuppressed = false;
                }
            }

            if (_productionFeaturesUserSuppressed == null)
            {
                _productionFeaturesUserSuppressed = GateManagerStates.ProductionFeaturesUserSuppressed;
                if (_productionFeaturesUserSuppressed == true)
                {
                    GateManagerStates.ProductionFeaturesUserSuppressed = false;
                }
            }

            // Admin suppression is read from storage on every load and is never reset here.
            bool eapFeaturesAdminSuppressed = GateManagerStates.EAPFeaturesAdminSuppressed;
            bool productionFeaturesAdminSuppressed = GateManagerStates.ProductionFeaturesAdminSuppressed;

            // Stored settings for this product, version and session kind supply the user override,
            // the cached service value and the force-visible flag of each gate.
            _featureGateSettings = FeatureGateSettingsFactory.Instance.Load(_gateManagerConfig?.Product, _gateManagerConfig?.Version, IsInteractiveUser);

            lock (_featureStates)
            {
                // Rebuilding from scratch drops gates that are no longer in the config.
                _featureStates.Clear();

                foreach (FeatureGate featureGate in featureGates)
                {
                    // A gate with no stored setting gets a null setting, so the null-conditional
                    // reads below give null values.
                    _featureGateSettings.FeatureGates.TryGetValue(featureGate.FeatureId, out FeatureGateSetting featureGateSetting);

                    // Do not use the (cached) service enabled value if the product is offline.
                    bool? serviceEnabled = null;

                    // Offline, the cached service value is ignored, so the gate falls back to the
                    // user override and its default.
                    if (_gateManagerConfig?.IsOnline == true)
                    {
                        serviceEnabled = featureGateSetting?.ServiceEnabled;
                    }

                    bool? userEnabled = featureGateSetting?.UserEnabled;

                    // A pending suppression request for the gate's group replaces any stored user
                    // override with false.
                    if (featureGate.IsEAPFeature)
                    {
                        if (_eapFeaturesUserSuppressed == true)
                        {
                            //
                            // Override the user enabled state in case of a suppression request.
                            //
                            userEnabled = false;
                        }
                    }
                    else
                    {
                        if (_productionFeaturesUserSuppressed == true)
                        {
                            //
                            // Override the user enabled state in case of a suppression request.
                            //
                            userEnabled = false;
                        }
                    }

                    // The gate receives both admin suppression flags and decides from its own
                    // group which one applies.
                    ComplexFeatureGate complexFeatureGate = new ComplexFeatureGate(featureGate,
                                                                                   eapFeaturesAdminSuppressed,
                                                                                   productionFeaturesAdminSuppressed,
                                                                                   userEnabled,
                                                                                   serviceEnabled,
                                                                                   featureGateSetting?.ForceVisible);

                    // Indexing rather than Add means a duplicate feature ID in the config keeps
                    // the last entry instead of throwing.
                    _featureStates[featureGate.FeatureId] = complexFeatureGate;

                    // Offline, each loaded gate is logged here, since no service update will log
                    // it later.
                    if (_gateManagerConfig?.IsOnline != true)
                    {
                        LogComplexFeatureGate("LoadFeaturesStates", complexFeatureGate);
                    }
                }
            }
            // Saving right away writes the forced false overrides, so the suppression survives
            // after the request has been cleared from storage.
            if (_eapFeaturesUserSuppressed == true || _productionFeaturesUserSuppressed == true)
            {
                SaveFeatureStatesAndDumpDiagnostics(false);
            }

            // Runs after the dictionary is filled, because service answers are applied to the
            // gates already stored.
            QueryFeatureGateService();
        }

        /// <summary>
        /// With dumpDiagnosticsOnly true, the Save with flag true is skipped; the Save with flag
        /// false and the diagnostics dump run in every call that passes the checks.
        /// </summary>
        private void SaveFeatureStatesAndDumpDiagnostics(bool dumpDiagnosticsOnly = false)
        {
            // Sessions that are not interactive never write settings or diagnostics.
            if (!IsInteractiveUser)
            {
                Logging.FSLog(LogGateManager.General, "Secure desktop - do no save Feature states and diagnostics.");
                return;
            }

            // Settings are null before loading and after Destroy; returning here avoids writing an
            // empty settings set.
            if (_featureGateSettings == null)
            {
                Logging.FSLogError(LogGateManager.General, "No Feature Gate Settings are loaded.");
                return;
            }

            Dictionary<string, FeatureGateSetting> featureGateSettings = new Dictionary<string, FeatureGateSetting>();
            Dictionary<string, bool> featureGateStates = new Dictionary<string, bool>();

            lock (_featureStates)
            {
                foreach (var featureGateState in _featureStates)
                {
                    ComplexFeatureGate complexFeatureGate = featureGateState.Value;

                    bool? serviceEnabled = complexFeatureGate.ServiceEnabled;
                    bool? userEnabled = complexFeatureGate.UserEnabled;
                    bool? forceVisible = complexFeatureGate.ForceVisible;

                    FeatureGateSetting setting = new FeatureGateSetting(userEnabled, serviceEnabled, forceVisible);

                    // Gates with no override, service value or force-visible flag are not stored,
                    // which keeps the saved settings small.
                    if (setting.HasValues())
                    {
                        featureGateSettings.Add(featureGateState.Key, setting);
                    }

                    // The diagnostics dump lists only gates that are currently enabled.
                    if (complexFeatureGate.IsEnabled)
                    {
                        featureGateStates.Add(featureGateState.Key, true);
                    }
                }
            }

            //
            // Add settings that weren't overriden by the feature flag service.
            // This is done in order to save the user settings for all features.
            //
            foreach (var featureGateSetting in _featureGateSettings.FeatureGates)
            {
                // Stored settings for IDs missing from the current config are carried over
                // unchanged, so they are not lost when a version drops a gate.
                if (!_featureStates.ContainsKey(featureGateSetting.Key))
                {
                    featureGateSettings.Add(featureGateSetting.Key, featureGateSetting.Value);
                }
            }

            // Writes the config's version into the saved settings; QueryFeatureGateService
            // compares against it on the next load to detect a version change.
            FeatureGateSettings featureGateSettingsCopy = new FeatureGateSettings(_gateManagerConfig?.Version, featureGateSettings);

            if (!dumpDiagnosticsOnly)
            {
                FeatureGateSettingsFactory.Instance.Save(_gateManagerConfig?.Product, _gateManagerConfig?.Version, true, featureGateSettingsCopy);
            }

            // This write with flag false happens on every call, including diagnostics-only ones.
            FeatureGateSettingsFactory.Instance.Save(_gateManagerConfig?.Product, _gateManagerConfig?.Version, false, featureGateSettingsCopy);

            // DumpFeatureGatesDiagnostics is static, so turning it off affects all instances.
            if (DumpFeatureGatesDiagnostics)
            {
                FeatureGatesDiagnostics.Instance.Dump(_gateManagerConfig?.Product, _gateManagerConfig?.Version, _gateManagerConfig?.IsOnline, IsInteractiveUser, featureGateStates);
            }
        }

        /// <summary>
        /// Kept so Destroy can wait for the background query and the telemetry it starts.
        /// </summary>
        Task _taskQueryFeatureGateService = null;
        Task _taskTelemetry = null;
        /// <summary>
        /// Chooses between the background and the inline query; the background path also sends
        /// initialization telemetry.
        /// </summary>
        private void QueryFeatureGateService()
        {
            bool versionChanged = _featureGateSettings?.Version != _gateManagerConfig?.Version.ToString();

            if (AsyncQueryFeatureGateService)
            {
                // Assume that the user is connected to the internet.
                if (_gateManagerConfig?.IsOnline == true && IsInteractiveUser)
                {
                    // Service update, save and telemetry run in order on one thread-pool task, so
                    // telemetry sees the states after the service update.
                    _taskQueryFeatureGateService = Task.Run(() =>
                    {
                        Logging.FSLogInformation(LogGateManager.General,
                            "Online mode - begin querying feature flag service. Product = {0}, Version={1}",
                            _gateManagerConfig?.Product, _gateManagerConfig?.Version);

                        bool serviceStatesUpdated = UpdateFeaturesServiceEnabled();

                        Logging.FSLogInformation(LogGateManager.General,
                            "Online mode - query feature flag service has succeeded. Product={0}, Version={1}",
                            _gateManagerConfig?.Product, _gateManagerConfig?.Version);

                        // Example: the service changed nothing and the version is the same, so
                        // only the diagnostics-only save runs; if either changed, the full save
                        // runs as well.
                        SaveFeatureStatesAndDumpDiagnostics(dumpDiagnosticsOnly: !serviceStatesUpdated && !versionChanged);

                        var complexFeatureGates = GetComplexFeatureGatesCopy(eapFeaturesOnly: false, overridableFeaturesOnly: false);

                        // The telemetry task is assigned from the background thread; Destroy picks
                        // it up after waiting for this task.
                        _taskTelemetry = GateManagerTelemetry.Instance.SendTelemetryAsync(GateManagerTelemetryReasons.Initialization, _gateManagerConfig, complexFeatureGates);
                    });

                    // After a version change the caller blocks up to 5000 ms so the first answers
                    // come from the service; otherwise timeout is 0 and the condition below skips
                    // waiting entirely.
                    int timeout = versionChanged ? 5000 : 0;

                    // A timeout is only logged; the task keeps running and Destroy waits for it
                    // later.
                    if ((timeout > 0 || timeout == -1) && !_taskQueryFeatureGateService.Wait(timeout))
                    {
                        Logging.FSLogInformation(LogGateManager.General,
                            "Online mode - stop waiting for the query of feature flag service which will continue in the background. Product={0}, Version={1}",
                            _gateManagerConfig?.Product, _gateManagerConfig?.Version);
                    }
                }
                else
                {
                    Logging.FSLogInformation(LogGateManager.General,
                        "Offline mode or secure desktop - do not query feature flag service. Product={0}, Version={1}",
                        _gateManagerConfig?.Product, _gateManagerConfig?.Version);

                    // No service values changed here, so only the diagnostics-only path of the
                    // save is needed.
                    SaveFeatureStatesAndDumpDiagnostics(dumpDiagnosticsOnly: true);

                    var complexFeatureGates = GetComplexFeatureGatesCopy(eapFeaturesOnly: false, overridableFeaturesOnly: false);

                    _taskTelemetry = GateManagerTelemetry.Instance.SendTelemetryAsync(GateManagerTelemetryReasons.Initialization, _gateManagerConfig, complexFeatureGates);
                }
            }
            else
            {
                // Inline mode blocks the caller for the whole query and saves fully only when a
                // gate changed or the version differs; it sends no telemetry.
                if (UpdateFeaturesServiceEnabled() || versionChanged)
                {
                    SaveFeatureStatesAndDumpDiagnostics();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one gate's service value changed; every early exit returns
        /// false, so callers then skip the full save.
        /// </summary>
        private bool UpdateFeaturesServiceEnabled()
        {
            if (_gateManagerConfig == null)
            {
                Logging.FSLogError(LogGateManager.General, "Gate Manager config is null.");
                return false;
            }

            if (!_gateManagerConfig.IsOnline)
            {
                Logging.FSLog(LogGateManager.General, "Gate Manager is not online.");
                return false;
            }

            List<FeatureGate> featureGates = _gateManagerConfig.FeatureGates;

            if (featureGates == null)
            {
                Logging.FSLogError(LogGateManager.General, "Gate Manager config Feature Gates are not set.");
                return false;
            }

            // The context for the service carries product, version and locale as strings and is
            // passed as JSON to Initialize.
            var featureFlagServiceContext = new FeatureFlagServiceContext()
            {
                Product = _gateManagerConfig.Product,
                Version = _gateManagerConfig.Version.ToString(),
                Locale = _gateManagerConfig.Locale.ToString()
            };

            // A null JSON string stops the query before any service is created.
            string context = featureFlagServiceContext.ToJSON();

            if (context == null)
            {
                Logging.FSLogError(LogGateManager.General, "Failed to convert context to JSON string.");
                return false;
            }

            // Query the real feature gate states.
            Dictionary<string, FeatureFlagStates> featureFlagStates = new Dictionary<string, FeatureFlagStates>();

            // The lock covers creating the service and reading its states, so Destroy cannot
            // release the service during a query.
            lock (_serviceLock)
            {
                // The service is created once per instance and reused by later queries.
                if (_featureFlagService == null)
                {
                    _featureFlagService = FeatureFlagServiceFactory.Instance.CreateFeatureFlagServiceInstance(
                                              _gateManagerConfig.Product,
                                              _gateManagerConfig.Version);

                    // When Initialize fails, the event is not subscribed and no states are read.
                    if (!_featureFlagService.Initialize(context))
                    {
                        return false;
                    }

                    // Subscribes for pushed changes, which later arrive at
                    // OnServiceFeatureFlagChanged.
                    _featureFlagService.FeatureStateChanged += OnServiceFeatureFlagChanged;
                }

                // States are only collected under the lock; they are applied to the gates after it
                // is released.
                foreach (FeatureGate featureGate in featureGates)
                {
                    FeatureFlagStates featureFlagState = _featureFlagService.GetFeatureFlagState(featureGate.FeatureId);
                    featureFlagStates.Add(featureGate.FeatureId, featureFlagState);
                }
            }

            // Collects the per-gate results so one changed gate makes the whole query count as
            // updated.
            bool updated = false;

            // Update the complex feature gate states.
            foreach (KeyValuePair<string, FeatureFlagStates> featureFlagState in featureFlagStates)
            {
                string featureId = featureFlagState.Key;
                bool? serviceEnabled = null;

                // The service's answer becomes the gate's three-valued service value: On gives
                // true, Off false, NotDefined null.
                switch (featureFlagState.Value)
                {
                    // A failed lookup keeps the gate's cached service value instead of clearing
                    // it.
                    case FeatureFlagStates.NotAbleToDetermine:
                        Logging.FSLogWarning(LogGateManager.General, "Connection has failed. Keeping cached settings for feature - {0}", featureId);
                        continue;

                    // Null clears the service value so the gate falls back to the user override
                    // and its default.
                    case FeatureFlagStates.NotDefined:
                        Logging.FSLog(LogGateManager.General, "feature flag is not defined, clear the cache - {0}", featureId);
                        serviceEnabled = null;
                        break;

                    case FeatureFlagStates.On:
                        Logging.FSLog(LogGateManager.General, "feature flag is on - {0}", featureId);
                        serviceEnabled = true;
                        break;

                    case FeatureFlagStates.Off:
                        Logging.FSLog(LogGateManager.General, "feature flag is off - {0}", featureId);
                        serviceEnabled = false;
                        break;
                }

                // Each changed gate is updated, and its events and callbacks are raised, as its
                // answer is processed.
                if (UpdateFeatureServiceEnabled(featureId, serviceEnabled))
                {
                    updated = true;
                }
            }

            return updated;
        }

        /// <summary>
        /// Applies one service value to a gate; it is reached from the bulk query and from service
        /// push events.
        /// </summary>
        private bool UpdateFeatureServiceEnabled(string featureId, bool? serviceEnabled)
        {
            var complexFeatureGate = GetComplexFeatureGate(featureId);

            if (complexFeatureGate == null)
            {
                Logging.FSLogError(LogGateManager.General, "Complex Feature Gate not found. Feature ID = {0}", featureId);
                return false;
            }

            LogComplexFeatureGate("UpdateFeatureServiceEnabled", complexFeatureGate);

            // Returns false for an unknown gate or an unchanged value, so callers neither save nor
            // notify.
            if (complexFeatureGate.ServiceEnabled == serviceEnabled)
            {
                Logging.FSLog(LogGateManager.General, "Service enabled is not changed. Feature ID = {0}", featureId);
                return false;
            }

            // The old effective state is captured before the change so the check below can tell
            // whether the gate actually flipped.
            bool isEnabled = complexFeatureGate.IsEnabled;

            complexFeatureGate.ServiceEnabled = serviceEnabled;

            // Suppression is applied again so a service change cannot bring back a user override
            // that a suppression request forced off.
            if (complexFeatureGate.IsEAPFeature)
            {
                if (_eapFeaturesUserSuppressed == true)
                {
                    complexFeatureGate.UserEnabled = false;
                }
            }
            else
            {
                if (_productionFeaturesUserSuppressed == true)
                {
                    complexFeatureGate.UserEnabled = false;
                }
            }

            // Raised for every change of the service value, even when the effective state stays
            // the same.
            InvokeComplexFeatureStateChangedEventAsync(complexFeatureGate);

            // Returns true even without a flip, because the service value itself changed and has
            // to be saved.
            if (complexFeatureGate.IsEnabled == isEnabled)
            {
                Logging.FSLog(LogGateManager.General, "Feature enabled is not changed, returning. Feature ID = {0}", featureId);
                return true;
            }

            // Callbacks are skipped for gates no caller has queried through
            // IsFeatureEnabledExternal.
            if (!complexFeatureGate.IsFeatureStateQueried)
            {
                Logging.FSLog(LogGateManager.General, "Feature state is not queried, returning. Feature ID = {0}", featureId);
                return true;
            }

            // The state flipped, so !isEnabled is the new effective state, for example false
            // before and true now.
            InvokeFeatureStateChangedCallback(complexFeatureGate.FeatureId, !isEnabled);

            return true;
        }

        /// <summary>
        /// Logs a gate's effective and real-time states next to its user, service and default
        /// values under the given context label.
        /// </summary>
        private void LogComplexFeatureGate(string context, ComplexFeatureGate complexFeatureGate)
        {
            string message = string.Format("{0} - id={1}, enabled={2}/{3}, user={4}, service={5}, default={6}",
                context,
                complexFeatureGate.FeatureId,
                complexFeatureGate.IsEnabled,
                complexFeatureGate.IsEnabledRealTime,
                complexFeatureGate.UserEnabled,
                complexFeatureGate.ServiceEnabled,
                complexFeatureGate.DefaultEnabled);

            Logging.FSLog(LogGateManager.General, message);
        }

        /// <summary>
        /// Handles changes pushed by the service and saves only when the gate's service value
        /// actually changed.
        /// </summary>
        private void OnServiceFeatureFlagChanged(object sender, FeatureStateChangedEventArgs e)
        {
            if (UpdateFeatureServiceEnabled(e.FeatureId, e.IsEnabled))
            {
                SaveFeatureStatesAndDumpDiagnostics(false);
            }
        }

        /// <summary>
        /// Runs on the caller's thread; each callback's exception is logged so the remaining
        /// callbacks are still called.
        /// </summary>
        private void InvokeFeatureStateChangedCallback(string featureId, bool isEnabled)
        {
            var callbacks = GetCallbacks();

            foreach (IGateManagerCallback callback in callbacks)
            {
                try
                {
                    callback.OnFeatureStateChanged(featureId, isEnabled);
                }
                catch (Exception exception)
                {
                    Logging.FSLogError(LogGateManager.General, exception.Message, exception.ToString());
                }
            }
        }

        /// <summary>
        /// The event receives the result of Clone() taken when the task runs, not when this method
        /// is called, so it reflects the gate's state at that moment.
        /// </summary>
        private void InvokeComplexFeatureStateChangedEventAsync(ComplexFeatureGate complexFeatureGate)
        {
            // Using Task.Run because this may be called from non thread UI.
            Task.Run(() =>
            {
                ComplexFeatureGateStateChanged?.Invoke(complexFeatureGate.Clone());
            });
        }

        /// <summary>
        /// Raised from thread-pool threads with a cloned gate; handlers must not expect the UI
        /// thread.
        /// </summary>
        internal event Action<ComplexFeatureGate> ComplexFeatureGateStateChanged;

        /// <summary>
        /// Calls Restart on each registered callback in turn, on the calling thread, logging any
        /// exception and moving on.
        /// </summary>
        internal void RequestRestart()
        {
            var callbacks = GetCallbacks();

            foreach (IGateManagerCallback callback in callbacks)
            {
                try
                {
                    callback.Restart();
                }
                catch (Exception exception)
                {
                    Logging.FSLogError(LogGateManager.General, exception.Message, exception.ToString());
                }
            }
        }

        /// <summary>
        /// Callbacks are told on a thread-pool thread, so the UI thread that raised the change does
        /// not wait for them.
        /// </summary>
        private void InvokeUIStateChangedEventAsync(UIType uiType, IntPtr hWnd, bool visible)
        {
            Task.Run(() =>
            {
                var callbacks = GetCallbacks();

                foreach (IGateManagerCallback callback in callbacks)
                {
                    try
                    {
                        callback.OnUIStateChanged(uiType, hWnd, visible);
                    }
                    catch (Exception exception)
                    {
                        Logging.FSLogError(LogGateManager.General, exception.Message, exception.ToString());
                    }
                }
            });
        }
    }
}
