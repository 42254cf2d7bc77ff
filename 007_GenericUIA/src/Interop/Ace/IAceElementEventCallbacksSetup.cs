/*
 * Registers or removes an IAceElementEventCallbacks sink on the COM object that implements it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[Guid("0E721238-367F-444D-819A-DB6C1889B047"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	[ComImport]
	public interface IAceElementEventCallbacksSetup
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetElementEventCallbacks([In, MarshalAs(UnmanagedType.Interface)] IAceElementEventCallbacks eventCallbacks);

		/// <summary>
		/// Takes no argument, so it names no particular sink to remove.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveElementEventCallbacks();
	}
}
