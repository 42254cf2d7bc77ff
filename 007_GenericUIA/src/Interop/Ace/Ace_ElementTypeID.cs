/*
 * Element categories passed to IAceCollections.GetElementCollection to choose which kind of
 * element a returned collection covers.
 */
using System.Runtime.InteropServices;

namespace Interop.Ace
{
	[TypeIdentifier("7604359E-B3FC-42DD-B8FB-4F23CFA201EA", "Interop.Ace.Ace_ElementTypeID")]
	public enum Ace_ElementTypeID
	{
		/// <summary>
		/// The first member has value zero, so a defaulted ID reads as the error kind.
		/// </summary>
		Ace_Element_Error,
		Ace_Element_Button,
		Ace_Element_Checkbox,
		Ace_Element_Combobox,
		Ace_Element_Edit,
		Ace_Element_FormControls,
		Ace_Element_Image,
		Ace_Element_Heading,
		/// <summary>
		/// Heading1 through Heading6 follow the generic Heading member as consecutive values.
		/// </summary>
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
}
