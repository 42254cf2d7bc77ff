/*
 * Connects one client product to speech and intent recognition and passes the results to an
 * attached ZoomText or JAWS client. Initialize builds a speech recognizer, a language recognizer,
 * a microphone device watcher and a watch on the product's process. Enable, EnableWakeWord and
 * RecognizeOnce then drive the speech recognizer, and Destroy unwinds all of it; Destroy also runs
 * on its own when the product process exits. Recognizer events arrive at the On… handlers, which
 * update shared session flags and timestamps, drive feedback and forward each event to the client
 * callback through _eventHelper. For recognized text, the handlers ask the language recognizer for
 * a prediction and dispatch it to the clients. Calls that enable, disable, reset or start and stop
 * keyword listening are serialized by _speechConnectionLock, and microphone, display and
 * cancellation events can re-enable or reset the connection from background tasks.
 */
using SyraRex;
using ManagedTelemetryClient;
using Microsoft.Win32;
using Recognition;
using Recognition.Interfaces;
using SpeechControl.Clients.JAWS;
using SpeechControl.Clients.ZoomText;
using SpeechControl.ComServer;
using SpeechControl.EventArgs;
using SpeechControl.Feedback;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using VoiceAssistant.Shared;
using VoiceAssistant.Shared.Diagnostic;
using VoiceAssistantTypeLib;

namespace SpeechControl
{
    /// <summary>
    /// Until Initialize has succeeded, most public methods either throw E_NOT_INITIALIZED through
    /// VerifyIsInitialized or check _isInitialized inside the lock and skip the recognizer work.
    /// </summary>
    public class SpeechControl : ReferenceCountedObject, IVoiceAssistant
    {
        #region Member Variables

        internal const int FACILITY_SPEECHCONTROL = 1103;

        /// <summary>
        /// Passed unchanged to the ZoomText and JAWS client constructors together with the culture;
        /// this class never compares intent scores itself.
        /// </summary>
        private const double INTENT_SCORE_THRESHOLD = 0.25;

        // pointer of the SpeechRecognition object 
        private ISpeechRecognition _speechRecognition = null;
        /// <summary>
        /// Holds the task from the most recent StopKeywordRecognitionAsync.
        /// StartSpeechConnectionKeywordRecognition waits on it and clears it before starting again,
        /// so a start never overlaps a stop that is still running.
        /// </summary>
        private Task _taskStopKeywordRecognition = null;

        // pointer of the language recognition object
        private ILanguageRecognition _languageRecognition = null;

        /// <summary>
        /// Set only at the very end of a successful Initialize and cleared by Destroy. While it is
        /// false, the private enable, disable and keyword helpers return without calling
        /// _speechRecognition, which lets Destroy also act as the cleanup for a failed Initialize.
        /// </summary>
        private bool _isInitialized = false;

        private CultureInfo _culture = null;
        /// <summary>
        /// The client product's process. Its Exited event triggers Destroy, and Initialize reads
        /// HasExited to decide whether a second Initialize is an error or a restart.
        /// </summary>
        private Process _productProcess = null;
        /// <summary>
        /// Client callback for state, session, speech and language events. Every call to it goes
        /// through _eventHelper, and the handlers test it for null because Destroy clears it.
        /// </summary>
        private IVoiceAssistantEvents _speechControlEventHandler = null;
        /// <summary>
        /// True between SessionStarted and either SessionStopped or a speech cancellation;
        /// RecognizeOnce refuses to start a second session while it is set.
        /// </summary>
        private bool _sessionStarted = false;

        /// <summary>
        /// Records that the client asked for recognition through Enable, even when
        /// EnableSpeechConnection found no microphone; the microphone change handlers read it to
        /// enable the connection later.
        /// </summary>
        private bool _isEnabled = false;
        private ZoomTextClient _zoomTextClient;
        private Process _ztProcess = null;
        private JAWSClient _jawsClient;
        private Process _jawsProcess = null;
        /// <summary>
        /// Microphone chosen by the client, where null or blank means follow the system default.
        /// EnableSpeechConnection resets it to null when the chosen device is no longer present.
        /// </summary>
        private string _microphoneId = null;
        private bool _isWakeWordEnabled = false;
        private string _wakeWord;

        /// <summary>
        /// Telemetry collector for the current recognition. RecognizeOnce and an accepted wake word
        /// replace it with a new instance, and session stop or speech cancellation flush it.
        /// </summary>
        private ActionHelper _actionHelper;

        /// <summary>
        /// Start times for the session, the current utterance and the language request; the
        /// matching stop handlers subtract them from DateTime.Now to report durations.
        /// </summary>
        private DateTime _sessionTimestamp = DateTime.Now;
        private DateTime _speechTimestamp = DateTime.Now;
        private DateTime _languageRecognitionTimestamp = DateTime.Now;

        private readonly VoiceAssistantFeedback _feedback = new VoiceAssistantFeedback();
        private readonly CMMDevices _mmDevices = new CMMDevices();
        private readonly EventHelper _eventHelper = new EventHelper();
        /// <summary>
        /// Serializes enable, disable, reset and keyword start/stop on _speechRecognition, plus the
        /// wiring of its events. Monitor is reentrant, so ResetSpeechConnection can hold this lock
        /// while calling helpers that take it again.
        /// </summary>
        private readonly object _speechConnectionLock = new object();
        /// <summary>
        /// Last display state reported by _powerSettings; keyword listening starts only while it is
        /// true. It starts as true, so wake word listening can begin before any display event
        /// arrives.
        /// </summary>
        private bool _isDisplayOn = true;
        private readonly CSystemPowerSettings _powerSettings = new CSystemPowerSettings();
        private DiagnosticLog _diagnosticLog = new DiagnosticLog();

        /// <summary>
        /// Two-second watchdog: started when speech start is detected and stopped at speech end,
        /// session start or cancellation. Example: speech starts at t=0 and no end arrives by
        /// t=2000, so the elapsed handler calls StopRecognizeOnceAsync.
        /// </summary>
        private readonly System.Timers.Timer _stopRecognizeOnceTimer = new System.Timers.Timer(2000);

        #endregion

        #region Constructors

        public SpeechControl()
        {
            // The handler is attached once for the life of the object; the timer fires only after
            // OnSpeechStartDetected has started it.
            _stopRecognizeOnceTimer.Elapsed += OnStopRecognizeOnceTimerElapsed;
        }

        #endregion

        #region IVoiceAssistant
        public void GetProcessId(out uint processId)
        {
            // Reports the OS id of the process hosting this object, not the id of the client
            // product.
            processId = NativeMethod.GetCurrentProcessId();
        }

        public void AttachZoomTextClient(uint procId, IZoomTextEvents zoomTextEventHandler)
        {
            // Attaching requires Initialize, because the new client captures _culture, which
            // Initialize sets.
            VerifyIsInitialized("AttachZoomTextClient");

            if (_zoomTextClient != null)
            {
                // Only one ZoomText client may be attached at a time. A second attach fails with
                // E_CLIENT_ALREADY_ATTACHED until DetachZoomTextClient or the exit handler clears
                // the field.
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_CLIENT_ALREADY_ATTACHED);
            }

            // GetProcessById throws for an id that is not running. The exception is swallowed
            // here, and the null check below turns it into an ArgumentException.
            try
            {
                _ztProcess = Process.GetProcessById((int)procId);
            }
            catch { }

            if (_ztProcess == null)
            {
                throw new ArgumentException("ZoomText process id is invalid.");
            }

