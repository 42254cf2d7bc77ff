// Stands in for the part of the closed Ace typelib interop (AceProxy, LIBID 7604359E-B3FC-42DD-B8FB-4F23CFA201EA) that
// neither provider's copy holds: IAceLocation, IAceExistence, IAceKeyboardFocus and the location types, shaped as the
// providers use them (007 Location, Existence, Position). Their IIDs are not in the repo: these are new ones, so a host
// built against the real typelib would not find these three interfaces.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace;

public enum __MIDL___MIDL_itf_AceProxy_0000_0004_0002
{
    LocationAsPointAndOffset_Type,
}

[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct __MIDL___MIDL_itf_AceProxy_0000_0004_0003
{
    public tagPOINT ptLocation;
    public int offset;
}

[StructLayout(LayoutKind.Explicit, Pack = 4)]
public struct __MIDL___MIDL_itf_AceProxy_0000_0004_0004
{
    [FieldOffset(0)]
    public __MIDL___MIDL_itf_AceProxy_0000_0004_0003 locAsPointAndOffset;
}

[ComImport]
[Guid("6C1E2E0B-6E1B-4B8E-9C55-2F0C7E3D5A11")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IAceLocation
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    AceNavLocation GetLocation();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetLocation([In] AceNavLocation location);
}

[ComImport]
[Guid("0F4B8C37-2D5A-4E61-A8F2-6B7D9E1C3A22")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IAceExistence
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool ElementExists([In] Ace_ElementTypeID elementID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool FormControlExists();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool HeadingExists();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool RegionExists();
}

[ComImport]
[Guid("A3D5F1E9-7B2C-4F08-9E46-1C8B5D7A2F33")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IAceKeyboardFocus
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool EnsureElementHasKeyboardFocus();
}

// The providers' Interop.Ace files are decompiled NoPIA copies marked [TypeIdentifier], which makes the compiler treat
// them as embedded types that no other assembly may use. Built here as the one shared copy, the mark binds to this
// plain attribute instead, so both providers can reference the types.
[System.AttributeUsage(System.AttributeTargets.Interface | System.AttributeTargets.Struct | System.AttributeTargets.Enum)]
internal sealed class TypeIdentifierAttribute : System.Attribute
{
    public TypeIdentifierAttribute() { }
    public TypeIdentifierAttribute(string scope, string identifier) { }
}
