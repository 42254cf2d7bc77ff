using System;
using Interop.Ace;
using WelteRen;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>
        /// examples -- edge [step...] (Windows only): creates the Edge provider's area for the focused element of a web page or
        /// PDF open in Microsoft Edge, as the screen reader does, runs each step on its browse cursor and prints the result.
        /// Steps: char word line paragraph attrs element cell; next-/prior- char word line paragraph page; bol eol top bottom;
        /// select-bol select-eol select-top select-bottom; find:TEXT; next:TYPE prior:TYPE (Heading, Link, Table...);
        /// list:TYPE (FormControls, Heading, Link); next-column prior-column next-row prior-row. Default: line.
        /// </summary>
        private static int EdgeCursor(string[] input)
        {
            if (!OperatingSystem.IsWindows())
            {
                Console.Error.WriteLine("edge: needs Windows UI Automation and a web page or PDF open in Microsoft Edge");
                return 1;
            }

            var automation = new Interop.UIAutomation.CUIAutomation();
            var area = new Edge.Area(automation.GetFocusedElement());
            var cursor = (Edge.Cursor)area.BrowseCursor;
            foreach (string step in input.Length > 0 ? input : new[] { "line" })
            {
                string[] parts = step.Split(':', 2);
                object result = parts[0] switch
                {
                    "char" => Read(cursor.GetCharacter()),
                    "word" => Read(cursor.GetWord()),
                    "line" => Read(cursor.GetLine()),
                    "paragraph" => Read(cursor.GetParagraph()),
                    "attrs" => cursor.GetTextProperties() is byte[] attrs ? FatBuffers.CreateTextProperties(attrs) : null,
                    "element" => Read(cursor.GetElement()),
                    "cell" => Read(cursor.GetCell()),
                    "next-char" => cursor.MoveToNextCharacter(),
                    "prior-char" => cursor.MoveToPriorCharacter(),
                    "next-word" => cursor.MoveToNextWord(),
                    "prior-word" => cursor.MoveToPriorWord(),
                    "next-line" => cursor.MoveToNextLine(),
                    "prior-line" => cursor.MoveToPriorLine(),
                    "next-paragraph" => cursor.MoveToNextParagraph(),
                    "prior-paragraph" => cursor.MoveToPriorParagraph(),
                    "next-page" => cursor.MoveToNextPage(),
                    "prior-page" => cursor.MoveToPriorPage(),
                    "bol" => cursor.MoveToBeginningOfLine(),
                    "eol" => cursor.MoveToEndOfLine(),
                    "top" => cursor.MoveToBeginningOfDocument(),
                    "bottom" => cursor.MoveToEndOfDocument(),
                    "select-bol" => Selected(cursor.SelectToBeginningOfLine()),
                    "select-eol" => Selected(cursor.SelectToEndOfLine()),
                    "select-top" => Selected(cursor.SelectToBeginningOfDocument()),
                    "select-bottom" => Selected(cursor.SelectToEndOfDocument()),
                    "find" => cursor.FindText(parts[1], Ace_Direction.Ace_Direction_Forward, false),
                    "next" => cursor.MoveToNextElement(Enum.Parse<Ace_ElementTypeID>("Ace_Element_" + parts[1])),
                    "prior" => cursor.MoveToPriorElement(Enum.Parse<Ace_ElementTypeID>("Ace_Element_" + parts[1])),
                    "list" => cursor.GetElementCollection(Enum.Parse<Ace_ElementTypeID>("Ace_Element_" + parts[1])) is IAceCollection list ? Read(list.GetData()) : null,
                    "next-column" => cursor.MoveToNextColumn(),
                    "prior-column" => cursor.MoveToPriorColumn(),
                    "next-row" => cursor.MoveToNextRow(),
                    "prior-row" => cursor.MoveToPriorRow(),
                    _ => "unknown step",
                };
                Console.WriteLine($"{step}: {result?.ToString() ?? "(none)"}");
            }
            return 0;

            static Content Read(byte[] bytes) => bytes == null ? null : FatBuffers.CreateContent(bytes);
            static SelectorOutput Selected(byte[] bytes) => bytes == null ? null : FatBuffers.CreateSelectorOutput(bytes);
        }
    }
}
