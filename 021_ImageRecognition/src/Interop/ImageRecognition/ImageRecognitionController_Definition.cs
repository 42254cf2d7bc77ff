// Compiled as the part's own interop: the decompiler's TypeIdentifier (embedded-type) marks are dropped so other assemblies can use these types.
namespace Interop.ImageRecognition
{
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;


	/// <summary>
	/// COM interface derived from IUnknown. Its methods are called through vtable slots in
	/// declaration order, so reordering or inserting members shifts every later slot.
	/// </summary>
	[ComImport, Guid("D23C3335-F370-4DD4-89BD-17C504FBB639"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImageRecognitionController
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Init();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Done();
		
		/// <summary>
		/// The notification object is marshaled to native code as a COM interface pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RegisterForNotifications([MarshalAs(UnmanagedType.Interface), In] IImageRecognitionNotification notification);
	}

	/// <summary>
	/// Uses the standard COM IStream identifier, and its slots follow those of the
	/// ISequentialStream base.
	/// </summary>
	[ComImport, Guid("0000000C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IStream : ISequentialStream
	{
		/// <summary>
		/// pv is marshaled as a reference to a single byte, cb is the requested count and pcbRead
		/// receives the count actually read.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoteRead(out byte pv, [In] uint cb, out uint pcbRead);
		
		void _Write(); // slot holders: a "_VtblGap" method written in C# reserves no vtable slot
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoteSeek([In] _LARGE_INTEGER dlibMove, [In] uint dwOrigin, out _ULARGE_INTEGER plibNewPosition);
		
		/// <summary>
		/// Each placeholder fills one slot, so Stat stays in the slot after UnlockRegion.
		/// </summary>
		void _SetSize();
		void _CopyTo();
		void _Commit();
		void _Revert();
		void _LockRegion();
		void _UnlockRegion();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Stat(out tagSTATSTG pstatstg, [In] uint grfStatFlag);
	}

	public enum PSAILabelStatus
	{
		PSAILabelStatus_OK,
		PSAILabelStatus_Error
	}

	/// <summary>
	/// Numbering starts at 101, so Teen is 102, Adult is 103 and Unknown is 104; the default value
	/// 0 matches no member.
	/// </summary>
	public enum PSAgeGroup
	{
		PSAgeGroup_Child = 101,
		PSAgeGroup_Teen,
		PSAgeGroup_Adult,
		PSAgeGroup_Unknown
	}

	public enum PSChatStatus
	{
		PSChatStatus_OK,
		PSChatStatus_Error
	}

	public enum PSRequestRoute
	{
		PSRequestRoute_WebAPI,
		PSRequestRoute_FusionAI
	}

	/// <summary>
	/// The values are explicit (0, 1, 2 and 4), and Single is 0, which makes it the default.
	/// </summary>
	public enum PSServiceOptions
	{
		PSServiceOptions_Single = 0,
		PSServiceOptions_Multi = 1,
		PSServiceOptions_FaceInView = 2,
		PSServiceOptions_Legacy = 4
	}

	/// <summary>
	/// Splits a 64-bit time into two halves: high 1 with low 0 means 4294967296.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct _FILETIME
	{
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct _LARGE_INTEGER
	{
		public long QuadPart;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct _ULARGE_INTEGER
	{
		public ulong QuadPart;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct tagRECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>
	/// pwcsName is marshaled as a pointer to a null-terminated UTF-16 string.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct tagSTATSTG
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwcsName;
		
		public uint type;

		public _ULARGE_INTEGER cbSize;

		public _FILETIME mtime;

		public _FILETIME ctime;

		public _FILETIME atime;

		public uint grfMode;

		public uint grfLocksSupported;

		public Guid clsid;

		public uint grfStateBits;

		public uint reserved;
	}
}
