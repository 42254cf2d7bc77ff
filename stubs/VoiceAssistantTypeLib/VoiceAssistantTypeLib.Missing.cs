// Stands in for the part of the product's VoiceAssistantTypeLib (closed COM type library) that no file in the repo
// holds: IEventArgs, IZoomTextEvents, IJAWSEvents, IJAWSEvents2 and seven enums, written from their callers in 006 and
// 011. The real IIDs and enum values are not known; the GUIDs below are this stand-in's own.
namespace VoiceAssistantTypeLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    // Base of ICanceledEventArgs, ISpeechRecognizingEventArgs, ... which declare no gap: it has no methods of its own.
    [ComImport]
    [Guid("DCCD0CC2-D0D0-4575-A4E8-F21A8A9D38BE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IEventArgs
    {
    }

    // 17 methods: the 17-slot gap of IZoomTextEvents2.
    [ComImport]
    [Guid("A2FF09E7-1E80-4370-B0FF-595987CD7706")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IZoomTextEvents
    {
        void None();
        void Help([In] HelpTopics helpTopic);
        void ExecuteCommand([In] ExecuteCmds cmd);
        void EnableColorEnhancement([In] int enable, [In] ColorSchemes colorScheme);
        void EnablePointerEnhancement([In] int enable, [In] PointerSchemes pointerScheme);
        void EnableFocusEnhancement([In] int enable, [In] FocusSchemes focusScheme);
        void EnableKeyboardEcho([In] int enable);
        void EnableMouseEcho([In] int enable);
        void EnableFreezeView([In] int enable);
        void EnableCursorEnhancement([In] int enable, [In] CursorSchemes cursorScheme);
        void SetOneMonitorMode([In] OneMonitorModes oneMonitorMode);
        void SetMultipleMonitorMode([In] MultipleMonitorModes multipleMonitorMode);
        void SetVerbosity([In] Verbosities verbosity);
        void SetSpeechRate([In] int speechRate);
        void SetZoomLevel([In] int zoomLevel);
        void LaunchAppReader([In] AppReaderViews appReaderView);
        void LaunchCamera([In] CameraModes cameraMode);
    }

    [ComImport]
    [Guid("4A9DFD96-566C-492B-BEF4-D9ECE9AC5A41")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IJAWSEvents
    {
        void None();
        void Help([In] HelpTopics helpTopic);
        void SetVoiceRate([In] uint rate);
        void ExecuteCommand([In] JAWSExecuteCmds cmd);
        void EnableFeature([In] JAWSEnable enable, [In] JAWSFeature feature);
        void Navigate([In] JAWSNavigateDirection direction, [In] JAWSNavigateElement element);
        void ProcessTarget([In] JAWSFeature feature, [In] JAWSFeatureTarget target, [In] int start);
    }

    [ComImport]
    [Guid("22FC15C8-0D36-4549-9C0D-BD316206A9D9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IJAWSEvents2 : IJAWSEvents
    {
        [SpecialName]
        void _VtblGap1_7();

        void ProcessTarget2([In] JAWSProcessTargetAction action, [In] JAWSFeatureTarget target);
    }

    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.HelpTopics")]
    public enum HelpTopics
    {
        HelpTopics_None,
        HelpTopics_VoiceAssistant
    }

    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.ExecuteCmds")]
    public enum ExecuteCmds
    {
        ExecuteCmds_None,
        ExecuteCmds_CaptureScreen,
        ExecuteCmds_CloseAppReader,
        ExecuteCmds_CloseBackgroundReader,
        ExecuteCmds_CloseCamera,
        ExecuteCmds_CloseFinder,
        ExecuteCmds_CloseRecorder,
        ExecuteCmds_CloseViewMode,
        ExecuteCmds_CreateFreezeView,
        ExecuteCmds_JumpCenter,
        ExecuteCmds_JumpDown,
        ExecuteCmds_JumpLeft,
        ExecuteCmds_JumpRight,
        ExecuteCmds_JumpUp,
        ExecuteCmds_JumpWindowsNotification,
        ExecuteCmds_LaunchMessageCenter,
        ExecuteCmds_OpenAboutDialog,
        ExecuteCmds_OpenBackgroundReader,
        ExecuteCmds_OpenFinder,
        ExecuteCmds_OpenWindowsSearch,
        ExecuteCmds_RestoreDefaultConfig,
        ExecuteCmds_SaveAsDefaultConfig,
        ExecuteCmds_SayClipboard,
        ExecuteCmds_SayDate,
        ExecuteCmds_SayFocus,
        ExecuteCmds_SaySelectedText,
        ExecuteCmds_SayTime,
        ExecuteCmds_SayUserConfiguration,
        ExecuteCmds_SayWindowTitle,
        ExecuteCmds_ShowQuickAccessBar,
        ExecuteCmds_ShowUserInterface,
        ExecuteCmds_StartRecorder,
        ExecuteCmds_SwitchActiveView,
        ExecuteCmds_SwitchApplication,
        ExecuteCmds_ToggleFreezeView,
        ExecuteCmds_ViewMode,
        ExecuteCmds_ViewToFocus,
        ExecuteCmds_ViewToMouse
    }

    // Schemes in the order of PointerSchemes: the current one, the custom one, then the product's named schemes.
    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.ColorSchemes")]
    public enum ColorSchemes
    {
        ColorSchemes_Current,
        ColorSchemes_Custom,
        ColorSchemes_InvertBrightness,
        ColorSchemes_InvertColors,
        ColorSchemes_YellowOnBlack,
        ColorSchemes_BlueDye,
        ColorSchemes_BlackOnWhite,
        ColorSchemes_WhiteOnBlack
    }

    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.CursorSchemes")]
    public enum CursorSchemes
    {
        CursorSchemes_Current,
        CursorSchemes_Custom,
        CursorSchemes_BlueWedge,
        CursorSchemes_GreenCircle,
        CursorSchemes_RedFrame,
        CursorSchemes_ThinMagentaFrame
    }

    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.FocusSchemes")]
    public enum FocusSchemes
    {
        FocusSchemes_Current,
        FocusSchemes_Custom,
        FocusSchemes_RedRectangle,
        FocusSchemes_ThickGreenUnderline,
        FocusSchemes_YellowBlock,
        FocusSchemes_ThinRedRectangle
    }

    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.AppReaderViews")]
    public enum AppReaderViews
    {
        AppReaderViews_None,
        AppReaderViews_AppView,
        AppReaderViews_TextView,
        AppReaderViews_SpeakIt
    }

    [TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.CameraModes")]
    public enum CameraModes
    {
        CameraModes_Current
    }
}
