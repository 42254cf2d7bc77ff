/*
 * Round-trips a WelteRen content tree through FlatBuffers. Welteren builds a root Content with
 * five children of different data kinds and serialises it with FatBuffers.CreateFlatBuffer. It
 * verifies the bytes, reads them back through the FB accessors and prints each child according to
 * its union type. The object types used to build and the FB types used to read are separate
 * models. The FB.Any tag decides which DataAs accessor may be called on a child.
 */
using System;
using System.Collections.Generic;
using Google.FlatBuffers;
using WelteRen;
using FB = WelteRen.FlatBuffer;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>examples -- welteren [label]: a content tree serialised to FlatBuffers, verified and read back.</summary>
        private static int Welteren(string[] input)
        {
            // All arguments are joined with single spaces, so "welteren Save as" gives the label
            // "Save as". With no arguments the label is "OK".
            string label = input.Length > 0 ? string.Join(" ", input) : "OK";
            var root = new Content { ID = 1 };
            root.Children.Add(new Content { ID = 2, Data = new Button { Label = label, ToggleState = ButtonToggleState.On,
                ControlProperties = new CommonControlProperties { IsFocused = true, shortcutKeys = new List<string> { "Alt+O" } } } });
            root.Children.Add(new Content { ID = 3, Data = new Text { Str = "Hello", Properties = new TextProperties {
                FontName = "Arial", FontSize = 12, FontWeight = FontWeightStyle.Bold, Underline = LineStyle.Single, IsItalic = true } } });
            root.Children.Add(new Content { ID = 4, Data = new Cell { Row = 2, Column = 3, RowSpan = 1, ColumnSpan = 1, RowHeaders = "Name", ColumnHeaders = "Age" } });
            root.Children.Add(new Content { ID = 5, Data = new Checkbox { Label = "Agree", State = CheckboxState.Checked } });
            // Caret sets no fields, so on reading it falls to the default branch and prints only
            // its ID and type.
            root.Children.Add(new Content { ID = 6, Data = new Caret() });

            byte[] bytes = FatBuffers.CreateFlatBuffer(root);
            Console.WriteLine($"bytes: {bytes.Length}");
            // Verification and reading each wrap the same array in their own ByteBuffer. The
            // verification result is only printed.
            Console.WriteLine($"verified: {FB.Content.VerifyContent(new ByteBuffer(bytes))}");
            var content = FB.Content.GetRootAsContent(new ByteBuffer(bytes));
            Console.WriteLine($"content {content.ID}: {content.ChildrenLength} children");
            for (int i = 0; i < content.ChildrenLength; ++i)
            {
                // Children(i) returns a nullable table, and .Value throws if that slot comes back
                // empty.
                var child = content.Children(i).Value;
                Console.Write($"  {child.ID} {child.DataType}: ");
                switch (child.DataType)
                {
                    case FB.Any.Button:
                        var button = child.DataAsButton();
                        // ShortcutKeys(0) reads the first vector entry, here "Alt+O" from the
                        // build side.
                        Console.WriteLine($"label '{button.Label}', toggle {button.ToggleState}, focused {button.ControlProperties.Value.IsFocused}, key {button.ControlProperties.Value.ShortcutKeys(0)}");
                        break;
                    case FB.Any.Text:
                        var text = child.DataAsText();
                        var p = text.Properties.Value;
                        Console.WriteLine($"'{text.Str}' {p.FontName} {p.FontSize} {p.FontWeight} underline {p.Underline} italic {p.IsItalic}");
                        break;
                    case FB.Any.Cell:
                        var cell = child.DataAsCell();
                        Console.WriteLine($"row {cell.Row} column {cell.Column} headers '{cell.RowHeaders}'/'{cell.ColumnHeaders}'");
                        break;
                    case FB.Any.Checkbox:
                        var checkbox = child.DataAsCheckbox();
                        // Type was never set when building, so what prints is whatever
                        // CreateFlatBuffer stored for it.
                        Console.WriteLine($"label '{checkbox.Label}', {checkbox.Type} {checkbox.State}");
                        break;
                    default:
                        Console.WriteLine();
                        break;
                }
            }
            return 0;
        }
    }
}
