/*
 * Serialises a Content tree of controls with FatBuffers.CreateFlatBuffer and checks the bytes two
 * ways: through the generated FlatBuffers accessors under WelteRen.FlatBuffer, and through
 * FatBuffers.CreateContent back into the Content model. Tree builds a fresh tree on every call, so
 * a test may add children without affecting the others. Corrupted or truncated bytes must fail
 * verification, and bad input makes both conversions return null.
 */
using System.Collections.Generic;
using Google.FlatBuffers;
using WelteRen;
using Xunit;
using FB = WelteRen.FlatBuffer;

namespace Tests
{
    public class P020WelteRenTests
    {
        /// <summary>
        /// The root has ID 1 and four children, one per data kind (button, text, cell, checkbox),
        /// with IDs 2 to 5 at child positions 0 to 3.
        /// </summary>
        private static Content Tree() => new Content
        {
            ID = 1,
            Children = new List<Content>
            {
                new Content { ID = 2, Data = new Button { Label = "Save", ToggleState = ButtonToggleState.Off,
                    ControlProperties = new CommonControlProperties { IsDisabled = true, shortcutKeys = new List<string> { "Ctrl+S", "Alt+S" } } } },
                new Content { ID = 3, Data = new Text { Str = "Hello", Properties = new TextProperties { FontName = "Arial", FontSize = 14,
                    FontWeight = FontWeightStyle.SemiBold, StrikeThrough = LineStyle.Double, IsSubscript = true, Culture = 1033 } } },
                new Content { ID = 4, Data = new Cell { Row = 2, RowSpan = 1, Column = 5, ColumnSpan = 2, RowHeaders = "Total", ColumnHeaders = "May" } },
                new Content { ID = 5, Data = new Checkbox { Label = "Agree", State = CheckboxState.Mixed } },
            }
        };

        [Fact]
        public void ContentTreeBecomesBytesThatTheGeneratedAccessorsReadBack()
        {
            byte[] bytes = FatBuffers.CreateFlatBuffer(Tree());

            // Generated accessors read offsets without checks, so the buffer is verified before
            // any read.
            Assert.True(FB.Content.VerifyContent(new ByteBuffer(bytes)));
            var root = FB.Content.GetRootAsContent(new ByteBuffer(bytes));
            Assert.Equal(1, root.ID);
            Assert.Equal(4, root.ChildrenLength);

            // Children(i) returns a nullable struct, hence .Value; DataType is the union tag that
            // says which DataAs accessor applies.
            var button = root.Children(0).Value;
            Assert.Equal(FB.Any.Button, button.DataType);
            Assert.Equal("Save", button.DataAsButton().Label);
            Assert.Equal(ButtonToggleState.Off, button.DataAsButton().ToggleState);
            var cp = button.DataAsButton().ControlProperties.Value;
            Assert.True(cp.IsDisabled);
            Assert.Equal(2, cp.ShortcutKeysLength);
            // Shortcut keys keep their order: index 1 is the second key given.
            Assert.Equal("Alt+S", cp.ShortcutKeys(1));

            var text = root.Children(1).Value.DataAsText();
            Assert.Equal("Hello", text.Str);
            Assert.Equal("Arial", text.Properties.Value.FontName);
            Assert.Equal(14, text.Properties.Value.FontSize);
            Assert.Equal(FontWeightStyle.SemiBold, text.Properties.Value.FontWeight);
            Assert.Equal(LineStyle.Double, text.Properties.Value.StrikeThrough);
            Assert.True(text.Properties.Value.IsSubscript);
            Assert.Equal(1033, text.Properties.Value.Culture);

            var cell = root.Children(2).Value.DataAsCell();
            // The tuple comparison checks all six cell fields in one assertion.
            Assert.Equal((2, 1, 5, 2, "Total", "May"), (cell.Row, cell.RowSpan, cell.Column, cell.ColumnSpan, cell.RowHeaders, cell.ColumnHeaders));

            var checkbox = root.Children(3).Value;
            Assert.Equal(5, checkbox.ID);
            Assert.Equal(CheckboxState.Mixed, checkbox.DataAsCheckbox().State);
            Assert.Equal("Agree", checkbox.DataAsCheckbox().Label);
        }

        [Fact]
        public void BytesReadBackIntoTheSameContentModel()
        {
            var tree = Tree();
            // Four more kinds are appended at indexes 4 to 7, after the four children that Tree
            // supplies.
            tree.Children.Add(new Content { ID = 6, Data = new Slider { Label = "Volume", MinimumValue = 0.5, MaximumValue = 10, Value = 2.25, orientation = Orientation.Vertical } });
            tree.Children.Add(new Content { ID = 7, Data = new TreeItem { Label = "Node", ExpandCollapse = ExpandCollapseState.Expanded, IsSelected = true,
                Set = new SetProperties { Position = 2, Size = 9, Level = 3 } } });
            tree.Children.Add(new Content { ID = 8, Data = new Edit { Type = EditType.Password, State = EditState.Mandatory } });
            tree.Children.Add(new Content { ID = 9, Data = new Caret() });

            var back = FatBuffers.CreateContent(FatBuffers.CreateFlatBuffer(tree));

            // Equal ToString output stands for an equal tree; the field checks below confirm that
            // the doubles and the nested set values survive.
            Assert.Equal(tree.ToString(), back.ToString());
            Slider slider = back.Children[4].Data;
            Assert.Equal((0.5, 10.0, 2.25, Orientation.Vertical), (slider.MinimumValue, slider.MaximumValue, slider.Value, slider.orientation));
            TreeItem item = back.Children[5].Data;
            Assert.Equal((2, 9, 3), (item.Set.Position, item.Set.Size, item.Set.Level));
            // Index 7 is the Caret added last, whose data carries no fields.
            Assert.True(back.Children[7].Data.IsCaret());
        }

        [Fact]
        public void VerifierRefusesACorruptedBuffer()
        {
            byte[] bytes = FatBuffers.CreateFlatBuffer(Tree());

            byte[] badRoot = (byte[])bytes.Clone();
            // A FlatBuffer starts with the offset of its root table; overwriting its first two
            // bytes sends that offset elsewhere, and the verifier rejects it.
            badRoot[0] = 0xF0; badRoot[1] = 0xFF;
            Assert.False(FB.Content.VerifyContent(new ByteBuffer(badRoot)));

            // Keeping only half the bytes leaves offsets that point past the end.
            byte[] truncated = bytes[..(bytes.Length / 2)];
            Assert.False(FB.Content.VerifyContent(new ByteBuffer(truncated)));
        }

        [Fact]
        public void SerialiserAndReaderReturnNullOnBadInput()
        {
            // A tree with null Children gives null instead of bytes, and an eight-byte buffer that
            // holds no valid Content gives null instead of a tree.
            Assert.Null(FatBuffers.CreateFlatBuffer(new Content { Children = null }));
            Assert.Null(FatBuffers.CreateContent(new byte[] { 0xF0, 0xFF, 0xFF, 0x7F, 0, 0, 0, 0 }));
        }
    }
}