            // add exit event handler
            _ztProcess.EnableRaisingEvents = true;
            // EnableRaisingEvents must be set for Exited to fire; the handler detaches this client
            // when that process ends.
            _ztProcess.Exited += OnZoomTextProcessExited;

            // create ZoomText client
            _zoomTextClient = new ZoomTextClient(zoomTextEventHandler, _culture, INTENT_SCORE_THRESHOLD);
        }

        /// <summary>
        /// Unhooks and forgets the process and the client. Calling it with nothing attached has no
        /// effect, which lets Destroy call it unconditionally.
        /// </summary>
        public void DetachZoomTextClient()
        {
            if (_ztProcess != null)
            {
                // remove exit event handler
                _ztProcess.Exited -= OnZoomTextProcessExited;

                _ztProcess = null;
            }

            _zoomTextClient = null;
        }

        /// <summary>
        /// Mirrors AttachZoomTextClient for the JAWS client. It requires Initialize, allows one
        /// client at a time, turns an unknown process id into an ArgumentException, and detaches
        /// automatically when that process exits.
        /// </summary>
        public void AttachJAWSClient(uint procId, IJAWSEvents jawsEventHandler)
        {
            VerifyIsInitialized("AttachJAWSClient");

            if (_jawsClient != null)
            {
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_CLIENT_ALREADY_ATTACHED);
            }

            try
            {
                _jawsProcess = Process.GetProcessById((int)procId);
            }
            catch { }

            if (_jawsProcess == null)
            {
                throw new ArgumentException("JAWS process id is invalid.");
            }

            // add exit event handler
            _jawsProcess.EnableRaisingEvents = true;
            _jawsProcess.Exited += OnJAWSProcessExited;

