/*
 * Drives MathServer.MathServer and MathContent the way a host would: the server turns MathML into
 * spoken descriptions and braille strings, and each MathContent then navigates the expression the
 * server last described, reporting focus text, mode, summaries and events. All tests share the one
 * server field, so Dispose undoes the directory, braille and enable calls that the settings test
 * makes, then removes the temp folder. Navigation tests add handlers on content.Events and remove
 * them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MathServer;
using Xunit;

namespace Tests
{
    // The host (screen reader) creates MathServer and MathContent directly, as the COM class factory would.
    public class Part_015_MathServerTests : IDisposable
    {
        /// <summary>
        /// Windows virtual-key codes passed to NavigateByKeyPress; the long division test also
        /// passes 0x09 directly, which is not among them.
        /// </summary>
        private const int VK_BACK = 0x08, VK_RETURN = 0x0D, VK_END = 0x23, VK_HOME = 0x24, VK_LEFT = 0x25,
            VK_UP = 0x26, VK_RIGHT = 0x27, VK_DOWN = 0x28;

        /// <summary>
        /// Addition stack of 123 plus 45 over a line and 168. Its description reads a leading blank
        /// in each row, so the first digit of 123 sits in column 2 of 4.
        /// </summary>
        private const string Stack = "<math><mstack><mn>123</mn><msrow><mo>+</mo><mn>45</mn></msrow><msline/><mn>168</mn></mstack></math>";
        /// <summary>
        /// Child order is divisor, quotient, dividend: the asserted description reads 1 2 3 divided
        /// by 3, quotient 4 1.
        /// </summary>
        private const string LongDivision = "<math><mlongdiv><mn>3</mn><mn>41</mn><mn>123</mn></mlongdiv></math>";
        /// <summary>
        /// The second row holds a single cell spanning both columns, which the table test uses to
        /// reach the last column of a short row.
        /// </summary>
        private const string Table = "<math><mtable><mtr><mtd><mn>1</mn></mtd><mtd><mn>2</mn></mtd></mtr><mtr><mtd columnspan=\"2\"><mi>a</mi></mtd></mtr></mtable></math>";

        private readonly MathServer.MathServer m_server = new MathServer.MathServer();
        /// <summary>
        /// A fresh temp subfolder per instance. Only the settings test creates it, and Dispose
        /// deletes it only when it exists.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "p015-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Null directories, braille code 0 and MathCat enabled put back what
            // SettingsCallsChangeTheDescriptionAndBraille changes; these calls run even after
            // tests that changed nothing.
            m_server.SetSettingsBaseDirectories(null, null);
            m_server.SetSettingsDirectories(null, null);
            m_server.SetMathCatBrailleCode(0);
            m_server.SetIsMathCatEnabled(true);
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// MathContent takes no argument, so it picks up the expression from the preceding
        /// GetDescription call; the description string itself is discarded.
        /// </summary>
        private MathContent ContentOf(string mathML)
        {
            m_server.GetDescription(mathML);
            return new MathContent();
        }

        /// <summary>
        /// Each row pairs one MathML input with its exact description and braille; the braille for
        /// the table, the stack and the long division has one line per row, joined by newlines.
        /// </summary>
        [Theory]
        [InlineData("<math><mfrac><mn>1</mn><mi>x</mi></mfrac></math>", "1 over x", "⠹⠂⠌⠭⠼")]
        [InlineData("<math><mfrac><mrow><mi>a</mi><mo>+</mo><mi>b</mi></mrow><mn>7</mn></mfrac><mo>=</mo><mn>12</mn></math>",
            "fraction a plus b over 7 end fraction equals 12", "⠹⠁⠬⠃⠌⠶⠼⠀⠨⠅⠀⠼⠂⠆")]
        [InlineData("<math><mroot><mn>8</mn><mn>3</mn></mroot><mo>=</mo><msqrt><mn>4</mn></msqrt></math>",
            "root index 3 of 8 end root equals square root of 4 end root", "⠣⠒⠜⠦⠻⠀⠨⠅⠀⠜⠲⠻")]
        [InlineData(Table, "table with 2 rows and 2 columns: row: 1 2; row: a;", "⠼⠂⠀⠼⠆⠀\n⠁")]
        [InlineData(Stack, "blank 1 2 3 plus blank 4 5 line blank 1 6 8", "⠼⠂⠆⠒\n⠬⠲⠢\n⠒⠒⠒⠒\n⠼⠂⠖⠦")]
        [InlineData(LongDivision, "1 2 3 divided by 3, quotient 4 1", "⠼⠒\n⠼⠲⠂\n⠼⠂⠆⠒")]
        public void DescribesAndBraillesMathML(string mathML, string description, string braille)
        {
            Assert.Equal(description, m_server.GetDescription(mathML));
            Assert.Equal(braille, m_server.GetBraille(mathML));
        }
        [Fact]
        public void NavigatesIntoAndOutOfPartsAndRaisesEventsToEverySink()
        {
            IMathContent content = ContentOf("<math><mi>x</mi><mo>+</mo><mfrac><mn>1</mn><mn>2</mn></mfrac></math>");
            var navigator = (IMathCatNavigator)content;
            var heard = new List<string>();
            var second = new List<string>();
            // Two handlers on OnNextSubequation write to separate lists, which shows that every
            // subscriber hears the event.
            ContentUpdatedHandler next = () => heard.Add("next"), prior = () => heard.Add("prior"),
                child = () => heard.Add("child"), parent = () => heard.Add("parent"), noNext = () => heard.Add("no next"),
                alsoNext = () => second.Add("next");
            content.Events.OnNextSubequation += next;
            content.Events.OnNextSubequation += alsoNext;
            content.Events.OnPriorSubequation += prior;
            content.Events.OnFirstChildSubequation += child;
            content.Events.OnParentSubequation += parent;
            content.Events.NoNextSubequation += noNext;
            try
            {
                // Before any key is pressed, focus is on the first child, x.
                var spoken = new List<string> { content.GetDescriptionOfFocusedItem() };
                // Traced: right goes to plus, right to the fraction, down into its numerator 1,
                // right to 2, right again finds no next part so focus stays on 2, up to the
                // fraction, left back to plus.
                foreach (int key in new[] { VK_RIGHT, VK_RIGHT, VK_DOWN, VK_RIGHT, VK_RIGHT, VK_UP, VK_LEFT })
                {
                    navigator.NavigateByKeyPress(key, false, false, false, false);
                    spoken.Add(content.GetDescriptionOfFocusedItem());
                }
                Assert.Equal(new[] { "x", "plus", "fraction 1 over 2 end fraction", "1", "2", "2", "fraction 1 over 2 end fraction", "plus" }, spoken);
                // One event per key press, in order; the failed right move raises
                // NoNextSubequation instead of OnNextSubequation.
                Assert.Equal(new[] { "next", "next", "child", "next", "no next", "parent", "prior" }, heard);
                // alsoNext hears only the three successful right moves, matching the three next
                // entries in heard.
                Assert.Equal(new[] { "next", "next", "next" }, second);
                // Moving into and out of the fraction never leaves equation mode.
                Assert.Equal((int)NavigationMode.Equation, content.Mode);
            }
            finally
            {
                // Removes each handler added above, even when an assertion fails.
                content.Events.OnNextSubequation -= next;
                content.Events.OnNextSubequation -= alsoNext;
                content.Events.OnPriorSubequation -= prior;
                content.Events.OnFirstChildSubequation -= child;
                content.Events.OnParentSubequation -= parent;
                content.Events.NoNextSubequation -= noNext;
            }
        }
        [Fact]
        public void NavigatesAStackByRowAndColumnAndSummarizesIt()
        {
            IMathContent content = ContentOf(Stack);
            var navigator = (IMathCatNavigator)content;
            int columnMoves = 0;
            ContentUpdatedHandler nextColumn = () => columnMoves++;
            content.Events.OnStackNextColumn += nextColumn;
            try
            {
                Assert.Equal((int)NavigationMode.Stack, content.Mode);
                // The summary gives the sum and the grid size: 4 columns because the blank column
                // sits left of the three-digit numbers, and 4 rows counting the line.
                Assert.Equal("123 plus 45; 4 columns 4 rows", content.GetSummary());
                Assert.True(navigator.NavigateByKeyPress(VK_RIGHT, false, false, false, false));
                // Argument 3 gives both row and column; 1 gives only the column and 2 only the
                // row, as the asserts below show.
                Assert.Equal("1, addend row 1 hundreds column 2", content.GetDescriptionOfFocusedItemEx(3));
                // Down goes to row 2 and End to its last column, reaching the 5 of 45 in the ones
                // column.
                Assert.True(navigator.NavigateByKeyPress(VK_DOWN, false, false, false, false));
                Assert.True(navigator.NavigateByKeyPress(VK_END, false, false, false, false));
                Assert.Equal("5, ones column 4 of 4", content.GetDescriptionOfFocusedItemEx(1));
                Assert.Equal("5, addend row 2 of 4", content.GetDescriptionOfFocusedItemEx(2));
                // With no argument, only the focused digit is spoken.
                Assert.Equal("5", content.GetDescriptionOfFocusedItem());
                // Of the three moves, exactly one raised OnStackNextColumn.
                Assert.Equal(1, columnMoves);
            }
            finally
            {
                content.Events.OnStackNextColumn -= nextColumn;
            }
        }

        [Fact]
        public void SummarizesLongDivisionAsDividendDividedByDivisor()
        {
            IMathContent content = ContentOf(LongDivision);
            Assert.Equal((int)NavigationMode.LongDivision, content.Mode);
            Assert.Equal("1 2 3 divided by 3 equals 4 1", content.GetSummary());
            // Initial focus is the divisor; key 0x09 then moves to the first digit of the
            // dividend, in its hundreds column.
            Assert.Equal("3, divisor row 1 ones column 1", content.GetDescriptionOfFocusedItemEx(3));
            Assert.True(((IMathCatNavigator)content).NavigateByKeyPress(0x09, false, false, false, false));
            Assert.Equal("1, dividend row 1 hundreds column 1", content.GetDescriptionOfFocusedItemEx(3));
        }

        [Fact]
        public void NavigatesATableWithASpannedRowAndGivesItsCoordinates()
        {
            IMathContent content = ContentOf(Table);
            var navigator = (IMathCatNavigator)content;
            int alreadyLast = 0;
            ContentUpdatedHandler onAlreadyLast = () => alreadyLast++;
            content.Events.AlreadyOnTableLastColumn += onAlreadyLast;
            try
            {
                // The table summary stops after the dimensions, unlike the full description, which
                // lists the rows.
                Assert.Equal("table with 2 rows and 2 columns: ", content.GetSummary());
                // Argument 127 gives row and column, the same shape as argument 3.
                Assert.Equal("1, row 1 column 1", content.GetDescriptionOfFocusedItemEx(127));
                Assert.True(navigator.NavigateByKeyPress(VK_END, false, false, false, false));
                Assert.Equal("2, row 1 column 2", content.GetDescriptionOfFocusedItemEx(3));
                // Down moves to row 2, whose single spanning cell a is already its last column, so
                // End returns false and raises AlreadyOnTableLastColumn once.
                Assert.True(navigator.NavigateByKeyPress(VK_DOWN, false, false, false, false));
                Assert.False(navigator.NavigateByKeyPress(VK_END, false, false, false, false));
                Assert.Equal(1, alreadyLast);
                Assert.Equal("a, row 2 of 2", content.GetDescriptionOfFocusedItemEx(2));
                // The braille summary carries only the coordinates of the focus, and the spanning
                // cell counts as column 1.
                Assert.Equal("row 2 column 1", content.GetBrailleSummary());

                // From the start, End with the third boolean argument true lands on the table's
                // last cell, a, instead of the end of row 1.
                navigator.NavigateToStart();
                Assert.True(navigator.NavigateByKeyPress(VK_END, false, true, false, false));
                Assert.Equal("a, row 2 column 1", content.GetDescriptionOfFocusedItemEx(3));
                // Return switches to equation mode and Back returns to table mode, and each press
                // is reported as handled.
                Assert.True(navigator.NavigateByKeyPress(VK_RETURN, false, false, false, false));
                Assert.Equal((int)NavigationMode.Equation, content.Mode);
                Assert.True(navigator.NavigateByKeyPress(VK_BACK, false, false, false, false));
                Assert.Equal((int)NavigationMode.Table, content.Mode);
            }
            finally
            {
                content.Events.AlreadyOnTableLastColumn -= onAlreadyLast;
            }
        }

        [Fact]
        public void GivesTheViewerMathMLWithMathJaxHighlightOffsets()
        {
            IMathContent content = ContentOf("<math><mi>x</mi><mo>=</mo><mfrac><mn>1</mn><mn>2</mn></mfrac></math>");
            var navigator = (IMathCatNavigator)content;
            // hlOffset values number the elements in document order from 2: math 2, x 3, the
            // equals sign 4, mfrac 5, then the two mn children 6 and 7.
            Assert.Equal("<math hlOffset=\"2\"><mi hlOffset=\"3\">x</mi><mo hlOffset=\"4\">=</mo><mfrac hlOffset=\"5\">"
                + "<mn hlOffset=\"6\">1</mn><mn hlOffset=\"7\">2</mn></mfrac></math>", content.MathMLForViewer);
            // CurrentNodeId uses the same numbers: focus starts on x (3), and two right presses
            // pass the equals sign (4) to reach the fraction (5).
            Assert.Equal("3", navigator.CurrentNodeId);
            navigator.NavigateByKeyPress(VK_RIGHT, false, false, false, false);
            navigator.NavigateByKeyPress(VK_RIGHT, false, false, false, false);
            Assert.Equal("5", navigator.CurrentNodeId);
            // The braille covers the whole expression, and its breakable offsets come back as one
            // comma-separated string.
            Assert.Equal("⠭⠀⠨⠅⠀⠹⠂⠌⠆⠼", content.GetBraille());
            Assert.Equal("1,4", content.GetBrailleBreakableOffsets());
        }

        [Fact]
        public void SettingsCallsChangeTheDescriptionAndBraille()
        {
            const string fraction = "<math><mfrac><mn>1</mn><mi>x</mi></mfrac></math>";
            string user = Path.Combine(m_folder, "user");
            // Two folders, base/deu and user, each get their own MathDescriber.xml with a
            // different Fraction template, so the output shows which file was read.
            Directory.CreateDirectory(Path.Combine(m_folder, "base", "deu"));
            Directory.CreateDirectory(user);
            File.WriteAllText(Path.Combine(user, "MathDescriber.xml"), Describer("{0} divided by {1}"));
            File.WriteAllText(Path.Combine(m_folder, "base", "deu", "MathDescriber.xml"), Describer("{0} durch {1}"));

            // Only the first settings directory is set, so the describer file comes from user.
            m_server.SetSettingsDirectories(user, null);
            Assert.Equal("1 divided by x", m_server.GetDescription(fraction));
            File.WriteAllText(Path.Combine(user, "MathDescriber.xml"), Describer("{0} upon {1}"));
            Assert.Equal("1 divided by x", m_server.GetDescription(fraction));   // the language file is cached
            // ResetCache drops the cached language file, so the rewritten upon template is read.
            m_server.ResetCache();
            Assert.Equal("1 upon x", m_server.GetDescription(fraction));

            // With a base directory set, speech language 0x0407 makes the server read base/deu.
            m_server.SetSettingsBaseDirectories(null, Path.Combine(m_folder, "base"));
            m_server.SetSpeechLanguage(0x0407);
            Assert.Equal("1 durch x", m_server.GetDescription(fraction));
            m_server.SetSpeechLanguage(0x0409);   // no enu folder: the settings folder's file
            Assert.Equal("1 upon x", m_server.GetDescription(fraction));

            // The UEB braille code changes the braille output; disabling MathCat then makes
            // GetBraille return an empty string.
            m_server.SetMathCatBrailleCode((int)MathCatDotNetAPI.Enums.BrailleCode.UEB);
            Assert.Equal("⠷⠼⠁⠨⠌⠭⠾", m_server.GetBraille(fraction));
            m_server.SetIsMathCatEnabled(false);
            Assert.Equal("", m_server.GetBraille(fraction));
        }

        [Fact]
        public void MalformedMathMLGivesTheDescriptionError()
        {
            // Unclosed math and a non-math root both yield the fixed error text from
            // GetDescription, while GetBraille throws MathCatException on the unclosed input.
            Assert.Equal("Unable to describe this math.", m_server.GetDescription("<math><mi>x</mi>"));
            Assert.Equal("Unable to describe this math.", m_server.GetDescription("<html><p>x</p></html>"));
            Assert.Throws<MathCatDotNetAPI.Errors.MathCatException>(() => m_server.GetBraille("<math><mi>x</mi>"));
        }

        /// <summary>
        /// Builds a one-element describer language file; ParameterizeChildren fills {0} and {1}
        /// with the fraction's numerator and denominator, giving 1 divided by x.
        /// </summary>
        private static string Describer(string fraction)
        {
            return "<Language><Elements><Fraction ParameterizeChildren=\"true\">" + fraction + "</Fraction></Elements></Language>";
        }
    }
}
