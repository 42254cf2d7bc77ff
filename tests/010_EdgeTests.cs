/*
 * Holds the Edge cursor tests together with two fakes. FakeDocument keeps the text, computes where
 * each text unit starts and moves offsets between those starts. FakeTextRange is a DispatchProxy
 * that answers the cursor's IUIAutomationTextRange3 calls by name against that document. Every
 * range cloned or found from one document shares its Selected list and Attributes table, so a test
 * reads selections and sets attributes without the cursor's own ranges. The FakeTextRange that
 * CreateCursor returns is the cursor's m_range itself, so Span shows where each move left the
 * cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Interop.Ace;
using Interop.UIAutomation;
using UIAConstants;
using WelteRen;
using Xunit;

namespace Tests
{
    // The Edge cursor works on a UIA text range of a document in Microsoft Edge. Without Windows UIA, these tests give the
    // cursor a text range over a plain string (lines end with '\n', words end after their spaces) and run the cursor's
    // own moves, selections, find and text attributes on it. Creating a cursor normally also creates the UIA client (a COM object that
    // only Windows has), so the tests set up the cursor's fields the way its constructor does, without that client.
    public class Part_010_EdgeTests
    {
        /// <summary>
        /// Lines start at 0, 11 and 23, and the text is 31 characters long; words start at 0, 6,
        /// 11, 17 and 23.
        /// </summary>
        private const string Doc = "alpha beta\ngamma delta\nepsilon\n";

        [Fact]
        public void MovesByLineParagraphAndPage()
        {
            var (cursor, range) = CreateCursor(Doc, 0);

            // In the fake, Move never stops at the end of the text. The line stops are 0, 11 and
            // 23 and the only page stop is 0, so there is no next line from 23 and no next page
            // from 11.
            Assert.True(cursor.MoveToNextLine());
            Assert.Equal((11, 11), range.Span);
            Assert.True(cursor.MoveToNextParagraph());
            Assert.Equal((23, 23), range.Span);
            Assert.False(cursor.MoveToNextLine()); // on the last line
            Assert.True(cursor.MoveToPriorLine());
            Assert.Equal((11, 11), range.Span);
            Assert.False(cursor.MoveToNextPage()); // one page
            Assert.True(cursor.MoveToPriorPage());
            Assert.Equal((0, 0), range.Span);
            Assert.False(cursor.MoveToPriorLine());
        }

        [Fact]
        public void MoveCollapsesAForwardSelectionToItsEndFirst()
        {
            var (cursor, range) = CreateCursor(Doc, 6);
            Assert.NotNull(cursor.SelectToEndOfLine()); // selects "beta\n"

            Assert.True(cursor.MoveToNextLine());
            Assert.Equal((23, 23), range.Span); // from the end of the selection (11), not from its start
        }

        [Fact]
        public void MovesToTheEndsOfTheDocument()
        {
            var (cursor, range) = CreateCursor(Doc, 14);

            Assert.True(cursor.MoveToEndOfDocument());
            Assert.Equal((23, 31), range.Span); // the last line
            Assert.True(cursor.MoveToBeginningOfDocument());
            Assert.Equal((0, 11), range.Span); // the first line
        }

        [Fact]
        public void SelectsToTheEndAndBeginningOfLineAndDocument()
        {
            var (cursor, range) = CreateCursor(Doc, 6);
            // Each selector output carries only the text just added or removed, while Selected
            // records the whole range passed to Select. The later step reports "gamma
            // delta\nepsilon\n" but records (6, 31).
            SelectorOutput output = Decode(cursor.SelectToEndOfLine());
            Assert.Equal("beta\n", output.Text);
            Assert.Equal(SelectorResult.SliceEnd, output.Result);
            Assert.Equal((6, 11), range.Selected.Last());

            Assert.Null(cursor.SelectToEndOfLine()); // already there

            output = Decode(cursor.SelectToEndOfDocument());
            Assert.Equal("gamma delta\nepsilon\n", output.Text);
            Assert.Equal((6, 31), range.Selected.Last());

            (cursor, range) = CreateCursor(Doc, 17);
            // Offset 17 is the 'd' of "delta", so the part of the line before it is "gamma ",
            // starting at 11.
            output = Decode(cursor.SelectToBeginningOfLine());
            Assert.Equal("gamma ", output.Text);
            Assert.Equal((11, 17), range.Selected.Last());

            output = Decode(cursor.SelectToBeginningOfDocument());
            Assert.Equal("alpha beta\n", output.Text);
            Assert.Equal((0, 17), range.Selected.Last());
        }

        [Fact]
        public void SelectsByWordAndShrinksFromTheActiveEnd()
        {
            var (cursor, range) = CreateCursor(Doc, 0);
            // The word stops at 0, 6 and 11 give "alpha " and then "beta\n" as the selection
            // grows.
            Assert.Equal("alpha ", Decode(cursor.SelectNextWord()).Text);
            Assert.Equal("beta\n", Decode(cursor.SelectNextWord()).Text);
            Assert.Equal("alpha beta\n", cursor.SelectedText);

            SelectorOutput output = Decode(cursor.SelectPriorWord()); // the end moves back: "beta\n" is unselected
            Assert.Equal("beta\n", output.Text);
            Assert.Equal(SelectorResult.SliceStart, output.Result);
            Assert.Equal("alpha ", cursor.SelectedText);
            Assert.Equal("alpha ", Decode(cursor.SelectPriorWord()).Text); // the selection shrinks to nothing
        }

        [Fact]
        public void FindsTextForwardAndBackwardFromTheCursor()
        {
            var (cursor, range) = CreateCursor("one two one two", 0);

            // The expected spans show each search continuing from the previous match: 4..7 is
            // found first, then 12..15, and searching back for "one" from there finds 8..11.
            Assert.True(cursor.FindText("TWO", Ace_Direction.Ace_Direction_Forward, false));
            Assert.Equal((4, 7), range.Span);
            Assert.True(cursor.FindText("two", Ace_Direction.Ace_Direction_Forward, true)); // after the match, not the same one
            Assert.Equal((12, 15), range.Span);
            Assert.True(cursor.FindText("one", Ace_Direction.Ace_Direction_Backward, true));
            Assert.Equal((8, 11), range.Span);
            Assert.False(cursor.FindText("TWO", Ace_Direction.Ace_Direction_Forward, true)); // case-sensitive
            Assert.False(cursor.FindText("three", Ace_Direction.Ace_Direction_Backward, false));
            // A failed search leaves the range at the previous match.
            Assert.Equal((8, 11), range.Span);
        }

        [Fact]
        public void ReadsTheTextAttributesAtTheCursor()
        {
            var (cursor, range) = CreateCursor(Doc, 6);
            // The values go into the document's table, so GetAttributeValues on any range the
            // cursor makes over this text returns them.
            range.Attributes[(int)UIATextAttributeID.FontName] = "Segoe UI";
            range.Attributes[(int)UIATextAttributeID.FontSize] = 10.5;
            range.Attributes[(int)UIATextAttributeID.FontWeight] = 700;
            range.Attributes[(int)UIATextAttributeID.IsItalic] = true;
            range.Attributes[(int)UIATextAttributeID.UnderlineStyle] = 1;
            range.Attributes[(int)UIATextAttributeID.IsSuperscript] = true;
            range.Attributes[(int)UIATextAttributeID.StrikethroughStyle] = 3;
            range.Attributes[(int)UIATextAttributeID.Culture] = 1033;

            TextProperties properties = FatBuffers.CreateTextProperties(cursor.GetTextProperties());
            Assert.Equal("Segoe UI", properties.FontName);
            // The expected size 10 comes from 10.5, and underline style 1 and strikethrough style
            // 3 are expected as Single and Double.
            Assert.Equal(10, properties.FontSize);
            Assert.Equal(FontWeightStyle.Bold, properties.FontWeight);
            Assert.True(properties.IsItalic);
            Assert.Equal(LineStyle.Single, properties.Underline);
            Assert.True(properties.IsSuperscript);
            Assert.False(properties.IsSubscript);
            Assert.Equal(LineStyle.Double, properties.StrikeThrough);
            Assert.Equal(1033, properties.Culture);

            // Weights between the CSS steps round to bold above 500; a mixed value (not an int) is left out.
            FontWeightStyle Weight(object weight)
            {
                range.Attributes[(int)UIATextAttributeID.FontWeight] = weight;
                return FatBuffers.CreateTextProperties(cursor.GetTextProperties()).FontWeight;
            }
            Assert.Equal(FontWeightStyle.Bold, Weight(650));
            Assert.Equal(FontWeightStyle.Normal, Weight(450));
            Assert.Equal(FontWeightStyle.Normal, Weight(400));
            Assert.Equal(FontWeightStyle.Thin, Weight(100));
            Assert.Equal(FontWeightStyle.Any, Weight(new object()));
        }

        [Fact]
        public void ButtonOrLinkTextThatRendersNothingIsNotRenderable()
        {
            // The cursor argument only names the type for the static-method accessor, so null is
            // passed.
            bool IsRenderable(string text) => IsRenderableText(null, text);

            Assert.True(IsRenderable("Next page"));
            Assert.True(IsRenderable(" x "));
            Assert.False(IsRenderable(null));
            Assert.False(IsRenderable(""));
            Assert.False(IsRenderable(" \t\r\n"));
            Assert.False(IsRenderable("\uE001\u0007 \uFFFE")); // icon-font and control characters only
        }

        /// <summary>
        /// A null buffer fails here, before the bytes are read, which is how selector calls that
        /// must return output are checked.
        /// </summary>
        private static SelectorOutput Decode(byte[] bytes)
        {
            Assert.NotNull(bytes);
            return FatBuffers.CreateSelectorOutput(bytes);
        }

        // A cursor with a degenerate range at 'offset', set up as Cursor's constructor chain does. (Reflection would run
        // Position's type initializer, which creates the UIA client; these accessors do not.)
        private static (Edge.Cursor, FakeTextRange) CreateCursor(string text, int offset)
        {
            // GetUninitializedObject allocates the cursor without running any constructor, so
            // every field the tested calls read must be set below.
            var cursor = (Edge.Cursor)RuntimeHelpers.GetUninitializedObject(typeof(Edge.Cursor));
            IUIAutomationTextRange3 range = FakeTextRange.Create(new FakeDocument(text), offset, offset);
            Range(cursor) = range;
            // The focus range is a separate proxy at the same offsets, so moving m_range does not
            // move it.
            FocusRange(cursor) = (IUIAutomationTextRange3)range.Clone();
            ActiveEndpoint(cursor) = TextPatternRangeEndpoint.TextPatternRangeEndpoint_End;
            TreeNavigator(cursor) = new Edge.TreeNavigator();
            // The cast through object is needed because the proxy is typed as the interface. It is
            // the same object stored in m_range.
            return (cursor, (FakeTextRange)(object)range);
        }

        /// <summary>
        /// Each accessor's parameter is the type that declares the field. Passing the cursor to all
        /// of them relies on Cursor deriving from Position and Selector.
        /// </summary>
        [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "m_range")]
        private static extern ref IUIAutomationTextRange3 Range(Edge.Position position);

        [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "m_focusRange")]
        private static extern ref IUIAutomationTextRange3 FocusRange(Edge.Position position);

        [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "m_activeEndpoint")]
        private static extern ref TextPatternRangeEndpoint ActiveEndpoint(Edge.Selector selector);

        [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "m_treeNavigator")]
        private static extern ref Edge.TreeNavigator TreeNavigator(Edge.Cursor cursor);

        [UnsafeAccessor(UnsafeAccessorKind.StaticMethod, Name = "IsRenderableText")]
        private static extern bool IsRenderableText(Edge.Cursor cursor, string text);
    }

    public class FakeDocument
    {
        public FakeDocument(string text)
        {
            Text = text;
        }

        public string Text { get; }

        /// <summary>
        /// Each range's Select call appends its (start, end) here, in call order.
        /// </summary>
        public List<(int, int)> Selected { get; } = new List<(int, int)>();

        /// <summary>
        /// Values keyed by UIA text attribute id; an id that is not present is returned as null.
        /// </summary>
        public Dictionary<int, object> Attributes { get; } = new Dictionary<int, object>();

        // Where each unit starts: characters, words (after spaces), lines and paragraphs (after '\n'); one page, one document.
        public List<int> Starts(TextUnit unit)
        {
            // 0 is always a start and the loop stops before Text.Length, so the end of the text is
            // never a start; empty text gives just [0].
            var starts = new List<int> { 0 };
            for (int i = 1; i < Text.Length; i++)
            {
                // A word starts at a non-space after a space, or right after '\n' even when a
                // space follows. Pages, documents and any other unit have only the start at 0.
                bool start = unit switch
                {
                    TextUnit.TextUnit_Character => true,
                    TextUnit.TextUnit_Word => char.IsWhiteSpace(Text[i - 1]) && !char.IsWhiteSpace(Text[i]) || Text[i - 1] == '\n',
                    TextUnit.TextUnit_Line or TextUnit.TextUnit_Paragraph => Text[i - 1] == '\n',
                    _ => false,
                };
                if (start)
                {
                    starts.Add(i);
                }
            }
            return starts;
        }

        public (int, int) Enclosing(TextUnit unit, int offset)
        {
            List<int> starts = Starts(unit);
            // The unit holding 'offset' runs from the last start at or before it to the next start
            // or the end of the text. By line, offset 14 gives (11, 23) and offset 25 gives (23,
            // 31).
            int start = starts.Last(s => s <= offset);
            int next = starts.FirstOrDefault(s => s > start, Text.Length);
            return (start, Math.Max(next, start));
        }

        // Moves 'offset' by 'count' unit starts (the end of the text counts as one when 'toEnd'); returns how many it moved.
        public int MoveBy(TextUnit unit, ref int offset, int count, bool toEnd)
        {
            // For lines from 23 with count 1: without toEnd the stops are 0, 11 and 23 and none
            // follows, so the offset stays and 0 is returned. With toEnd, 31 is added, the offset
            // moves there and 1 is returned.
            List<int> stops = Starts(unit);
            if (toEnd)
            {
                stops.Add(Text.Length);
            }
            int moved = 0;
            int at = offset;
            // A negative count walks back one stop per step and moved keeps the sign; a count of 0
            // returns 0 at once.
            while (moved != count)
            {
                int? next = count > 0 ? stops.Where(s => s > at).Cast<int?>().FirstOrDefault() : stops.Where(s => s < at).Cast<int?>().LastOrDefault();
                if (next == null)
                {
                    break;
                }
                at = next.Value;
                moved += Math.Sign(count);
            }
            offset = at;
            return moved;
        }
    }

    // A UIA text range over a FakeDocument, following the UIA rules for the calls the Edge cursor makes.
    public class FakeTextRange : DispatchProxy
    {
        /// <summary>
        /// Shared with every clone and found range, so selections and attributes belong to the
        /// document, not to one range.
        /// </summary>
        private FakeDocument m_document;

        public int Start { get; private set; }

        public int End { get; private set; }

        public (int, int) Span => (Start, End);

        public List<(int, int)> Selected => m_document.Selected;

        public Dictionary<int, object> Attributes => m_document.Attributes;

        public static IUIAutomationTextRange3 Create(FakeDocument document, int start, int end)
        {
            IUIAutomationTextRange3 proxy = Create<IUIAutomationTextRange3, FakeTextRange>();
            var range = (FakeTextRange)(object)proxy;
            range.m_document = document;
            range.Start = start;
            range.End = end;
            return proxy;
        }

        private int Point(TextPatternRangeEndpoint endpoint) => endpoint == TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start ? Start : End;

        /// <summary>
        /// Keeps Start ≤ End: moving one endpoint past the other drags the other along, so setting
        /// Start to 20 on (6, 11) gives (20, 20).
        /// </summary>
        private void SetPoint(TextPatternRangeEndpoint endpoint, int offset)
        {
            if (endpoint == TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start)
            {
                Start = offset;
                End = Math.Max(End, offset);
            }
            else
            {
                End = offset;
                Start = Math.Min(Start, offset);
            }
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            switch (method.Name)
            {
                case "Clone":
                    return Create(m_document, Start, End);
                case "Compare":
                    var other = (FakeTextRange)args[0];
                    // Returns 1 for the same span and 0 otherwise, an integer rather than a bool.
                    return Start == other.Start && End == other.End ? 1 : 0;
                case "CompareEndpoints":
                    // Negative, zero or positive as this range's endpoint is before, at or after
                    // the other range's endpoint.
                    return Point((TextPatternRangeEndpoint)args[0]).CompareTo(((FakeTextRange)args[1]).Point((TextPatternRangeEndpoint)args[2]));
                // Expands from Start only; the old End is dropped.
                case "ExpandToEnclosingUnit":
                    (Start, End) = m_document.Enclosing((TextUnit)args[0], Start);
                    return null;
                case "GetText":
                    string text = m_document.Text.Substring(Start, End - Start);
                    int maxLength = (int)args[0];
                    // A negative maxLength returns the whole text; otherwise longer text is cut,
                    // so GetText(3) on (0, 11) gives "alp".
                    return maxLength >= 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
                case "Move":
                {
                    // A collapsed range moves as a point. A range with width moves by its Start
                    // and then covers the whole unit at the new offset. The end of the text is not
                    // a stop here.
                    bool degenerate = Start == End;
                    int offset = Start;
                    int moved = m_document.MoveBy((TextUnit)args[0], ref offset, (int)args[1], false);
                    (Start, End) = degenerate ? (offset, offset) : m_document.Enclosing((TextUnit)args[0], offset);
                    return moved;
                }
                case "MoveEndpointByUnit":
                {
                    var endpoint = (TextPatternRangeEndpoint)args[0];
                    int offset = Point(endpoint);
                    // Endpoints may stop at the end of the text, which is how a selection can
                    // reach offset 31.
                    int moved = m_document.MoveBy((TextUnit)args[1], ref offset, (int)args[2], true);
                    SetPoint(endpoint, offset);
                    return moved;
                }
                case "MoveEndpointByRange":
                    SetPoint((TextPatternRangeEndpoint)args[0], ((FakeTextRange)args[1]).Point((TextPatternRangeEndpoint)args[2]));
                    return null;
                case "FindText":
                {
                    // args hold the text, a backward flag and an ignore-case flag. The search
                    // stays inside this range and found offsets are relative to Start, so "TWO"
                    // ignoring case in (0, 15) of "one two one two" gives (4, 7).
                    var comparison = (int)args[2] != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                    string scope = m_document.Text.Substring(Start, End - Start);
                    int found = (int)args[1] != 0 ? scope.LastIndexOf((string)args[0], comparison) : scope.IndexOf((string)args[0], comparison);
                    return found < 0 ? null : Create(m_document, Start + found, Start + found + ((string)args[0]).Length);
                }
                case "GetAttributeValues":
                    // One value per requested id, in the same order, with null where the document
                    // has none.
                    return ((int[])args[0]).Select(id => m_document.Attributes.TryGetValue(id, out object value) ? value : null).ToArray();
                case "Select":
                    // Only records the span; the range's offsets do not change.
                    m_document.Selected.Add((Start, End));
                    return null;
                case "ScrollIntoView":
                    return null;
                case "GetEnclosingElement":
                case "GetEnclosingElementBuildCache":
                    return null; // plain text: no element such as a tree item encloses it
                default:
                    // Any other call fails the test with the method's name, so a new call by the
                    // cursor shows up at once.
                    throw new NotSupportedException(method.Name);
            }
        }
    }
}
