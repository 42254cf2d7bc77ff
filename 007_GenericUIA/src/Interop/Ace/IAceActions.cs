/*
 * COM interface, bound by its GUID, that performs a click or a right-click; neither method takes
 * arguments or returns a value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[Guid("2BE5FD8B-CB29-4FEF-8005-9B190DE4CB30"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	[ComImport]
	public interface IAceActions
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Click();

		[MethodImpl(MethodImplOptions.InternalCall)]
		void RightClick();
	}
}
