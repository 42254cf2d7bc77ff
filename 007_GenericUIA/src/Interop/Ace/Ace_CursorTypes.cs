/*
 * Lists the cursor kinds assignable through IAceArea.CursorType; VirtualCursor uses the virtual
 * UIA value.
 */
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_CursorTypes")]
	public enum Ace_CursorTypes
	{
		Ace_CursorUnknown,
		Ace_CursorJawsUIA,
		Ace_CursorInvisibleUIA,
		Ace_CursorVirtualUIA,
	}
}
