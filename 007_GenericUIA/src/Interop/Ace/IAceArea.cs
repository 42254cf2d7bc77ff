/*
 * COM view of a navigable area that exposes its browse cursor, caret position and provider, and
 * lets callers set the cursor type and the restriction.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[Guid("59260353-1D49-4B51-BC8F-F622A22DA767"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	[ComImport]
	public interface IAceArea
	{
		[DispId(1610678272)]
		IAceCursor BrowseCursor
		{
		    [MethodImpl(MethodImplOptions.InternalCall)]
		    [return: MarshalAs(UnmanagedType.Interface)]
		    get; 
		}

		[DispId(1610678273)]
		IAcePosition CaretPosition
		{
		    [MethodImpl(MethodImplOptions.InternalCall)]
		    [return: MarshalAs(UnmanagedType.Interface)]
		    get; 
		}

		[DispId(1610678274)]
		Ace_Providers ProviderID { [MethodImpl(MethodImplOptions.InternalCall)] get; }

		/// <summary>
		/// Write-only: callers can assign the cursor kind but cannot read it back through this
		/// interface.
		/// </summary>
		[DispId(1610678275)]
		Ace_CursorTypes CursorType { [MethodImpl(MethodImplOptions.InternalCall)] set; }

		/// <summary>
		/// Also write-only; this takes one of the Ace_RestrictionTypes scopes.
		/// </summary>
		[DispId(1610678276)]
		Ace_RestrictionTypes CursorRestriction { [MethodImpl(MethodImplOptions.InternalCall)] set; }

	}
}
