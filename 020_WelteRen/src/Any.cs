/*
 * Wraps one object from a fixed set of interface element types in a single variant value that can
 * be passed wherever any of them is accepted. Each type has an implicit conversion into the
 * wrapper and another back out, so callers can assign either way without writing a cast. The
 * conversion back out casts the stored dynamic value and fails at run time when the wrapper holds
 * a different type. The Is methods let callers check what is held before converting back, and
 * ToString forwards to the held object. All state is one private field, and only the private
 * constructor sets it.
 */
using System.Collections.Generic;

namespace WelteRen
{
    /// <summary>
    /// After construction no member reassigns the stored field, so an Any keeps the same object for
    /// its whole lifetime and can be shared freely.
    /// </summary>
    public class Any
    {

	/// <summary>
	/// Private, so an Any can only come from one of the implicit conversions below. Value therefore
	/// holds an instance of a listed type or a subtype of one, or null if a null reference was
	/// converted in.
	/// </summary>
	private Any(dynamic d)
	{
	    Value = d;
	}

	/// <summary>
	/// Every conversion into Any has this shape: it wraps the argument as is, with no copying or
	/// checking. Because the conversion is implicit, code can pass a Button or a Cell straight to a
	/// parameter of type Any.
	/// </summary>
	public static implicit operator Any(Annotation value)
	{
	    return new Any(value);
	}

	/// <summary>
	/// Every conversion out of Any casts the dynamic field, so the type is checked only when the
	/// code runs. For example, an Any built from a Button and assigned to an Annotation variable
	/// compiles but throws. Converting a null Any reference also throws, because value.Value is
	/// read before any cast.
	/// </summary>
	public static implicit operator Annotation(Any value)
	{
	    return (Annotation) value.Value;
	}

	public static implicit operator Any(Button value)
	{
	    return new Any(value);
	}

	public static implicit operator Button(Any value)
	{
	    return (Button) value.Value;
	}

	public static implicit operator Any(Cell value)
	{
	    return new Any(value);
	}

	public static implicit operator Cell(Any value)
	{
	    return (Cell) value.Value;
	}

	public static implicit operator Any(Checkbox value)
	{
	    return new Any(value);
	}

	public static implicit operator Checkbox(Any value)
	{
	    return (Checkbox) value.Value;
	}

	public static implicit operator Any(ComboBox value)
	{
	    return new Any(value);
	}

	public static implicit operator ComboBox(Any value)
	{
	    return (ComboBox) value.Value;
	}

	public static implicit operator Any(Caret value)
	{
	    return new Any(value);
	}

	public static implicit operator Caret(Any value)
	{
	    return (Caret) value.Value;
	}

	public static implicit operator Any(Edit value)
	{
	    return new Any(value);
	}

	public static implicit operator Edit(Any value)
	{
	    return (Edit) value.Value;
	}

	public static implicit operator Any(Equation value)
	{
	    return new Any(value);
	}

	public static implicit operator Equation(Any value)
	{
	    return (Equation) value.Value;
	}

	public static implicit operator Any(Grid value)
	{
	    return new Any(value);
	}

	public static implicit operator Grid(Any value)
	{
	    return (Grid) value.Value;
	}

	public static implicit operator Any(Image value)
	{
	    return new Any(value);
	}

	public static implicit operator Image(Any value)
	{
	    return (Image) value.Value;
	}

	public static implicit operator Any(Link value)
	{
	    return new Any(value);
	}

	public static implicit operator Link(Any value)
	{
	    return (Link) value.Value;
	}

	public static implicit operator Any(List value)
	{
	    return new Any(value);
	}

	public static implicit operator List(Any value)
	{
	    return (List) value.Value;
	}

	public static implicit operator Any(Listbox value)
	{
	    return new Any(value);
	}

	public static implicit operator Listbox(Any value)
	{
	    return (Listbox) value.Value;
	}

	public static implicit operator Any(ListItem value)
	{
	    return new Any(value);
	}

	public static implicit operator ListItem(Any value)
	{
	    return (ListItem) value.Value;
	}

	public static implicit operator Any(Menu value)
	{
	    return new Any(value);
	}

	public static implicit operator Menu(Any value)
	{
	    return (Menu) value.Value;
	}

	public static implicit operator Any(MenuItem value)
	{
	    return new Any(value);
	}

	public static implicit operator MenuItem(Any value)
	{
	    return (MenuItem) value.Value;
	}

	public static implicit operator Any(ProgressBar value)
	{
	    return new Any(value);
	}

	public static implicit operator ProgressBar(Any value)
	{
	    return (ProgressBar) value.Value;
	}

