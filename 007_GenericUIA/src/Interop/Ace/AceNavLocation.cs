/*
 * COM interop struct that pairs a type field with a data field, laid out sequentially with 4-byte
 * packing.
 */
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.AceNavLocation")]
	public struct AceNavLocation
	{

        public __MIDL___MIDL_itf_AceProxy_0000_0004_0002 type;

        public __MIDL___MIDL_itf_AceProxy_0000_0004_0004 data;
	}
}
