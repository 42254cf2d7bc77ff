/*
 * COM collection of one element kind that returns its contents as a byte array and moves to or
 * activates an entry by index. Each of these index methods reports its outcome as a bool.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[Guid("D0804ABE-7C1A-4701-B991-770E554AA7C9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	[ComImport]
	public interface IAceCollection
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
		byte[] GetData();

		[MethodImpl(MethodImplOptions.InternalCall)]
		bool MoveTo([In] int index);

		[MethodImpl(MethodImplOptions.InternalCall)]
		bool Activate([In] int index);
	}
}