	public static implicit operator Any(RadioButton value)
	{
	    return new Any(value);
	}

	public static implicit operator RadioButton(Any value)
	{
	    return (RadioButton) value.Value;
	}

	public static implicit operator Any(Region value)
	{
	    return new Any(value);
	}

	public static implicit operator Region(Any value)
	{
	    return (Region) value.Value;
	}

	public static implicit operator Any(SelectionEnd value)
	{
	    return new Any(value);
	}

	public static implicit operator SelectionEnd(Any value)
	{
	    return (SelectionEnd) value.Value;
	}

	public static implicit operator Any(SelectionStart value)
	{
	    return new Any(value);
	}

	public static implicit operator SelectionStart(Any value)
	{
	    return (SelectionStart) value.Value;
	}

	public static implicit operator Any(Slider value)
	{
	    return new Any(value);
	}

	public static implicit operator Slider(Any value)
	{
	    return (Slider) value.Value;
	}

	public static implicit operator Any(Spinner value)
	{
	    return new Any(value);
	}

	public static implicit operator Spinner(Any value)
	{
	    return (Spinner) value.Value;
	}

	public static implicit operator Any(Style value)
	{
	    return new Any(value);
	}

	public static implicit operator Style(Any value)
	{
	    return (Style) value.Value;
	}

	public static implicit operator Any(TabList value)
	{
	    return new Any(value);
	}

	public static implicit operator TabList(Any value)
	{
	    return (TabList) value.Value;
	}

	public static implicit operator Any(Tab value)
	{
	    return new Any(value);
	}

	public static implicit operator Tab(Any value)
	{
	    return (Tab) value.Value;
	}

	public static implicit operator Any(Text value)
	{
	    return new Any(value);
	}

	public static implicit operator Text(Any value)
	{
	    return (Text) value.Value;
	}

	public static implicit operator Any(Toolbar value)
	{
	    return new Any(value);
	}

	public static implicit operator Toolbar(Any value)
	{
	    return (Toolbar) value.Value;
	}

	public static implicit operator Any(Tree value)
	{
	    return new Any(value);
	}

	public static implicit operator Tree(Any value)
	{
	    return (Tree) value.Value;
	}

	public static implicit operator Any(TreeItem value)
	{
	    return new Any(value);
	}

	public static implicit operator TreeItem(Any value)
	{
	    return (TreeItem) value.Value;
	}

	/// <summary>
	/// Each Is check tests the runtime type of the held object. It is also true for types derived
	/// from the named one, and false when Value is null. Calling the matching Is method first lets
	/// a caller convert back without the cast throwing.
	/// </summary>
	public bool IsAnnotation() { return Value is Annotation; }

	public bool IsButton() { return Value is Button; }

	public bool IsCell() { return Value is Cell; }

	public bool IsCheckbox() { return Value is Checkbox; }

	public bool IsComboBox() { return Value is ComboBox; }

	public bool IsCaret() { return Value is Caret; }

	public bool IsEdit() { return Value is Edit; }

	public bool IsEquation() { return Value is Equation; }

	public bool IsGrid() { return Value is Grid; }

	public bool IsImage() { return Value is Image; }

	public bool IsLink() { return Value is Link; }

	public bool IsList() { return Value is List; }

	public bool IsListbox() { return Value is Listbox; }

	public bool IsListItem() { return Value is ListItem; }

	public bool IsMenu() { return Value is Menu; }

	public bool IsMenuItem() { return Value is MenuItem; }

	public bool IsProgressBar() { return Value is ProgressBar; }

	public bool IsRadioButton() { return Value is RadioButton; }

	public bool IsRegion() { return Value is Region; }

	public bool IsSelectionEnd() { return Value is SelectionEnd; }

	public bool IsSelectionStart() { return Value is SelectionStart; }

	public bool IsSlider() { return Value is Slider; }

	public bool IsSpinner() { return Value is Spinner; }

	public bool IsStyle() { return Value is Style; }

	public bool IsTabList() { return Value is TabList; }

	public bool IsTab() { return Value is Tab; }

	public bool IsText() { return Value is Text; }

	public bool IsToolbar() { return Value is Toolbar; }

	public bool IsTree() { return Value is Tree; }

	public bool IsTreeItem() { return Value is TreeItem; }

	/// <summary>
	/// Returns the held object's own text, so the result depends on that type's ToString. A
	/// non-null Value is required.
	/// </summary>
	public override string ToString() { return Value.ToString(); }

	/// <summary>
	/// Declared dynamic so that one field can hold any of the listed types, with each cast back
	/// resolved at run time rather than at compile time.
	/// </summary>
	private dynamic Value;

    }
}
