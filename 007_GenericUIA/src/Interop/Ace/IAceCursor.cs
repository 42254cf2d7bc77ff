/*
 * COM cursor interface that extends IAcePosition with text reads and stepwise movement. Its
 * getters return text at several granularities, from a character up to a paragraph, and also
 * return element text, partial lines and text properties. All of these come back as raw byte
 * arrays. Its movers step by the same units, and also by page and by document end or point, and
 * each returns a bool. A cursor can also create a secondary cursor and report whether it lies
 * within the focused element's range.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.Ace
{

	[Guid("9F49D411-7D2A-4346-851D-1438E0C6EDF6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
	[ComImport]
	public interface IAceCursor : IAcePosition
	{

		/// <summary>
		/// Each text getter returns a byte array marshaled from a COM SAFEARRAY of unsigned bytes.
		/// This interface does not say how those bytes are encoded.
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

		/// <summary>
		/// Returns formatting information in the same raw byte form as the text getters, not as a
		/// structured type.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
		byte[] GetTextProperties();

		[MethodImpl(MethodImplOptions.InternalCall)]
		bool IsWithinFocusElementRange();

		/// <summary>
		/// Returns another IAceCursor, marshaled as a COM interface pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IAceCursor CreateSecondaryCursor();

		/// <summary>
		/// Every move returns its bool as the COM return value. These signatures are not marked
		/// PreserveSig, so a failing HRESULT surfaces as an exception rather than as false.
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
		/// Takes the target point by reference in the tagPOINT layout expected by COM, and returns
		/// a bool like the other moves.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool MoveToPoint([In] ref tagPOINT pt);
	}
}
