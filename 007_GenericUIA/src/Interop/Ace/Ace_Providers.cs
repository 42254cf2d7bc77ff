/*
 * Identifies the provider behind an area, as read from IAceArea.ProviderID; None is zero.
 */
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_Providers")]
	public enum Ace_Providers
	{
		Ace_ProviderNone,
		Ace_ProviderEdge,
		Ace_ProviderEdgeEdit,
		Ace_ProviderGenericUIA,
		Ace_ProviderKindle,
	}
}
