/*
 * Two-way direction for COM calls: forward is zero and backward is one.
 */
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_Direction")]
	public enum Ace_Direction
	{
		Ace_Direction_Forward,
		Ace_Direction_Backward,
	}
}
