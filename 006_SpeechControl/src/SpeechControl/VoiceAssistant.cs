using System;
using System.Linq;
using System.Runtime.InteropServices;
using ManagedTelemetryClient;
using Recognition;
using Recognition.Interfaces;
using SpeechControl.ComServer;
using SpeechControl.Feedback;
using VoiceAssistant;
using VoiceAssistant.Shared;
using VoiceAssistant.Shared.Diagnostic;
using VoiceAssistantTypeLib;
using SyraRex;
using VoiceAssistant.Configurations;
using VoiceAssistant.Feedback;
using VoiceAssistant.Clients;

namespace SpeechControl;

/// <summary>
/// COM-visible entry point for controlling speech recognition, wake word listening, and voice assistant actions.
/// </summary>
/// <remarks>
/// Instances are allocated by the shared VoiceAssistantClientLib (SpeechControl) COM server and coordinate access to
/// microphones, keyword recognition, speech recognition, and configuration state across host applications.
/// </remarks>
public class VoiceAssistant : ReferenceCountedObject, System.IDisposable, IVoiceAssistant
{
    #region Constants
    internal const int FACILITY_SPEECHCONTROL = 0x44F;

    private const int HR_FAIL = unchecked((int)0x844F1002);
    private const int HR_UNSUPPORTED_WAKE_WORD = unchecked((int)0x844F1003);
    private const int HR_ALREADY_INITIALIZED = unchecked((int)0x844F1005);
    private const int HR_NOT_INITIALIZED = unchecked((int)0x844F1006);
    private const int HR_NOT_ENABLED = unchecked((int)0x844F1008);
    private const int HR_RECOGNITION_IN_PROGRESS = unchecked((int)0x844F100B);
    private const int HR_NO_MICROPHONE_DETECTED = unchecked((int)0x844F100C);
    private const int HR_CONNECTION_LOCK_TIME_OUT = unchecked((int)0x844F100D);
    private const int HR_CALLBACK_CANCELED = unchecked((int)0x844F1010);
    private const int HR_LANGUAGE_RECOGNITION_FAILED = unchecked((int)0x844F1012);
    #endregion

    #region Member Variables
    // Recognizers
    private IKeywordRecognition _keywordRecognition;
    private System.Threading.Tasks.Task _taskStopKeywordRecognition;
    private readonly object _keywordAndSpeechConnectionLock = new object();

    private ISpeechRecognition _speechRecognition;
    private static bool _isInSpeechRecognitionSession = false;
    private System.DateTime _speechTimestamp = System.DateTime.Now;

    private static bool _isInLanguageRecognitionSession = false;
    private ILanguageRecognition _languageRecognition;

    private MicrophoneInfo _currentMicrophone;
    private bool _isDefaultMicrophone = false;

    private bool _isInitialized = false;
    private string _productName = null;
    private bool _isFusion = false;
    private System.Version _productProductVersion = null;
    private System.Globalization.CultureInfo _culture = null;
    private System.Diagnostics.Process _productProcess = null;

    private readonly VoiceAssistantFeedback _feedback = new VoiceAssistantFeedback();
    private IVoiceAssistantEvents _speechControlEventHandler;
    private readonly EventHelper _eventHelper = new EventHelper();

    private readonly CMMDevices _mmDevices = new CMMDevices();

    private IVoiceAssistantConfig _configuration;

    private string[] _supportedWakewords;
    private string _defaultWakeword;

    private System.DateTime _languageRecognitionTimestamp = System.DateTime.Now;

    private VoiceAssistantActionHelper _actionHelper;


    private readonly System.Timers.Timer _stopRecognizeOnceTimer = new System.Timers.Timer(2000);

    private bool _disposed = false;

    private readonly CSystemPowerSettings _powerSettings = new CSystemPowerSettings();
    private bool _isDisplayOn = true;

    // Diagnostic logging
    private DiagnosticLog _diagnosticLog = new DiagnosticLog();

    // Recognition history logging
    private static readonly VoiceAssistantHistory _callHistory = new VoiceAssistantHistory();

    // Gate manager state shared by all instances
    private static bool? _floatingNumberWorkaroundEnabled;
    private static readonly object _lockGateManager = new object();

    #endregion



