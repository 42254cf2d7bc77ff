/*
 * Declares managed views of UI Automation COM interfaces for searching an element tree, building
 * property caches and reading current or cached element properties, along with one enum. Every
 * interface derives from IUnknown, so each member binds to a vtable slot by declaration order.
 * Methods named _VtblGapN_M reserve runs of native slots that are not declared here, which keeps
 * the declared members on their real offsets. A cache request filled by AddProperty and AddPattern
 * is passed to FindAllBuildCache or BuildUpdatedCache, and the Cached* members then read from the
 * elements that come back. The Current* members query the live element instead.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.UIAutomation;

/// <summary>
/// With no explicit values the members are 0 to 3 in declaration order. The native side exchanges
/// these integers, so reordering changes their meaning.
/// </summary>
[TypeIdentifier("944DE083-8FB8-45CF-BCB7-C477ACB2F897", "Interop.UIAutomation.ExpandCollapseState")]
public enum ExpandCollapseState
{
    ExpandCollapseState_Collapsed,
    ExpandCollapseState_Expanded,
    ExpandCollapseState_PartiallyExpanded,
    ExpandCollapseState_LeafNode
}

[ComImport]
[Guid("B32A92B5-BC25-4078-9C08-D7EE95C48E03")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IUIAutomationCacheRequest
{
    /// <summary>
    /// The slots run AddProperty 0, AddPattern 1, Clone 2, TreeScope get 3 and set 4, TreeFilter
    /// get 5 and set 6. Each accessor takes its own slot, with the getter before the setter.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void AddProperty([In] int propertyId);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void AddPattern([In] int patternId);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationCacheRequest Clone();

    [DispId(1610678275)]
    TreeScope TreeScope
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        set;
    }

    [DispId(1610678277)]
    IUIAutomationCondition TreeFilter
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        [param: MarshalAs(UnmanagedType.Interface)]
        set;
    }
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("D22108AA-8AC5-49A5-837B-37BBB3D7591E")]
[TypeIdentifier]
public interface IUIAutomationElement
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetFocus();

    /// <summary>
    /// A plain Array return is marshaled from a SAFEARRAY, and its element type comes from the
    /// incoming array at runtime.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    Array GetRuntimeId();

    /// <summary>
    /// The runtime reads the number after the last underscore as a count of slots to skip. Skipping
    /// one here puts SetFocus at 0, GetRuntimeId at 1 and FindAll at slot 3.
    /// </summary>
    [SpecialName]
    public void _VtblGap1_1();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElementArray FindAll(
        [In] TreeScope scope,
        [In]
        [MarshalAs(UnmanagedType.Interface)]
        IUIAutomationCondition condition);

    [SpecialName]
    public void _VtblGap2_1();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElementArray FindAllBuildCache(
        [In] TreeScope scope,
        [In]
        [MarshalAs(UnmanagedType.Interface)]
        IUIAutomationCondition condition,
        [In]
        [MarshalAs(UnmanagedType.Interface)]
        IUIAutomationCacheRequest cacheRequest);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElement BuildUpdatedCache(
        [In]
        [MarshalAs(UnmanagedType.Interface)]
        IUIAutomationCacheRequest cacheRequest);

    /// <summary>
    /// The VARIANT result becomes a boxed managed value: for example VT_I4 gives an int, VT_BSTR a
    /// string, and VT_EMPTY gives null.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object GetCurrentPropertyValue([In] int propertyId);

    [SpecialName]
    public void _VtblGap3_1();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object GetCachedPropertyValue([In] int propertyId);

    /// <summary>
    /// Three skipped slots, 10 to 12, put GetCurrentPattern at slot 13 and GetCachedChildren at 16.
    /// </summary>
    [SpecialName]
    public void _VtblGap4_3();

    /// <summary>
    /// The result is a raw IUnknown wrapper. Casting it to a pattern interface makes the runtime
    /// call QueryInterface, which throws InvalidCastException if the object lacks that interface.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IUnknown)]
    object GetCurrentPattern([In] int patternId);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IUnknown)]
    object GetCachedPattern([In] int patternId);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElement GetCachedParent();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElementArray GetCachedChildren();

    [SpecialName]
    public void _VtblGap5_1();

    /// <summary>
    /// After one skipped slot at 17, this getter sits at slot 18, CurrentName at 20 and
    /// CurrentHasKeyboardFocus at 23.
    /// </summary>
    [DispId(1610678290)]
    int CurrentControlType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610678291)]
    string CurrentLocalizedControlType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [DispId(1610678292)]
    string CurrentName
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [SpecialName]
    public void _VtblGap6_2();

    [DispId(1610678295)]
    int CurrentHasKeyboardFocus
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [SpecialName]
    public void _VtblGap7_8();

    [DispId(1610678304)]
    int CurrentIsPassword
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    /// <summary>
    /// Sixteen skipped slots, 33 to 48, put CachedProcessId at 49 and CachedName at 52.
    /// </summary>
    [SpecialName]
    public void _VtblGap8_16();

    [DispId(1610678321)]
    int CachedProcessId
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610678322)]
    int CachedControlType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610678323)]
    string CachedLocalizedControlType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [DispId(1610678324)]
    string CachedName
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [SpecialName]
    public void _VtblGap9_2();

    /// <summary>
    /// Two skipped slots, 53 and 54, put this getter at 55. CachedAutomationId ends up at 58,
    /// CachedHelpText at 60, CachedOrientation at 68 and CachedFrameworkId at 69.
    /// </summary>
    [DispId(1610678327)]
    int CachedHasKeyboardFocus
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610678328)]
    int CachedIsKeyboardFocusable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610678329)]
    int CachedIsEnabled
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610678330)]
    string CachedAutomationId
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [SpecialName]
    public void _VtblGap10_1();

    [DispId(1610678332)]
    string CachedHelpText
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [SpecialName]
    public void _VtblGap11_7();

    [DispId(1610678340)]
    OrientationType CachedOrientation
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610678341)]
    string CachedFrameworkId
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [SpecialName]
    public void _VtblGap12_11();

    /// <summary>
    /// After the eleven skipped slots 70 to 80, this is slot 81. Without PreserveSig the native
    /// call is an HRESULT method taking the POINT pointer first and the int retval pointer second.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    int GetClickablePoint(out tagPOINT clickable);
}

[ComImport]
[Guid("8471DF34-AEE0-4A01-A7DE-7DB9AF12C296")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IUIAutomationElement3 : IUIAutomationElement2
{
    /// <summary>
    /// COM interop does not place base interface members in a derived interface's vtable layout. So
    /// counting restarts at 0 here, the 75 skipped slots cover 0 to 74, and CachedAriaProperties
    /// lands at 75.
    /// </summary>
    [SpecialName]
    public void _VtblGap1_75();

    [DispId(1610678347)]
    string CachedAriaProperties
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }
}

[ComImport]
[Guid("204E8572-CFC3-4C11-B0C8-7DA7420750B7")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IUIAutomationElement7 : IUIAutomationElement6
{
    /// <summary>
    /// Skipping 52 slots puts this CachedName at slot 52, the same slot and DispId as
    /// IUIAutomationElement.CachedName, so both declarations call one native method.
    /// </summary>
    [SpecialName]
    public void _VtblGap1_52();

    [DispId(1610678324)]
    string CachedName
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    /// <summary>
    /// Slots 53 to 73 are skipped, so CachedAriaRole is 74. The next gap covers 75 to 95, putting
    /// CachedPositionInSet at 96, CachedSizeOfSet at 97 and CachedLevel at 98.
    /// </summary>
    [SpecialName]
    public void _VtblGap2_21();

    [DispId(1610678346)]
    string CachedAriaRole
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [SpecialName]
    public void _VtblGap3_21();

    [DispId(1610874885)]
    int CachedPositionInSet
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610874886)]
    int CachedSizeOfSet
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610874887)]
    int CachedLevel
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    /// <summary>
    /// Slots 99 to 102 are skipped, so CachedLandmarkType is 103 and CachedLocalizedLandmarkType is
    /// 104.
    /// </summary>
    [SpecialName]
    public void _VtblGap4_4();

    [DispId(1610940418)]
    int CachedLandmarkType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [DispId(1610940419)]
    string CachedLocalizedLandmarkType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("14314595-B4BC-4055-95F2-58F2E42C9855")]
[TypeIdentifier]
public interface IUIAutomationElementArray
{
    /// <summary>
    /// Length is slot 0 and GetElement slot 1. The element comes back wrapped in a runtime callable
    /// wrapper.
    /// </summary>
    [DispId(1610678272)]
    int Length
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        get;
    }

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElement GetElement([In] int index);
}
