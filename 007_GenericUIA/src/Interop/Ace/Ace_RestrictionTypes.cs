/*
 * Scopes a cursor can be limited to, assigned through the write-only IAceArea.CursorRestriction
 * property.
 */
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_RestrictionTypes")]
	public enum Ace_RestrictionTypes
	{
		Ace_RestrictionUnknown,
		Ace_RestrictionAppElement,
		Ace_RestrictionContainerElement,
		Ace_RestrictionElement,
	}
}
