/*
 * Callback interface called through ElementPropertyChanged. It takes no arguments, so it signals
 * only that some element property changed.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[Guid("31EF6386-133C-477D-95BA-92160ECA34F5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	[ComImport]
	public interface IAceElementEventCallbacks
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ElementPropertyChanged();
	}
}