            // create JAWS client
            _jawsClient = new JAWSClient(jawsEventHandler, _culture, INTENT_SCORE_THRESHOLD);
        }

        /// <summary>
        /// Counterpart of DetachZoomTextClient for the JAWS client; it also does nothing when no
        /// client is attached.
        /// </summary>
        public void DetachJAWSClient()
        {
            if (_jawsProcess != null)
            {
                // remove exit event handler
                _jawsProcess.Exited -= OnJAWSProcessExited;

                _jawsProcess = null;
            }

            _jawsClient = null;
        }

        /// <summary>
        /// Builds the recognition stack in a fixed order. It validates the init data, resolves the
        /// culture and product process, then creates and initializes the speech recognizer and
        /// hooks its events. Next it starts the microphone watcher and creates the language
        /// recognizer, and finally sets up feedback and telemetry. _isInitialized is set only after
        /// every step succeeds, and each failure from the process lookup onward calls Destroy
        /// before throwing, so a later Initialize starts clean.
        /// </summary>
        public void Initialize(IVoiceAssistantInitData initData, IVoiceAssistantEvents speechControlEventHandler)
        {
            // Fails before any state changes when the OS major version is below 10.
            VerifyIsSupported();

            if (_isInitialized)
            {
                // A live product process means this instance is still in use, so a second
                // Initialize is rejected. If that process has already exited, the old state is
                // torn down and initialization starts over.
                if (!_productProcess.HasExited)
                {
                    Logging.FSLogWarning(LogSpeechControl.General, "Initialize - already initialized");
                    Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_ALREADY_INITIALIZED);
                }

                Destroy();
            }

            // product name, version or language has to be initialized
            string productName, productVersionString, productLanguage;
            uint productProcessId;

            // All four values come from the COM caller; any exception while reading them is logged
            // and reported as a single ArgumentException.
            try
            {
                initData.GetProductName(out productName);
                initData.GetProductVersion(out productVersionString);
                initData.GetProductLanguage(out productLanguage);
                initData.GetProductProcessId(out productProcessId);
            }
            catch (Exception exception)
            {
                Logging.FSLogFatal(LogSpeechControl.General, exception.Message, exception.StackTrace);

                // if we couldn't retrieve data this fundamental,
                // something's really wrong.
                throw new ArgumentException("Faild to retrieve initialization data.");
            }

            if (string.IsNullOrWhiteSpace(productName))
            {
                throw new ArgumentException("Client product name is not specified.");
            }

            if (string.IsNullOrWhiteSpace(productVersionString))
            {
                throw new ArgumentException("Client product version is not specified.");
            }

            var productVersion = new Version();
            try
            {
                productVersion = Version.Parse(productVersionString);
            }
            catch (Exception exception)
            {
                Logging.FSLogFatal(LogSpeechControl.General, exception.Message, exception.StackTrace);
                throw new ArgumentException("Client product version is not specified in the correct format.");
            }

            try
            {
                // The product language must be a culture name that CultureInfo accepts; the same
                // culture is later handed to the attached clients.
                _culture = new CultureInfo(productLanguage);
            }
            catch (Exception exception)
            {
                Logging.FSLogFatal(LogSpeechControl.General, exception.Message, exception.StackTrace);
                // client didn't even specify language -- all hope is lost
                throw new ArgumentException("Client language is not recognized.");
            }

            // initialize the Process object
            try
            {
                // As in the attach methods, an unknown id leaves the field null here instead of
                // throwing.
                _productProcess = Process.GetProcessById((int)productProcessId);
            }
            catch { }

            if (_productProcess == null)
            {
                Destroy();
                throw new ArgumentException("Client product process id is invalid.");
            }

            // add exit event handler
            _productProcess.EnableRaisingEvents = true;
            // From here on, an exit of the product process runs Destroy through
            // OnProductProcessExited.
            _productProcess.Exited += OnProductProcessExited;

            // get event handler
            _speechControlEventHandler = speechControlEventHandler;

            // The recognizers are built only when the ServiceDefinitionsGatherer singleton exists;
            // otherwise the partial setup is undone and E_KEYSERVICE_ERROR is raised.
            if (ServiceDefinitionsGatherer.Instance == null)
            {
                Destroy();
                Logging.FSLogFatal(LogSpeechControl.General, "ServiceDefinitionsGatherer.Instance singleton is null. Cannot gather anything.");
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_KEYSERVICE_ERROR);
            }

            // Paired with the Uninitialize call in Destroy, which every later failure path
            // reaches.
            SpeechControlTelemetry.Initialize(productName);

            // Use Recognition factory to create SpeechRecognition object
            _speechRecognition = RecognitionFactory.CreateSpeechRecognitionInstance();

            if (_speechRecognition == null)
            {
                Destroy();
                Logging.FSLogFatal(LogSpeechControl.General, "_speechRecognition could not be created.");
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_SPEECH_SERVICE);
            }

            // Recognizer initialization and its nine event subscriptions form one locked step,
            // matching the locked unsubscription in Destroy.
            lock (_speechConnectionLock)
            {
                if (!_speechRecognition.Initialize(productName, productVersion, productLanguage))
                {
                    Destroy();
                    Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_SPEECH_SERVICE);
                }

                // init listener
                _speechRecognition.KeywordRecognitionCanceled += OnKeywordRecognitionCanceled;
                _speechRecognition.KeywordRecognized += OnKeywordRecognized;
                _speechRecognition.SessionStarted += OnSpeechRecognitionSessionStarted;
                _speechRecognition.SessionStopped += OnSpeechRecognitionSessionStopped;
                _speechRecognition.SpeechRecognitionCanceled += OnSpeechRecognitionCanceled;
                _speechRecognition.SpeechStartDetected += OnSpeechStartDetected;
                _speechRecognition.SpeechEndDetected += OnSpeechEndDetected;
                _speechRecognition.SpeechRecognizing += OnSpeechRecognizing;
                _speechRecognition.SpeechRecognized += OnSpeechRecognized;
            }

            // get microphone devices
            _mmDevices.Initialize();
            _mmDevices.DefaultMicrophoneChange += OnDefaultMicrophoneChange;
            _mmDevices.MicrophonesChange += OnMicrophonesChange;

            // create language recognition object
            _languageRecognition = RecognitionFactory.CreateLanguageRecognitionInstance();
            if (_languageRecognition == null)
            {
                Destroy();
                Logging.FSLogFatal(LogSpeechControl.General, "_languageRecognition could not be created.");
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_LANGUAGERECOGNITION_ERROR);
            }

            // A language recognizer failure is fatal too: Destroy unwinds the speech recognizer
            // and device watcher set up above, then E_LANGUAGERECOGNITION_ERROR is raised.
            if (_languageRecognition.Initialize(productName, productVersion, productLanguage))
            {
                // add listeners
                _languageRecognition.LanguageRecognitionStarted += OnLanguageRecognitionStarted;
                _languageRecognition.LanguageRecognitionStopped += OnLanguageRecognitionStopped;
                _languageRecognition.LanguageRecognitionCanceled += OnLanguageRecognitionCanceled;
            }
            else
            {
                Destroy();
                Logging.FSLogFatal(LogSpeechControl.General, "Cannot create a valid recognition object from the definitions provided.");
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_LANGUAGERECOGNITION_ERROR);
            }

            _feedback?.Initialize();

            SendProductInfoToTelemetry(productName, productVersionString, productLanguage);

            // Only from this point on do VerifyIsInitialized and the private helpers accept calls.
            _isInitialized = true;
        }

        /// <summary>
        /// Tears down roughly in reverse dependency order. Feedback goes first, then wake word and
        /// recognition, which still need _speechRecognition and _isInitialized. Event
        /// unsubscriptions, the device watcher, both recognizers, telemetry, the product process
        /// and the clients follow. Most steps check a flag or null first, so this also serves as
        /// the cleanup for a failed Initialize and as the exit handler's teardown.
        /// </summary>
        public void Destroy()
        {
            _feedback?.Destroy();

            // Wake word listening and the connection must be stopped while _speechRecognition is
            // still present, because both go through it.
            if (_isWakeWordEnabled)
            {
                DisableWakeWord();
            }

            if (_isEnabled)
            {
                Disable();
            }

            // delete language recognition object
            if (_languageRecognition != null)
            {
                // remove listeners
                _languageRecognition.LanguageRecognitionStarted -= OnLanguageRecognitionStarted;
                _languageRecognition.LanguageRecognitionStopped -= OnLanguageRecognitionStopped;
                _languageRecognition.LanguageRecognitionCanceled -= OnLanguageRecognitionCanceled;
            }

            if (_mmDevices != null)
            {
                _mmDevices.DefaultMicrophoneChange -= OnDefaultMicrophoneChange;
                _mmDevices.MicrophonesChange -= OnMicrophonesChange;
                _mmDevices.Destroy();
            }

            lock (_speechConnectionLock)
            {
                if (_speechRecognition != null)
                {
                    // un-init SpeechConnection component
                    _speechRecognition.KeywordRecognitionCanceled -= OnKeywordRecognitionCanceled;
                    _speechRecognition.KeywordRecognized -= OnKeywordRecognized;
                    _speechRecognition.SessionStarted -= OnSpeechRecognitionSessionStarted;
                    _speechRecognition.SessionStopped -= OnSpeechRecognitionSessionStopped;
                    _speechRecognition.SpeechRecognitionCanceled -= OnSpeechRecognitionCanceled;
                    _speechRecognition.SpeechStartDetected -= OnSpeechStartDetected;
                    _speechRecognition.SpeechEndDetected -= OnSpeechEndDetected;
                    _speechRecognition.SpeechRecognizing -= OnSpeechRecognizing;
                    _speechRecognition.SpeechRecognized -= OnSpeechRecognized;
                    _speechRecognition.Destroy();

                    _speechRecognition = null;
                }
            }

            if (_languageRecognition != null)
            {
                _languageRecognition.Destroy();
                _languageRecognition = null;
            }

            SpeechControlTelemetry.Uninitialize();

            if (_productProcess != null)
            {
                // remove exit event handler
                _productProcess.Exited -= OnProductProcessExited;

                _productProcess = null;

                // The client callback is dropped together with the process, so handlers that fire
                // after this point skip notifying the client.
                _speechControlEventHandler = null;
            }

            DetachZoomTextClient();
            DetachJAWSClient();

            _culture = null;

            // _microphoneId and _wakeWord are not reset here, so they keep their last values into
            // a later Initialize.
            _isInitialized = false;
        }

        public void IsInitialized(out int isInitialized)
        {
            // COM callers get 1 for true and 0 for false.
            isInitialized = Convert.ToInt32(_isInitialized);
        }

        /// <summary>
        /// Enabling the same microphone again has no effect. A different one first disables, which
        /// also stops keyword listening, and then re-enables. The new id is stored before
        /// EnableSpeechConnection runs, which may replace an unknown id with null, meaning the
        /// system default.
        /// </summary>
        public void Enable(string microphoneId)
        {
            VerifyIsInitialized("Enable");

            if (_isEnabled)
            {
                if (microphoneId == _microphoneId)
                {
                    return;
                }

                Disable();
            }

            _isEnabled = true;
            _microphoneId = microphoneId;

            EnableSpeechConnection(DiagnosticRecord.RunReason.Enable);
        }

        /// <summary>
        /// Stops keyword listening and then the connection; when _isInitialized is false, only the
        /// flag changes.
        /// </summary>
        public void Disable()
        {
            DisableSpeechConnection(true);

            _isEnabled = false;
        }

        public void IsEnabled(out int isEnabled)
        {
            isEnabled = Convert.ToInt32(_isEnabled);
        }

        public void GetCurrentMicrophone(out string microphoneId)
        {
            microphoneId = _microphoneId;
        }

        /// <summary>
        /// Takes a snapshot of the watcher's microphones at call time; a null dictionary gives the
        /// collection a null array.
        /// </summary>
        public void GetMicrophones(out IMicrophonesCollection microphones)
        {
            VerifyIsInitialized("GetMicrophones");

            IReadOnlyDictionary<string, MicrophoneInfo> microphonesCollection = _mmDevices.GetMicrophones();
            microphones = new MicrophonesCollection(microphonesCollection?.Values?.ToArray());
        }
        public void GetSpeechRecognitionLanguage(out string language)
        {
            VerifyIsInitialized("GetSpeechRecognitionLanguage");

            // Asks the speech recognizer rather than returning _culture.
            language = _speechRecognition.GetLanguage();
        }

        public void GetAllWakeWords(out string[] wakeWords)
        {
            VerifyIsInitialized("GetSpeechRecognitionLanguage");

            wakeWords = _speechRecognition.GetAllKeywords();
        }

        /// <summary>
        /// Enabling the same wake word again has no effect, and a different one first stops the old
        /// listener. There is no initialization check here. The start helper begins listening only
        /// when the object is initialized, the connection is enabled, the display is on and the
        /// microphone is not Bluetooth. Otherwise only the flag is recorded, and
        /// EnableSpeechConnection or a display-on event starts listening later.
        /// </summary>
        public void EnableWakeWord(string wakeWordName)
        {
            if (_isWakeWordEnabled)
            {
                if (_wakeWord == wakeWordName)
                {
                    return;
                }

                DisableWakeWord();
            }

            _isWakeWordEnabled = true;
            _wakeWord = wakeWordName;

            GatherAndOutputDiagnostic(DiagnosticRecord.RunReason.EnableWakeWord);

            StartSpeechConnectionKeywordRecognition();

            // Display events are subscribed only while a wake word is enabled; DisableWakeWord
            // removes them again.
            _powerSettings.DisplayEvent += OnDisplayEvent;
            _powerSettings.Register();

            SpeechControlTelemetry.Submit("WakeWord", wakeWordName);
        }

        /// <summary>
        /// Display events are removed before stopping, so a display-on event cannot restart
        /// listening after this point. The stop itself happens only when the object is initialized
        /// and currently listening.
        /// </summary>
        public void DisableWakeWord()
        {
            _powerSettings.DisplayEvent -= OnDisplayEvent;
            _powerSettings.Unregister();

            StopSpeechConnectionKeywordRecognition();

            _isWakeWordEnabled = false;
        }

        public void IsWakeWordEnabled(out int isEnabled)
        {
            isEnabled = Convert.ToInt32(_isWakeWordEnabled);
        }

        public void GetCurrentWakeWord(out string currentWakeWord)
        {
            currentWakeWord = _wakeWord;
        }

        /// <summary>
        /// Runs one recognition synchronously for the caller. It checks, in order, OS support,
        /// initialization, at least one microphone, a prior Enable, the lock, no running session
        /// and an enabled recognizer, and each failure raises its own HRESULT.
        /// </summary>
        public void RecognizeOnce()
        {
            VerifyIsSupported();
            VerifyIsInitialized("RecognizeOnce");

            IReadOnlyDictionary<string, MicrophoneInfo> microphonesCollection = _mmDevices.GetMicrophones();
            if (microphonesCollection == null || (microphonesCollection != null && microphonesCollection.Count <= 0))
            {
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_MICROPHONE_NOT_FOUND);
            }

            if (!_isEnabled)
            {
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_NOT_ENABLED);
            }

            // TryEnter without a timeout fails at once if a reset, enable or keyword call holds
            // the lock, so the caller gets E_CS_FAILED_TO_LOCK instead of waiting.
            if (!Monitor.TryEnter(_speechConnectionLock))
            {
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_CS_FAILED_TO_LOCK);
            }

            try
            {
                if (_sessionStarted)
                {
                    Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_ALREADY_IN_SESSION);
                }

                if (!_speechRecognition.IsEnabled())
                {
                    Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_SPEECH_SERVICE);
                }

                // A fresh ActionHelper collects this recognition's telemetry, which the
                // session-stopped or cancellation handler flushes.
                _actionHelper = new ActionHelper(_feedback);

                // note that currently, there's no benefit to making it an async call
                // it remains a sync call because StopRecognizeOnceAsync was our trigger
                // to write a fireforget async call instead of
                // going through async continuation.
                try
                {
                    // The lock stays held while this waits. The watchdog's elapsed handler stops
                    // recognition without taking the lock, so it can still end a long utterance.
                    // Errors from the recognition itself are logged rather than returned to the
                    // caller.
                    _speechRecognition.RecognizeOnceAsync().Wait();
                }
                catch (Exception exc)
                {
                    ExceptionLogging.Log(nameof(_speechRecognition.RecognizeOnceAsync), exc);
                }
            }
            catch (Exception)
            {
                // HRESULT exceptions raised above reach the caller unchanged, and the finally
                // block releases the lock on every path.
                throw;
            }
            finally
            {
                Monitor.Exit(_speechConnectionLock);
            }
        }

        /// <summary>
        /// Builds the states object from _feedback; no initialization check is made.
        /// </summary>
        public void GetFeedbackStates(out IVoiceAssistantFeedbackStates ppStates)
        {
            ppStates = new SpeechControlFeedbackStates(_feedback);
        }

        /// <summary>
        /// Reads all eight settings before applying any, so a failure in one getter is logged and
        /// leaves every feedback setting unchanged. A null argument does nothing; a nonzero value
        /// enables that feedback and zero disables it.
        /// </summary>
        public void SetFeedbackStates(IVoiceAssistantFeedbackStates pStates)
        {
            if (pStates != null)
            {
                int recognitionStartVisualFeedbackState = 0;
                int processingVisualFeedbackState = 0;
                int recgonitionStartAudioFeedbackState = 0;
                int recgonitionStopAudioFeedbackState = 0;
                int recognitionFailedAudioFeedbackState = 0;
                int noSpeechDetectedAudioFeedbackState = 0;
                int processingAudioFeedbackState = 0;
                int clientCallbackErrorFeedbackState = 0;

                try
                {
                    pStates.GetRecognitionStartVisualFeedbackEnabled(out recognitionStartVisualFeedbackState);
                    pStates.GetProcessingVisualFeedbackEnabled(out processingVisualFeedbackState);
                    pStates.GetRecognitionStartAudioFeedbackEnabled(out recgonitionStartAudioFeedbackState);
                    pStates.GetRecognitionStopAudioFeedbackEnabled(out recgonitionStopAudioFeedbackState);
                    pStates.GetRecognitionFailedAudioFeedbackEnabled(out recognitionFailedAudioFeedbackState);
                    pStates.GetNoSpeechDetectedAudioFeedbackEnabled(out noSpeechDetectedAudioFeedbackState);
                    pStates.GetProcessingAudioFeedbackEnabled(out processingAudioFeedbackState);
                    pStates.GetClientCallbackErrorFeedbackEnabled(out clientCallbackErrorFeedbackState);
                }
                catch (Exception exc)
                {
                    ExceptionLogging.Log(nameof(IVoiceAssistantFeedbackStates), exc);
                    return;
                }

                _feedback.SetVisualFeedbackEnabled(VisualFeedbackTypes.RecognitionStart, Convert.ToBoolean(recognitionStartVisualFeedbackState));
                _feedback.SetVisualFeedbackEnabled(VisualFeedbackTypes.Processing, Convert.ToBoolean(processingVisualFeedbackState));
                _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionStart, Convert.ToBoolean(recgonitionStartAudioFeedbackState));
                _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionStop, Convert.ToBoolean(recgonitionStopAudioFeedbackState));
                _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionFailed, Convert.ToBoolean(recognitionFailedAudioFeedbackState));
                _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.NoSpeechDetected, Convert.ToBoolean(noSpeechDetectedAudioFeedbackState));
                _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.Processing, Convert.ToBoolean(processingAudioFeedbackState));
                _feedback.SetAudioFeedbackEnabled(AudioFeedbackTypes.ClientCallbackError, Convert.ToBoolean(clientCallbackErrorFeedbackState));
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Logs the caller's context and throws E_NOT_INITIALIZED. It is the guard for public
        /// methods that need the recognizers.
        /// </summary>
        private void VerifyIsInitialized(string context)
        {
            if (!_isInitialized)
            {
                Logging.FSLogError(LogSpeechControl.General, context, "Voice Assistant has failed to intialize or hasn't been initialized");
                Marshal.ThrowExceptionForHR((int)SpeechControlHResults.E_NOT_INITIALIZED);
            }
        }

        // Right now, this check is done against Windows OS version. Once different Speech
        // SDKs provide different platform checks, this can be enhanced to check for
        // platform support on an SDK level
        private void VerifyIsSupported()
        {
            // Windows versions before 10 are rejected with a fixed HRESULT.
            if (Environment.OSVersion.Version.Major < 10)
            {
                Marshal.ThrowExceptionForHR(-2075193344);
            }
        }

        /// <summary>
        /// Builds the state-changed arguments on the calling thread and delivers them
        /// asynchronously. GetMicrophones throws when the object is not initialized, so after
        /// Destroy the exception is logged and the event is not sent.
        /// </summary>
        private void FireStateChangedEvent()
        {
            if (_speechControlEventHandler != null)
            {
                // create event args
                SpeechControlStateChangedEventArgs eventArgs = new SpeechControlStateChangedEventArgs();
                try
                {
                    GetMicrophones(out IMicrophonesCollection microphones);
                    eventArgs.Microphones = microphones;
                }
                catch (Exception exc)
                {
                    ExceptionLogging.Log(nameof(FireStateChangedEvent), exc);
                    return;
                }

                _eventHelper?.InvokeAsync(() =>
                {
                    // The null-conditional covers Destroy clearing the callback before the queued
                    // call runs.
                    _speechControlEventHandler?.VoiceAssistantStateChanged(eventArgs);
                });
            }
        }


        /// <summary>
        /// Resolves the microphone, falling back from an unknown id to the default, and enables the
        /// recognizer on it. Example: with _microphoneId "A" and only "B" present, it logs, sets
        /// _microphoneId to null and uses the default device. With no device at all, it returns
        /// before touching the recognizer and leaves _isEnabled as the caller set it.
        /// </summary>
        private void EnableSpeechConnection(DiagnosticRecord.RunReason diagnosticsRunReason)
        {
            if (!_isInitialized)
            {
                return;
            }

            var microphone = _mmDevices.GetMicrophoneById(_microphoneId);

            if (microphone == null && !string.IsNullOrWhiteSpace(_microphoneId))
            {
                Logging.FSLogInformation(LogSpeechControl.General, "The specified microphone is not found, use default microphone instead");
                // null means use the default microphone
                _microphoneId = null;
                microphone = _mmDevices.GetMicrophoneById(_microphoneId);
            }

            if (microphone == null)
            {
                Logging.FSLogError(LogSpeechControl.General, "No microphone has been found");
                return;
            }

            lock (_speechConnectionLock)
            {
                // _isInitialized is checked again inside the lock because Destroy can run on
                // another thread between the first check and here. A failed enable is only logged;
                // ResetSpeechConnection detects it through IsEnabled.
                if (_isInitialized && !_speechRecognition.Enable(_microphoneId))
                {
                    Logging.FSLogFatal(LogSpeechControl.General, "Failed to enable SpeechConnection.");
                }
            }

            // Keyword listening is resumed after every enable attempt while a wake word is active;
            // the start helper itself checks that the recognizer is enabled.
            if (_isWakeWordEnabled)
            {
                StartSpeechConnectionKeywordRecognition();
            }

            SendMicrophoneInfoToTelemetry(microphone);

            // The diagnostic record carries the reason that triggered this enable, such as Enable
            // or RecognitionMicrophoneAdded.
            GatherAndOutputDiagnostic(diagnosticsRunReason);
        }

        /// <summary>
        /// stopKeywordRecognition is false only when called from ResetSpeechConnection; Disable
        /// passes true.
        /// </summary>
        private void DisableSpeechConnection(bool stopKeywordRecognition)
        {
            if (stopKeywordRecognition)
            {
                StopSpeechConnectionKeywordRecognition();
            }

            lock (_speechConnectionLock)
            {
                if (_isInitialized)
                {
                    if (_speechRecognition.IsEnabled())
                    {
                        if (!_speechRecognition.Disable())
                        {
                            Logging.FSLogError(LogSpeechControl.General, "Failed to disable SpeechConnection.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disables and then re-enables the connection, retrying the enable up to ten times until
        /// the recognizer reports enabled. It does nothing and returns false when the recognizer
        /// was not enabled to begin with. Otherwise it returns true, even if all ten attempts
        /// failed. The lock is held throughout, so RecognizeOnce fails to lock during a reset.
        /// </summary>
        private bool ResetSpeechConnection(DiagnosticRecord.RunReason diagnosticsRunReason)
        {
            lock (_speechConnectionLock)
            {
                if (_speechRecognition.IsEnabled())
                {
                    DisableSpeechConnection(false);
                    for (int i = 0; i < 10; i++)
                    {
                        EnableSpeechConnection(diagnosticsRunReason);
                        if (_speechRecognition.IsEnabled())
                        {
                            break;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Wrapper used from background tasks started by event handlers. Any exception from the
        /// reset is logged as fatal instead of escaping the Task.Run.
        /// </summary>
        private void ResetSpeechControlWithErrorHandling(DiagnosticRecord.RunReason diagnosticsRunReason)
        {
            try
            {
                ResetSpeechConnection(diagnosticsRunReason);
            }
            catch (Exception exc)
            {
                // there's not much we can do at this point. Without speech, VA is useless. Log it.
                Logging.FSLogFatal(LogSpeechControl.General, nameof(ResetSpeechConnection), exc.ToString());
            }
        }

        /// <summary>
        /// Starts wake word listening only when every condition holds: a non-Bluetooth microphone,
        /// initialized, recognizer enabled, display on and not already listening. Any pending stop
        /// task is waited on first, so the start does not race the previous stop.
        /// </summary>
        private void StartSpeechConnectionKeywordRecognition()
        {
            var microphone = _mmDevices?.GetMicrophoneById(_microphoneId);
            // A Bluetooth microphone blocks wake word listening entirely. This check runs before
            // the lock and uses the current _microphoneId, where null resolves to the default
            // device.
            if (microphone?.IsBluetooth == true)
            {
                Logging.FSLogInformation(LogSpeechControl.General, "Bluetooth microphone is used. Do not enable wake word listening.");
                return;
            }

            lock (_speechConnectionLock)
            {
                if (_isInitialized)
                {
                    if ((_speechRecognition?.IsEnabled()).GetValueOrDefault())
                    {
                        if (_isDisplayOn && !_speechRecognition.IsKeywordRecognitionStarted())
                        {
                            // start keyword recognition
                            _taskStopKeywordRecognition?.Wait();
                            _taskStopKeywordRecognition = null;
                            _speechRecognition.StartKeywordRecognitionAsync(_wakeWord);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stopping is asynchronous. The task is kept so the next start can wait for it, and
        /// nothing here waits on it.
        /// </summary>
        private void StopSpeechConnectionKeywordRecognition()
        {
            lock (_speechConnectionLock)
            {
                if (_isInitialized)
                {
                    if (_speechRecognition.IsEnabled())
                    {
                        if (_speechRecognition.IsKeywordRecognitionStarted())
                        {
                            // stop keyword recognition
                            _taskStopKeywordRecognition = _speechRecognition.StopKeywordRecognitionAsync();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Reacts to a changed microphone list only when the client chose a specific microphone. If
        /// the connection is running and the chosen device has gone, a background reset lets
        /// EnableSpeechConnection fall back to the default. If Enable was called but the connection
        /// is not running, the chosen device may have just appeared, so it enables directly.
        /// FireStateChangedEvent is called in every case.
        /// </summary>
        private async void OnMicrophonesChange(IReadOnlyDictionary<string, MicrophoneInfo> microphones)
        {
            // suppose only one thread will enter this function at any time.
            // i.e. this function will not run in pararlel among all threads

            // the microphone is not automatically selected by default
            if (!string.IsNullOrWhiteSpace(_microphoneId))
            {
                // no microphone ?
                if (microphones?.Count > 0)
                {
                    // this should mean that one microphone is added
                    if (_speechRecognition.IsEnabled())
                    {
                        // if the current active microphone is still in the new microphone list, then fine
                        // else, need to select the new default microphone
                        if (!microphones.ContainsKey(_microphoneId))
                        {
                            // The reset runs on a thread-pool thread, so this device callback does
                            // not block on the speech lock and up to ten enable attempts.
                            await Task.Run(() => ResetSpeechControlWithErrorHandling(DiagnosticRecord.RunReason.RecognitionMicrophoneAdded))
                                .ConfigureAwait(false);
                        }
                    }
                    else if (_isEnabled)
                    {
                        // if this means that VA has been enabled, and microphoneId is not null
                        // the selected microphone is hot plugged in by user, then fine
                        // else, the microphone id is invalid to here.
                        EnableSpeechConnection(DiagnosticRecord.RunReason.RecognitionMicrophoneAdded);
                    }
                }
            }

            // this means that the default microphone is changed, and hence should fire event.
            FireStateChangedEvent();
        }

        /// <summary>
        /// Mirror of OnMicrophonesChange for clients that follow the system default, that is, a
        /// blank _microphoneId. A new non-null default id resets a running connection or enables a
        /// pending one, while a null id only raises the state-changed event.
        /// </summary>
        private async void OnDefaultMicrophoneChange(IReadOnlyDictionary<string, MicrophoneInfo> microphones, string id)
        {
            if (string.IsNullOrWhiteSpace(_microphoneId))
            {
                // if the user has not specified any microphone yet
                if (id != null)
                {
                    // one microphone is selected
                    if (_speechRecognition.IsEnabled())
                    {
                        // if still enabled, connect to the new default microphone
                        await Task.Run(() => ResetSpeechControlWithErrorHandling(DiagnosticRecord.RunReason.RecognitionMicrophoneAdded))
                            .ConfigureAwait(false);
                    }
                    else if (_isEnabled)
                    {
                        // else, re-connect to the new default microphone
                        EnableSpeechConnection(DiagnosticRecord.RunReason.RecognitionMicrophoneAdded);
                    }
                }
            }

            // the default microphone is automatically changed, and hence should fire event.
            FireStateChangedEvent();
        }

        /// <summary>
        /// Tracks display power. While a wake word is enabled, keyword listening stops when the
        /// display turns off and starts again when it turns on. _isDisplayOn is stored first so the
        /// start helper sees the new value.
        /// </summary>
        private void OnDisplayEvent(bool isDisplayOn)
        {
            _isDisplayOn = isDisplayOn;

            // if wake word is enabled
            if (_isWakeWordEnabled)
            {
                if (isDisplayOn)
                {
                    StartSpeechConnectionKeywordRecognition();
                }
                else
                {
                    StopSpeechConnectionKeywordRecognition();
                }
            }
        }

        /// <summary>
        /// The client product is gone, so the whole instance is torn down; a later Initialize with
        /// a new process can use it again.
        /// </summary>
        private void OnProductProcessExited(object sender, System.EventArgs e)
        {
            SpeechControlTelemetry.Submit("Exit", "Client product process has exited unexpectedly");
            Logging.FSLogFatal(LogSpeechControl.General, "Client product process has exited unexpectedly");

            Destroy();
        }

        /// <summary>
        /// Only the ZoomText attachment is dropped; recognition keeps running for the product and
        /// for any JAWS client.
        /// </summary>
        private void OnZoomTextProcessExited(object sender, System.EventArgs e)
        {
            SpeechControlTelemetry.Submit("Error", "ZoomText process has exited unexpectedly");
            Logging.FSLogFatal(LogSpeechControl.General, "ZoomText process has exited unexpectedly");

            // remove exit event handler
            DetachZoomTextClient();
        }

        private void OnJAWSProcessExited(object sender, System.EventArgs e)
        {
            SpeechControlTelemetry.Submit("Error", "JAWS process has exited unexpectedly");
            Logging.FSLogFatal(LogSpeechControl.General, "JAWS process has exited unexpectedly");

            // remove exit event handler
            DetachJAWSClient();
        }

        /// <summary>
        /// Notifies feedback and the client, then restarts the connection in the background for
        /// Timeout or RuntimeError. A null argument is reported to the client as RuntimeError, but
        /// because e?.Error is then null, it triggers no restart.
        /// </summary>
        private async void OnKeywordRecognitionCanceled(object sender, RecognitionCanceledEventArgs e)
        {
            Logging.FSLogFatal(LogSpeechControl.General, $"OnKeywordRecognitionCanceled {e?.ToString()}");
            _feedback?.WakeWordRecognitionCanceled(e);

            if (_speechControlEventHandler != null)
            {
                CancellationErrors error = e?.Error ?? CancellationErrors.RuntimeError;
                var eventArg = new CanceledEventArgs(error);

                // Client exceptions are caught inside the queued call, so a failing callback is
                // only logged.
                _eventHelper?.InvokeAsync(() =>
                {
                    try
                    {
                        _speechControlEventHandler.WakeWordRecognitionCanceled(eventArg);
                    }
                    catch (Exception exc)
                    {
                        ExceptionLogging.Log(nameof(_speechControlEventHandler.WakeWordRecognitionCanceled), exc);
                    }
                });
            }

            if (e?.Error == CancellationErrors.Timeout ||
                e?.Error == CancellationErrors.RuntimeError)
            {
                // restart Speech Connection Recognition
                await Task.Run(() => ResetSpeechControlWithErrorHandling(DiagnosticRecord.RunReason.KeywordRecognitionCanceled)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one invokes the client synchronously because it needs
        /// the client's return code: E_IGNORE_RECOGNIZE marks the arguments to ignore the
        /// recognition. Without a client callback, the flag is left as received.
        /// </summary>
        private void OnKeywordRecognized(object sender, Recognition.Interfaces.RecognizedKeywordEventArgs e)
        {
            if (e == null) return;

            if (_speechControlEventHandler != null)
            {
                var recognizedEventArgs = new WakeWordRecognizedEventArgs();
                recognizedEventArgs.RecognizedText = e.RecognizedText;

                // if the wake word is recognized, it has to stop listening in wake word, and starts listening in 
                // speech recognition. While waiting into the client callback, the wake word listening remains 
                // active, and hence interfers the speech recognition, because two processes (audio devices) are
                // using the same audio input resource.
                if (_eventHelper?.Invoke(() =>
                {
                    _speechControlEventHandler.WakeWordRecognized(recognizedEventArgs);
                })
                == (int)SpeechControlHResults.E_IGNORE_RECOGNIZE)
                {
                    // so that the recognition will be cancelled except should listen further
                    e.IgnoreRecognize = true;
                }
            }

            // the IgnoreRecognize returned from client determines whether the 
            // OnSpeechRecognitionSessionStarted shall be executed, and hence the speech recognition will proceed or not
            if (!e.IgnoreRecognize)
            {
                // Only an accepted wake word starts a new telemetry collector; an ignored one
                // leaves the previous ActionHelper in place.
                _actionHelper = new ActionHelper(_feedback);
                _actionHelper.AddForTelemetry("WakeWordRecognized", e.RecognizedText);
            }
        }

        /// <summary>
        /// Marks the session as running, stops any leftover watchdog and records the start time
        /// used by OnSpeechRecognitionSessionStopped.
        /// </summary>
        private void OnSpeechRecognitionSessionStarted(object sender, System.EventArgs e)
        {
            _sessionTimestamp = DateTime.Now;

            _stopRecognizeOnceTimer.Stop();

            _sessionStarted = true;

            _feedback?.SpeechRecognitionSessionStart(e);

            if (_speechControlEventHandler != null)
            {
                EmptyEventArgs sessionStartedEventArgs = new EmptyEventArgs();

                _eventHelper?.InvokeAsync(() =>
                {
                    _speechControlEventHandler.SpeechRecognitionSessionStarted(sessionStartedEventArgs);
                });
            }
        }

        private void OnSpeechRecognitionSessionStopped(object sender, System.EventArgs e)
        {
            // Duration in whole milliseconds. Convert.ToInt32 rounds half to even, so 1234.5 ms is
            // reported as "1234ms".
            int sessionDuration = Convert.ToInt32((DateTime.Now - _sessionTimestamp).TotalMilliseconds);
            var sessionDurationValue = $"{sessionDuration}ms";

            _actionHelper?.AddForTelemetry("SessionDuration", sessionDurationValue);

            _sessionStarted = false;

            _feedback?.SpeechRecognitionSessionEnd(e);

            if (_speechControlEventHandler != null)
            {
                EmptyEventArgs sessionStoppedEventArgs = new EmptyEventArgs();

                _eventHelper?.InvokeAsync(() =>
                {
                    _speechControlEventHandler.SpeechRecognitionSessionStopped(sessionStoppedEventArgs);
                });
            }

            // Flushed last, after SessionDuration has been added and the client has been notified.
            _actionHelper?.FlushTelemetry();
        }

        /// <summary>
        /// Speech cancellation ends the session. Telemetry is flushed at once, the session flag and
        /// watchdog are cleared, and feedback and the client are told. The same
        /// Timeout/RuntimeError rule as for keyword cancellation decides whether to reset the
        /// connection in the background.
        /// </summary>
        private async void OnSpeechRecognitionCanceled(object sender, RecognitionCanceledEventArgs e)
        {
            Logging.FSLogFatal(LogSpeechControl.General, $"OnSpeechRecognitionCanceled {e?.ToString()}");

            _actionHelper?.AddForTelemetry("SpeechRecognition", "Canceled");
            _actionHelper?.FlushTelemetry();

            _sessionStarted = false;

            _stopRecognizeOnceTimer.Stop();

            _feedback?.SpeechRecognitionCanceled(e);

            if (_speechControlEventHandler != null)
            {
                CancellationErrors error = e?.Error ?? CancellationErrors.RuntimeError;
                var eventArg = new CanceledEventArgs(error);

                _eventHelper?.InvokeAsync(() =>
                {
                    _speechControlEventHandler.SpeechRecognitionCanceled(eventArg);
                });
            }

            if (e?.Error == CancellationErrors.Timeout ||
                e?.Error == CancellationErrors.RuntimeError)
            {
                // restart Speech Connection Recognition
                await Task.Run(() => ResetSpeechControlWithErrorHandling(DiagnosticRecord.RunReason.RecognitionSpeechRecognitionCanceled)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Speech start begins the two-second watchdog and the utterance timer.
        /// </summary>
        private void OnSpeechStartDetected(object sender, System.EventArgs e)
        {
            _speechTimestamp = DateTime.Now;

            _stopRecognizeOnceTimer.Start();

            if (_speechControlEventHandler != null)
            {
                EmptyEventArgs speechStartDetectedEventArgs = new EmptyEventArgs();

                _eventHelper?.InvokeAsync(() =>
                {
                    _speechControlEventHandler.SpeechStartDetected(speechStartDetectedEventArgs);
                });
            }
        }

        /// <summary>
        /// Speech end cancels the watchdog and reports the utterance length; an end 1500 ms after
        /// the start gives "1500ms".
        /// </summary>
        private void OnSpeechEndDetected(object sender, System.EventArgs e)
        {
            _stopRecognizeOnceTimer.Stop();

            int speechDuration = Convert.ToInt32((DateTime.Now - _speechTimestamp).TotalMilliseconds);
            var speechDurationValue = $"{speechDuration}ms";
            _actionHelper?.AddForTelemetry("SpeechDuration", speechDurationValue);

            if (_speechControlEventHandler != null)
            {
                EmptyEventArgs speechEndDetectedEventArgs = new EmptyEventArgs();

                _eventHelper?.InvokeAsync(() =>
                {
                    _speechControlEventHandler.SpeechEndDetected(speechEndDetectedEventArgs);
                });
            }
        }

        /// <summary>
        /// Partial results are passed on as they arrive; a null argument still produces an event,
        /// with null text.
        /// </summary>
        private void OnSpeechRecognizing(object sender, RecognizedTextEventArgs e)
        {
            _feedback?.SpeechRecognizing(e);

            if (_speechControlEventHandler != null)
            {
                var recognizingEventArgs = new SpeechRecognizingEventArgs();
                recognizingEventArgs.RecognizedText = e?.RecognizedText;

                _eventHelper?.InvokeAsync(() =>
                {
                    try
                    {
                        _speechControlEventHandler.SpeechRecognizing(recognizingEventArgs);
                    }
                    catch (Exception exc)
                    {
                        ExceptionLogging.Log(nameof(_speechControlEventHandler.SpeechRecognizing), exc);
                    }
                });
            }
        }

        /// <summary>
        /// Final result path. Blank or missing text becomes an empty string, triggers the no-speech
        /// feedback, is still sent to the client, and goes no further. Otherwise the text goes to
        /// the language recognizer and this handler blocks until the prediction returns. A non-null
        /// response is recorded in telemetry and dispatched to the attached clients.
        /// </summary>
        private void OnSpeechRecognized(object sender, RecognizedTextEventArgs e)
        {
            if (e == null) return;

            // The duration comes from the recognizer's result, not from local timestamps.
            int speechRecognitionDuration = Convert.ToInt32(e.Duration.TotalMilliseconds);
            var speechRecognitionDurationValue = $"{speechRecognitionDuration}ms";
            _actionHelper?.AddForTelemetry("SpeechRecognitionDuration", speechRecognitionDurationValue);
            _feedback?.SpeechRecognized(e);

            string smessage = e?.RecognizedText;

            if (string.IsNullOrWhiteSpace(smessage))
            {
                smessage = string.Empty;

                _feedback?.NoSpeechHeard();
            }

            if (_speechControlEventHandler != null)
            {
                var recognizedEventArgs = new SpeechRecognizedEventArgs();
                recognizedEventArgs.RecognizedText = smessage;

                _eventHelper?.InvokeAsync(() =>
                {
                    try
                    {
                        _speechControlEventHandler.SpeechRecognized(recognizedEventArgs);
                    }
                    catch (Exception exc)
                    {
                        ExceptionLogging.Log(nameof(_speechControlEventHandler.SpeechRecognized), exc);
                    }
                });
            }

            // if no message from recognizing speech for some reason, do not need to continue.
            if (!string.IsNullOrWhiteSpace(smessage))
            {
                Task<ILanguageRecognitionResponse> task = RecognizeLanguageAsync(smessage);
                // RecognizeLanguageAsync logs its own failures and returns null instead of
                // throwing, so the null check below covers both an error and a missing recognizer.
                task?.Wait();

                ILanguageRecognitionResponse response  = task?.Result;
                if (response != null)
                {
                    _actionHelper?.AddForTelemetry("TopIntent", response.GetTopIntent());

                    // Send gesture/intent to end product
                    ResponseToActionAsync(_actionHelper, response, smessage);
                }
                else
                {
                    Logging.FSLog(LogSpeechControl.General, $"Failed to recognize the utterance - {smessage}");
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the watchdog fires. The timer is stopped first so it
        /// does not keep repeating, and the stop request is not awaited.
        /// </summary>
        private void OnStopRecognizeOnceTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _stopRecognizeOnceTimer.Stop();

            _speechRecognition.StopRecognizeOnceAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Records when the prediction request starts, so OnLanguageRecognitionStopped can report
        /// how long it took.
        /// </summary>
        private void OnLanguageRecognitionStarted(object sender, System.EventArgs e)
        {
            _languageRecognitionTimestamp = DateTime.Now;

            _feedback?.LanguageRecognitionStart(e);

            if (_speechControlEventHandler != null)
            {
                EmptyEventArgs languageRecognitionStartedEventArgs = new EmptyEventArgs();

                _eventHelper?.InvokeAsync(() =>
                {
                    _speechControlEventHandler.LanguageRecognitionStarted(languageRecognitionStartedEventArgs);
                });
            }
        }

        private void OnLanguageRecognitionStopped(object sender, System.EventArgs e)
        {
            int languageRecognitionDuration = Convert.ToInt32((DateTime.Now - _languageRecognitionTimestamp).TotalMilliseconds);
            var languageRecognitionDurationValue = $"{languageRecognitionDuration}ms";
            _actionHelper?.AddForTelemetry("LanguageRecognitionDuration", languageRecognitionDurationValue);

            _feedback?.LanguageRecognitionStop(e);

            if (_speechControlEventHandler != null)
            {
                EmptyEventArgs languageRecognitionStoppedEventArgs = new EmptyEventArgs();

                _eventHelper?.InvokeAsync(() =>
                {
                    _speechControlEventHandler.LanguageRecognitionStopped(languageRecognitionStoppedEventArgs);
                });
            }
        }

        /// <summary>
        /// Language cancellation is only reported; unlike speech cancellation it resets nothing,
        /// and a null argument is sent to the client as RuntimeError.
        /// </summary>
        private void OnLanguageRecognitionCanceled(object sender, RecognitionCanceledEventArgs e)
        {
            _actionHelper?.AddForTelemetry("LanguageRecognition", "Canceled");

            _feedback?.LanguageRecognitionCanceled(e);

            if (_speechControlEventHandler != null)
            {
                CancellationErrors error = e != null ? e.Error : CancellationErrors.RuntimeError;
                CanceledEventArgs eventArg = new CanceledEventArgs(error);

                _eventHelper?.InvokeAsync(() =>
                {
                    _speechControlEventHandler.LanguageRecognitionCanceled(eventArg);
                });
            }
        }

        /// <summary>
        /// Returns null when the language recognizer is gone after Destroy or when the prediction
        /// throws; the exception is logged, not rethrown.
        /// </summary>
        private async Task<ILanguageRecognitionResponse> RecognizeLanguageAsync(string sMessage)
        {
            ILanguageRecognitionResponse response = null;

            if (_languageRecognition != null)
            {
                // send the message to the language recognition service and retrieve the response.
                try
                {
                    response = await _languageRecognition.GetPredictionAsync(sMessage).ConfigureAwait(false);
                }
                catch (Exception exc)
                {
                    ExceptionLogging.Log(nameof(_languageRecognition.GetPredictionAsync), exc);
                }

                // DEBUG OUTPUT
                Logging.FSLog(LogSpeechControl.General, "********* Message Session Stopped *********");
            }
            return response;
        }

        /// <summary>
        /// Offers the intent to the ZoomText client first and stops there if it returns a non-blank
        /// action; only otherwise is the JAWS client tried. Returns false and logs the top intent
        /// when neither client acts or none is attached.
        /// </summary>
        private async Task<bool> ResponseToActionAsync(ActionHelper actionHelper, ILanguageRecognitionResponse response, string smessage)
        {
            if (response != null)
            {
                // action for zoomtext universal
                if (_zoomTextClient != null)
                {
                    var action = await _zoomTextClient.FireIntentEventAsync(actionHelper, response, smessage).ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(action))
                    {
                        return true;
                    }
                }

                // action for JAWS client component
                if (_jawsClient != null)
                {
                    var action = await _jawsClient.FireIntentEventAsync(actionHelper, response, smessage).ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(action))
                    {
                        // return an action
                        return true;
                    }
                }
                Logging.FSLog(LogSpeechControl.General, $"No action is done - {response.GetTopIntent()}");
            }
            return false;
        }

        /// <summary>
        /// Builds one diagnostic record from the current flags, microphones and connectivity. A
        /// failure while gathering is stored in the record's Error, and the record is still added
        /// to the log.
        /// </summary>
        private void GatherAndOutputDiagnostic(DiagnosticRecord.RunReason reason)
        {
            var dr = new DiagnosticRecord(reason);

            try
            {
                var general = new DiagnosticRecord.GeneralDiagnosticSection
                {
                    WakeWordListeningEnabled = _isWakeWordEnabled,
                    VoiceAssistantEnabled = _isEnabled,
                    VoiceAssistantInitialized = _isInitialized,
                };
                dr.General = general;

                var input = new DiagnosticRecord.InputDiagnosticSection();
                var microphonesCollection = _mmDevices.GetMicrophones();
                if (microphonesCollection != null && microphonesCollection.Count > 0)
                {
                    input.AvailableMicrophones = new List<MicrophoneInfo>(microphonesCollection.Values);
                }
                var currentMic = _mmDevices.GetMicrophoneById(_microphoneId);
                if (currentMic != null)
                {
                    input.CurrentMicrophone = currentMic.FriendlyName;
                }
                dr.Input = input;

                var connections = new DiagnosticRecord.ConnectionsDiagnosticSection();
                bool connectedToInternet = false;
                // A negative HRESULT from the connectivity check is logged in hex and treated as
                // offline.
                int hr = NetworkHelper.GetIsConnectedToInternet(out connectedToInternet);
                if (hr < 0)
                {
                    Logging.FSLogError(LogSpeechControl.General, $"Failed to determine if connected to the internet. Error: 0x{hr:X}");
                    connectedToInternet = false;
                }
                connections.InternetConnected = connectedToInternet;
                dr.Connections = connections;
            }
            catch (Exception exc)
            {
                Logging.FSLogError(LogSpeechControl.General, "Failed gathering diagnostic data.");
                dr.Error = exc;
            }
            _diagnosticLog.AddRecordAsync(dr);
        }

        #endregion Private Methods

        #region Private Methods: Telemetry

        /// <summary>
        /// Sent once per successful Initialize, just before _isInitialized is set.
        /// </summary>
        private void SendProductInfoToTelemetry(string product, string version, string language)
        {
            SpeechControlTelemetry.Submit(
                new List<TelemetryAttribute>
                {
                new TelemetryAttribute("Product", product),
                new TelemetryAttribute("Version", version),
                new TelemetryAttribute("Language", language)
                });
        }

        /// <summary>
        /// Called from EnableSpeechConnection after a microphone has been resolved; the boolean
        /// flags are sent as "True" or "False" strings.
        /// </summary>
        private void SendMicrophoneInfoToTelemetry(MicrophoneInfo info)
        {
            if (info == null)
            {
                return;
            }

            SpeechControlTelemetry.Submit(
                new List<TelemetryAttribute>
                {
                    new TelemetryAttribute("MicrophoneId", info.Id),
                    new TelemetryAttribute("MicrophoneFriendlyName", info.FriendlyName),
                    new TelemetryAttribute("MicrophoneIsDefault", info.IsDefault.ToString()),
                    new TelemetryAttribute("MicrophoneIsBluetooth", info.IsBluetooth.ToString()),
                    new TelemetryAttribute("MicrophonePhysicalDeviceInstanceId", info.PhysicalDeviceInstanceId)
                });
        }

        #endregion Private Methods: Telemetry

    }

}
