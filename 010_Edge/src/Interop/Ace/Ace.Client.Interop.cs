/*
 * Declares managed views of native COM interfaces for moving through a document, selecting from
 * it, moving around tables and reading a rectangle or the selected text, plus the point and
 * rectangle structs they exchange. Every interface derives from IUnknown, so the runtime calls
 * each member through the native vtable, taking the slots in declaration order after IUnknown's
 * three methods. Several members return raw byte arrays that are built from SAFEARRAYs of bytes. A
 * failing HRESULT from any member is raised as an exception, not returned.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace;

/// <summary>
/// TypeIdentifier with a Guid makes this interface equivalent to any interface with the same GUID,
/// so objects can pass between assemblies that each declare their own copy. Order is binding:
/// MoveToNextElement is slot 0, MoveToPriorElement slot 1, and so on through GetElement at slot 6.
/// </summary>
[ComImport]
[Guid("566F6DFE-2AD2-4EB3-9584-3A3A4D4E67D5")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IAceQuickNav
{
    /// <summary>
    /// Without PreserveSig, the native method returns an HRESULT and writes the result through a
    /// trailing out pointer. The bool is marshaled as a 4-byte Win32 BOOL, so any nonzero value
    /// reads as true.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToNextElement([In] Ace_ElementTypeID elementID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToPriorElement([In] Ace_ElementTypeID elementID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToNextElementOfDifferentType([In] Ace_ElementTypeID elementID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToPriorElementOfDifferentType([In] Ace_ElementTypeID elementID);

    [MethodImpl(MethodImplOptions.InternalCall)]
    Ace_MoveResult MoveToNextFocusableElement();

    [MethodImpl(MethodImplOptions.InternalCall)]
    Ace_MoveResult MoveToPriorFocusableElement();

    /// <summary>
    /// The marshaler copies the VT_UI1 SAFEARRAY into a new managed byte array. Nothing here parses
    /// the bytes.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] GetElement();
}

[ComImport]
[Guid("0843B563-0AC0-42C9-8CFE-BF965CD36F16")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IAceRects
{
    /// <summary>
    /// The struct comes back by value through the hidden out parameter and is copied into a managed
    /// tagRECT.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    tagRECT GetRect();
}

[ComImport]
[Guid("E1FBA768-3BB1-4711-B7DE-096F64039E87")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IAceSelection
{
    /// <summary>
    /// Only a getter is declared, so the property takes a single vtable slot. The DispId plays no
    /// part in these vtable calls.
    /// </summary>
    [DispId(1610678272)]
    string SelectedText
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }
}

[ComImport]
[Guid("C33770CB-B904-4351-A1A0-4DB32415F9F3")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IAceSelector
{
    /// <summary>
    /// The twelve selection methods hold slots 0 to 11 in this exact order. Inserting or moving one
    /// shifts every later call onto the wrong native method.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectNextCharacter();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectPriorCharacter();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectNextWord();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectPriorWord();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectNextLine();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectPriorLine();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectNextParagraph();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectPriorParagraph();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectToBeginningOfLine();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectToEndOfLine();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectToBeginningOfDocument();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] SelectToEndOfDocument();
}

[ComImport]
[Guid("9F734BDF-B7A4-478A-AB2E-072070969370")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IAceTable
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool IsInTable();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
    byte[] GetCell();
}

[ComImport]
[Guid("CB98609D-2E9A-49C2-BA8A-9106895C6B9B")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[TypeIdentifier]
public interface IAceTableNavigator
{
    /// <summary>
    /// The ten moves map to slots 0 to 9 in declaration order, and each reports its outcome as a
    /// BOOL.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToNextColumn();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToPriorColumn();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToNextRow();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToPriorRow();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToBeginningOfColumn();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToBeginningOfRow();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToEndOfColumn();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToEndOfRow();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToFirstCell();

    [MethodImpl(MethodImplOptions.InternalCall)]
    bool MoveToLastCell();
}

/// <summary>
/// Sequential layout with Pack 4 gives two 4-byte ints, 8 bytes in all, with x at offset 0 and y at
/// offset 4. The scope GUID and name in TypeIdentifier make it equivalent to any struct declared
/// with the same pair.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
[TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.tagPOINT")]
public struct tagPOINT
{
    public int x;
    public int y;
}

/// <summary>
/// The fields lie at offsets 0, 4, 8 and 12 in declaration order, 16 bytes in total. Reordering
/// them would swap coordinates read from native memory.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
[TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.tagRECT")]
public struct tagRECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}
