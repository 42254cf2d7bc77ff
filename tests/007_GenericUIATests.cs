/*
 * Checks the generic UIA cursor's content buffers, element text and word splitting against fake
 * elements. FakeElement answers every interface call from a table keyed by member name. Element
 * builds a control from default cached properties, and each test adds or overrides entries such as
 * a toggle or grid pattern. Content tests read the generated bytes back through FatBuffers, and
 * word tests reach the parser through the Words subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GenericUIA;
using Interop.UIAutomation;
using WelteRen;
using Xunit;

namespace Tests
{
    public class Part_007_GenericUIATests
    {
        // The cursor's TextPosition splits the element text into words with its WordParser
        private class Words : TextPosition
        {
            /// <summary>
            /// Flattens the parser's entries into (start, end, word) tuples, where end is the
            /// offset of the word's last character, so "Hello" at the start of the text comes back
            /// as (0, 4).
            /// </summary>
            public static List<(int start, int end, string word)> Of(string text, bool onlyOnWhitespace = false)
                => new WordParser().Parse(text, onlyOnWhitespace).Select(w => (w.Key.startOffset, w.Key.endOffset, w.Value)).ToList();
        }

        // An element (or pattern) as UIA would hand it to the cursor: its cached properties and patterns from a table
        public class FakeElement : DispatchProxy
        {
            /// <summary>
            /// Keys are a property name without its "get_" prefix, a method name, or "Method:id"
            /// for the two cached lookups that take an id.
            /// </summary>
            public Dictionary<string, object> Values = new();

            /// <summary>
            /// The proxy that DispatchProxy returns is itself a FakeElement, hence the cast through
            /// object to reach Values; a name given twice keeps its last value.
            /// </summary>
            public static T Create<T>(params (string name, object value)[] values) where T : class
            {
                T fake = DispatchProxy.Create<T, FakeElement>();
                foreach (var (name, value) in values)
                    ((FakeElement)(object)fake).Values[name] = value;
                return fake;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // A getter such as get_CachedName looks up "CachedName", while
                // GetCachedPropertyValue with the IsValuePatternAvailable id looks up
                // "GetCachedPropertyValue:" followed by that id, so each id has its own entry.
                string key = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
                if (method.Name is "GetCachedPropertyValue" or "GetCachedPattern")
                    key = $"{method.Name}:{args[0]}";
                if (Values.TryGetValue(key, out object value))
                    return value;
                // Anything missing from the table gives the type's default: 0 or false for value
                // types, and null for references and void.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        // Public UI Automation ids (UIAutomationClient.h)
        private const int ButtonType = 50000, CheckBoxType = 50002, GroupType = 50026, TableType = 50036;
        private const int GridPattern = 10006, TogglePattern = 10015;
        private const int IsValuePatternAvailable = 30043, LandmarkType = 30157, HeadingLevel = 30173;
        private const int NavigationLandmark = 80003, HeadingLevelNone = 80050;

        /// <summary>
        /// Each element starts with empty help text, enabled, with no value pattern, no landmark
        /// and no heading level. 'more' is appended after these defaults, so in Create an entry
        /// with the same key replaces the default.
        /// </summary>
        private static IUIAutomationElement7 Element(int controlType, string name, string localizedType, params (string, object)[] more)
        {
            var values = new List<(string, object)>
            {
                ("CachedControlType", controlType), ("CachedName", name), ("CachedLocalizedControlType", localizedType),
                ("CachedHelpText", ""), ("CachedIsEnabled", 1), ("GetRuntimeId", new[] { 42, controlType }),
                ($"GetCachedPropertyValue:{IsValuePatternAvailable}", false), ($"GetCachedPropertyValue:{LandmarkType}", 0),
                ($"GetCachedPropertyValue:{HeadingLevel}", HeadingLevelNone),
            };
            values.AddRange(more);
            return FakeElement.Create<IUIAutomationElement7>(values.ToArray());
        }

        [Fact]
        public void ContentOfAButtonCarriesItsLabelAndTheTextSplitAtTheCaret()
        {
            // Caret offset 2 splits "Hello" into "He" and "llo", which are expected as text
            // children on either side of a caret child. The label is expected as "OK", taken from
            // the name "OK button".
            byte[] bytes = ContentGenerator.CreateWelteRenBuffer(Element(ButtonType, "OK button", "button"), "Hello", 2);

            Content content = FatBuffers.CreateContent(bytes);
            Button button = content.Data;
            Assert.Equal("OK", button.Label);
            Assert.Equal(ButtonToggleState.None, button.ToggleState);
            Assert.False(button.ControlProperties.IsDisabled);
            Assert.Equal(3, content.Children.Count);
            Assert.Equal("He", ((Text)content.Children[0].Data).Str);
            Assert.True(content.Children[1].Data.IsCaret());
            Assert.Equal("llo", ((Text)content.Children[2].Data).Str);
        }

        [Fact]
        public void ContentOfACheckboxTakesItsStateFromTheTogglePattern()
        {
            var toggle = FakeElement.Create<IUIAutomationTogglePattern>(("CachedToggleState", ToggleState.ToggleState_On));
            // The toggle pattern is reachable only through GetCachedPattern with the TogglePattern
            // id, and its CachedToggleState of On is expected to give Checked.
            var element = Element(CheckBoxType, "Agree", "check box", ($"GetCachedPattern:{TogglePattern}", toggle));

            Content content = ContentGenerator.Create(element);
            Checkbox checkbox = content.Data;
            Assert.Equal(CheckboxState.Checked, checkbox.State);
            Assert.Equal("Agree", checkbox.Label);
            Assert.True(content.Children[0].Data.IsCaret());
            Assert.Equal("Agree", ((Text)content.Children[1].Data).Str);
        }

        [Fact]
        public void ContentOfALandmarkGroupIsARegionNamedByItsLandmark()
        {
            // The landmark is set both as the cached property value for LandmarkType and as
            // CachedLandmarkType, so either lookup gives navigation. With an empty name, the
            // expected label is "navigation landmark".
            var element = Element(GroupType, "", "group", ($"GetCachedPropertyValue:{LandmarkType}", NavigationLandmark), ("CachedLandmarkType", NavigationLandmark));

            Region region = ContentGenerator.Create(element).Data;
            Assert.Equal(RegionType.Navigation, region.Type);
            Assert.Equal("navigation landmark", region.Label);
        }

        [Fact]
        public void TableTextGivesColumnsThenRowsAndTheNestingLevel()
        {
            var grid = FakeElement.Create<IUIAutomationGridPattern>(("CachedRowCount", 2), ("CachedColumnCount", 3));
            var table = Element(TableType, "Prices", "table", ($"GetCachedPattern:{GridPattern}", grid));

            // With 2 rows and 3 columns, the expected start text names columns first. Nesting
            // level 0 adds nothing, level 1 appends "nesting level 1", and NoContainer gives only
            // the name.
            Assert.Equal("table with 3 columns and 2 rows", UIAElementUtilities.GetElementText(table, ContainerStatus.ContainerStart, 0));
            Assert.Equal("table with 3 columns and 2 rows nesting level 1", UIAElementUtilities.GetElementText(table, ContainerStatus.ContainerStart, 1));
            Assert.Equal("table end nesting level 1", UIAElementUtilities.GetElementText(table, ContainerStatus.ContainerEnd, 1));
            Assert.Equal("Prices", UIAElementUtilities.GetElementText(table, ContainerStatus.NoContainer, 0));
        }

        [Fact]
        public void WordParserSplitsWordsAndPunctuationWithTheirOffsets()
        {
            var words = Words.Of("Hello, world.");
            // The space at offset 6 belongs to no word, while each punctuation mark is a
            // one-character word.
            Assert.Equal(new[] { (0, 4, "Hello"), (5, 5, ","), (7, 11, "world"), (12, 12, ".") }, words);
        }

        [Fact]
        public void WordParserGivesNoEmptyWordWhenTextStartsWithPunctuationOrSpace()
        {
            Assert.Equal(new[] { (0, 0, "("), (1, 1, "a"), (2, 2, ")") }, Words.Of("(a)"));
            Assert.Equal(new[] { (1, 2, "Hi") }, Words.Of(" Hi"));
        }

        [Fact]
        public void WordParserWithoutValuePatternSplitsOnlyOnWhitespaceAndKeepsLineTerminators()
        {
            Assert.Equal(new[] { (0, 2, "a,b"), (4, 4, "c") }, Words.Of("a,b c", onlyOnWhitespace: true));
            // With whitespace-only splitting the comma stays inside "a,b", but a carriage return
            // still stands alone as a word.
            Assert.Equal(new[] { (0, 0, "a"), (1, 1, "\r"), (2, 2, "b") }, Words.Of("a\rb", onlyOnWhitespace: true));
        }
    }
}
