/*
 * Converts the model objects (controls, text, annotations and the recursive Content tree) to
 * FlatBuffers byte arrays and back. For each type, a public CreateFlatBuffer makes its own
 * builder, and a private overload writes that type's table into a builder shared with any nested
 * tables. A public CreateX(byte[]) locates the root table, and a private CreateX copies its fields
 * into a new model object. Content holds a union field, so encoding picks the table and type tag
 * through chains of Is checks, and decoding turns the stored tag back into a typed read through a
 * dynamic getter. The public entry points turn any exception into a null result.
 */
using System;
using System.Collections.Generic;
using Google.FlatBuffers;
using WelteRen.FlatBuffer;

namespace WelteRen
{
    /// <summary>
    /// Stateless static converter: nothing is shared between calls except the builder passed by ref
    /// within one serialization. Nested objects such as control properties, set properties, text
    /// properties and child Content are written into that same builder before their parent's table
    /// is started.
    /// </summary>
    public static class FatBuffers
    {
        /// <summary>
        /// A convenience method to create a FlatBuffer offset
        /// given an Any. Normally, one would use the specific
        /// CreateXXX methods because they're explicit about what information
        /// they're returning. However, sometimes the caller doesn't know the type
        /// of Any they have, so this method will figure that out and call the
        /// appropriate method. This adds a performance hit if one already knows
        /// the type of Any they'd like to create data for.
        /// </summary>
        private static int CreateFlatBuffer(ref FlatBufferBuilder fbb, Any o)
        {
            // Content calls this only after checking its Data for null, so reaching here with null
            // is a caller error; the public wrappers turn the exception into a null byte array.
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // The first Is check that passes decides the table type, so the branch order matters
            // if an object could satisfy more than one check. Each branch writes the typed table
            // and unwraps Offset<T>.Value to a plain int, because a union slot stores an untyped
            // offset. For example, an Any whose IsButton is true is cast to Button, written by the
            // Button overload, and its offset is returned as an int.
            if (o.IsAnnotation())
            {
                return CreateFlatBuffer(ref fbb, (Annotation)o).Value;
            }
            else if (o.IsButton())
            {
                return CreateFlatBuffer(ref fbb, (Button)o).Value;
            }
            else if (o.IsCell())
            {
                return CreateFlatBuffer(ref fbb, (Cell)o).Value;
            }
            else if (o.IsCheckbox())
            {
                return CreateFlatBuffer(ref fbb, (Checkbox)o).Value;
            }
            else if (o.IsComboBox())
            {
                return CreateFlatBuffer(ref fbb, (ComboBox)o).Value;
            }
            else if (o.IsCaret())
            {
                return CreateFlatBuffer(ref fbb, (Caret)o).Value;
            }
            else if (o.IsEdit())
            {
                return CreateFlatBuffer(ref fbb, (Edit)o).Value;
            }
            else if (o.IsEquation())
            {
                return CreateFlatBuffer(ref fbb, (Equation)o).Value;
            }
            else if (o.IsGrid())
            {
                return CreateFlatBuffer(ref fbb, (Grid)o).Value;
            }
            else if (o.IsImage())
            {
                return CreateFlatBuffer(ref fbb, (Image)o).Value;
            }
            else if (o.IsLink())
            {
                return CreateFlatBuffer(ref fbb, (Link)o).Value;
            }
            else if (o.IsList())
            {
                return CreateFlatBuffer(ref fbb, (List)o).Value;
            }
            else if (o.IsListbox())
            {
                return CreateFlatBuffer(ref fbb, (Listbox)o).Value;
            }
            else if (o.IsListItem())
            {
                return CreateFlatBuffer(ref fbb, (ListItem)o).Value;
            }
            else if (o.IsMenu())
            {
                return CreateFlatBuffer(ref fbb, (Menu)o).Value;
            }
            else if (o.IsMenuItem())
            {
                return CreateFlatBuffer(ref fbb, (MenuItem)o).Value;
            }
            else if (o.IsProgressBar())
            {
                return CreateFlatBuffer(ref fbb, (ProgressBar)o).Value;
            }
            else if (o.IsRadioButton())
            {
                return CreateFlatBuffer(ref fbb, (RadioButton)o).Value;
            }
            else if (o.IsRegion())
            {
                return CreateFlatBuffer(ref fbb, (Region)o).Value;
            }
            else if (o.IsSelectionEnd())
            {
                return CreateFlatBuffer(ref fbb, (SelectionEnd)o).Value;
            }
            else if (o.IsSelectionStart())
            {
                return CreateFlatBuffer(ref fbb, (SelectionStart)o).Value;
            }
            else if (o.IsSlider())
            {
                return CreateFlatBuffer(ref fbb, (Slider)o).Value;
            }
            else if (o.IsSpinner())
            {
                return CreateFlatBuffer(ref fbb, (Spinner)o).Value;
            }
            else if (o.IsStyle())
            {
                return CreateFlatBuffer(ref fbb, (Style)o).Value;
            }
            else if (o.IsTabList())
            {
                return CreateFlatBuffer(ref fbb, (TabList)o).Value;
            }
            else if (o.IsTab())
            {
                return CreateFlatBuffer(ref fbb, (Tab)o).Value;
            }
            else if (o.IsText())
            {
                return CreateFlatBuffer(ref fbb, (Text)o).Value;
            }
            else if (o.IsToolbar())
            {
                return CreateFlatBuffer(ref fbb, (Toolbar)o).Value;
            }
            else if (o.IsTree())
            {
                return CreateFlatBuffer(ref fbb, (Tree)o).Value;
            }
            else if (o.IsTreeItem())
            {
                return CreateFlatBuffer(ref fbb, (TreeItem)o).Value;
            }
            else
            {
                // Reached when no Is check matched. The message reports that the object has no
                // usable type, and the enclosing public CreateFlatBuffer returns null.
                throw new Exception("CreateFlatBuffer expected Any to have a type set");
            }
        }

        /// <summary>
        /// Based on an, Any, return the FlatBuffers equivalent type.
        /// </summary>
        private static WelteRen.FlatBuffer.Any GetFlatBuffersType(Any o)
        {
            // Unlike the serializing dispatcher this does not throw on null. It returns NONE
            // because Content calls it whether or not Data is set, and only writes the tag when
            // Data is non-null.
            if (o == null)
            {
                return WelteRen.FlatBuffer.Any.NONE;
            }

            // The checks run in exactly the same order as in CreateFlatBuffer(ref, Any), so the
            // tag written to the union always names the table that was actually written. If one
            // chain is reordered or extended, the other must change the same way or tag and table
            // can disagree.
            if (o.IsAnnotation())
            {
                return WelteRen.FlatBuffer.Any.Annotation;
            }
            else if (o.IsButton())
            {
                return WelteRen.FlatBuffer.Any.Button;
            }
            else if (o.IsCell())
            {
                return WelteRen.FlatBuffer.Any.Cell;
            }
            else if (o.IsCheckbox())
            {
                return WelteRen.FlatBuffer.Any.Checkbox;
            }
            else if (o.IsComboBox())
            {
                return WelteRen.FlatBuffer.Any.ComboBox;
            }
            else if (o.IsCaret())
            {
                return WelteRen.FlatBuffer.Any.Caret;
            }
            else if (o.IsEdit())
            {
                return WelteRen.FlatBuffer.Any.Edit;
            }
            else if (o.IsEquation())
            {
                return WelteRen.FlatBuffer.Any.Equation;
            }
            else if (o.IsGrid())
            {
                return WelteRen.FlatBuffer.Any.Grid;
            }
            else if (o.IsImage())
            {
                return WelteRen.FlatBuffer.Any.Image;
            }
            else if (o.IsLink())
            {
                return WelteRen.FlatBuffer.Any.Link;
            }
            else if (o.IsList())
            {
                return WelteRen.FlatBuffer.Any.List;
            }
            else if (o.IsListbox())
            {
                return WelteRen.FlatBuffer.Any.Listbox;
            }
            else if (o.IsListItem())
            {
                return WelteRen.FlatBuffer.Any.ListItem;
            }
            else if (o.IsMenu())
            {
                return WelteRen.FlatBuffer.Any.Menu;
            }
            else if (o.IsMenuItem())
            {
                return WelteRen.FlatBuffer.Any.MenuItem;
            }
            else if (o.IsProgressBar())
            {
                return WelteRen.FlatBuffer.Any.ProgressBar;
            }
            else if (o.IsRadioButton())
            {
                return WelteRen.FlatBuffer.Any.RadioButton;
            }
            else if (o.IsRegion())
            {
                return WelteRen.FlatBuffer.Any.Region;
            }
            else if (o.IsSelectionEnd())
            {
                return WelteRen.FlatBuffer.Any.SelectionEnd;
            }
            else if (o.IsSelectionStart())
            {
                return WelteRen.FlatBuffer.Any.SelectionStart;
            }
            else if (o.IsSlider())
            {
                return WelteRen.FlatBuffer.Any.Slider;
            }
            else if (o.IsSpinner())
            {
                return WelteRen.FlatBuffer.Any.Spinner;
            }
            else if (o.IsStyle())
            {
                return WelteRen.FlatBuffer.Any.Style;
            }
            else if (o.IsTabList())
            {
                return WelteRen.FlatBuffer.Any.TabList;
            }
            else if (o.IsTab())
            {
                return WelteRen.FlatBuffer.Any.Tab;
            }
            else if (o.IsText())
            {
                return WelteRen.FlatBuffer.Any.Text;
            }
            else if (o.IsToolbar())
            {
                return WelteRen.FlatBuffer.Any.Toolbar;
            }
            else if (o.IsTree())
            {
                return WelteRen.FlatBuffer.Any.Tree;
            }
            else if (o.IsTreeItem())
            {
                return WelteRen.FlatBuffer.Any.TreeItem;
            }
            else
            {
                // An Any with no recognised type cannot be given a tag. The exception propagates
                // out of Content serialization and the public wrapper returns null.
                throw new Exception("GetFlatBuffersType expected Any to have a type set");
            }
        }

