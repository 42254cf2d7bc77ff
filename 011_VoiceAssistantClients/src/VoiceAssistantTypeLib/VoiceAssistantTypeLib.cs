/*
 * Declares local interop definitions for a COM type library: one event interface and a set of
 * enumerations whose values cross the COM boundary as plain integers. Each type carries a
 * TypeIdentifier, so the runtime treats it as equivalent to the same-named type from the library
 * with the shared GUID. The interface is called through its vtable, so member order and the gap
 * placeholder decide which native slot each call reaches. The enums use implicit numbering, so
 * member order decides each value.
 */
namespace VoiceAssistantTypeLib {
	using global::System.Runtime.CompilerServices;
	using global::System.Runtime.InteropServices;

	/// <summary>
	/// ComImport with InterfaceIsIUnknown means callers reach methods by vtable slot, not by name
	/// or dispatch ID. The Guid must match the interface's IID for QueryInterface to succeed.
	/// </summary>
	[ComImport]
	[Guid("D7BA9B7A-7E2E-460A-9053-DB701B33721F")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[TypeIdentifier]
	public interface IZoomTextEvents2 : IZoomTextEvents
	{
		/// <summary>
		/// SpecialName on a _VtblGap method makes the runtime reserve slots instead of exposing a
		/// callable member. The trailing 17 reserves seventeen slots after the inherited ones, so
		/// EnableFreezeView2 lands on the next slot. Removing or reordering this line would shift
		/// every following call onto the wrong native method.
		/// </summary>
		[SpecialName]
		void _VtblGap1_17();

		/// <summary>
		/// InternalCall with the Runtime code type leaves the body to the COM interop layer. Both
		/// int arguments are marshalled in by value, so nothing is written back to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void EnableFreezeView2([In] int EnableFreezeView, [In] int freezeViewIndex);

		/// <summary>
		/// Must stay after EnableFreezeView2, because declaration order sets the vtable slot.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void ToggleFreezeView([In] int freezeViewIndex);
	}

	/// <summary>
	/// Members are numbered implicitly from zero, so None is 0 and Toggle is 3. Inserting or
	/// reordering members would change the integers sent to the COM side.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.JAWSEnable")]
	public enum JAWSEnable
	{
		JAWSEnable_None,
		JAWSEnable_Enable,
		JAWSEnable_Disable,
		JAWSEnable_Toggle
	}

	/// <summary>
	/// A command's value is its position: None is 0, SayDate is 2, ExitJAWS is 4, and the last
	/// member, LaunchFSCompanion, is 58. New members belong only at the end.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.JAWSExecuteCmds")]
	public enum JAWSExecuteCmds
	{
		JAWSExecuteCmds_None,
		JAWSExecuteCmds_SayTime,
		JAWSExecuteCmds_SayDate,
		JAWSExecuteCmds_SaySelectedText,
		JAWSExecuteCmds_ExitJAWS,
		JAWSExecuteCmds_ViewLinks,
		JAWSExecuteCmds_ViewHeadings,
		JAWSExecuteCmds_ViewGraphics,
		JAWSExecuteCmds_ViewTables,
		JAWSExecuteCmds_ViewFormFields,
		JAWSExecuteCmds_ViewWindowList,
		JAWSExecuteCmds_LaunchCommandSearch,
		JAWSExecuteCmds_LaunchDictionaryManager,
		JAWSExecuteCmds_LaunchKeyboardManager,
		JAWSExecuteCmds_LaunchQuickSettings,
		JAWSExecuteCmds_LaunchSettingsCenter,
		JAWSExecuteCmds_ViewComments,
		JAWSExecuteCmds_ViewGrammaticalErrors,
		JAWSExecuteCmds_ViewSpellingErrors,
		JAWSExecuteCmds_GoToCalendarView,
		JAWSExecuteCmds_GoToMessagesView,
		JAWSExecuteCmds_GoToContactsView,
		JAWSExecuteCmds_GoToTasksView,
		JAWSExecuteCmds_GoToNotesView,
		JAWSExecuteCmds_ViewAttachmentsList,
		JAWSExecuteCmds_IncreaseVoiceRate,
		JAWSExecuteCmds_DecreaseVoiceRate,
		JAWSExecuteCmds_InsertComment,
		JAWSExecuteCmds_TellAJoke,
		JAWSExecuteCmds_LaunchSystemTray,
		JAWSExecuteCmds_SelectVoiceProfile,
		JAWSExecuteCmds_SayBatteryLevel,
		JAWSExecuteCmds_RepeatLastNotification,
		JAWSExecuteCmds_StartSelection,
		JAWSExecuteCmds_FinishSelection,
		JAWSExecuteCmds_CreatePrompt,
		JAWSExecuteCmds_ShowSpeechHistory,
		JAWSExecuteCmds_ClearSpeechHistory,
		JAWSExecuteCmds_CopySpeechHistoryToClipboard,
		JAWSExecuteCmds_ShowVersionDetails,
		JAWSExecuteCmds_CopyVersionDetailsToClipboard,
		JAWSExecuteCmds_VirtualizeWindow,
		JAWSExecuteCmds_VirtualizeControl,
		JAWSExecuteCmds_CopyControlToClipboard,
		JAWSExecuteCmds_CopyWindowToClipboard,
		JAWSExecuteCmds_AppendSelectedTextToClipboard,
		JAWSExecuteCmds_ShowMathViewer,
		JAWSExecuteCmds_ShowMathEditor,
		JAWSExecuteCmds_RouteJAWSSoundLeft,
		JAWSExecuteCmds_RouteJAWSSoundRight,
		JAWSExecuteCmds_RestoreJAWSSoundBalance,
		JAWSExecuteCmds_RestartProduct,
		JAWSExecuteCmds_CopySelectedTextToClipboard,
		JAWSExecuteCmds_IndicateLinkSourceURL,
		JAWSExecuteCmds_ShowNotificationHistory,
		JAWSExecuteCmds_SayVersion,
		JAWSExecuteCmds_SelectAGlanceHighlight,
		JAWSExecuteCmds_LaunchMessageCenter,
		JAWSExecuteCmds_LaunchFSCompanion
	}

	/// <summary>
	/// Same implicit numbering: None is 0 and KeyboardHelp is 12.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.JAWSFeature")]
	public enum JAWSFeature
	{
		JAWSFeature_None,
		JAWSFeature_AudioDucking,
		JAWSFeature_ScreenShade,
		JAWSFeature_SpeechOnDemand,
		JAWSFeature_JAWSCursor,
		JAWSFeature_PCCursor,
		JAWSFeature_TouchCursor,
		JAWSFeature_VirtualCursor,
		JAWSFeature_OCR,
		JAWSFeature_Tandem,
		JAWSFeature_BrailleViewer,
		JAWSFeature_TextViewer,
		JAWSFeature_KeyboardHelp
	}

	/// <summary>
	/// None is 0, Screen is 5 and Clipboard ends the list at 8.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.JAWSFeatureTarget")]
	public enum JAWSFeatureTarget
	{
		JAWSFeatureTarget_None,
		JAWSFeatureTarget_Camera,
		JAWSFeatureTarget_File,
		JAWSFeatureTarget_PDF,
		JAWSFeatureTarget_Scanner,
		JAWSFeatureTarget_Screen,
		JAWSFeatureTarget_Window,
		JAWSFeatureTarget_Control,
		JAWSFeatureTarget_Clipboard
	}

	/// <summary>
	/// None is 0, Prior is 1 and Last is 4, so a zeroed value means no direction.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.JAWSNavigateDirection")]
	public enum JAWSNavigateDirection
	{
		JAWSNavigateDirection_None,
		JAWSNavigateDirection_Prior,
		JAWSNavigateDirection_Next,
		JAWSNavigateDirection_First,
		JAWSNavigateDirection_Last
	}

	/// <summary>
	/// None is 0 and PlaceMarker, the last member, is 12.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.JAWSNavigateElement")]
	public enum JAWSNavigateElement
	{
		JAWSNavigateElement_None,
		JAWSNavigateElement_Comment,
		JAWSNavigateElement_GrammaticalError,
		JAWSNavigateElement_SpellingError,
		JAWSNavigateElement_Field,
		JAWSNavigateElement_Section,
		JAWSNavigateElement_Table,
		JAWSNavigateElement_Page,
		JAWSNavigateElement_Heading,
		JAWSNavigateElement_Reply,
		JAWSNavigateElement_GlanceHighlight,
		JAWSNavigateElement_MostRecentGlanceHighlight,
		JAWSNavigateElement_PlaceMarker
	}

	/// <summary>
	/// StopOCR is 1 and StartOCR is 2, so stop comes before start. Code that maps actions by
	/// position must follow this order; PauseFeature is 7.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.JAWSProcessTargetAction")]
	public enum JAWSProcessTargetAction
	{
		JAWSProcessTargetAction_None,
		JAWSProcessTargetAction_StopOCR,
		JAWSProcessTargetAction_StartOCR,
		JAWSProcessTargetAction_Describe,
		JAWSProcessTargetAction_What,
		JAWSProcessTargetAction_StartFeature,
		JAWSProcessTargetAction_StopFeature,
		JAWSProcessTargetAction_PauseFeature
	}

	/// <summary>
	/// Has no None member, so Span is 0 and a default-initialised field of this type reads as Span.
	/// MultiViewGlobal is 4.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.MultipleMonitorModes")]
	public enum MultipleMonitorModes
	{
		MultipleMonitorModes_Span,
		MultipleMonitorModes_Clone,
		MultipleMonitorModes_ZoomWith1x,
		MultipleMonitorModes_MultiViewLocal,
		MultipleMonitorModes_MultiViewGlobal
	}

	/// <summary>
	/// Full is 0 and therefore the default value; DockRight is 7.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.OneMonitorModes")]
	public enum OneMonitorModes
	{
		OneMonitorModes_Full,
		OneMonitorModes_Overlay,
		OneMonitorModes_Lens,
		OneMonitorModes_Line,
		OneMonitorModes_DockTop,
		OneMonitorModes_DockLeft,
		OneMonitorModes_DockBottom,
		OneMonitorModes_DockRight
	}

	/// <summary>
	/// Current is 0 and therefore the default value; LargeYellow is 7.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.PointerSchemes")]
	public enum PointerSchemes
	{
		PointerSchemes_Current,
		PointerSchemes_Custom,
		PointerSchemes_YellowWithFullCrosshairs,
		PointerSchemes_RedWithCircle,
		PointerSchemes_GiantGreen,
		PointerSchemes_ControlKeyCrosshairs,
		PointerSchemes_CircleWhenMoving,
		PointerSchemes_LargeYellow
	}

	/// <summary>
	/// Low is 0, Medium is 1 and High is 2, so an unset value reads as Low.
	/// </summary>
	[TypeIdentifier("2984CE0E-2297-45C2-9A0A-E8DDB0C628EB", "VoiceAssistantTypeLib.Verbosities")]
	public enum Verbosities
	{
		Verbosities_Low,
		Verbosities_Medium,
		Verbosities_High
	}
}
