/*
 * Returns an IAceCollection for one Ace_ElementTypeID, such as headings or links, through a single
 * COM method.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[Guid("F764876B-8B26-4EFB-8AC7-E912CC8715FF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	[ComImport]
	public interface IAceCollections
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IAceCollection GetElementCollection([In] Ace_ElementTypeID elementID);
	}
}
