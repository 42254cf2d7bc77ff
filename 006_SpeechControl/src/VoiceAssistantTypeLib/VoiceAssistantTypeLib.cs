/*
 * COM interop declarations for the voice assistant type library, marked with TypeIdentifier so
 * they take part in type equivalence with other assemblies declaring the same GUIDs. A client
 * obtains IVoiceAssistant, which SpeechControlClassFactory names as its server interface, and
 * passes Initialize an init-data object describing its product and wake words plus an
 * IVoiceAssistantEvents sink for callbacks. Yes/no values cross as int, strings as BSTR and string
 * lists as SAFEARRAYs of BSTR. Because the methods return void without PreserveSig, a failing
 * HRESULT surfaces in .NET as an exception rather than a return value.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VoiceAssistantTypeLib
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Read by calling GetCount and then GetMicrophoneAt for each index; the collection offers no
    /// enumerator of its own.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("95A6F533-1913-4DDF-81E1-A3E22CA19636")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface IMicrophonesCollection
    {
        
        void GetCount(out int count);
        
        /// <summary>
        /// The index goes in by value and the microphone comes back as a COM interface pointer.
        /// </summary>
        void GetMicrophoneAt([System.Runtime.InteropServices.In] int index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IMicrophone microphone);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("EB1A1196-CD58-447B-98D5-76903590DE52")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface IMicrophone
    {
        
        /// <summary>
        /// GetId returns the identifier string; GetCurrentMicrophone and SetCurrentMicrophone also
        /// exchange microphones as a string id.
        /// </summary>
        void GetId([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string id);
        
        void GetFriendlyName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string name);
        
        /// <summary>
        /// Both flags come back as int rather than bool, as every yes/no value in this library
        /// does.
        /// </summary>
        void GetIsDefault(out int isDefault);
        
        void GetIsBluetooth(out int isBluetooth);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D936B07E-F02F-49CF-BDC1-B960CE6FD0B4")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface ICanceledEventArgs : VoiceAssistantTypeLib.IEventArgs
    {
        
        /// <summary>
        /// Only LanguageRecognitionCanceled receives this richer argument;
        /// WakeWordRecognitionCanceled and SpeechRecognitionCanceled get plain IEventArgs, so no
        /// error code reaches those handlers.
        /// </summary>
        void GetErrorCode(out VoiceAssistantTypeLib.CancellationErrorCodes errorCode);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8A0BFB5B-7B2F-45D5-93BC-604E712C687E")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface ISpeechRecognizingEventArgs : VoiceAssistantTypeLib.IEventArgs
    {
        
        /// <summary>
        /// ISpeechRecognizedEventArgs and IWakeWordRecognizedEventArgs have the same method shape
        /// but their own GUIDs, so each is a separate COM interface and a handler must ask for the
        /// one its event declares.
        /// </summary>
        void GetRecognizedText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string recognizedText);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F3660956-4B8A-4CFA-AD63-D04DCBD11533")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifierAttribute()]
    public interface ISpeechRecognizedEventArgs : VoiceAssistantTypeLib.IEventArgs
    {
        
        void GetRecognizedText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string recognizedText);
    }
    
    [TypeIdentifierAttribute("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.CancellationErrorCodes")]
    public enum CancellationErrorCodes
    {
        
        /// <summary>
        /// Values cross the COM boundary as plain integers, so they must stay as declared; NoError
        /// is zero, the enum's default value.
        /// </summary>
        CancellationErrorCodes_NoError = 0,
        
        CancellationErrorCodes_AuthenticationFailure = 1,
        
        CancellationErrorCodes_BadRequest = 2,
        
        CancellationErrorCodes_TooManyRequests = 3,
        
        CancellationErrorCodes_Forbidden = 4,
        
        CancellationErrorCodes_ConnectionFailure = 5,
        
        CancellationErrorCodes_ServiceTimeout = 6,
        
        CancellationErrorCodes_ServiceError = 7,
        
        CancellationErrorCodes_ServiceUnavailable = 8,
        
        CancellationErrorCodes_RuntimeError = 9,
        
        /// <summary>
        /// KeyServiceError is the last code; any new code needs the same value on both sides of the
        /// boundary.
        /// </summary>
        CancellationErrorCodes_KeyServiceError = 10,
    }
}

namespace VoiceAssistantTypeLib
{
    // ── Enumerations ─────────────────────────────────────────────────────────

    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.VisualFeedbackTypes")]
    public enum VisualFeedbackTypes
    {
        /// <summary>
        /// VisualFeedback.ShowInRect maps each of these values to an image file; a value added here
        /// without an entry in its map is never shown.
        /// </summary>
        RecognizingSpeech = 0,
        RecognizingLanguage = 1,
    }

    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.VoiceAssistantProducts")]
    public enum VoiceAssistantProducts
    {
        /// <summary>
        /// Returned by IVoiceAssistantInitData.GetProduct; Unknown is zero, the default of an unset
        /// field.
        /// </summary>
        VoiceAssistantProducts_Unknown = 0,
        VoiceAssistantProducts_JAWS_Standalone = 1,
        VoiceAssistantProducts_JAWS_For_Fusion = 2,
        VoiceAssistantProducts_ZoomText_Standalone = 3,
        VoiceAssistantProducts_ZoomText_For_Fusion = 4,
    }

    // ── IVoiceAssistant ───────────────────────────────────────────────────────

    [ComImport]
    [Guid("E1105CAD-D5D2-402E-83D5-88E758C9F91C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVoiceAssistant
    {
        /// <summary>
        /// Entry point for a client: Initialize hands over both the init-data object and the
        /// IVoiceAssistantEvents sink in one call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Initialize(
            [In, MarshalAs(UnmanagedType.Interface)] IVoiceAssistantInitData initData,
            [In, MarshalAs(UnmanagedType.Interface)] IVoiceAssistantEvents voiceAssistantEventHandler);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Destroy();

        /// <summary>
        /// IsInitialized reports its state through an int out parameter rather than a return value,
        /// because the void signature leaves the return slot to the HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsInitialized(out int IsInitialized);

        /// <summary>
        /// The process id is a uint, the same type the Attach methods and
        /// IVoiceAssistantInitData.GetProductProcessId use.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetProcessId(out uint processId);

        /// <summary>
        /// The microphone list comes back as an IMicrophonesCollection rather than an array, unlike
        /// the wake words below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetMicrophones([MarshalAs(UnmanagedType.Interface)] out IMicrophonesCollection microphones);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCurrentMicrophone(
            [MarshalAs(UnmanagedType.BStr)] out string microphoneId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCurrentMicrophone(
            [In, MarshalAs(UnmanagedType.BStr)] string microphoneId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetVoiceAssistantEnabled(out int isEnabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetVoiceAssistantEnabled([In] int isEnabled);

        /// <summary>
        /// The SAFEARRAY of BSTR is marshalled to a managed string array; a wake word is then
        /// chosen by name through SetCurrentWakeWord, unlike IVoiceAssistantConfig, which stores an
        /// index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetAllWakeWords(
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] wakeWords);

        /// <summary>
        /// The wake word has its own enabled flag, separate from the overall voice assistant flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetWakeWordEnabled(out int isEnabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetWakeWordEnabled([In] int isEnabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCurrentWakeWord(
            [MarshalAs(UnmanagedType.BStr)] out string wakeWordName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCurrentWakeWord(
            [In, MarshalAs(UnmanagedType.BStr)] string wakeWordName);

        /// <summary>
        /// RecognizeOnce and StopRecognizeOnce return nothing, so recognition results can only
        /// reach the client by another route such as the SpeechRecognized callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RecognizeOnce();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void StopRecognizeOnce();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void RecognizeCommand([In, MarshalAs(UnmanagedType.BStr)] string command);

        /// <summary>
        /// Visual and audio feedback each have a single enabled flag here; GetFeedbackStates and
        /// SetFeedbackStates carry the finer per-event switches.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetVisualFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetVisualFeedbackEnabled([In] int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetAudioFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetAudioFeedbackEnabled([In] int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFeedbackStates(
            [MarshalAs(UnmanagedType.Interface)] out IVoiceAssistantFeedbackStates feedbackStates);

        /// <summary>
        /// IVoiceAssistantFeedbackStates has only getters, so SetFeedbackStates passes an object
        /// the server reads from rather than one it writes into.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetFeedbackStates(
            [In, MarshalAs(UnmanagedType.Interface)] IVoiceAssistantFeedbackStates feedbackStates);

        /// <summary>
        /// Registration returns no cookie, so Unregister names the feedback object by reference and
        /// the caller needs to keep the reference it registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RegisterCustomFeedback(
            [In, MarshalAs(UnmanagedType.Interface)] IVoiceAssistantFeedback customFeedback);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnregisterCustomFeedback(
            [In, MarshalAs(UnmanagedType.Interface)] IVoiceAssistantFeedback customFeedback);

        /// <summary>
        /// Attach takes the client's process id and its event sink, but Detach takes only the sink,
        /// so the sink reference alone names the client to detach.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AttachZoomTextClient(
            [In] uint procId,
            [In, MarshalAs(UnmanagedType.Interface)] IZoomTextEvents zoomTextEventHandler);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void DetachZoomTextClient(
            [In, MarshalAs(UnmanagedType.Interface)] IZoomTextEvents zoomTextEventHandler);

        /// <summary>
        /// Same shape as the ZoomText pair, with an IJAWSEvents sink.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AttachJAWSClient(
            [In] uint procId,
            [In, MarshalAs(UnmanagedType.Interface)] IJAWSEvents jawsEventHandler);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void DetachJAWSClient(
            [In, MarshalAs(UnmanagedType.Interface)] IJAWSEvents jawsEventHandler);
    }

    // ── IVoiceAssistantEvents ─────────────────────────────────────────────────

    [ComImport]
    [Guid("F327BFB2-F562-430C-BC23-1E677AE9D42B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVoiceAssistantEvents
    {
        /// <summary>
        /// Callback sink a client implements and passes to Initialize; most callbacks get plain
        /// IEventArgs, with typed arguments only for wake word text, recognizing and recognized
        /// text, and language-recognition cancellation.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void VoiceAssistantEnabledChanged([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void WakeWordEnabledChanged([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void CurrentWakeWordChanged([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void AudioFeedbackEnabledChanged([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        /// <summary>
        /// MicrophonesChanged covers the list and CurrentMicrophoneChanged the selection; both
        /// receive only IEventArgs, with no microphone-specific argument type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void MicrophonesChanged([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void CurrentMicrophoneChanged([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void WakeWordRecognitionCanceled([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void WakeWordRecognized([In, MarshalAs(UnmanagedType.Interface)] IWakeWordRecognizedEventArgs eventArgs);

        /// <summary>
        /// Session start and stop, speech start and end, and language recognition start and stop
        /// arrive as separate pairs of callbacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeechRecognitionSessionStarted([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeechRecognitionSessionStopped([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeechRecognitionCanceled([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeechStartDetected([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeechEndDetected([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeechRecognizing([In, MarshalAs(UnmanagedType.Interface)] ISpeechRecognizingEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SpeechRecognized([In, MarshalAs(UnmanagedType.Interface)] ISpeechRecognizedEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void LanguageRecognitionStarted([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void LanguageRecognitionStopped([In, MarshalAs(UnmanagedType.Interface)] IEventArgs eventArgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void LanguageRecognitionCanceled([In, MarshalAs(UnmanagedType.Interface)] ICanceledEventArgs eventArgs);
    }

    // ── IVoiceAssistantFeedback ───────────────────────────────────────────────

    [ComImport]
    [Guid("60E059EE-C978-449A-9C6A-7B843A1D4509")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVoiceAssistantFeedback
    {
        /// <summary>
        /// Implemented by a client that draws its own feedback and hands it to
        /// RegisterCustomFeedback: ShowVisualFeedback names which VisualFeedbackTypes state to show
        /// and HideVisualFeedback clears it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ShowVisualFeedback([In] VisualFeedbackTypes visualFeedbackType);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void HideVisualFeedback();
    }

    // ── IVoiceAssistantFeedbackStates ─────────────────────────────────────────

    [ComImport]
    [Guid("966EDC18-9EDA-4E2A-9577-56F1BF56CD2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVoiceAssistantFeedbackStates
    {
        /// <summary>
        /// Two visual switches, for recognition start and processing, then five audio ones plus a
        /// client-callback-error one, together matching the six AudioFeedbackTypes names.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetRecognitionStartVisualFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetProcessingVisualFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetRecognitionStartAudioFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetRecognitionStopAudioFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetRecognitionFailedAudioFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetNoSpeechDetectedAudioFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetProcessingAudioFeedbackEnabled(out int enabled);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetClientCallbackErrorFeedbackEnabled(out int enabled);
    }

    // ── IVoiceAssistantInitData ───────────────────────────────────────────────

    [ComImport]
    [Guid("DA3764FE-DD0F-48CE-97C3-5D3691ED7148")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVoiceAssistantInitData
    {
        /// <summary>
        /// Passed in by the client through Initialize, so the client implements these getters, each
        /// returning one fact about the calling product.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetProduct(out VoiceAssistantProducts product);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetProductVersion(
            [MarshalAs(UnmanagedType.BStr)] out string productVersion);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetProductLanguage(
            [MarshalAs(UnmanagedType.BStr)] out string productLanguage);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetProductProcessId(out uint processId);

        /// <summary>
        /// Wake word support is described three ways: an int flag for all words, an explicit list
        /// from GetSupportedWakeWords and a default from GetDefaultWakeWord.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsAllWakeWordsSupported(out int supported);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSupportedWakeWords(
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] wakeWords);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDefaultWakeWord(
            [MarshalAs(UnmanagedType.BStr)] out string wakeWord);
    }

    // ── IWakeWordRecognizedEventArgs ──────────────────────────────────────────

    [ComImport]
    [Guid("098CE427-16DF-4B37-B269-CFE99804F188")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IWakeWordRecognizedEventArgs : IEventArgs
    {
        /// <summary>
        /// Same method shape as the speech-recognized arguments but a separate interface derived
        /// from IEventArgs, delivered only by WakeWordRecognized.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetRecognizedText(
            [MarshalAs(UnmanagedType.BStr)] out string recognizedText);
    }
}
