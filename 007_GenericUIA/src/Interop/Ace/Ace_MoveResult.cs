/*
 * Result of a move: zero means failure, and the other values say whether focus or the cursor
 * moved.
 */
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_MoveResult")]
	public enum Ace_MoveResult
	{
		Ace_MoveFailed,
		Ace_MovedFocus,
		Ace_MovedCursor,
	}
}
