/*
 * Declares managed views of the UI Automation COM interfaces, enums and point struct, so the
 * program can read cached pattern properties, walk and compare text ranges, and invoke, select or
 * toggle controls. Each interface derives from IUnknown and binds by vtable position, so members
 * must stay in their declared order. The _VtblGap placeholders hold positions for slots the
 * program never calls. The GUIDs on the types and the TypeIdentifier attributes let the runtime
 * treat these declarations as equivalent to other declarations of the same COM types.
 */
#pragma warning disable

namespace Interop.UIAutomation;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

#nullable enable
#pragma warning disable 437

[ComImport]
[Guid("619BE086-1F4E-4EE4-BAFA-210128738730")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationExpandCollapsePattern
{
    /// <summary>
    /// Per the runtime's _VtblGap naming rule, the number after the underscore is how many vtable
    /// slots to reserve, here 3. That puts CachedExpandCollapseState in the fourth slot after
    /// IUnknown, and removing or reordering the gap would call the wrong native method.
    /// </summary>
    [SpecialName]
    void _VtblGap1_3();

    /// <summary>
    /// Cached properties return values fetched by the cache request the element was retrieved with,
    /// so the property must have been included in that request.
    /// </summary>
    [DispId(0x60030003)]
    ExpandCollapseState CachedExpandCollapseState
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("78F8EF57-66C3-4E09-BD7C-E79B2004894D")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationGridItemPattern
{
    /// <summary>
    /// Five slots are reserved so CachedContainingGrid lands on the sixth method, followed in order
    /// by the row, column and span getters.
    /// </summary>
    [SpecialName]
    void _VtblGap1_5();

    [DispId(0x60030005)]
    IUIAutomationElement CachedContainingGrid
    { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(0x60030006)]
    int CachedRow
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(0x60030007)]
    int CachedColumn
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(0x60030008)]
    int CachedRowSpan
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(0x60030009)]
    int CachedColumnSpan
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("414C3CDC-856B-4F5B-8538-3131C6302550")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationGridPattern
{
    /// <summary>
    /// Row and column are zero-based grid coordinates passed straight to the provider.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElement GetItem([In] int row, [In] int column);

    /// <summary>
    /// Two slots separate GetItem from the cached counts; the counts keep their relative order.
    /// </summary>
    [SpecialName]
    void _VtblGap1_2();

    [DispId(0x60030003)]
    int CachedRowCount
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(0x60030004)]
    int CachedColumnCount
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("FB377FBE-8EA6-46D5-9C73-6499642D3059")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationInvokePattern
{
    /// <summary>
    /// Runs the control's default action; failures surface as a COMException carrying the native
    /// HRESULT.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Invoke();
}