        /// <summary>
        /// Function to create an Any type given a FlatBuffers type value.
        /// </summary>
        /// <param name="g">A lambda which'll return the associated data for the type passed in.</param>
        /// <param name="type">The enumeration type of the object in question.</param>
        private static Any CreateAny(FatBuffers.AnyTypeGetter g, WelteRen.FlatBuffer.Any type)
        {
            // Each branch passes a default value of the generated struct only to carry its type.
            // The getter g reads the union table as that type and returns it as a dynamic value.
            // The runtime type of that value then selects the matching private CreateX overload,
            // which copies the fields into a model object.
            if (type == WelteRen.FlatBuffer.Any.Annotation)
            {
                    // Example: a stored tag of Annotation makes g read the union as
                    // WelteRen.FlatBuffer.Annotation, and the private CreateAnnotation converts it
                    // into a model Annotation.
                    return CreateAnnotation(g(default(WelteRen.FlatBuffer.Annotation)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Button)
            {
                    return CreateButton(g(default(WelteRen.FlatBuffer.Button)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Cell)
            {
                    return CreateCell(g(default(WelteRen.FlatBuffer.Cell)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Checkbox)
            {
                    return CreateCheckbox(g(default(WelteRen.FlatBuffer.Checkbox)));
            }
            else if (type == WelteRen.FlatBuffer.Any.ComboBox)
            {
                    return CreateComboBox(g(default(WelteRen.FlatBuffer.ComboBox)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Caret)
            {
                    return CreateCaret(g(default(WelteRen.FlatBuffer.Caret)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Edit)
            {
                    return CreateEdit(g(default(WelteRen.FlatBuffer.Edit)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Equation)
            {
                    return CreateEquation(g(default(WelteRen.FlatBuffer.Equation)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Grid)
            {
                    return CreateGrid(g(default(WelteRen.FlatBuffer.Grid)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Image)
            {
                    return CreateImage(g(default(WelteRen.FlatBuffer.Image)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Link)
            {
                    return CreateLink(g(default(WelteRen.FlatBuffer.Link)));
            }
            else if (type == WelteRen.FlatBuffer.Any.List)
            {
                    return CreateList(g(default(WelteRen.FlatBuffer.List)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Listbox)
            {
                    return CreateListbox(g(default(WelteRen.FlatBuffer.Listbox)));
            }
            else if (type == WelteRen.FlatBuffer.Any.ListItem)
            {
                    return CreateListItem(g(default(WelteRen.FlatBuffer.ListItem)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Menu)
            {
                    return CreateMenu(g(default(WelteRen.FlatBuffer.Menu)));
            }
            else if (type == WelteRen.FlatBuffer.Any.MenuItem)
            {
                    return CreateMenuItem(g(default(WelteRen.FlatBuffer.MenuItem)));
            }
            else if (type == WelteRen.FlatBuffer.Any.ProgressBar)
            {
                    return CreateProgressBar(g(default(WelteRen.FlatBuffer.ProgressBar)));
            }
            else if (type == WelteRen.FlatBuffer.Any.RadioButton)
            {
                    return CreateRadioButton(g(default(WelteRen.FlatBuffer.RadioButton)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Region)
            {
                    return CreateRegion(g(default(WelteRen.FlatBuffer.Region)));
            }
            else if (type == WelteRen.FlatBuffer.Any.SelectionEnd)
            {
                    return CreateSelectionEnd(g(default(WelteRen.FlatBuffer.SelectionEnd)));
            }
            else if (type == WelteRen.FlatBuffer.Any.SelectionStart)
            {
                    return CreateSelectionStart(g(default(WelteRen.FlatBuffer.SelectionStart)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Slider)
            {
                    return CreateSlider(g(default(WelteRen.FlatBuffer.Slider)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Spinner)
            {
                    return CreateSpinner(g(default(WelteRen.FlatBuffer.Spinner)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Style)
            {
                    return CreateStyle(g(default(WelteRen.FlatBuffer.Style)));
            }
            else if (type == WelteRen.FlatBuffer.Any.TabList)
            {
                    return CreateTabList(g(default(WelteRen.FlatBuffer.TabList)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Tab)
            {
                    return CreateTab(g(default(WelteRen.FlatBuffer.Tab)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Text)
            {
                    return CreateText(g(default(WelteRen.FlatBuffer.Text)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Toolbar)
            {
                    return CreateToolbar(g(default(WelteRen.FlatBuffer.Toolbar)));
            }
            else if (type == WelteRen.FlatBuffer.Any.Tree)
            {
                    return CreateTree(g(default(WelteRen.FlatBuffer.Tree)));
            }
            else if (type == WelteRen.FlatBuffer.Any.TreeItem)
            {
                    return CreateTreeItem(g(default(WelteRen.FlatBuffer.TreeItem)));
            }

            // A NONE tag, or any tag that is not in the chain above, gives null, so the decoded
            // Content keeps a null Data.
            return null;
        }

        /// <summary>
        /// Serializes a standalone Annotation. The builder starts at 1024 bytes and grows as
        /// needed. Finish records the root table offset, and SizedByteArray returns only the bytes
        /// that were actually used. Any exception, including the one thrown for a null argument,
        /// becomes a null return.
        /// </summary>
        public static byte[] CreateFlatBuffer(Annotation o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                // Finish must follow the table's End call. Without it the buffer has no root
                // offset, and GetRootAsAnnotation would read nonsense from the start of the array.
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Annotation> CreateFlatBuffer(ref FlatBufferBuilder fbb, Annotation o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Strings must be created before StartAnnotation because a FlatBuffers builder cannot
            // create another object while a table is open. When Highlight is null, no string is
            // written and the default offset is never used.
            var highlight = o.Highlight == null ? default(StringOffset) : fbb.CreateString(o.Highlight);
            WelteRen.FlatBuffer.Annotation.StartAnnotation(fbb);
            // The field is added only when there is a string. An absent string field reads back as
            // null, so a null Highlight survives the round trip.
            if (o.Highlight != null)
            {
                WelteRen.FlatBuffer.Annotation.AddHighlight(fbb, highlight);
            }
            // The boolean is always passed. If the builder leaves out a default-valued scalar, the
            // reader returns that same default, so false still decodes as false.
            WelteRen.FlatBuffer.Annotation.AddIsAnnotated(fbb, o.IsAnnotated);
            return WelteRen.FlatBuffer.Annotation.EndAnnotation(fbb);
        }

        /// <summary>
        /// Decodes a buffer written by CreateFlatBuffer(Annotation). Any exception raised while
        /// wrapping the array, locating the root or reading fields is caught, and null is returned.
        /// </summary>
        public static Annotation? CreateAnnotation(byte[] bytes)
        {
            try
            {
                // Generated accessors read fields lazily. The field reads in the private
                // CreateAnnotation therefore happen inside this try, which is what lets a
                // malformed buffer fail into null here.
                return CreateAnnotation(WelteRen.FlatBuffer.Annotation.GetRootAsAnnotation(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Annotation? CreateAnnotation(WelteRen.FlatBuffer.Annotation? o)
        {
            // The nullable parameter lets the same method take optional nested or union tables. No
            // table means no model object.
            if (!o.HasValue)
            {
                return null;
            }
            // Copies every field into a new object, so the result does not depend on the byte
            // array after this returns.
            var retVal = new Annotation {
                Highlight = o.Value.Highlight,
                IsAnnotated = o.Value.IsAnnotated
            };
            
            return retVal;
        }

        /// <summary>
        /// Same pattern as the Annotation wrapper: a fresh 1024-byte builder, one Button table as
        /// the root, and a null result on any exception.
        /// </summary>
        public static byte[] CreateFlatBuffer(Button o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Button> CreateFlatBuffer(ref FlatBufferBuilder fbb, Button o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Both the label string and the nested CommonControlProperties table are completed
            // before StartButton, because no object can be built while the Button table is open.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            // The nested properties recurse into the same builder. If their shortcutKeys list is
            // null, that recursion throws, the whole Button serialization fails, and the public
            // wrapper returns null.
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.Button.StartButton(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Button.AddLabel(fbb, label);
            }
            // The nested table is linked only when it was written. An unlinked field reads back as
            // absent, and CreateCommonControlProperties then turns it into null.
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Button.AddControlProperties(fbb, controlProperties);
            }
            // The three scalar fields are written unconditionally after the optional references,
            // in the order the generated Add methods expect no particular dependency on.
            WelteRen.FlatBuffer.Button.AddIsLabelFromAria(fbb, o.IsLabelFromAria);
            WelteRen.FlatBuffer.Button.AddIsLabelExplicitlyDefined(fbb, o.IsLabelExplicitlyDefined);
            WelteRen.FlatBuffer.Button.AddToggleState(fbb, o.ToggleState);
            return WelteRen.FlatBuffer.Button.EndButton(fbb);
        }

        /// <summary>
        /// Parses a Button root table. The nested control properties are copied by the private
        /// overload, so a failure while reading them also lands in this catch.
        /// </summary>
        public static Button? CreateButton(byte[] bytes)
        {
            try
            {
                return CreateButton(WelteRen.FlatBuffer.Button.GetRootAsButton(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Button? CreateButton(WelteRen.FlatBuffer.Button? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // ControlProperties may be absent from the buffer. The nested converter returns null
            // in that case, so the model property is left null rather than filled with defaults.
            var retVal = new Button {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                IsLabelFromAria = o.Value.IsLabelFromAria,
                IsLabelExplicitlyDefined = o.Value.IsLabelExplicitlyDefined,
                ToggleState = o.Value.ToggleState
            };
            return retVal;
        }

        /// <summary>
        /// A Caret table has no fields, but it is still finished as a root so that a decoder gets a
        /// valid buffer.
        /// </summary>
        public static byte[] CreateFlatBuffer(Caret o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Caret> CreateFlatBuffer(ref FlatBufferBuilder fbb, Caret o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // An empty table: start and end with nothing added. Its presence alone is what carries
            // the information.
            WelteRen.FlatBuffer.Caret.StartCaret(fbb);
            return WelteRen.FlatBuffer.Caret.EndCaret(fbb);
        }

        public static Caret? CreateCaret(byte[] bytes)
        {
            try
            {
                // Succeeds for any buffer with a readable root offset, because no fields are read
                // afterwards.
                return CreateCaret(WelteRen.FlatBuffer.Caret.GetRootAsCaret(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Caret? CreateCaret(WelteRen.FlatBuffer.Caret? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Only the existence of the table is carried over. There are no fields to copy.
            var retVal = new Caret {
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Cell on its own through a fresh builder. Exceptions become a null result.
        /// </summary>
        public static byte[] CreateFlatBuffer(Cell o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Cell> CreateFlatBuffer(ref FlatBufferBuilder fbb, Cell o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Both header strings are created before StartCell. Each one is independent, so either
            // may be null while the other is written.
            var rowHeaders = o.RowHeaders == null ? default(StringOffset) : fbb.CreateString(o.RowHeaders);
            var columnHeaders = o.ColumnHeaders == null ? default(StringOffset) : fbb.CreateString(o.ColumnHeaders);
            WelteRen.FlatBuffer.Cell.StartCell(fbb);
            if (o.RowHeaders != null)
            {
                WelteRen.FlatBuffer.Cell.AddRowHeaders(fbb, rowHeaders);
            }
            if (o.ColumnHeaders != null)
            {
                WelteRen.FlatBuffer.Cell.AddColumnHeaders(fbb, columnHeaders);
            }
            // Row, span, column and span are always written. Any that the builder leaves out as
            // defaults decode back to the same default values.
            WelteRen.FlatBuffer.Cell.AddRow(fbb, o.Row);
            WelteRen.FlatBuffer.Cell.AddRowSpan(fbb, o.RowSpan);
            WelteRen.FlatBuffer.Cell.AddColumn(fbb, o.Column);
            WelteRen.FlatBuffer.Cell.AddColumnSpan(fbb, o.ColumnSpan);
            return WelteRen.FlatBuffer.Cell.EndCell(fbb);
        }

        public static Cell? CreateCell(byte[] bytes)
        {
            try
            {
                // Parses a Cell root. Header strings that were never written decode as null.
                return CreateCell(WelteRen.FlatBuffer.Cell.GetRootAsCell(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Cell? CreateCell(WelteRen.FlatBuffer.Cell? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Copies the two optional strings and four scalars straight across; there are no
            // nested tables to convert.
            var retVal = new Cell {
                RowHeaders = o.Value.RowHeaders,
                ColumnHeaders = o.Value.ColumnHeaders,
                Row = o.Value.Row,
                RowSpan = o.Value.RowSpan,
                Column = o.Value.Column,
                ColumnSpan = o.Value.ColumnSpan
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Checkbox on its own; a null argument or any failure while nesting the
        /// control properties gives null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Checkbox o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Checkbox> CreateFlatBuffer(ref FlatBufferBuilder fbb, Checkbox o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // The label and the nested control properties must both be finished before
            // StartCheckbox opens the table.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.Checkbox.StartCheckbox(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Checkbox.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Checkbox.AddControlProperties(fbb, controlProperties);
            }
            // Type and State are scalar fields that are always written, after the optional
            // references.
            WelteRen.FlatBuffer.Checkbox.AddType(fbb, o.Type);
            WelteRen.FlatBuffer.Checkbox.AddState(fbb, o.State);
            return WelteRen.FlatBuffer.Checkbox.EndCheckbox(fbb);
        }

        public static Checkbox? CreateCheckbox(byte[] bytes)
        {
            try
            {
                // Parses a Checkbox root; failures while reading, including those in the nested
                // properties, return null.
                return CreateCheckbox(WelteRen.FlatBuffer.Checkbox.GetRootAsCheckbox(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Checkbox? CreateCheckbox(WelteRen.FlatBuffer.Checkbox? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // ControlProperties is rebuilt through the nested converter, which yields null when
            // the buffer had no such table.
            var retVal = new Checkbox {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                Type = o.Value.Type,
                State = o.Value.State
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a ComboBox on its own; exceptions become a null result.
        /// </summary>
        public static byte[] CreateFlatBuffer(ComboBox o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.ComboBox> CreateFlatBuffer(ref FlatBufferBuilder fbb, ComboBox o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Label and Value are created as separate strings before the table starts. Either can
            // be missing on its own.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var value = o.Value == null ? default(StringOffset) : fbb.CreateString(o.Value);
            // The nested control properties are the last object built before StartComboBox, so
            // every offset is ready when the Add calls run.
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.ComboBox.StartComboBox(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.ComboBox.AddLabel(fbb, label);
            }
            if (o.Value != null)
            {
                WelteRen.FlatBuffer.ComboBox.AddValue(fbb, value);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.ComboBox.AddControlProperties(fbb, controlProperties);
            }
            // ExpandCollapse and IsEditable are plain scalars that are always written.
            WelteRen.FlatBuffer.ComboBox.AddExpandCollapse(fbb, o.ExpandCollapse);
            WelteRen.FlatBuffer.ComboBox.AddIsEditable(fbb, o.IsEditable);
            return WelteRen.FlatBuffer.ComboBox.EndComboBox(fbb);
        }

        public static ComboBox? CreateComboBox(byte[] bytes)
        {
            try
            {
                // Parses a ComboBox root. Its two strings and nested properties are read lazily
                // inside this try.
                return CreateComboBox(WelteRen.FlatBuffer.ComboBox.GetRootAsComboBox(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static ComboBox? CreateComboBox(WelteRen.FlatBuffer.ComboBox? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Missing Label or Value strings stay null, and missing control properties stay null.
            var retVal = new ComboBox {
                Label = o.Value.Label,
                Value = o.Value.Value,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                ExpandCollapse = o.Value.ExpandCollapse,
                IsEditable = o.Value.IsEditable
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a CommonControlProperties as its own root table. This is the only path that
        /// produces it without an enclosing control.
        /// </summary>
        public static byte[] CreateFlatBuffer(CommonControlProperties o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Unlike most tables here, this one has no optional-reference check: the shortcut vector
        /// is always built and always added.
        /// </summary>
        private static Offset<WelteRen.FlatBuffer.CommonControlProperties> CreateFlatBuffer(ref FlatBufferBuilder fbb, CommonControlProperties o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }
            // The vector must be finished before StartCommonControlProperties. A null shortcutKeys
            // list makes the helper throw, so the list is effectively required.
            var VectorOffset_ = CreateCommonControlPropertiesShortcutKeysVector(ref fbb, o.shortcutKeys);
            WelteRen.FlatBuffer.CommonControlProperties.StartCommonControlProperties(fbb);
            WelteRen.FlatBuffer.CommonControlProperties.AddIsFocused(fbb, o.IsFocused);
            WelteRen.FlatBuffer.CommonControlProperties.AddIsDisabled(fbb, o.IsDisabled);
            // The vector is linked even when the list is empty. The reader then sees a zero-length
            // vector rather than an absent one.
            WelteRen.FlatBuffer.CommonControlProperties.AddShortcutKeys(fbb, VectorOffset_);
            return WelteRen.FlatBuffer.CommonControlProperties.EndCommonControlProperties(fbb);
        }

        /// <summary>
        /// Builds the shortcut key strings first, then a vector of their offsets. Example: a list
        /// of two keys gives two string objects followed by a two-element vector.
        /// </summary>
        private static VectorOffset CreateCommonControlPropertiesShortcutKeysVector(ref FlatBufferBuilder fbb, List<string /*NOT NULL*/>? list)
        {
            if (list == null)
            {
                throw new Exception("FatBuffers.CreateCommonControlPropertiesShortcutKeysVector expected 'list' not to be null");
            }
            // Each string offset is kept so that the vector can refer to them once they all exist.
            var shortcutKeys = new StringOffset[list.Count];
            for (var i = 0; i < list.Count; ++i)
            {
                shortcutKeys[i] = fbb.CreateString(list[i]!);
            }
            // The generated helper packs the collected offsets into a vector in the same index
            // order as the list.
            return WelteRen.FlatBuffer.CommonControlProperties.CreateShortcutKeysVector(fbb, shortcutKeys);
        }

        public static CommonControlProperties? CreateCommonControlProperties(byte[] bytes)
        {
            try
            {
                // Parses a CommonControlProperties root, including its shortcut vector, inside the
                // try.
                return CreateCommonControlProperties(WelteRen.FlatBuffer.CommonControlProperties.GetRootAsCommonControlProperties(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Also used by every control's decoder for its nested ControlProperties field, where an
        /// absent table arrives as an empty nullable and gives null.
        /// </summary>
        private static CommonControlProperties? CreateCommonControlProperties(WelteRen.FlatBuffer.CommonControlProperties? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // The scalars are set in the initializer. Shortcut keys are then appended to the
            // object's existing list instead of being assigned.
            var retVal = new CommonControlProperties {
                IsFocused = o.Value.IsFocused,
                IsDisabled = o.Value.IsDisabled
            };
            CreateCommonControlPropertiesShortcutKeysVector(ref retVal, o.Value);
            return retVal;
        }

        /// <summary>
        /// Walks the stored vector by index and appends each string to retVal.shortcutKeys, keeping
        /// the order. A zero-length vector leaves the list unchanged.
        /// </summary>
        private static void CreateCommonControlPropertiesShortcutKeysVector(ref CommonControlProperties retVal, WelteRen.FlatBuffer.CommonControlProperties o)
        {
            for (var j = 0; j < o.ShortcutKeysLength; ++j)
            {
                var v = o.ShortcutKeys(j);
                // The null-forgiving operator only tells the compiler the element is non-null; the
                // element is appended as read.
                retVal.shortcutKeys.Add(v!);
            }
        }

        /// <summary>
        /// Serializes a whole Content tree. Every child and every union payload goes into one
        /// builder, so the result is a single buffer with the given node as root.
        /// </summary>
        public static byte[] CreateFlatBuffer(Content o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Writes a Content node after everything it refers to: first the union payload, then the
        /// tag, then the children vector, and only then the node's own table.
        /// </summary>
        private static Offset<WelteRen.FlatBuffer.Content> CreateFlatBuffer(ref FlatBufferBuilder fbb, Content o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }
            // When Data is null, the int 0 stands in and is never added. Otherwise the dispatcher
            // writes whichever table the Is checks select.
            var data = o.Data == null ? 0 : CreateFlatBuffer(ref fbb, o.Data);
            // Called even for null Data, where it yields NONE. Its checks follow the same order as
            // the dispatcher, so the tag matches the table written on the previous step.
            var dataType = GetFlatBuffersType(o.Data);
            // Building children before StartContent means each child's whole subtree is finished
            // first. Example: a root with two leaf children writes leaf one (an empty vector, then
            // its table), then leaf two the same way, then the root's two-element vector, then the
            // root table.
            var children = CreateContentChildrenVector(ref fbb, o.Children);
            WelteRen.FlatBuffer.Content.StartContent(fbb);
            // A union needs both the tag and the offset. They are added together only when there
            // is data, so a Content without data has no union fields at all.
            if (o.Data != null)
            {
                WelteRen.FlatBuffer.Content.AddDataType(fbb, dataType);
                WelteRen.FlatBuffer.Content.AddData(fbb, data);
            }
            WelteRen.FlatBuffer.Content.AddID(fbb, o.ID);
            // The children vector is always linked, even when empty, so the reader always finds a
            // vector.
            WelteRen.FlatBuffer.Content.AddChildren(fbb, children);
            return WelteRen.FlatBuffer.Content.EndContent(fbb);
        }

        /// <summary>
        /// Requires a non-null list of non-null children. A null list throws, which aborts the
        /// whole tree and makes the public wrapper return null.
        /// </summary>
        private static VectorOffset CreateContentChildrenVector(ref FlatBufferBuilder fbb, List<Content /*NOT NULL*/>? list)
        {
            if (list == null)
            {
                throw new Exception("FatBuffers.CreateContentChildrenVector expected 'list' not to be null");
            }
            var children = new Offset<WelteRen.FlatBuffer.Content>[list.Count];
            for (var i = 0; i < list.Count; ++i)
            {
                // The recursion shares the builder by ref, so the child tables sit in the same
                // buffer as the parent that refers to them.
                children[i] = CreateFlatBuffer(ref fbb, list[i]!);
            }
            return WelteRen.FlatBuffer.Content.CreateChildrenVector(fbb, children);
        }

        public static Content? CreateContent(byte[] bytes)
        {
            try
            {
                // Parses the root Content and, recursively, its data and children. An exception at
                // any depth makes the whole result null.
                return CreateContent(WelteRen.FlatBuffer.Content.GetRootAsContent(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Builds a new Content in three steps: the union data through the type dispatch, then the
        /// scalar ID, then the recursive children.
        /// </summary>
        private static Content? CreateContent(WelteRen.FlatBuffer.Content? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Content();
            // Data goes through CreateAny. A NONE or unrecognised tag leaves it null, and the ID
            // and children are still read.
            CreateContentData(ref retVal, o);
            retVal.ID = o.Value.ID;
            CreateContentChildrenVector(ref retVal, o.Value);
            return retVal;
        }

        /// <summary>
        /// Builds a getter that reads this node's union as whatever struct type it is handed, and
        /// passes it with the stored DataType to CreateAny, which chooses the type.
        /// </summary>
        private static void CreateContentData(ref Content retVal, WelteRen.FlatBuffer.Content? o)
        {
            if (!o.HasValue)
            {
                return;
            }
            // The lambda captures o. Because d is dynamic, the call to GetContentData is bound at
            // run time, and T is inferred from the runtime type of the default value that
            // CreateAny passes.
            AnyTypeGetter g = (d) => GetContentData(o, d);
            retVal.Data = CreateAny(g, o.Value.DataType);
        }

        /// <summary>
        /// The unused argument exists only so that T can be inferred. It returns the union table
        /// read as T through the generated Data&lt;T&gt; accessor, or null when there is no
        /// Content.
        /// </summary>
        private static T? GetContentData<T>(this WelteRen.FlatBuffer.Content? o, T unused) where T: struct, IFlatbufferObject
        {
            if (!o.HasValue)
            {
                return null;
            }
            return o.Value.Data<T>();
        }

        /// <summary>
        /// Appends the decoded children in stored order. A child slot that yields no table is
        /// skipped, so the model list can be shorter than ChildrenLength.
        /// </summary>
        private static void CreateContentChildrenVector(ref Content retVal, WelteRen.FlatBuffer.Content o)
        {
            for (var j = 0; j < o.ChildrenLength; ++j)
            {
                // Recursion: each child is decoded with its own data and its own children before
                // the next sibling.
                var v = CreateContent(o.Children(j));
                if (v != null)
                {
                    retVal.Children.Add(v);
                }
            }
        }

        /// <summary>
        /// Serializes an Edit on its own; any failure while writing it or its nested properties
        /// gives null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Edit o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Edit> CreateFlatBuffer(ref FlatBufferBuilder fbb, Edit o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Label and nested control properties come first; StartEdit must not begin while
            // either is still being built.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.Edit.StartEdit(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Edit.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Edit.AddControlProperties(fbb, controlProperties);
            }
            // Type and State are always written as scalars.
            WelteRen.FlatBuffer.Edit.AddType(fbb, o.Type);
            WelteRen.FlatBuffer.Edit.AddState(fbb, o.State);
            return WelteRen.FlatBuffer.Edit.EndEdit(fbb);
        }

        public static Edit? CreateEdit(byte[] bytes)
        {
            try
            {
                // Parses an Edit root; the lazy field reads happen inside this try.
                return CreateEdit(WelteRen.FlatBuffer.Edit.GetRootAsEdit(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Edit? CreateEdit(WelteRen.FlatBuffer.Edit? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Mirrors the writer: an optional label, optional nested properties, and two scalars.
            var retVal = new Edit {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                Type = o.Value.Type,
                State = o.Value.State
            };
            return retVal;
        }

        /// <summary>
        /// Serializes an Equation on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Equation o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Equation> CreateFlatBuffer(ref FlatBufferBuilder fbb, Equation o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // The MathML text is stored as a FlatBuffers string. It is created before the table
            // and added only when present.
            var mathML = o.MathML == null ? default(StringOffset) : fbb.CreateString(o.MathML);
            WelteRen.FlatBuffer.Equation.StartEquation(fbb);
            if (o.MathML != null)
            {
                WelteRen.FlatBuffer.Equation.AddMathML(fbb, mathML);
            }
            return WelteRen.FlatBuffer.Equation.EndEquation(fbb);
        }

        public static Equation? CreateEquation(byte[] bytes)
        {
            try
            {
                // Parses an Equation root; an absent MathML string decodes as null.
                return CreateEquation(WelteRen.FlatBuffer.Equation.GetRootAsEquation(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Equation? CreateEquation(WelteRen.FlatBuffer.Equation? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Equation {
                MathML = o.Value.MathML
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Grid on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Grid o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Grid> CreateFlatBuffer(ref FlatBufferBuilder fbb, Grid o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Only the label is a reference field, so it is the only object built before
            // StartGrid.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            WelteRen.FlatBuffer.Grid.StartGrid(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Grid.AddLabel(fbb, label);
            }
            // Row and column counts are written as scalars whatever their values.
            WelteRen.FlatBuffer.Grid.AddRowCount(fbb, o.RowCount);
            WelteRen.FlatBuffer.Grid.AddColumnCount(fbb, o.ColumnCount);
            return WelteRen.FlatBuffer.Grid.EndGrid(fbb);
        }

        public static Grid? CreateGrid(byte[] bytes)
        {
            try
            {
                // Parses a Grid root; exceptions give null.
                return CreateGrid(WelteRen.FlatBuffer.Grid.GetRootAsGrid(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Grid? CreateGrid(WelteRen.FlatBuffer.Grid? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // The label may be null. The counts come back as stored, or as defaults when left out.
            var retVal = new Grid {
                Label = o.Value.Label,
                RowCount = o.Value.RowCount,
                ColumnCount = o.Value.ColumnCount
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes an Image on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Image o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Image> CreateFlatBuffer(ref FlatBufferBuilder fbb, Image o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Label and Src are two independent optional strings, both created before the table
            // opens.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var src = o.Src == null ? default(StringOffset) : fbb.CreateString(o.Src);
            WelteRen.FlatBuffer.Image.StartImage(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Image.AddLabel(fbb, label);
            }
            if (o.Src != null)
            {
                WelteRen.FlatBuffer.Image.AddSrc(fbb, src);
            }
            return WelteRen.FlatBuffer.Image.EndImage(fbb);
        }

        public static Image? CreateImage(byte[] bytes)
        {
            try
            {
                // Parses an Image root; either string may decode as null.
                return CreateImage(WelteRen.FlatBuffer.Image.GetRootAsImage(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Image? CreateImage(WelteRen.FlatBuffer.Image? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Image {
                Label = o.Value.Label,
                Src = o.Value.Src
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Link on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Link o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Link> CreateFlatBuffer(ref FlatBufferBuilder fbb, Link o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Two strings and the nested control properties are all finished before StartLink.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var uRL = o.URL == null ? default(StringOffset) : fbb.CreateString(o.URL);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.Link.StartLink(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Link.AddLabel(fbb, label);
            }
            if (o.URL != null)
            {
                WelteRen.FlatBuffer.Link.AddURL(fbb, uRL);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Link.AddControlProperties(fbb, controlProperties);
            }
            // IsLabelFromAria and IsVisited are always written as scalars.
            WelteRen.FlatBuffer.Link.AddIsLabelFromAria(fbb, o.IsLabelFromAria);
            WelteRen.FlatBuffer.Link.AddIsVisited(fbb, o.IsVisited);
            return WelteRen.FlatBuffer.Link.EndLink(fbb);
        }

        public static Link? CreateLink(byte[] bytes)
        {
            try
            {
                // Parses a Link root; exceptions give null.
                return CreateLink(WelteRen.FlatBuffer.Link.GetRootAsLink(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Link? CreateLink(WelteRen.FlatBuffer.Link? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Copies Label and URL, rebuilds the nested properties (null when absent) and copies
            // both flags.
            var retVal = new Link {
                Label = o.Value.Label,
                URL = o.Value.URL,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                IsLabelFromAria = o.Value.IsLabelFromAria,
                IsVisited = o.Value.IsVisited
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a List on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(List o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.List> CreateFlatBuffer(ref FlatBufferBuilder fbb, List o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // No reference fields, so the table can open straight away and take ItemCount as its
            // only scalar.
            WelteRen.FlatBuffer.List.StartList(fbb);
            WelteRen.FlatBuffer.List.AddItemCount(fbb, o.ItemCount);
            return WelteRen.FlatBuffer.List.EndList(fbb);
        }

        public static List? CreateList(byte[] bytes)
        {
            try
            {
                // Parses a List root; exceptions give null.
                return CreateList(WelteRen.FlatBuffer.List.GetRootAsList(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static List? CreateList(WelteRen.FlatBuffer.List? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new List {
                ItemCount = o.Value.ItemCount
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Listbox on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Listbox o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Listbox> CreateFlatBuffer(ref FlatBufferBuilder fbb, Listbox o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Label and nested control properties are completed before StartListbox.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.Listbox.StartListbox(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Listbox.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Listbox.AddControlProperties(fbb, controlProperties);
            }
            return WelteRen.FlatBuffer.Listbox.EndListbox(fbb);
        }

        public static Listbox? CreateListbox(byte[] bytes)
        {
            try
            {
                // Parses a Listbox root; exceptions give null.
                return CreateListbox(WelteRen.FlatBuffer.Listbox.GetRootAsListbox(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Listbox? CreateListbox(WelteRen.FlatBuffer.Listbox? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Listbox {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties)
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a ListItem on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(ListItem o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.ListItem> CreateFlatBuffer(ref FlatBufferBuilder fbb, ListItem o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            // SetProperties is nested the same way as control properties: written into the shared
            // builder before StartListItem, and linked only when non-null.
            var set = o.Set == null ? default(Offset<WelteRen.FlatBuffer.SetProperties>) : CreateFlatBuffer(ref fbb, o.Set);
            WelteRen.FlatBuffer.ListItem.StartListItem(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.ListItem.AddLabel(fbb, label);
            }
            if (o.Set != null)
            {
                WelteRen.FlatBuffer.ListItem.AddSet(fbb, set);
            }
            return WelteRen.FlatBuffer.ListItem.EndListItem(fbb);
        }

        public static ListItem? CreateListItem(byte[] bytes)
        {
            try
            {
                // Parses a ListItem root; exceptions give null.
                return CreateListItem(WelteRen.FlatBuffer.ListItem.GetRootAsListItem(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static ListItem? CreateListItem(WelteRen.FlatBuffer.ListItem? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Set is rebuilt by CreateSetProperties, which returns null when the item has no set
            // table.
            var retVal = new ListItem {
                Label = o.Value.Label,
                Set = CreateSetProperties(o.Value.Set)
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a Menu on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Menu o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Menu> CreateFlatBuffer(ref FlatBufferBuilder fbb, Menu o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // An empty table: the Menu carries no fields, only its presence.
            WelteRen.FlatBuffer.Menu.StartMenu(fbb);
            return WelteRen.FlatBuffer.Menu.EndMenu(fbb);
        }

        public static Menu? CreateMenu(byte[] bytes)
        {
            try
            {
                // Parses a Menu root; no fields are read, so only a failure to wrap the bytes or
                // locate the root gives null.
                return CreateMenu(WelteRen.FlatBuffer.Menu.GetRootAsMenu(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Menu? CreateMenu(WelteRen.FlatBuffer.Menu? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Menu {
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a MenuItem on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(MenuItem o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.MenuItem> CreateFlatBuffer(ref FlatBufferBuilder fbb, MenuItem o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Label and nested control properties are built before StartMenuItem.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.MenuItem.StartMenuItem(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.MenuItem.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.MenuItem.AddControlProperties(fbb, controlProperties);
            }
            return WelteRen.FlatBuffer.MenuItem.EndMenuItem(fbb);
        }

        public static MenuItem? CreateMenuItem(byte[] bytes)
        {
            try
            {
                // Parses a MenuItem root; exceptions give null.
                return CreateMenuItem(WelteRen.FlatBuffer.MenuItem.GetRootAsMenuItem(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static MenuItem? CreateMenuItem(WelteRen.FlatBuffer.MenuItem? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new MenuItem {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties)
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a ProgressBar on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(ProgressBar o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.ProgressBar> CreateFlatBuffer(ref FlatBufferBuilder fbb, ProgressBar o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // An empty table with no fields.
            WelteRen.FlatBuffer.ProgressBar.StartProgressBar(fbb);
            return WelteRen.FlatBuffer.ProgressBar.EndProgressBar(fbb);
        }

        public static ProgressBar? CreateProgressBar(byte[] bytes)
        {
            try
            {
                // Parses a ProgressBar root; no fields are copied.
                return CreateProgressBar(WelteRen.FlatBuffer.ProgressBar.GetRootAsProgressBar(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static ProgressBar? CreateProgressBar(WelteRen.FlatBuffer.ProgressBar? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new ProgressBar {
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a RadioButton on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(RadioButton o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.RadioButton> CreateFlatBuffer(ref FlatBufferBuilder fbb, RadioButton o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // This type nests two tables. Control properties and set properties are both
            // completed, in that order, before StartRadioButton, after the label string.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            var set = o.Set == null ? default(Offset<WelteRen.FlatBuffer.SetProperties>) : CreateFlatBuffer(ref fbb, o.Set);
            WelteRen.FlatBuffer.RadioButton.StartRadioButton(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.RadioButton.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.RadioButton.AddControlProperties(fbb, controlProperties);
            }
            if (o.Set != null)
            {
                WelteRen.FlatBuffer.RadioButton.AddSet(fbb, set);
            }
            // IsChecked is always written, after the three optional references.
            WelteRen.FlatBuffer.RadioButton.AddIsChecked(fbb, o.IsChecked);
            return WelteRen.FlatBuffer.RadioButton.EndRadioButton(fbb);
        }

        public static RadioButton? CreateRadioButton(byte[] bytes)
        {
            try
            {
                // Parses a RadioButton root; failures in either nested table also give null.
                return CreateRadioButton(WelteRen.FlatBuffer.RadioButton.GetRootAsRadioButton(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static RadioButton? CreateRadioButton(WelteRen.FlatBuffer.RadioButton? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Both nested tables are rebuilt by their own converters, and each becomes null
            // independently when absent.
            var retVal = new RadioButton {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                Set = CreateSetProperties(o.Value.Set),
                IsChecked = o.Value.IsChecked
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a Region on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Region o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Region> CreateFlatBuffer(ref FlatBufferBuilder fbb, Region o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // The label is the only object built before StartRegion. Type follows as a scalar.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            WelteRen.FlatBuffer.Region.StartRegion(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Region.AddLabel(fbb, label);
            }
            WelteRen.FlatBuffer.Region.AddType(fbb, o.Type);
            return WelteRen.FlatBuffer.Region.EndRegion(fbb);
        }

        public static Region? CreateRegion(byte[] bytes)
        {
            try
            {
                // Parses a Region root; exceptions give null.
                return CreateRegion(WelteRen.FlatBuffer.Region.GetRootAsRegion(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Region? CreateRegion(WelteRen.FlatBuffer.Region? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Region {
                Label = o.Value.Label,
                Type = o.Value.Type
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a SelectionEnd on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(SelectionEnd o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.SelectionEnd> CreateFlatBuffer(ref FlatBufferBuilder fbb, SelectionEnd o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // An empty table with no fields.
            WelteRen.FlatBuffer.SelectionEnd.StartSelectionEnd(fbb);
            return WelteRen.FlatBuffer.SelectionEnd.EndSelectionEnd(fbb);
        }

        public static SelectionEnd? CreateSelectionEnd(byte[] bytes)
        {
            try
            {
                // Parses a SelectionEnd root; no fields are copied.
                return CreateSelectionEnd(WelteRen.FlatBuffer.SelectionEnd.GetRootAsSelectionEnd(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static SelectionEnd? CreateSelectionEnd(WelteRen.FlatBuffer.SelectionEnd? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new SelectionEnd {
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a SelectionStart on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(SelectionStart o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.SelectionStart> CreateFlatBuffer(ref FlatBufferBuilder fbb, SelectionStart o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // An empty table with no fields.
            WelteRen.FlatBuffer.SelectionStart.StartSelectionStart(fbb);
            return WelteRen.FlatBuffer.SelectionStart.EndSelectionStart(fbb);
        }

        public static SelectionStart? CreateSelectionStart(byte[] bytes)
        {
            try
            {
                // Parses a SelectionStart root; no fields are copied.
                return CreateSelectionStart(WelteRen.FlatBuffer.SelectionStart.GetRootAsSelectionStart(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static SelectionStart? CreateSelectionStart(WelteRen.FlatBuffer.SelectionStart? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new SelectionStart {
            };
            
            return retVal;
        }

        /// <summary>
        /// SelectorOutput is not one of the union types, so it can only be serialized as its own
        /// root through this method.
        /// </summary>
        public static byte[] CreateFlatBuffer(SelectorOutput o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.SelectorOutput> CreateFlatBuffer(ref FlatBufferBuilder fbb, SelectorOutput o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // The text string is created before the table starts and added only when non-null.
            // Result is always written.
            var text = o.Text == null ? default(StringOffset) : fbb.CreateString(o.Text);
            WelteRen.FlatBuffer.SelectorOutput.StartSelectorOutput(fbb);
            if (o.Text != null)
            {
                WelteRen.FlatBuffer.SelectorOutput.AddText(fbb, text);
            }
            WelteRen.FlatBuffer.SelectorOutput.AddResult(fbb, o.Result);
            return WelteRen.FlatBuffer.SelectorOutput.EndSelectorOutput(fbb);
        }

        public static SelectorOutput? CreateSelectorOutput(byte[] bytes)
        {
            try
            {
                // Parses a SelectorOutput root; exceptions give null.
                return CreateSelectorOutput(WelteRen.FlatBuffer.SelectorOutput.GetRootAsSelectorOutput(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static SelectorOutput? CreateSelectorOutput(WelteRen.FlatBuffer.SelectorOutput? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Copies the optional text and the result scalar.
            var retVal = new SelectorOutput {
                Text = o.Value.Text,
                Result = o.Value.Result
            };
            
            return retVal;
        }
        /// <summary>
        /// Serializes SetProperties as a root. Elsewhere it is written only as a nested table of
        /// ListItem, RadioButton, Tab or TreeItem.
        /// </summary>
        public static byte[] CreateFlatBuffer(SetProperties o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.SetProperties> CreateFlatBuffer(ref FlatBufferBuilder fbb, SetProperties o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Only scalars, so nothing needs to be built before the table opens.
            WelteRen.FlatBuffer.SetProperties.StartSetProperties(fbb);
            WelteRen.FlatBuffer.SetProperties.AddPosition(fbb, o.Position);
            WelteRen.FlatBuffer.SetProperties.AddSize(fbb, o.Size);
            WelteRen.FlatBuffer.SetProperties.AddLevel(fbb, o.Level);
            return WelteRen.FlatBuffer.SetProperties.EndSetProperties(fbb);
        }

        public static SetProperties? CreateSetProperties(byte[] bytes)
        {
            try
            {
                // Parses a SetProperties root; exceptions give null.
                return CreateSetProperties(WelteRen.FlatBuffer.SetProperties.GetRootAsSetProperties(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Also called by the list item, radio button, tab and tree item decoders, where a missing
        /// nested table arrives as an empty nullable and gives null.
        /// </summary>
        private static SetProperties? CreateSetProperties(WelteRen.FlatBuffer.SetProperties? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new SetProperties {
                Position = o.Value.Position,
                Size = o.Value.Size,
                Level = o.Value.Level
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Slider on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Slider o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Slider> CreateFlatBuffer(ref FlatBufferBuilder fbb, Slider o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Label and nested control properties are completed before StartSlider.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.Slider.StartSlider(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Slider.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Slider.AddControlProperties(fbb, controlProperties);
            }
            // The minimum, maximum and current values are written as independent scalars; nothing
            // here checks that the value lies between the bounds.
            WelteRen.FlatBuffer.Slider.AddMinimumValue(fbb, o.MinimumValue);
            WelteRen.FlatBuffer.Slider.AddMaximumValue(fbb, o.MaximumValue);
            WelteRen.FlatBuffer.Slider.AddValue(fbb, o.Value);
            // The model field orientation is written to the table's Orientation field and read
            // back into the same model field.
            WelteRen.FlatBuffer.Slider.AddOrientation(fbb, o.orientation);
            return WelteRen.FlatBuffer.Slider.EndSlider(fbb);
        }

        public static Slider? CreateSlider(byte[] bytes)
        {
            try
            {
                // Parses a Slider root; exceptions give null.
                return CreateSlider(WelteRen.FlatBuffer.Slider.GetRootAsSlider(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Slider? CreateSlider(WelteRen.FlatBuffer.Slider? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Copies the label, rebuilds the nested properties and copies the four scalars.
            var retVal = new Slider {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                MinimumValue = o.Value.MinimumValue,
                MaximumValue = o.Value.MaximumValue,
                Value = o.Value.Value,
                orientation = o.Value.Orientation
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a Spinner on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Spinner o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Spinner> CreateFlatBuffer(ref FlatBufferBuilder fbb, Spinner o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Label and nested control properties are built before StartSpinner.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.Spinner.StartSpinner(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Spinner.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Spinner.AddControlProperties(fbb, controlProperties);
            }
            return WelteRen.FlatBuffer.Spinner.EndSpinner(fbb);
        }

        public static Spinner? CreateSpinner(byte[] bytes)
        {
            try
            {
                // Parses a Spinner root; exceptions give null.
                return CreateSpinner(WelteRen.FlatBuffer.Spinner.GetRootAsSpinner(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Spinner? CreateSpinner(WelteRen.FlatBuffer.Spinner? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Spinner {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties)
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a Style on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Style o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Style> CreateFlatBuffer(ref FlatBufferBuilder fbb, Style o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // A single scalar field, so the table opens straight away.
            WelteRen.FlatBuffer.Style.StartStyle(fbb);
            WelteRen.FlatBuffer.Style.AddType(fbb, o.Type);
            return WelteRen.FlatBuffer.Style.EndStyle(fbb);
        }

        public static Style? CreateStyle(byte[] bytes)
        {
            try
            {
                // Parses a Style root; exceptions give null.
                return CreateStyle(WelteRen.FlatBuffer.Style.GetRootAsStyle(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Style? CreateStyle(WelteRen.FlatBuffer.Style? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Style {
                Type = o.Value.Type
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Tab on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Tab o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Tab> CreateFlatBuffer(ref FlatBufferBuilder fbb, Tab o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // As with RadioButton, the label, control properties and set properties are all
            // finished before StartTab.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            var set = o.Set == null ? default(Offset<WelteRen.FlatBuffer.SetProperties>) : CreateFlatBuffer(ref fbb, o.Set);
            WelteRen.FlatBuffer.Tab.StartTab(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Tab.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Tab.AddControlProperties(fbb, controlProperties);
            }
            if (o.Set != null)
            {
                WelteRen.FlatBuffer.Tab.AddSet(fbb, set);
            }
            // IsSelected is always written as a scalar.
            WelteRen.FlatBuffer.Tab.AddIsSelected(fbb, o.IsSelected);
            return WelteRen.FlatBuffer.Tab.EndTab(fbb);
        }

        public static Tab? CreateTab(byte[] bytes)
        {
            try
            {
                // Parses a Tab root; exceptions give null.
                return CreateTab(WelteRen.FlatBuffer.Tab.GetRootAsTab(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Tab? CreateTab(WelteRen.FlatBuffer.Tab? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Each nested table is rebuilt independently and becomes null when absent.
            var retVal = new Tab {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                Set = CreateSetProperties(o.Value.Set),
                IsSelected = o.Value.IsSelected
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a TabList on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(TabList o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.TabList> CreateFlatBuffer(ref FlatBufferBuilder fbb, TabList o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // An empty table with no fields.
            WelteRen.FlatBuffer.TabList.StartTabList(fbb);
            return WelteRen.FlatBuffer.TabList.EndTabList(fbb);
        }

        public static TabList? CreateTabList(byte[] bytes)
        {
            try
            {
                // Parses a TabList root; no fields are copied.
                return CreateTabList(WelteRen.FlatBuffer.TabList.GetRootAsTabList(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static TabList? CreateTabList(WelteRen.FlatBuffer.TabList? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new TabList {
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Text on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Text o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Text> CreateFlatBuffer(ref FlatBufferBuilder fbb, Text o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // The string and the nested TextProperties table are built before StartText. Either
            // may be missing.
            var str = o.Str == null ? default(StringOffset) : fbb.CreateString(o.Str);
            var properties = o.Properties == null ? default(Offset<WelteRen.FlatBuffer.TextProperties>) : CreateFlatBuffer(ref fbb, o.Properties);
            WelteRen.FlatBuffer.Text.StartText(fbb);
            if (o.Str != null)
            {
                WelteRen.FlatBuffer.Text.AddStr(fbb, str);
            }
            if (o.Properties != null)
            {
                WelteRen.FlatBuffer.Text.AddProperties(fbb, properties);
            }
            return WelteRen.FlatBuffer.Text.EndText(fbb);
        }

        public static Text? CreateText(byte[] bytes)
        {
            try
            {
                // Parses a Text root; failures while reading the nested properties also give null.
                return CreateText(WelteRen.FlatBuffer.Text.GetRootAsText(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Text? CreateText(WelteRen.FlatBuffer.Text? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Properties goes through CreateTextProperties, which returns null when the text had
            // no properties table.
            var retVal = new Text {
                Str = o.Value.Str,
                Properties = CreateTextProperties(o.Value.Properties)
            };
            return retVal;
        }

        /// <summary>
        /// Serializes TextProperties as a root. Otherwise it is written only as the nested table
        /// inside Text.
        /// </summary>
        public static byte[] CreateFlatBuffer(TextProperties o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.TextProperties> CreateFlatBuffer(ref FlatBufferBuilder fbb, TextProperties o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // FontName is the only reference field, so it alone is created before the table opens.
            var fontName = o.FontName == null ? default(StringOffset) : fbb.CreateString(o.FontName);
            WelteRen.FlatBuffer.TextProperties.StartTextProperties(fbb);
            if (o.FontName != null)
            {
                WelteRen.FlatBuffer.TextProperties.AddFontName(fbb, fontName);
            }
            // The size, weight, decoration, script flags, strike-through and culture values are
            // always written as scalars.
            WelteRen.FlatBuffer.TextProperties.AddFontSize(fbb, o.FontSize);
            WelteRen.FlatBuffer.TextProperties.AddFontWeight(fbb, o.FontWeight);
            WelteRen.FlatBuffer.TextProperties.AddUnderline(fbb, o.Underline);
            WelteRen.FlatBuffer.TextProperties.AddIsItalic(fbb, o.IsItalic);
            WelteRen.FlatBuffer.TextProperties.AddIsSuperscript(fbb, o.IsSuperscript);
            WelteRen.FlatBuffer.TextProperties.AddIsSubscript(fbb, o.IsSubscript);
            WelteRen.FlatBuffer.TextProperties.AddStrikeThrough(fbb, o.StrikeThrough);
            WelteRen.FlatBuffer.TextProperties.AddCulture(fbb, o.Culture);
            return WelteRen.FlatBuffer.TextProperties.EndTextProperties(fbb);
        }

        public static TextProperties? CreateTextProperties(byte[] bytes)
        {
            try
            {
                // Parses a TextProperties root; exceptions give null.
                return CreateTextProperties(WelteRen.FlatBuffer.TextProperties.GetRootAsTextProperties(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static TextProperties? CreateTextProperties(WelteRen.FlatBuffer.TextProperties? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // The font name may be null; the eight scalars come back as stored, or as defaults
            // when left out.
            var retVal = new TextProperties {
                FontName = o.Value.FontName,
                FontSize = o.Value.FontSize,
                FontWeight = o.Value.FontWeight,
                Underline = o.Value.Underline,
                IsItalic = o.Value.IsItalic,
                IsSuperscript = o.Value.IsSuperscript,
                IsSubscript = o.Value.IsSubscript,
                StrikeThrough = o.Value.StrikeThrough,
                Culture = o.Value.Culture
            };
            return retVal;
        }
        /// <summary>
        /// Serializes a Toolbar on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Toolbar o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Toolbar> CreateFlatBuffer(ref FlatBufferBuilder fbb, Toolbar o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // An empty table with no fields.
            WelteRen.FlatBuffer.Toolbar.StartToolbar(fbb);
            return WelteRen.FlatBuffer.Toolbar.EndToolbar(fbb);
        }

        public static Toolbar? CreateToolbar(byte[] bytes)
        {
            try
            {
                // Parses a Toolbar root; no fields are copied.
                return CreateToolbar(WelteRen.FlatBuffer.Toolbar.GetRootAsToolbar(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Toolbar? CreateToolbar(WelteRen.FlatBuffer.Toolbar? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            var retVal = new Toolbar {
            };
            
            return retVal;
        }

        /// <summary>
        /// Serializes a Tree on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(Tree o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.Tree> CreateFlatBuffer(ref FlatBufferBuilder fbb, Tree o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Label and nested control properties come before StartTree. Orientation is then
            // written from the model's orientation field.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            WelteRen.FlatBuffer.Tree.StartTree(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.Tree.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.Tree.AddControlProperties(fbb, controlProperties);
            }
            WelteRen.FlatBuffer.Tree.AddOrientation(fbb, o.orientation);
            return WelteRen.FlatBuffer.Tree.EndTree(fbb);
        }

        public static Tree? CreateTree(byte[] bytes)
        {
            try
            {
                // Parses a Tree root; exceptions give null.
                return CreateTree(WelteRen.FlatBuffer.Tree.GetRootAsTree(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Tree? CreateTree(WelteRen.FlatBuffer.Tree? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Orientation from the table is copied back into the model's orientation field.
            var retVal = new Tree {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                orientation = o.Value.Orientation
            };
            return retVal;
        }

        /// <summary>
        /// Serializes a TreeItem on its own; exceptions give null.
        /// </summary>
        public static byte[] CreateFlatBuffer(TreeItem o)
        {
            try
            {
                var fbb = new FlatBufferBuilder(1024);
                var offset = CreateFlatBuffer(ref fbb, o);
                fbb.Finish(offset.Value);
                return fbb.SizedByteArray();
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Offset<WelteRen.FlatBuffer.TreeItem> CreateFlatBuffer(ref FlatBufferBuilder fbb, TreeItem o)
        {
            if (o == null)
            {
                throw new Exception("CreateFlatBuffer expected 'o' not to be null");
            }

            // Three optional references (label, control properties and set properties) are each
            // finished before StartTreeItem.
            var label = o.Label == null ? default(StringOffset) : fbb.CreateString(o.Label);
            var controlProperties = o.ControlProperties == null ? default(Offset<WelteRen.FlatBuffer.CommonControlProperties>) : CreateFlatBuffer(ref fbb, o.ControlProperties);
            var set = o.Set == null ? default(Offset<WelteRen.FlatBuffer.SetProperties>) : CreateFlatBuffer(ref fbb, o.Set);
            WelteRen.FlatBuffer.TreeItem.StartTreeItem(fbb);
            if (o.Label != null)
            {
                WelteRen.FlatBuffer.TreeItem.AddLabel(fbb, label);
            }
            if (o.ControlProperties != null)
            {
                WelteRen.FlatBuffer.TreeItem.AddControlProperties(fbb, controlProperties);
            }
            if (o.Set != null)
            {
                WelteRen.FlatBuffer.TreeItem.AddSet(fbb, set);
            }
            // ExpandCollapse and IsSelected are always written as scalars.
            WelteRen.FlatBuffer.TreeItem.AddExpandCollapse(fbb, o.ExpandCollapse);
            WelteRen.FlatBuffer.TreeItem.AddIsSelected(fbb, o.IsSelected);
            return WelteRen.FlatBuffer.TreeItem.EndTreeItem(fbb);
        }

        public static TreeItem? CreateTreeItem(byte[] bytes)
        {
            try
            {
                // Parses a TreeItem root; exceptions give null.
                return CreateTreeItem(WelteRen.FlatBuffer.TreeItem.GetRootAsTreeItem(new ByteBuffer(bytes)));
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static TreeItem? CreateTreeItem(WelteRen.FlatBuffer.TreeItem? o)
        {
            if (!o.HasValue)
            {
                return null;
            }
            // Both nested tables are rebuilt by their own converters and may each be null.
            var retVal = new TreeItem {
                Label = o.Value.Label,
                ControlProperties = CreateCommonControlProperties(o.Value.ControlProperties),
                Set = CreateSetProperties(o.Value.Set),
                ExpandCollapse = o.Value.ExpandCollapse,
                IsSelected = o.Value.IsSelected
            };
            return retVal;
        }
        /// <summary>
        /// Both the argument and the result are dynamic, so one getter lambda works for every union
        /// member. The argument's runtime type fixes the generic read in GetContentData, and the
        /// result's runtime type picks the CreateX overload in CreateAny.
        /// </summary>
        private delegate dynamic AnyTypeGetter(dynamic d);
    }

}