    /// <summary>
    /// Initializes a new <see cref="VoiceAssistant"/> instance and wires local event handlers.
    /// </summary>
    public VoiceAssistant()
    {
        _stopRecognizeOnceTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnStopRecognizeOnceTimerElapsed);
    }

    /// <summary>C#-only helper operations used internally by the Voice Assistant COM component.
    /// Releases unmanaged resources and performs other cleanup operations before the instance is reclaimed by garbage collection.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>This is a C#-only helper method required by the .NET Framework design pattern for disposing of an instance.
    /// This method is not available or utilized in VB6 development or for WinRT, WIL, or UWP.
    /// Dispose of non-reference counted resources when disposing is true.
    /// </summary>
    /// <param name="disposing">Indicates if resources are being disposed or if the instance is being garbage collected. True when called by the public Dispose() method and false when called by the finalizer.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            _powerSettings?.Dispose();
            _productProcess?.Dispose();
            _stopRecognizeOnceTimer?.Dispose();
        }

        _disposed = true;
    }



    #region Internal Methods
    private void InternalEnableVoiceAssistant()
    {
        EnableKeywordAndSpeechConnection(DiagnosticRecord.RunReason.EnabledChanged);
    }

    private void InternalDisableVoiceAssistant()
    {
        DisableKeywordAndSpeechConnection();
    }

    private void InternalEnableWakeWord()
    {
        GatherAndOutputDiagnostic(DiagnosticRecord.RunReason.WakeWordEnabledChanged);

        StartKeywordRecognition();
        _powerSettings.DisplayEvent += new DisplayPowerEventDelegate(OnDisplayEvent);
        _powerSettings.Register();
    }

    private void InternalDisableWakeWord()
    {
        _powerSettings.DisplayEvent -= new DisplayPowerEventDelegate(OnDisplayEvent);
        _powerSettings.Unregister();

        StopKeywordRecognition();
    }




    /// <summary>
    /// Returns the wake word currently selected in configuration.
    /// </summary>
    /// <returns>The wake word selected in configuration or empty if no valid wake word is set in the configuration.</returns>
    private string InternalGetCurrentWakeWord()
    {
        if ((_configuration == null) || (_supportedWakewords == null))
        {
            return string.Empty;
        }

        var wakeWordIndex = _configuration.WakeWordIndex;
        if ((wakeWordIndex < 0) || (wakeWordIndex >= _supportedWakewords.Length))
        {
            return string.Empty;
        }

        return _supportedWakewords[wakeWordIndex];
    }

    private void InternalSetCurrentWakeWord(string wakeWord)
    {
        // An empty value specifies that no wake word is set.
        if (string.IsNullOrWhiteSpace(wakeWord))
        {
            if (_configuration != null)
            {
                _configuration.WakeWordIndex = -1;
            }
            
            return;
        }

        if ((_configuration == null) || (_supportedWakewords == null))
        {
            return;
        }

        // Save the new wake word in the configuration object.
        for (var i = 0; i < _supportedWakewords.Length; ++i)
        {
            if (_supportedWakewords[i] == wakeWord)
            {
                _configuration.WakeWordIndex = i;
                break;
            }
        }
    }

    private bool IsSupportedWakeWord(string wakeWordName)
    {
        // Where a null, empty, or whitespace value is specified it clears the currently set wake word.
        if (string.IsNullOrWhiteSpace(wakeWordName))
        {
            return true;
        }

        var wakeWords = _supportedWakewords ?? System.Array.Empty<string>();
        foreach (string wakeWord in wakeWords)
        {
            if (wakeWord == wakeWordName)
            {
                return true;
            }
        }

        return false;
    }

    private bool WakeWordExists(string wakeWordName)
    {
        if (string.IsNullOrWhiteSpace(wakeWordName))
        {
            return false;
        }

        var keywords = _keywordRecognition?.GetAllKeywords() ?? System.Array.Empty<string>();
        foreach (string keyword in keywords)
        {
            if (keyword == wakeWordName)
            {
                return true;
            }
        }

        return false;
    }



    void VerifyIsEnabled()
    {
        if (_configuration?.VoiceAssistantEnabled != true)
        {
            Marshal.ThrowExceptionForHR(HR_NOT_ENABLED);
        }
    }

    void VerifyIsInitialized(string context)
    {
        if (!_isInitialized)
        {
            SyraRex.Logging.FSLogError(LogSpeechControl.General, context, "Voice Assistant has failed to intialize or hasn't been initialized");
            Marshal.ThrowExceptionForHR(HR_NOT_INITIALIZED);
        }
    }

    private void FireMicrophonesChangedEvent()
    {
        // Raise event to notify the product.
        if (_speechControlEventHandler != null)
        {
            var microphonesChangedEventArgs = new EventArgs.EmptyEventArgs();
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler?.MicrophonesChanged(microphonesChangedEventArgs));
        }
    }

    private void RefreshCurrentMicrophone()
    {
        _isDefaultMicrophone = string.IsNullOrWhiteSpace(_configuration?.Microphone);
        _currentMicrophone = _mmDevices.GetMicrophoneById(_configuration?.Microphone ?? string.Empty);
        if ((_currentMicrophone == null) && !_isDefaultMicrophone)
        {
            // Use the default microphone if the configured microphone is not found.
            SyraRex.Logging.FSLogInformation(LogSpeechControl.General, "The specified microphone is not found, use default microphone instead");
            _isDefaultMicrophone = true;
            _currentMicrophone = _mmDevices.GetMicrophoneById(null);
        }

        if (_currentMicrophone == null)
        {
            SyraRex.Logging.FSLogError(LogSpeechControl.General, "No microphone found");
        }
    }

    private void EnableKeywordAndSpeechConnection(DiagnosticRecord.RunReason diagnosticsRunReason)
    {
        if (!_isInitialized)
        {
            return;
        }
        
        RefreshCurrentMicrophone();
        if (_currentMicrophone == null)
        {
            return;
        }
        
        var microphoneId = (_isDefaultMicrophone) ? null : _currentMicrophone.Id;

        lock (_keywordAndSpeechConnectionLock)
        {
            if (_isInitialized)
            {
                if (_keywordRecognition?.Enable(microphoneId ?? string.Empty) != true)
                {
                    SyraRex.Logging.FSLogFatal(LogSpeechControl.General, "Failed to enable KeywordConnection.");
                }

                if (_speechRecognition?.Enable(microphoneId ?? string.Empty) != true)
                {
                    SyraRex.Logging.FSLogFatal(LogSpeechControl.General, "Failed to enable SpeechConnection.");
                }
            }
        }

        if (_configuration?.WakeWordEnabled == true)
        {
            // This will do nothing when disabled.
            StartKeywordRecognition();
        }

        SendMicrophoneInfoToTelemetry(_currentMicrophone);

        // GatherAndOutputDiagnostic contains only diagnostic data that can change between runs and you may call it multiple times based on different UX looks.
        GatherAndOutputDiagnostic(diagnosticsRunReason);
    }

    private void DisableKeywordAndSpeechConnection()
    {
        StopKeywordRecognition();

        lock (_keywordAndSpeechConnectionLock)
        {
            if (_isInitialized)
            {
                // Keyword connection has a persistent connection so it needs disabling.
                if ((_keywordRecognition?.IsEnabled() ?? false) && !_keywordRecognition.Disable())
                {
                    SyraRex.Logging.FSLogError(LogSpeechControl.General, "Failed to disable KeywordConnection.");
                }

                // Speech connection establishes a connection with the service when the session starts then closes it when the session ends.
                // If it's still in a session when disabled by the client it should close the connection and end the session.
                if ((_speechRecognition?.IsEnabled() ?? false) && !_speechRecognition.Disable())
                {
                    SyraRex.Logging.FSLogError(LogSpeechControl.General, "Failed to disable SpeechConnection.");
                }
            }
        }
    }

    private bool ResetKeywordAndSpeechConnection(DiagnosticRecord.RunReason diagnosticsRunReason)
    {
        lock (_keywordAndSpeechConnectionLock)
        {
            // The connection is supposed to be recycled if the software is enabled.
            if (_configuration?.VoiceAssistantEnabled == true)
            {
                DisableKeywordAndSpeechConnection();
                EnableKeywordAndSpeechConnection(diagnosticsRunReason);
                return true;
            }
        }

        return false;
    }

    private void ResetKeywordAndSpeechConnectionWithErrorHandling(DiagnosticRecord.RunReason diagnosticsRunReason)
    {
        try
        {
            ResetKeywordAndSpeechConnection(diagnosticsRunReason);
        }
        catch (System.Exception ex)
        {
            SyraRex.Logging.FSLogFatal(LogSpeechControl.General, "ResetSpeechConnection", ex.ToString());
        }
    }

    private void StartKeywordRecognition()
    {
        // Do not run wake word listening when bluetooth microphone is used to avoid connectivity issue
        if (_currentMicrophone?.IsBluetooth == true)
        {
            SyraRex.Logging.FSLogInformation(LogSpeechControl.General, "Bluetooth microphone is used. Do not enable wake word listening.");
            return;
        }

        lock (_keywordAndSpeechConnectionLock)
        {
            if (_isInitialized && _isDisplayOn)
            {
                if ((_keywordRecognition?.IsEnabled() ?? false) && !_keywordRecognition.IsKeywordRecognitionStarted())
                {
                    _taskStopKeywordRecognition?.Wait();
                    _taskStopKeywordRecognition = null;

                    var wakeWord = InternalGetCurrentWakeWord();
                    if (string.IsNullOrWhiteSpace(wakeWord))
                    {
                        // If the current wake word is not set, use the default wake word.
                        wakeWord = _defaultWakeword ?? string.Empty;
                    }

                    if (WakeWordExists(wakeWord))
                    {
                        _keywordRecognition?.StartKeywordRecognitionAsync(wakeWord);
                        VoiceAssistantTelemetry.Submit("WakeWord", wakeWord);
                    }
                    else
                    {
                        SyraRex.Logging.FSLogWarning(LogSpeechControl.General, $"Wake word {wakeWord} is not valid.");
                    }
                }
            }
        }
    }

    private void StopKeywordRecognition()
    {
        lock (_keywordAndSpeechConnectionLock)
        {
            if (_isInitialized)
            {
                // Note: A kws model (Speech Service context) exists and will trigger the
                // OnRecognizedKeyword event when the user speaks the wake word while keyword listening
                // is disabled, however the state, event handling, API's are disabled by the client.
                if ((_keywordRecognition?.IsEnabled() ?? false) && _keywordRecognition.IsKeywordRecognitionStarted())
                {
                    _taskStopKeywordRecognition = _keywordRecognition.StopKeywordRecognitionAsync();
                }
            }
        }
    }

    private async System.Threading.Tasks.Task RecognizeLanguageAndFireIntentAsync(string recognizedText)
    {
        if (!string.IsNullOrWhiteSpace(recognizedText))
        {
            var languageRecognitionResponse = await RecognizeLanguageAsync(recognizedText).ConfigureAwait(false);
            if (languageRecognitionResponse != null)
            {
                _actionHelper?.AddForTelemetry("TopIntent", languageRecognitionResponse.GetTopIntent() ?? string.Empty);
                var handlerCallbacks = new IntentHandlerCallbacks();
                var intentInfo = new VoiceCommandInfo(recognizedText, languageRecognitionResponse, this, _productName, _isFusion, _actionHelper);
                if (await VoiceAssistantClients.Instance.FireIntentEventAsync(intentInfo, handlerCallbacks).ConfigureAwait(false) != null)
                {
                    if (intentInfo.VoiceCommand != null)
                    {
                        _callHistory?.AddToLogAsync(intentInfo, handlerCallbacks.IntentHandlers);
                    }
                }

                _actionHelper?.FlushTelemetry();
            }
            else
            {
                SyraRex.Logging.FSLog(LogSpeechControl.General, $"Failed to recognize the utterance - {recognizedText}");
            }
        }
    }

    private async System.Threading.Tasks.Task<ILanguageRecognitionResponse> RecognizeLanguageAsync(string sMessage)
    {
        ILanguageRecognitionResponse response = null;

        if (_languageRecognition != null)
        {
            try
            {
                // Ask the nlp provider to predict the classification for this sentence.
                response = await _languageRecognition.GetPredictionAsync(sMessage, true).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                ExceptionLogging.Log(nameof(_languageRecognition.GetPredictionAsync), ex);
            }

            SyraRex.Logging.FSLog(LogSpeechControl.General, "********* Message Session Stopped *********");
        }

        return response;
    }

    /// <summary>
    /// Returns true when there is an active recognition session (keyword recognition, speech recognition, or the language processing that occurs after speech recognition).
    /// </summary>
    /// <returns>True when an active recognition exists, false otherwise.</returns>
    private static bool IsRecognizing()
    {
        return (_isInLanguageRecognitionSession || _isInSpeechRecognitionSession);
    }



    /// <summary>
    /// Submits diagnostic information to SpeechDiagnosticData folder.
    /// </summary>
    private void GatherAndOutputDiagnostic(DiagnosticRecord.RunReason reason)
    {
        var diagnosticRecord = new DiagnosticRecord(reason);
        try
        {
            // General
            var generalSection = new DiagnosticRecord.GeneralDiagnosticSection
            {
                WakeWordListeningEnabled = _configuration?.WakeWordEnabled ?? false,
                VoiceAssistantEnabled = _configuration?.VoiceAssistantEnabled ?? false,
                VoiceAssistantInitialized = _isInitialized,
            };

            diagnosticRecord.General = generalSection;

            // Input
            var inputSection = new DiagnosticRecord.InputDiagnosticSection();
            var microphones = _mmDevices.GetMicrophones();
            if ((microphones != null) && (microphones.Count > 0))
            {
                inputSection.AvailableMicrophones = new System.Collections.Generic.List<MicrophoneInfo>(microphones.Values);
            }

            inputSection.CurrentMicrophone = _currentMicrophone?.FriendlyName ?? string.Empty;

            diagnosticRecord.Input = inputSection;

            // Connections
            var connectionsSection = new DiagnosticRecord.ConnectionsDiagnosticSection();
            var result = NetworkHelper.GetIsConnectedToInternet(out var isConnected);
            if (result < 0)
            {
                SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Failed to determine if connected to the internet. Error: 0x{Convert.ToString(result, 16).ToUpper()}");
                isConnected = false;
            }

            connectionsSection.InternetConnected = isConnected;
            diagnosticRecord.Connections = connectionsSection;
        }
        catch (System.Exception ex)
        {
            SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Failed gathering diagnostic data.");
            diagnosticRecord.Error = ex.ToString();
        }

        _diagnosticLog.AddRecordAsync(diagnosticRecord);
    }

    private void SendProductInfoToTelemetry(string product, bool isFusion, string version, string language)
    {
        VoiceAssistantTelemetry.Submit(new System.Collections.Generic.List<TelemetryAttribute>
        {
            new TelemetryAttribute("Product", product),
            new TelemetryAttribute("Fusion", isFusion.ToString()),
            new TelemetryAttribute("Version", version),
            new TelemetryAttribute("Language", language),
        });
    }

    private void SendMicrophoneInfoToTelemetry(MicrophoneInfo info)
    {
        if (info == null)
        {
            return;
        }

        VoiceAssistantTelemetry.Submit(new System.Collections.Generic.List<TelemetryAttribute>
        {
            new TelemetryAttribute("MicrophoneId", info.Id ?? string.Empty),
            new TelemetryAttribute("MicrophoneFriendlyName", info.FriendlyName ?? string.Empty),
            new TelemetryAttribute("MicrophoneIsDefault", info.IsDefault.ToString()),
            new TelemetryAttribute("MicrophoneIsBluetooth", info.IsBluetooth.ToString()),
            new TelemetryAttribute("MicrophonePhysicalDeviceInstanceId", info.PhysicalDeviceInstanceId ?? string.Empty)
        });
    }
    #endregion

    #region Miscellaneous Event Handlers
    private void OnVoiceAssistantEnabledChanged(object sender, System.EventArgs e)
    {
        if (_configuration?.VoiceAssistantEnabled == true)
        {
            InternalEnableVoiceAssistant();
        }
        else
        {
            InternalDisableVoiceAssistant();
        }

        // Raise event to notify the product.
        var voiceAssistantEnabledChangedEventArgs = new EventArgs.EmptyEventArgs();
        _eventHelper?.InvokeAsync(() => _speechControlEventHandler?.VoiceAssistantEnabledChanged(voiceAssistantEnabledChangedEventArgs));
    }

    private void OnWakeWordEnabledChanged(object sender, System.EventArgs e)
    {
        if (_configuration?.WakeWordEnabled == true)
        {
            InternalEnableWakeWord();
        }
        else
        {
            InternalDisableWakeWord();
        }

        // Raise event to notify the product.
        var wakeWordEnabledChangedEventArgs = new EventArgs.EmptyEventArgs();
        _eventHelper?.InvokeAsync(() => _speechControlEventHandler?.WakeWordEnabledChanged(wakeWordEnabledChangedEventArgs));
    }

    private void OnCurrentWakeWordChanged(object sender, System.EventArgs e)
    {
        if (_configuration?.WakeWordEnabled == true)
        {
            // Restart the wake word recognition if it is enabled. Due to current bridge limitation it only recognizes the wake word set in the Recognizers initialization.
            InternalDisableWakeWord();
            InternalEnableWakeWord();
        }

        // Raise event to notify the product.
        var currentWakeWordChangedEventArgs = new EventArgs.EmptyEventArgs();
        _eventHelper?.InvokeAsync(() => _speechControlEventHandler?.CurrentWakeWordChanged(currentWakeWordChangedEventArgs));
    }

    private void OnAudioFeedbackEnabledChanged(object sender, System.EventArgs e)
    {
        _feedback.AudioFeedbackEnabled = _configuration?.AudioFeedbackEnabled ?? false;

        // Raise event to notify the product.
        var audioFeedbackEnabledChangedEventArgs = new EventArgs.EmptyEventArgs();
        _eventHelper?.InvokeAsync(() => _speechControlEventHandler?.AudioFeedbackEnabledChanged(audioFeedbackEnabledChangedEventArgs));
    }

    private void OnCurrentMicrophoneChanged(object sender, System.EventArgs e)
    {
        if (_configuration?.VoiceAssistantEnabled == true)
        {
            InternalDisableVoiceAssistant();
            InternalEnableVoiceAssistant();
        }

        // Raise event to notify the product.
        var currentMicrophoneChangedEventArgs = new EventArgs.EmptyEventArgs();
        _eventHelper?.InvokeAsync(() => _speechControlEventHandler?.CurrentMicrophoneChanged(currentMicrophoneChangedEventArgs));
    }

    private async void OnMicrophonesChanged(System.Collections.Generic.IReadOnlyDictionary<string, MicrophoneInfo> microphones)
    {
        if (_configuration?.VoiceAssistantEnabled == true)
        {
            if ((microphones != null) && (microphones.Count > 0))
            {
                if (!string.IsNullOrWhiteSpace(_configuration.Microphone))
                {
                    var enumeratedIt = microphones.ContainsKey(_configuration.Microphone);
                    var isCurrentDefault = !_isDefaultMicrophone;

                    // Refresh the default microphone if needed.
                    RefreshCurrentMicrophone();

                    if (enumeratedIt != isCurrentDefault)
                    {
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            ResetKeywordAndSpeechConnectionWithErrorHandling(DiagnosticRecord.RunReason.MicrophoneChanged);
                        }).ConfigureAwait(false);
                    }
                }
            }
            else if (_currentMicrophone != null)
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    ResetKeywordAndSpeechConnectionWithErrorHandling(DiagnosticRecord.RunReason.MicrophoneChanged);
                }).ConfigureAwait(false);
            }
        }
        FireMicrophonesChangedEvent();
    }

    private async void OnDefaultMicrophoneChanged(System.Collections.Generic.IReadOnlyDictionary<string, MicrophoneInfo> microphones, string id)
    {
        if (_configuration?.VoiceAssistantEnabled == true)
        {
            if (_isDefaultMicrophone && (id != null))
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    ResetKeywordAndSpeechConnectionWithErrorHandling(DiagnosticRecord.RunReason.MicrophoneChanged);
                }).ConfigureAwait(false);
            }
        }
        FireMicrophonesChangedEvent();
    }
    #endregion

    #region Keyword Recognition Event Handlers
    private void OnKeywordRecognitionCanceled(object sender, RecognitionCanceledEventArgs e)
    {
        VoiceAssistantFeedbacks.OnWakeWordRecognitionCanceled(this, e);

        // Raise event to notify client.
        if (_speechControlEventHandler != null)
        {
            var error = e?.Error ?? CancellationErrors.RuntimeError;
            var eventArg = new EventArgs.CanceledEventArgs(error);
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.WakeWordRecognitionCanceled(eventArg));
        }
    }

    private void OnKeywordRecognized(object sender, RecognizedTextEventArgs e)
    {
        if (e == null)
        {
            return;
        }

        // This is unlikely but might happen if a wake word is utilized via the COM component directly.
        // The Voice Assistant products would normally check the state before being connected so hopefully even
        // in this case they won't attempt to use the wake word when we're actually recognizing.
        if (IsRecognizing())
        {
            return;
        }
        
        // Raise event to notify the client we are recognizing the Speech input.
        // Client may have already cancelled the session in response, so confirm speech recognition is still pending.
        if (_speechControlEventHandler != null)
        {
            var recognizedEventArgs = new EventArgs.WakeWordRecognizedEventArgs();
            recognizedEventArgs.RecognizedText = e.RecognizedText;
            if (_eventHelper?.Invoke(() => _speechControlEventHandler.WakeWordRecognized(recognizedEventArgs)) == HR_CALLBACK_CANCELED)
            {
                // Client cancelled this recognition, abort.
                return;
            }
        }

        // Start a new recognition session for ActionHelper.
        _actionHelper = new VoiceAssistantActionHelper(this);
        _actionHelper.AddForTelemetry("WakeWordRecognized", e.RecognizedText ?? string.Empty);

        _speechRecognition?.RecognizeOnceAsync();
    }
    #endregion

    #region Speech Recognition Event Handlers
    private void OnSpeechRecognitionSessionStarted(object sender, System.EventArgs e)
    {
        _stopRecognizeOnceTimer.Stop();

        _isInSpeechRecognitionSession = true;
        VoiceAssistantFeedbacks.OnSpeechRecognitionSessionStart(this, e);

        // Raise cheap event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var sessionStartedEventArgs = new EventArgs.EmptyEventArgs();
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.SpeechRecognitionSessionStarted(sessionStartedEventArgs));
        }
    }

    private void OnSpeechRecognitionSessionStopped(object sender, System.EventArgs e)
    {
        _isInSpeechRecognitionSession = false;
        VoiceAssistantFeedbacks.OnSpeechRecognitionSessionEnd(this, e);

        // Raise cheap event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var sessionStoppedEventArgs = new EventArgs.EmptyEventArgs();
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.SpeechRecognitionSessionStopped(sessionStoppedEventArgs));
        }
    }

    private void OnSpeechRecognitionCanceled(object sender, RecognitionCanceledEventArgs e)
    {
        _isInSpeechRecognitionSession = false;
        _stopRecognizeOnceTimer.Stop();

        VoiceAssistantFeedbacks.OnSpeechRecognitionCanceled(this, e);

        // Raise event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var error = e?.Error ?? CancellationErrors.RuntimeError;
            var eventArg = new EventArgs.CanceledEventArgs(error);
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.SpeechRecognitionCanceled(eventArg));
        }
    }

    private void OnSpeechStartDetected(object sender, System.EventArgs e)
    {
        _speechTimestamp = System.DateTime.Now;
        _stopRecognizeOnceTimer.Start();

        // Raise event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var speechStartDetectedEventArgs = new EventArgs.EmptyEventArgs();
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.SpeechStartDetected(speechStartDetectedEventArgs));
        }
    }

    private void OnSpeechEndDetected(object sender, System.EventArgs e)
    {
        _stopRecognizeOnceTimer.Stop();

        var speechDuration = $"{System.Convert.ToInt32((System.DateTime.Now - _speechTimestamp).TotalMilliseconds)}ms";
        _actionHelper?.AddForTelemetry("SpeechDuration", speechDuration);

        // Raise event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var speechEndDetectedEventArgs = new EventArgs.EmptyEventArgs();
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.SpeechEndDetected(speechEndDetectedEventArgs));
        }
    }

    private void OnSpeechRecognizing(object sender, RecognizedTextEventArgs e)
    {
        VoiceAssistantFeedbacks.OnSpeechRecognizing(this, e);

        // Raise event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var recognizingEventArgs = new EventArgs.SpeechRecognizingEventArgs();
            recognizingEventArgs.RecognizedText = e?.RecognizedText;
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.SpeechRecognizing(recognizingEventArgs));
        }
    }

    private void OnSpeechRecognized(object sender, RecognizedTextEventArgs e)
    {
        if (e == null)
        {
            return;
        }

        var speechRecognitionDuration = $"{System.Convert.ToInt32(e.Duration.TotalMilliseconds)}ms";
        _actionHelper?.AddForTelemetry("SpeechRecognitionDuration", speechRecognitionDuration);

        VoiceAssistantFeedbacks.OnSpeechRecognized(this, e);

        var recognizedText = e?.RecognizedText;
        if (string.IsNullOrWhiteSpace(recognizedText))
        {
            recognizedText = string.Empty;
            VoiceAssistantFeedbacks.OnNoSpeechHeard(this);
        }

        // Raise event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var recognizedEventArgs = new EventArgs.SpeechRecognizedEventArgs();
            recognizedEventArgs.RecognizedText = recognizedText;
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.SpeechRecognized(recognizedEventArgs));
        }

        RecognizeLanguageAndFireIntentAsync(recognizedText);
    }

    private void OnStopRecognizeOnceTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        _stopRecognizeOnceTimer.Stop();

        // @based on MS - Stop may require more time if congested. Consider a heartbeat and potential error/user notification for occurrences.
        _speechRecognition?.StopRecognizeOnceAsync().ConfigureAwait(false);
    }
    #endregion

    #region Language Recognition Event Handlers
    private void OnLanguageRecognitionStarted(object sender, System.EventArgs e)
    {
        _languageRecognitionTimestamp = System.DateTime.Now;

        _isInLanguageRecognitionSession = true;
        VoiceAssistantFeedbacks.OnLanguageRecognitionStart(this, e);

        // Raise event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var languageRecognitionStartedEventArgs = new EventArgs.EmptyEventArgs();
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.LanguageRecognitionStarted(languageRecognitionStartedEventArgs));
        }
    }

    private void OnLanguageRecognitionStopped(object sender, System.EventArgs e)
    {
        _isInLanguageRecognitionSession = false;

        var languageRecognitionDuration = $"{System.Convert.ToInt32((System.DateTime.Now - _languageRecognitionTimestamp).TotalMilliseconds)}ms";
        _actionHelper?.AddForTelemetry("LanguageRecognitionDuration", languageRecognitionDuration);

        VoiceAssistantFeedbacks.OnLanguageRecognitionStop(this, e);

        // Raise event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var languageRecognitionStoppedEventArgs = new EventArgs.EmptyEventArgs();
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.LanguageRecognitionStopped(languageRecognitionStoppedEventArgs));
        }
    }

    private void OnLanguageRecognitionCanceled(object sender, RecognitionCanceledEventArgs e)
    {
        _isInLanguageRecognitionSession = false;

        _actionHelper?.AddForTelemetry("LanguageRecognition", "Canceled");

        VoiceAssistantFeedbacks.OnLanguageRecognitionCanceled(this, e);

        // Raise event to notify the client.
        if (_speechControlEventHandler != null)
        {
            var error = e?.Error ?? CancellationErrors.RuntimeError;
            var eventArg = new EventArgs.CanceledEventArgs(error);
            _eventHelper?.InvokeAsync(() => _speechControlEventHandler.LanguageRecognitionCanceled(eventArg));
        }
    }
    #endregion

    #region Display Event Handlers
    private void OnProductProcessExited(object sender, System.EventArgs e)
    {
        VoiceAssistantTelemetry.Submit("Exit", $"Client product process has exited unexpectedly");
        SyraRex.Logging.FSLogFatal(LogSpeechControl.General, $"Client product process has exited unexpectedly");

        Destroy();
    }

    private void OnDisplayEvent(bool isDisplayOn)
    {
        _isDisplayOn = isDisplayOn;

        if (_configuration?.VoiceAssistantEnabled == true)
        {
            if (_configuration?.WakeWordEnabled == true)
            {
                if (isDisplayOn)
                {
                    // This will do nothing when disabled.
                    StartKeywordRecognition();
                }
                else
                {
                    StopKeywordRecognition();
                }
            }
        }
    }
    #endregion

    #region IVoiceAssistant Methods
    /// <summary>
    /// COM-visible method that initializes the Voice Assistant for use. This must be called before utilizing any other method on IVoiceAssistant.
    /// </summary>
    /// <param name="initData">Initialization parameters containing the following: product enumeration value; ProductVersion number, to be tracked in the settings folder [US4400]; Culture  e.g. <LANGID>'-'<LANGUAGE SUB-ID> such as en-US, en-GL, pt-BR.</param>
    /// <param name="speechControlEventHandler">Makes additional COM events available for notifications about various state changes of the microphone, engine, and user interaction.</param>
    public void Initialize(IVoiceAssistantInitData initData, IVoiceAssistantEvents speechControlEventHandler)
    {
        if (_isInitialized)
        {
            if (_productProcess?.HasExited != true)
            {
                SyraRex.Logging.FSLogWarning(LogSpeechControl.General, "Initialize - already initialized");
                Marshal.ThrowExceptionForHR(HR_ALREADY_INITIALIZED);
            }
            Destroy();
        }

        VoiceAssistantProducts productValue;
        string productVersion;
        string culture;
        uint processId;
        int isAllWakewordsSupported;

        try
        {
            initData.GetProduct(out productValue);
            initData.GetProductVersion(out productVersion);
            initData.GetProductLanguage(out culture);
            initData.GetProductProcessId(out processId);

            initData.IsAllWakeWordsSupported(out isAllWakewordsSupported);
            if (!Convert.ToBoolean(isAllWakewordsSupported))
            {
                // Speech service utilizes a subset of supported wake words that are specified by the client.
                initData.GetSupportedWakeWords(out _supportedWakewords);
                if (_supportedWakewords == null)
                {
                    _supportedWakewords = new string[0];
                }
            }

            initData.GetDefaultWakeWord(out _defaultWakeword);
        }
        catch (System.Exception ex)
        {
            SyraRex.Logging.FSLogFatal(LogSpeechControl.General, ex.Message, ex.StackTrace);
            throw new System.ArgumentException("Faild to retrieve initialization data.");
        }

        _productName = null;
        switch (productValue)
        {
            case VoiceAssistantProducts.VoiceAssistantProducts_JAWS_Standalone:
            case VoiceAssistantProducts.VoiceAssistantProducts_JAWS_For_Fusion:
                _productName = "JAWS";
                break;
            case VoiceAssistantProducts.VoiceAssistantProducts_ZoomText_Standalone:
            case VoiceAssistantProducts.VoiceAssistantProducts_ZoomText_For_Fusion:
                _productName = "ZoomText";
                break;
            default:
                break;
        }

        if (string.IsNullOrWhiteSpace(_productName))
        {
            throw new System.ArgumentException($"Client product {productValue} is invalid.");
        }

        _isFusion = false;
        if ((productValue == VoiceAssistantProducts.VoiceAssistantProducts_JAWS_For_Fusion) ||
            (productValue == VoiceAssistantProducts.VoiceAssistantProducts_ZoomText_For_Fusion))
        {
            _isFusion = true;
        }

        if (string.IsNullOrWhiteSpace(productVersion))
        {
            throw new System.ArgumentException("Client product version is not specified.");
        }

        _productProductVersion = new System.Version();
        try
        {
            _productProductVersion = System.Version.Parse(productVersion);
        }
        catch (System.Exception ex)
        {
            SyraRex.Logging.FSLogFatal(LogSpeechControl.General, ex.Message, ex.StackTrace);
            throw new System.ArgumentException("Client product version is not specified in the correct format.");
        }

        try
        {
            _culture = new System.Globalization.CultureInfo(culture);
        }
        catch (System.Exception ex)
        {
            SyraRex.Logging.FSLogFatal(LogSpeechControl.General, ex.Message, ex.StackTrace);
            throw new System.ArgumentException("Client language is not recognized.");
        }

        try
        {
            if (processId != 0)
            {
                _productProcess = System.Diagnostics.Process.GetProcessById((int)processId);
            }
        }
        catch { }

        if (_productProcess == null)
        {
            Destroy();
            throw new System.ArgumentException("Client product process id is invalid.");
        }
        _productProcess.EnableRaisingEvents = true;
        _productProcess.Exited += new System.EventHandler(OnProductProcessExited);

        _speechControlEventHandler = speechControlEventHandler;

        string recognitionTechnologyProductId = FusionSuiteProducts.IsFusionSuiteProduct(_productName) ? "Fusion" : _productName;

        VoiceAssistantTelemetry.InitializeForProduct(_productName, _isFusion);

        _keywordRecognition = RecognitionFactory.CreateKeywordRecognitionInstance();
        if (_keywordRecognition == null)
        {
            Destroy();
            SyraRex.Logging.FSLogFatal(LogSpeechControl.General, "IKeywordRecognition instance could not be created.");
            Marshal.ThrowExceptionForHR(HR_FAIL);
        }
        _speechRecognition = RecognitionFactory.CreateSpeechRecognitionInstance();   
        if (_speechRecognition == null)
        {
            Destroy();
            SyraRex.Logging.FSLogFatal(LogSpeechControl.General, "ISpeechRecognition instance could not be created.");
            Marshal.ThrowExceptionForHR(HR_FAIL);
        }
        lock (_keywordAndSpeechConnectionLock)
        {
            if (_keywordRecognition?.Initialize() == true)
            {
                _keywordRecognition.KeywordRecognitionCanceled += new System.EventHandler<RecognitionCanceledEventArgs>(OnKeywordRecognitionCanceled);
                _keywordRecognition.KeywordRecognized += new System.EventHandler<RecognizedTextEventArgs>(OnKeywordRecognized);
            }
            else
            {
                Destroy();
                Marshal.ThrowExceptionForHR(HR_FAIL);
            }

            if (_speechRecognition?.Initialize(recognitionTechnologyProductId, _productProductVersion, culture) == true)
            {
                _speechRecognition.SessionStarted += new System.EventHandler(OnSpeechRecognitionSessionStarted);
                _speechRecognition.SessionStopped += new System.EventHandler(OnSpeechRecognitionSessionStopped);
                _speechRecognition.SpeechRecognitionCanceled += new System.EventHandler<RecognitionCanceledEventArgs>(OnSpeechRecognitionCanceled);
                _speechRecognition.SpeechStartDetected += new System.EventHandler(OnSpeechStartDetected);
                _speechRecognition.SpeechEndDetected += new System.EventHandler(OnSpeechEndDetected);
                _speechRecognition.SpeechRecognizing += new System.EventHandler<RecognizedTextEventArgs>(OnSpeechRecognizing);
                _speechRecognition.SpeechRecognized += new System.EventHandler<RecognizedTextEventArgs>(OnSpeechRecognized);
            }
            else
            {
                Destroy();
                Marshal.ThrowExceptionForHR(HR_FAIL);
            }
        }

        _mmDevices.Initialize();
        _mmDevices.DefaultMicrophoneChange += OnDefaultMicrophoneChanged;
        _mmDevices.MicrophonesChange += OnMicrophonesChanged;

        lock (_lockGateManager)
        {
            if (_floatingNumberWorkaroundEnabled == null)
            {
                var gateMgr = new VoiceAssistantGateManager();
                gateMgr.Initialize();
                _floatingNumberWorkaroundEnabled = gateMgr.IsFloatingNumberWorkaroundEnabled();

                // Cleanup in a background thread to avoid slow down the main
                // thread (potentially blocking HRESULT by 2s).
                System.Threading.ThreadPool.QueueUserWorkItem(state =>
                {
                    gateMgr.Destroy();
                });
            }
        }

        _languageRecognition = RecognitionFactory.CreateLanguageRecognitionInstance(LanguageRecognitionTechnology.eILP, _floatingNumberWorkaroundEnabled.Value);
        if (_languageRecognition == null)
        {
            Destroy();
            SyraRex.Logging.FSLogFatal(LogSpeechControl.General, "_languageRecognition could not be created.");
            Marshal.ThrowExceptionForHR(HR_LANGUAGE_RECOGNITION_FAILED);
        }
        if (_languageRecognition?.Initialize(recognitionTechnologyProductId, _productProductVersion, culture) == true)
        {
            _languageRecognition.LanguageRecognitionStarted += new System.EventHandler(OnLanguageRecognitionStarted);
            _languageRecognition.LanguageRecognitionStopped += new System.EventHandler(OnLanguageRecognitionStopped);
            _languageRecognition.LanguageRecognitionCanceled += new System.EventHandler<RecognitionCanceledEventArgs>(OnLanguageRecognitionCanceled);
        }
        else
        {
            Destroy();
            SyraRex.Logging.FSLogFatal(LogSpeechControl.General, "Cannot create a valid recognition object from the definitions provided.");
            Marshal.ThrowExceptionForHR(HR_LANGUAGE_RECOGNITION_FAILED);
        }

        _feedback?.Initialize();
        VoiceAssistantFeedbacks.AddFeedback(this, _feedback);

        SendProductInfoToTelemetry(_productName, _isFusion, productVersion, culture);

        _isInitialized = true;

        // When _supportedWakewords was not specified in the initData, it gets retrieved from the keyword recognition.
        if (Convert.ToBoolean(isAllWakewordsSupported))
        {
            _supportedWakewords = _keywordRecognition?.GetAllKeywords();
        }

        // Configuration and its settings use information specified in the initData.
        _configuration = VoiceAssistantConfigFactory.CreateConfiguration(recognitionTechnologyProductId, _productProductVersion.Major);
        _configuration.VoiceAssistantEnabledChanged += new System.EventHandler(OnVoiceAssistantEnabledChanged);
        _configuration.WakeWordEnabledChanged += new System.EventHandler(OnWakeWordEnabledChanged);
        _configuration.WakeWordChanged += new System.EventHandler(OnCurrentWakeWordChanged);
        _configuration.AudioFeedbackEnabledChanged += new System.EventHandler(OnAudioFeedbackEnabledChanged);
        _configuration.MicrophoneChanged += new System.EventHandler(OnCurrentMicrophoneChanged);

        _feedback.AudioFeedbackEnabled = _configuration.AudioFeedbackEnabled;

        // Enable the default states specified in the configuration.
        if (_configuration?.VoiceAssistantEnabled == true)
        {
            InternalEnableVoiceAssistant();
        }
    }

    /// <summary>
    /// COM-visible method that destroys the Voice Assistant and cleans up resources previously allocated with <see cref="Initialize">Initialize</see>.
    /// </summary>
    public void Destroy()
    {
        // Save the last state.
        var voiceAssistantEnabled = false;
        var wakeWordEnabled = false;

        if (_configuration != null)
        {
            voiceAssistantEnabled = _configuration.VoiceAssistantEnabled;
            wakeWordEnabled = _configuration.WakeWordEnabled;

            _configuration.VoiceAssistantEnabledChanged -= new System.EventHandler(OnVoiceAssistantEnabledChanged);
            _configuration.WakeWordEnabledChanged -= new System.EventHandler(OnWakeWordEnabledChanged);
            _configuration.WakeWordChanged -= new System.EventHandler(OnCurrentWakeWordChanged);
            _configuration.AudioFeedbackEnabledChanged -= new System.EventHandler(OnAudioFeedbackEnabledChanged);
            _configuration.MicrophoneChanged -= new System.EventHandler(OnCurrentMicrophoneChanged);
            VoiceAssistantConfigFactory.ReleaseConfiguration(_configuration);
            _configuration = null;
        }

        VoiceAssistantFeedbacks.RemoveFeedback(this, _feedback);
        _feedback?.Destroy();

        if (wakeWordEnabled)
        {
            InternalDisableWakeWord();
        }

        if (voiceAssistantEnabled)
        {
            InternalDisableVoiceAssistant();
        }

        if (_languageRecognition != null)
        {
            _languageRecognition.LanguageRecognitionStarted -= new System.EventHandler(OnLanguageRecognitionStarted);
            _languageRecognition.LanguageRecognitionStopped -= new System.EventHandler(OnLanguageRecognitionStopped);
            _languageRecognition.LanguageRecognitionCanceled -= new System.EventHandler<RecognitionCanceledEventArgs>(OnLanguageRecognitionCanceled);
            _languageRecognition.Destroy();
            _languageRecognition = null;
        }

        if (_mmDevices != null)
        {
            _mmDevices.DefaultMicrophoneChange -= OnDefaultMicrophoneChanged;
            _mmDevices.MicrophonesChange -= OnMicrophonesChanged;
            _mmDevices.Destroy();
        }

        lock (_keywordAndSpeechConnectionLock)
        {
            if (_keywordRecognition != null)
            {
                _keywordRecognition.KeywordRecognitionCanceled -= new System.EventHandler<RecognitionCanceledEventArgs>(OnKeywordRecognitionCanceled);
                _keywordRecognition.KeywordRecognized -= new System.EventHandler<RecognizedTextEventArgs>(OnKeywordRecognized);
                _keywordRecognition.Destroy();
                _keywordRecognition = null;
            }

            if (_speechRecognition != null)
            {
                _speechRecognition.SessionStarted -= new System.EventHandler(OnSpeechRecognitionSessionStarted);
                _speechRecognition.SessionStopped -= new System.EventHandler(OnSpeechRecognitionSessionStopped);
                _speechRecognition.SpeechRecognitionCanceled -= new System.EventHandler<RecognitionCanceledEventArgs>(OnSpeechRecognitionCanceled);
                _speechRecognition.SpeechStartDetected -= new System.EventHandler(OnSpeechStartDetected);
                _speechRecognition.SpeechEndDetected -= new System.EventHandler(OnSpeechEndDetected);
                _speechRecognition.SpeechRecognizing -= new System.EventHandler<RecognizedTextEventArgs>(OnSpeechRecognizing);
                _speechRecognition.SpeechRecognized -= new System.EventHandler<RecognizedTextEventArgs>(OnSpeechRecognized);
                _speechRecognition.Destroy();
                _speechRecognition = null;
            }
        }

        VoiceAssistantTelemetry.UninitializeForProduct(_productName, _isFusion);

        if (_productProcess != null)
        {
            _productProcess.Exited -= new System.EventHandler(OnProductProcessExited);
            _productProcess = null;
            _speechControlEventHandler = null;
        }

        VoiceAssistantClients.Instance.RemoveClients(this);

        _productName = null;
        _isFusion = false;
        _productProductVersion = null;
        _culture = null;
        _actionHelper = null;
        _isInitialized = false;
    }

    /// <summary>
    /// COM-visible method indicating whether or not the Voice Assistant is initialized.
    /// </summary>
    /// <param name="isInitialized">An out parameter providing the initialized state.</param>
    public void IsInitialized(out int isInitialized)
    {
        isInitialized = Convert.ToInt32(_isInitialized);
    }

    /// <summary>
    /// COM-visible method that gets the process ID of the process.
    /// </summary>
    /// <param name="processId">An out parameter providing the process Id in use by the Voice Assistant.</param>
    public void GetProcessId(out uint processId)
    {
        processId = NativeMethods.GetCurrentProcessId();
    }

    /// <summary>
    /// COM-visible method providing a collection of IMicrophone that represents available microphones [US3176].
    /// </summary> 
    public void GetMicrophones(out IMicrophonesCollection microphones)
    {
        VerifyIsInitialized(nameof(GetMicrophones));
        microphones = new MicrophonesCollection(_mmDevices.GetMicrophones()?.Values?.ToArray());
    }

    /// <summary>
    /// COM-visible method providing a string that represents the unique Windows identifier for the current microphone [US3176].
    /// </summary>
    public void GetCurrentMicrophone(out string microphoneId)
    {
        VerifyIsInitialized(nameof(GetCurrentMicrophone));
        microphoneId = _configuration?.Microphone ?? string.Empty;
    }

    /// <summary>
    /// COM-visible method to specify the microphone to be used for speech recognition [US3176].
    /// </summary>
    public void SetCurrentMicrophone(string microphoneId)
    {
        VerifyIsInitialized(nameof(SetCurrentMicrophone));

        if (_configuration != null)
        {
            _configuration.Microphone = microphoneId;
        }
    }

    /// <summary>
    /// COM-visible method that gets the enabled state of Voice Assistant [US2928].
    /// </summary>
    public void GetVoiceAssistantEnabled(out int isEnabled)
    {
        VerifyIsInitialized(nameof(GetVoiceAssistantEnabled));
        isEnabled = Convert.ToInt32(_configuration?.VoiceAssistantEnabled == true);
    }

    /// <summary>
    /// COM-visible method that sets the enabled state of Voice Assistant [US2928].
    /// States can be: eVOICE_ASSISTANT_STATE_DISABLED = 0x0 or eVOICE_ASSISTANT_STATE_ENABLED = 0x1.
    /// </summary>
    public void SetVoiceAssistantEnabled(int isEnabled)
    {
        VerifyIsInitialized(nameof(SetVoiceAssistantEnabled));

        if (_configuration != null)
        {
            _configuration.VoiceAssistantEnabled = Convert.ToBoolean(isEnabled);
        }
    }

    /// <summary>
    /// COM-visible method that gets the available supported wake words [US3585].
    /// </summary>
    public void GetAllWakeWords(out string[] wakeWords)
    {
        VerifyIsInitialized(nameof(GetAllWakeWords));
        var allWakeWords = _keywordRecognition?.GetAllKeywords();
        wakeWords = allWakeWords ?? new System.Collections.Generic.List<string>().ToArray();
    }

    /// <summary>
    /// COM-visible method that gets the enabled state of Wake Word [US3585].
    /// </summary>
    public void GetWakeWordEnabled(out int isEnabled)
    {
        VerifyIsInitialized(nameof(GetWakeWordEnabled));
        isEnabled = Convert.ToInt32(_configuration?.WakeWordEnabled == true);
    }

    /// <summary>
    /// COM-visible method that sets the enabled state of Wake Word [US3585].
    /// </summary>
    public void SetWakeWordEnabled(int isEnabled)
    {
        VerifyIsInitialized(nameof(SetWakeWordEnabled));

        if (_configuration != null)
        {
            _configuration.WakeWordEnabled = Convert.ToBoolean(isEnabled);
        }
    }

    /// <summary>
    /// COM-visible method that gets the active wake word [US3585].
    /// </summary>
    public void GetCurrentWakeWord(out string wakeWordName)
    {
        VerifyIsInitialized(nameof(GetCurrentWakeWord));
        wakeWordName = InternalGetCurrentWakeWord();
    }

    /// <summary>
    /// COM-visible method that sets the active wake word [US3585].
    /// </summary>
    public void SetCurrentWakeWord(string wakeWordName)
    {
        VerifyIsInitialized(nameof(SetCurrentWakeWord));

        if (!IsSupportedWakeWord(wakeWordName))
        {
            Marshal.ThrowExceptionForHR(HR_UNSUPPORTED_WAKE_WORD);
        }

        InternalSetCurrentWakeWord(wakeWordName);
    }

    /// <summary>
    /// COM-visible method that initiates speech recognition on-demand [US2928]. 
    /// </summary>
    public void RecognizeOnce()
    {
        VerifyIsInitialized(nameof(RecognizeOnce));

        var microphones = _mmDevices.GetMicrophones();
        if ((microphones == null) || ((microphones != null) && (microphones.Count <= 0)))
        {
            Marshal.ThrowExceptionForHR(HR_NO_MICROPHONE_DETECTED);
        }
        VerifyIsEnabled();

        if (!System.Threading.Monitor.TryEnter(_keywordAndSpeechConnectionLock))
        {
            Marshal.ThrowExceptionForHR(HR_CONNECTION_LOCK_TIME_OUT);
        }

        try
        {
            if (IsRecognizing())
            {
                Marshal.ThrowExceptionForHR(HR_RECOGNITION_IN_PROGRESS);
            }
            if (_speechRecognition?.IsEnabled() != true)
            {
                Marshal.ThrowExceptionForHR(HR_FAIL);
            }

            _actionHelper = new VoiceAssistantActionHelper(this);

            try
            {
                _speechRecognition?.RecognizeOnceAsync().Wait();
            }
            catch (System.Exception ex)
            {
                ExceptionLogging.Log(nameof(_speechRecognition.RecognizeOnceAsync), ex);
            }
        }
        catch (System.Exception e)
        {
            throw;
        }
        finally
        {
            System.Threading.Monitor.Exit(_keywordAndSpeechConnectionLock);
        }
    }

    /// <summary>
    /// COM-visible method that stops speech recognition on-demand [US2928].
    /// </summary>
    public void StopRecognizeOnce()
    {
        try
        {
            _speechRecognition?.StopRecognizeOnceAsync().Wait();
        }
        catch (System.Exception ex)
        {
            ExceptionLogging.Log(nameof(_speechRecognition.RecognizeOnceAsync), ex);
        }
    }

    /// <summary>
    /// COM-visible method that initiates recognition of a specified string [US3329].
    /// This simulates a spoken utterance and does not require microphones to be present.
    /// </summary>
    public void RecognizeCommand(string command)
    {
        VerifyIsInitialized(nameof(RecognizeCommand));
        VerifyIsEnabled();

        if (!System.Threading.Monitor.TryEnter(_keywordAndSpeechConnectionLock))
        {
            Marshal.ThrowExceptionForHR(HR_CONNECTION_LOCK_TIME_OUT);
        }

        try
        {
            if (IsRecognizing())
            {
                Marshal.ThrowExceptionForHR(HR_RECOGNITION_IN_PROGRESS);
            }

            _actionHelper = new VoiceAssistantActionHelper(this);
            RecognizeLanguageAndFireIntentAsync(command);
            return;
        }
        catch (System.Exception e)
        {
            throw;
        }
        finally
        {
            System.Threading.Monitor.Exit(_keywordAndSpeechConnectionLock);
        }
    }

    /// <summary>
    /// COM-visible method that gets the enabled state of Visual Feedback [US2611].
    /// This is Visual Feedback that happen when important voice interaction happens. No user interface is defined for this feature.
    /// When enabled client applications render visual feedback [design and show?] when speech recognition has initiated and processing is being performed.
    /// </summary>
    public void GetVisualFeedbackEnabled(out int enabled)
    {
        VerifyIsInitialized(nameof(GetVisualFeedbackEnabled));
        enabled = Convert.ToInt32(_feedback.VisualFeedbackEnabled);
    }

    /// <summary>
    /// COM-visible method that sets the enabled state of Visual Feedback [US2611].
    /// </summary>
    public void SetVisualFeedbackEnabled(int enabled)
    {
        VerifyIsInitialized(nameof(SetVisualFeedbackEnabled));
        _feedback.VisualFeedbackEnabled = Convert.ToBoolean(enabled);
    }

    /// <summary>
    /// COM-visible method that gets the enabled state of Audio Feedback [US4243].
    /// This is a collective flag that controls all audiosns that happen during the voice interaction.
    /// </summary>
    public void GetAudioFeedbackEnabled(out int enabled)
    {
        VerifyIsInitialized(nameof(GetAudioFeedbackEnabled));
        enabled = Convert.ToInt32(_configuration?.AudioFeedbackEnabled == true);
    }

    /// <summary>
    /// COM-visible method that sets the enabled state of Audio Feedback [US4243].
    /// </summary>
    public void SetAudioFeedbackEnabled(int enabled)
    {
        VerifyIsInitialized(nameof(SetAudioFeedbackEnabled));

        if (_configuration != null)
        {
            _configuration.AudioFeedbackEnabled = Convert.ToBoolean(enabled);
        }
    }

    /// <summary>
    /// COM-visible method that gets the current state of the voice assistant visual and audio feedback [US3639].
    /// </summary>
    public void GetFeedbackStates(out IVoiceAssistantFeedbackStates ppStates)
    {
        ppStates = new SpeechControlFeedbackStates(_feedback);
    }

    /// <summary>
    /// COM-visible method that sets the current state of the voice assistant visual and audio feedback [US3639].
    /// </summary>
    public void SetFeedbackStates(IVoiceAssistantFeedbackStates pStates)
    {
        if (pStates != null)
        {
            var isRecognizingSpeechVisFeedback = 0;
            var isRecognizingLanguageVisFeedback = 0;
            var isRecognitionStartAudioFeedbackEnabled = 0;
            var isRecognitionStopAudioFeedbackEnabled = 0;
            var isRecognitionFailedAudioFeedbackEnabled = 0;
            var isNoSpeechDetectedAudioFeedbackEnabled = 0;
            var isProcessingAudioFeedbackEnabled = 0;
            var isClientCallbackErrorAudioFeedbackEnabled = 0;

            try
            {
                pStates.GetRecognitionStartVisualFeedbackEnabled(out isRecognizingSpeechVisFeedback);
                pStates.GetProcessingVisualFeedbackEnabled(out isRecognizingLanguageVisFeedback);
                pStates.GetRecognitionStartAudioFeedbackEnabled(out isRecognitionStartAudioFeedbackEnabled);
                pStates.GetRecognitionStopAudioFeedbackEnabled(out isRecognitionStopAudioFeedbackEnabled);
                pStates.GetRecognitionFailedAudioFeedbackEnabled(out isRecognitionFailedAudioFeedbackEnabled);
                pStates.GetNoSpeechDetectedAudioFeedbackEnabled(out isNoSpeechDetectedAudioFeedbackEnabled);
                pStates.GetProcessingAudioFeedbackEnabled(out isProcessingAudioFeedbackEnabled);
                pStates.GetClientCallbackErrorFeedbackEnabled(out isClientCallbackErrorAudioFeedbackEnabled);
            }
            catch (System.Exception ex)
            {
                ExceptionLogging.Log($"{nameof(IVoiceAssistantFeedbackStates)}", ex);
                return;
            }

            _feedback.SetVisualFeedbackEnabled(VisualFeedbackTypes.RecognizingSpeech, Convert.ToBoolean(isRecognizingSpeechVisFeedback));
            _feedback.SetVisualFeedbackEnabled(VisualFeedbackTypes.RecognizingLanguage, Convert.ToBoolean(isRecognizingLanguageVisFeedback));
            _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionStart, Convert.ToBoolean(isRecognitionStartAudioFeedbackEnabled));
            _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionStop, Convert.ToBoolean(isRecognitionStopAudioFeedbackEnabled));
            _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionFailed, Convert.ToBoolean(isRecognitionFailedAudioFeedbackEnabled));
            _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.NoSpeechDetected, Convert.ToBoolean(isNoSpeechDetectedAudioFeedbackEnabled));
            _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.Processing, Convert.ToBoolean(isProcessingAudioFeedbackEnabled));
            _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.ClientCallbackError, Convert.ToBoolean(isClientCallbackErrorAudioFeedbackEnabled));
        }
    }

    /// <summary>
    /// COM-visible method to register an IVoiceAssistantFeedback callbacks.
    /// </summary>
    public void RegisterCustomFeedback(IVoiceAssistantFeedback customFeedback)
    {
        _feedback.AddFeedbackCallback(customFeedback);
    }

    /// <summary>
    /// COM-visible method to unregister a previously registered IVoiceAssistantFeedback callback.
    /// </summary>
    public void UnregisterCustomFeedback(IVoiceAssistantFeedback customFeedback)
    {
        _feedback.RemoveFeedbackCallback(customFeedback);
    }

    /// <summary>
    /// COM-visible method to attach a ZoomText client's event handler to be used for intent notification.
    /// </summary>
    public void AttachZoomTextClient(uint procId, IZoomTextEvents zoomTextEventHandler)
    {
        VerifyIsInitialized(nameof(AttachZoomTextClient));
        VoiceAssistantClients.Instance.AddClient(this, zoomTextEventHandler, procId);
    }

    /// <summary>
    /// COM-visible method to detach/remove the client event handler.
    /// </summary>
    public void DetachZoomTextClient(IZoomTextEvents zoomTextEventHandler)
    {
        VoiceAssistantClients.Instance.RemoveClient(zoomTextEventHandler);
    }

    /// <summary>
    /// COM-visible method to attach an application's event handler to be used for intent notification.
    /// </summary>
    public void AttachJAWSClient(uint procId, IJAWSEvents jawsEventHandler)
    {
        VerifyIsInitialized(nameof(AttachJAWSClient));
        VoiceAssistantClients.Instance.AddClient(this, jawsEventHandler, procId);
    }

    /// <summary>
    /// COM-visible method to detach/remove the client event handler.
    /// </summary>
    public void DetachJAWSClient(IJAWSEvents jawsEventHandler)
    {
        VoiceAssistantClients.Instance.RemoveClient(jawsEventHandler);
    }
    #endregion
}
