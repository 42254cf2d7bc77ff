/*
 * Declares the managed side of a COM component so .NET code can call it through runtime-callable
 * wrappers: value enums plus IUnknown-based interfaces whose methods the runtime supplies.
 * IAceArea hands out a browse cursor and a caret position, and IAceCursor extends the position
 * with movement calls. Both return text and element data as byte arrays. IAceCollections yields
 * per-element-type collections that can be moved to or activated by index, while IAceFind searches
 * text and IAceActions clicks. Every enum value and every interface's method order must match the
 * native component exactly, because calls bind by integer value and vtable slot.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace
{
    /// <summary>
    /// TypeIdentifier with a shared scope GUID makes the runtime treat this enum as equivalent to
    /// any other declaration with the same scope and identifier, which lets interop types be
    /// embedded rather than referenced from a shared assembly.
    /// </summary>
    [TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_CursorTypes")]
    public enum Ace_CursorTypes
    {
        /// <summary>
        /// The members take implicit values 0, 1, 2 and 3 in declaration order. Inserting or
        /// reordering a member changes the integer passed to IAceArea.CursorType.
        /// </summary>
        Ace_CursorUnknown,
        Ace_CursorJawsUIA,
        Ace_CursorInvisibleUIA,
        Ace_CursorVirtualUIA,
    }
    [TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_Direction")]
    public enum Ace_Direction
    {
        Ace_Direction_Forward,
        Ace_Direction_Backward,
    }
    /// <summary>
    /// The values are implicit and sequential: Error is 0, Heading is 7, Heading1 through Heading6
    /// are 8 to 13, Link is 14 and Text is 22. IAceCollections.GetElementCollection sends this
    /// integer across COM, so members may only be appended.
    /// </summary>
    [TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_ElementTypeID")]
    public enum Ace_ElementTypeID
    {
        Ace_Element_Error,
        Ace_Element_Button,
        Ace_Element_Checkbox,
        Ace_Element_Combobox,
        Ace_Element_Edit,
        Ace_Element_FormControls,
        Ace_Element_Image,
        Ace_Element_Heading,
        Ace_Element_Heading1,
        Ace_Element_Heading2,
        Ace_Element_Heading3,
        Ace_Element_Heading4,
        Ace_Element_Heading5,
        Ace_Element_Heading6,
        Ace_Element_Link,
        Ace_Element_List,
        Ace_Element_Listbox,
        Ace_Element_ListItem,
        Ace_Element_RadioButton,
        Ace_Element_Region,
        Ace_Element_TabItem,
        Ace_Element_Table,
        Ace_Element_Text,
    }
    /// <summary>
    /// Nothing in this file takes or returns this enum. Its implicit values run from 0 for
    /// Ace_MoveFailed to 2 for Ace_MovedCursor.
    /// </summary>
    [TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_MoveResult")]
    public enum Ace_MoveResult
    {
        Ace_MoveFailed,
        Ace_MovedFocus,
        Ace_MovedCursor,
    }
    [TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_Providers")]
    public enum Ace_Providers
    {
        Ace_ProviderNone,
        Ace_ProviderEdge,
        Ace_ProviderEdgeEdit,
        Ace_ProviderGenericUIA,
        Ace_ProviderKindle,
    }
    [TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_RestrictionTypes")]
    public enum Ace_RestrictionTypes
    {
        Ace_RestrictionUnknown,
        Ace_RestrictionAppElement,
        Ace_RestrictionContainerElement,
        Ace_RestrictionElement,
    }
    /// <summary>
    /// InterfaceIsIUnknown means calls go through vtable slots in declaration order. Click and
    /// RightClick must therefore stay in this order.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("2BE5FD8B-CB29-4FEF-8005-9B190DE4CB30")]
    [TypeIdentifier]
    public interface IAceActions
    {
        /// <summary>
        /// InternalCall with ComImport leaves the body to the runtime, which forwards the call to
        /// the COM object. A failing HRESULT is raised as a managed exception rather than returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Click();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void RightClick();
    }
    /// <summary>
    /// The getters and setters occupy vtable slots in declaration order. BrowseCursor,
    /// CaretPosition and ProviderID are read-only, while CursorType and CursorRestriction are
    /// write-only, so no current value can be read back through this interface.
    /// </summary>
    [ComImport]
    [Guid("59260353-1D49-4B51-BC8F-F622A22DA767")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IAceArea
    {
        /// <summary>
        /// The DispIds rise by one per property in declaration order.
        /// </summary>
        [DispId(1610678272)]
        IAceCursor BrowseCursor { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1610678273)]
        IAcePosition CaretPosition { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(1610678274)]
        Ace_Providers ProviderID { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// A write-only setter takes a single slot. Adding a getter here would insert a slot and
        /// shift CursorRestriction.
        /// </summary>
        [DispId(1610678275)]
        Ace_CursorTypes CursorType { [MethodImpl(MethodImplOptions.InternalCall)] set;  }

        [DispId(1610678276)]
        Ace_RestrictionTypes CursorRestriction { [MethodImpl(MethodImplOptions.InternalCall)] set; }
    }
    [ComImport]
    [Guid("D0804ABE-7C1A-4701-B991-770E554AA7C9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IAceCollection
    {
        /// <summary>
        /// The marshaller converts the returned SAFEARRAY of unsigned bytes into a new managed byte
        /// array. This file does not define the layout of those bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetData();

        /// <summary>
        /// Both this call and Activate identify an element by an int index into the collection. The
        /// result marshals to a managed bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveTo([In] int index);

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool Activate([In] int index);
    }
    [ComImport]
    [Guid("F764876B-8B26-4EFB-8AC7-E912CC8715FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IAceCollections
    {
        /// <summary>
        /// The enum is passed by value, and the returned interface pointer is wrapped in a
        /// runtime-callable wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAceCollection GetElementCollection([In] Ace_ElementTypeID elementID);
    }
    /// <summary>
    /// COM interface inheritance is not carried into the vtable by C# inheritance alone. The eleven
    /// IAcePosition members are therefore redeclared first, in the same order, so that the movement
    /// methods land in the slots after them.
    /// </summary>
    [ComImport]
    [Guid("9F49D411-7D2A-4346-851D-1438E0C6EDF6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IAceCursor : IAcePosition
    {
        /// <summary>
        /// These redeclarations hide the IAcePosition members of the same name. Their order has to
        /// mirror IAcePosition exactly, from GetCharacter through CreateSecondaryCursor.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetCharacter();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetWord();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetCurrentElement();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetSentence();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetParagraph();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetFromBeginningOfLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetToEndOfLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetTextProperties();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsWithinFocusElementRange();

        /// <summary>
        /// The returned cursor is a separate COM object, so moving it leaves this cursor where it
        /// was.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAceCursor CreateSecondaryCursor();

        /// <summary>
        /// Each Move method reports success as a bool. The paired Next and Prior methods sit in
        /// adjacent slots, and swapping any two would call the wrong native method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToNextCharacter();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToPriorCharacter();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToNextWord();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToPriorWord();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToNextLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToPriorLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToBeginningOfLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToEndOfLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToNextSentence();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToPriorSentence();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToNextParagraph();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToPriorParagraph();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToNextPage();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToPriorPage();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToNextElement();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToPriorElement();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToBeginningOfDocument();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToEndOfDocument();

        /// <summary>
        /// The point is passed by reference, so the native side receives a pointer. The In
        /// attribute means changes made by the callee are not copied back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool MoveToPoint([In] ref tagPOINT pt);
    }
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    [Guid("C938D6EA-EA05-4748-9D0F-FF85393BCA8F")]
    public interface IAceFind
    {
        /// <summary>
        /// The search text is marshaled as a BSTR, and the direction is passed as its enum integer,
        /// 0 for forward and 1 for backward. The bool result is returned to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool FindText([In][MarshalAs(UnmanagedType.BStr)] string searchText, [In] Ace_Direction direction, [In] bool caceSensitive);
    }
    /// <summary>
    /// This is the base read-only set shared with IAceCursor. Any slot added here must be added at
    /// the same position in IAceCursor's redeclared list.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("5163B3A1-85E5-4B51-B6EE-7FE80AA7FE0A")]
    [TypeIdentifier]
    public interface IAcePosition
    {
        /// <summary>
        /// Each getter returns a byte SAFEARRAY for one text unit at the position, marshaled the
        /// same way as IAceCursor's getters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetCharacter();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetWord();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetCurrentElement();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetSentence();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetParagraph();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetFromBeginningOfLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetToEndOfLine();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetTextProperties();

        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsWithinFocusElementRange();

        /// <summary>
        /// A position can spawn a cursor. This is how reading can move onward from a fixed point
        /// such as IAceArea.CaretPosition.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IAceCursor CreateSecondaryCursor();
    }
}
