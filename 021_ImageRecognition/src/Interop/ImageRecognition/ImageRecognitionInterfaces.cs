// The rest of the Picture Smart type library (4CD80EFF-D51C-4BB9-9AEC-2882E8958DD7) that the Controller implements
// and calls, written from its callers. The library itself is not in the repository: the IIDs of the three
// Picture Smart interfaces below are this build's own; ISequentialStream's is the public Windows one.
namespace Interop.ImageRecognition
{
using System.Runtime.InteropServices;

	[ComImport, Guid("0C733A30-2A1C-11CE-ADE5-00AA0044773A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISequentialStream
	{
	}

	/// <summary>Requests the screen reader makes: describe a file, a screen area, the cached area or a stream; chat; AI labels.</summary>
	[ComImport, Guid("DEFCC9A5-BAEE-4DF3-ABD5-FF269475CED5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImageRecognitionCommands
	{
		void AnalyzeFileAsync([MarshalAs(UnmanagedType.BStr)] string filename, PSServiceOptions serviceOptions, [MarshalAs(UnmanagedType.BStr)] string additionalInfo, [MarshalAs(UnmanagedType.BStr)] string prelimQuestion);

		void AnalyzeAreaAsync(int left, int top, int right, int bottom, PSServiceOptions serviceOptions, [MarshalAs(UnmanagedType.BStr)] string additionalInfo, [MarshalAs(UnmanagedType.BStr)] string prelimQuestion);

		void AnalyzeCachedAreaAsync([MarshalAs(UnmanagedType.BStr)] string imageHash, PSServiceOptions serviceOptions, [MarshalAs(UnmanagedType.BStr)] string additionalInfo, [MarshalAs(UnmanagedType.BStr)] string prelimQuestion);

		void AnalyzeImage([MarshalAs(UnmanagedType.Interface)] IStream image, PSServiceOptions serviceOptions, [MarshalAs(UnmanagedType.BStr)] string additionalInfo, [MarshalAs(UnmanagedType.BStr)] string prelimQuestion);

		void SendChatRequestAsync([MarshalAs(UnmanagedType.BStr)] string prompt, [MarshalAs(UnmanagedType.BStr)] string chatService, [MarshalAs(UnmanagedType.BStr)] string conversationId);

		void SendAILabelRequestAsync(tagRECT contextRect, tagRECT controlRect, [MarshalAs(UnmanagedType.BStr)] string controlType);
	}

	/// <summary>Settings the screen reader gives before its requests.</summary>
	[ComImport, Guid("94B454CB-46EA-4423-AA98-53CC20DBB828"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImageRecognitionConfiguration
	{
		void SetServerName([MarshalAs(UnmanagedType.BStr)] string serverName);

		void SetThumbnailSize(int size);

		void SetConnectionTimeout(int seconds);

		void SetLanguage([MarshalAs(UnmanagedType.BStr)] string lang, [MarshalAs(UnmanagedType.BStr)] string isoLang);

		void SetClientAuthType([MarshalAs(UnmanagedType.BStr)] string authType);

		void SetClientEdition([MarshalAs(UnmanagedType.BStr)] string edition);

		void SetProductName([MarshalAs(UnmanagedType.BStr)] string name);

		void SetProductVersion([MarshalAs(UnmanagedType.BStr)] string version);

		void SetAgeGroup(PSAgeGroup ageGroup);
	}

	/// <summary>The screen reader's sink: it is told of progress and results, and asked for the route and the watcher's state.</summary>
	[ComImport, Guid("31A1AA60-DAF3-489B-BECA-E08A36CD804C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImageRecognitionNotification
	{
		void OnRequestStarted();

		void OnRequestProcessing();

		void OnRequestComplete([MarshalAs(UnmanagedType.BStr)] string result);

		void OnRequestError();

		PSRequestRoute OnRequestRouting();

		void OnChatRequestProcessing();

		void OnChatResponse(PSChatStatus status, [MarshalAs(UnmanagedType.BStr)] string message);

		void OnAILabelProcessing();

		void OnAILabelResponse(PSAILabelStatus status, [MarshalAs(UnmanagedType.BStr)] string label, [MarshalAs(UnmanagedType.BStr)] string type, [MarshalAs(UnmanagedType.BStr)] string state);

		void OnQueryEnabled(out int enabled);
	}
}