[ComImport]
[Guid("59213F4F-7346-49E5-B120-80555987A148")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationRangeValuePattern
{
    /// <summary>
    /// Seven slots are skipped before CachedValue, and a further one before CachedMaximum, so the
    /// two gaps together place Maximum and Minimum after CachedValue.
    /// </summary>
    [SpecialName]
    void _VtblGap1_7();

    [DispId(0x60030007)]
    double CachedValue
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [SpecialName]
    void _VtblGap2_1();

    [DispId(0x60030009)]
    double CachedMaximum
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [DispId(0x6003000A)]
    double CachedMinimum
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("A8EFA66A-0FDA-421A-9194-38021F3578EA")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationSelectionItemPattern
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Select();

    [SpecialName]
    void _VtblGap1_2();

    /// <summary>
    /// The native type is a BOOL, so any nonzero value means selected. Current reads live from the
    /// provider, while CachedIsSelected below reads the cached copy.
    /// </summary>
    [DispId(0x60030003)]
    int CurrentIsSelected
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }

    [SpecialName]
    void _VtblGap2_1();

    [DispId(0x60030005)]
    int CachedIsSelected
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("0B964EB3-EF2E-4464-9C79-61D61737A27E")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTableItemPattern
{
    [SpecialName]
    void _VtblGap1_2();

    /// <summary>
    /// Both header getters return element arrays filled from the cache, so the headers must have
    /// been requested when the item was fetched.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElementArray GetCachedRowHeaderItems();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElementArray GetCachedColumnHeaderItems();
}

[ComImport]
[Guid("6552B038-AE05-40C8-ABFD-AA08352AAB86")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextChildPattern
{
    /// <summary>
    /// Plain properties with no Cached prefix, read live through their own slots.
    /// </summary>
    [DispId(0x60030000)]
    IUIAutomationElement TextContainer
    { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(0x60030001)]
    IUIAutomationTextRange TextRange
    { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
}

[ComImport]
[Guid("32EBA289-3583-42C9-9C59-3B6D9A1E9B6A")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextPattern
{
    [SpecialName]
    void _VtblGap1_1();

    /// <summary>
    /// Yields the text range that covers the given child element inside this text pattern's
    /// document.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationTextRange RangeFromChild([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement child);
}

[ComImport]
[Guid("A543CC6A-F4AE-494B-8239-C814481187A8")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextRange
{
    [SpecialName]
    void _VtblGap1_2();

    /// <summary>
    /// The result is negative, zero or positive as the source endpoint lies before, at or after the
    /// target endpoint of the other range.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    int CompareEndpoints([In] TextPatternRangeEndpoint srcEndPoint, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range, [In] TextPatternRangeEndpoint targetEndPoint);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ExpandToEnclosingUnit([In] TextUnit TextUnit);

    [SpecialName]
    void _VtblGap2_2();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object GetAttributeValue([In] int attr);

    /// <summary>
    /// The native result is a SAFEARRAY of doubles, four per rectangle (left, top, width, height);
    /// two visible lines give eight entries.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    Array GetBoundingRectangles();

    [SpecialName]
    void _VtblGap3_1();

    /// <summary>
    /// The returned BSTR is marshalled to a managed string and freed by the marshaller.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetText([In] int maxLength);

    /// <summary>
    /// Returns the number of units actually moved, which can be smaller than count when the
    /// document edge is reached, and negative for backward moves.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    int Move([In] TextUnit unit, [In] int count);

    [SpecialName]
    void _VtblGap4_1();

    /// <summary>
    /// Moves one endpoint of this range to an endpoint of the other range, which is the usual way
    /// to grow or trim a range to a known position.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void MoveEndpointByRange([In] TextPatternRangeEndpoint srcEndPoint, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationTextRange range, [In] TextPatternRangeEndpoint targetEndPoint);

    [SpecialName]
    void _VtblGap5_3();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void ScrollIntoView([In] int alignToTop);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElementArray GetChildren();
}

[ComImport]
[Guid("6A315D69-5512-4C2E-85F0-53FCE6DD4BC2")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTextRange3 : IUIAutomationTextRange2
{
    /// <summary>
    /// A COM interface does not inherit its base interface's vtable layout in managed declarations,
    /// so inherited members are redeclared with new, in native order, together with gaps. Deleting
    /// a redeclaration would shift every later slot.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    new IUIAutomationTextRange Clone();

    [SpecialName]
    void _VtblGap1_2();

    [MethodImpl(MethodImplOptions.InternalCall)]
    new void ExpandToEnclosingUnit([In] TextUnit TextUnit);

    [SpecialName]
    void _VtblGap2_1();

    /// <summary>
    /// The ints are native BOOLs; passing 0 searches forward and is case sensitive. The result is
    /// null when no match is found.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationTextRange FindText([In, MarshalAs(UnmanagedType.BStr)] string text, [In] int backward, [In] int ignoreCase);

    [SpecialName]
    void _VtblGap3_2();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    new IUIAutomationElement GetEnclosingElement();

    [SpecialName]
    void _VtblGap4_1();

    [MethodImpl(MethodImplOptions.InternalCall)]
    new int Move([In] TextUnit unit, [In] int count);

    /// <summary>
    /// Like Move, but shifts only one endpoint; a negative count moves it backward, and the return
    /// value gives the units actually moved.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    int MoveEndpointByUnit([In] TextPatternRangeEndpoint endpoint, [In] TextUnit unit, [In] int count);

    [SpecialName]
    void _VtblGap5_1();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void Select();

    [SpecialName]
    void _VtblGap6_2();

    [MethodImpl(MethodImplOptions.InternalCall)]
    new void ScrollIntoView([In] int alignToTop);

    [SpecialName]
    void _VtblGap7_2();

    /// <summary>
    /// Fetches the enclosing element and fills its cache in the same call, so its Cached properties
    /// can be read without another round trip.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElement GetEnclosingElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElementArray GetChildrenBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);

    /// <summary>
    /// attributeIdCount tells the native side how many ids to read from the array, so it must not
    /// exceed the array's length.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    Array GetAttributeValues([In, MarshalAs(UnmanagedType.LPArray)] int[] attributeIds, [In] int attributeIdCount);
}

[ComImport]
[Guid("94CF8058-9B8D-4AB9-8BFD-4CD0A33C8C70")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTogglePattern
{
    /// <summary>
    /// Moves the control to its next toggle state; the new state is read through CachedToggleState
    /// only after the element is cached again.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Toggle();

    [SpecialName]
    void _VtblGap1_1();

    /// <summary>
    /// One gap sits between Toggle and this getter, which holds the third method slot after
    /// IUnknown.
    /// </summary>
    [DispId(0x60030002)]
    ToggleState CachedToggleState
    { [MethodImpl(MethodImplOptions.InternalCall)] get; }
}

[ComImport]
[Guid("4042C624-389C-4AFC-A630-9DF854A541FC")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationTreeWalker
{
    [SpecialName]
    void _VtblGap1_6();

    /// <summary>
    /// Six slots are skipped, so only the cache-building parent lookup is reachable; the parent
    /// comes back with its cache populated from cacheRequest.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IUIAutomationElement GetParentElementBuildCache([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
}

[ComImport]
[Guid("A94CD8B1-0844-4CD6-9D2D-640537AB39E9")]
[TypeIdentifier]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IUIAutomationValuePattern
{
    [SpecialName]
    void _VtblGap1_3();

    /// <summary>
    /// The value is returned as a BSTR and marshalled to a managed string.
    /// </summary>
    [DispId(0x60030003)]
    string CachedValue
    { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
}


[TypeIdentifier("944DE083-8FB8-45CF-BCB7-C477ACB2F897", "Interop.UIAutomation.OrientationType")]
public enum OrientationType
{
    /// <summary>
    /// Values are implicit and must match the native enum, because they cross the COM boundary as
    /// plain integers.
    /// </summary>
    OrientationType_None,                     // ---- 0
    OrientationType_Horizontal,               // ---- 1
    OrientationType_Vertical                  // ---- 2
}

[TypeIdentifier("944DE083-8FB8-45CF-BCB7-C477ACB2F897", "Interop.UIAutomation.TextPatternRangeEndpoint")]
public enum TextPatternRangeEndpoint
{
    TextPatternRangeEndpoint_Start,           // ---- 0
    TextPatternRangeEndpoint_End              // ---- 1
}

[TypeIdentifier("944DE083-8FB8-45CF-BCB7-C477ACB2F897", "Interop.UIAutomation.TextUnit")]
public enum TextUnit
{
    TextUnit_Character,                       // ---- 0
    TextUnit_Format,                          // ---- 1
    TextUnit_Word,                            // ---- 2
    TextUnit_Line,                            // ---- 3
    TextUnit_Paragraph,                       // ---- 4
    TextUnit_Page,                            // ---- 5
    TextUnit_Document                         // ---- 6
}

[TypeIdentifier("944DE083-8FB8-45CF-BCB7-C477ACB2F897", "Interop.UIAutomation.ToggleState")]
public enum ToggleState
{
    ToggleState_Off,                          // ---- 0
    ToggleState_On,                           // ---- 1
    ToggleState_Indeterminate                 // ---- 2
}

[TypeIdentifier("944DE083-8FB8-45CF-BCB7-C477ACB2F897", "Interop.UIAutomation.TreeScope")]
public enum TreeScope
{
    /// <summary>
    /// The scopes are bit flags that can be combined with OR.
    /// </summary>
    TreeScope_None = 0,                       // ---- 0
    TreeScope_Element = 1,
    TreeScope_Children = 2,
    TreeScope_Descendants = 4,
    TreeScope_Parent = 8,
    TreeScope_Ancestors = 16,
    /// <summary>
    /// Subtree is Element, Children and Descendants combined: 1 | 2 | 4 = 7.
    /// </summary>
    TreeScope_Subtree = 7
}

[TypeIdentifier("944DE083-8FB8-45CF-BCB7-C477ACB2F897", "Interop.UIAutomation.tagPOINT")]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct tagPOINT
{
    /// <summary>
    /// With sequential layout and two 4-byte ints, the struct is 8 bytes with x first, the layout
    /// native POINT parameters expect.
    /// </summary>
    public int x;
    public int y;
}
