// Stands in for UIAExtensions of the product's closed UIA helper library: extension methods over the UI Automation
// client interfaces that take the UIAConstants enums, and text-range, element and string helpers, each doing its work
// through the UIA interfaces (Interop.UIAutomation). Class UIAExtensions holds the forms 007 calls by plain name
// (`using static UIAExtensions.UIAExtensions;`); UIAExtensionMethods the extension forms (`using UIAExtensions;`).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Interop.UIAutomation;
using UIAConstants;

namespace UIAExtensions
{
    internal static class UIAExtensions
    {
        public static bool IsEmpty(string text) => text.IsEmpty();
        public static bool IsNotEmpty(string text) => text.IsNotEmpty();
        public static bool IsValuePatternAvailable(IUIAutomationElement element) => element.IsValuePatternAvailable();
        public static IUIAutomationValuePattern GetValuePattern(IUIAutomationElement element) =>
            UIAExtensionMethods.CachedOrCurrentPattern(element, UIAPatternID.Value) as IUIAutomationValuePattern;
        public static dynamic GetCachedPattern(IUIAutomationElement element, UIAPatternID pattern) => element.GetCachedPattern(pattern);
        public static IUIAutomationTextPattern FindTextPattern(IUIAutomationElement element) => element.FindTextPattern();
    }

    internal static class UIAExtensionMethods
    {
        private const TextPatternRangeEndpoint Start = TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start;
        private const TextPatternRangeEndpoint End = TextPatternRangeEndpoint.TextPatternRangeEndpoint_End;

        // strings
        public static bool IsEmpty(this string text) => string.IsNullOrEmpty(text);
        public static bool IsNotEmpty(this string text) => !string.IsNullOrEmpty(text);

        // cache requests and the automation object, with UIAConstants ids
        public static void AddProperty(this IUIAutomationCacheRequest request, UIAPropertyID property) => request.AddProperty((int)property);
        public static void AddPattern(this IUIAutomationCacheRequest request, UIAPatternID pattern) => request.AddPattern((int)pattern);
        public static void AddProperties(this IUIAutomationCacheRequest request, UIAPropertyID[] properties)
        {
            foreach (var property in properties)
                request.AddProperty((int)property);
        }
        public static void AddPatterns(this IUIAutomationCacheRequest request, UIAPatternID[] patterns)
        {
            foreach (var pattern in patterns)
                request.AddPattern((int)pattern);
        }
        public static void AddPropertyChangedEventHandler(this IUIAutomation automation, IUIAutomationElement element, TreeScope scope,
            IUIAutomationCacheRequest cacheRequest, IUIAutomationPropertyChangedEventHandler handler, UIAPropertyID[] properties) =>
            automation.AddPropertyChangedEventHandler(element, scope, cacheRequest, handler, properties.Select(p => (int)p).ToArray());

        // elements
        public static dynamic GetCachedPattern(this IUIAutomationElement element, UIAPatternID pattern) => element.GetCachedPattern((int)pattern);
        public static dynamic GetCachedPropertyValue(this IUIAutomationElement element, UIAPropertyID property) => element.GetCachedPropertyValue((int)property);

        // An element read without a cache request (or without this id in it) fails the cached read: E_INVALIDARG.
        internal static object CachedOrCurrentPattern(IUIAutomationElement element, UIAPatternID pattern)
        {
            try
            {
                return element.GetCachedPattern((int)pattern);
            }
            catch (Exception e) when (e is COMException || e is ArgumentException)
            {
                return element.GetCurrentPattern((int)pattern);
            }
        }

        private static bool CachedOrCurrentFlag(IUIAutomationElement element, UIAPropertyID property)
        {
            object value;
            try
            {
                value = element.GetCachedPropertyValue((int)property);
            }
            catch (Exception e) when (e is COMException || e is ArgumentException)
            {
                value = element.GetCurrentPropertyValue((int)property);
            }
            return value is bool flag && flag;
        }

        public static bool IsValuePatternAvailable(this IUIAutomationElement element) => CachedOrCurrentFlag(element, UIAPropertyID.IsValuePatternAvailable);
        public static bool IsGridItemPatternAvailable(this IUIAutomationElement element) => CachedOrCurrentFlag(element, UIAPropertyID.IsGridItemPatternAvailable);
        public static bool IsSelectionPatternAvailable(this IUIAutomationElement element) => CachedOrCurrentFlag(element, UIAPropertyID.IsSelectionPatternAvailable);
        public static bool IsFocusable(this IUIAutomationElement element) => CachedOrCurrentFlag(element, UIAPropertyID.IsKeyboardFocusable);

        /// <summary>Whether the element's cached ARIA properties give it an aria-label ("label=...;").</summary>
        public static bool CachedHasAriaLabel(this IUIAutomationElement element)
        {
            string aria = element.CachedAriaProperties;
            if (string.IsNullOrEmpty(aria))
                return false;
            foreach (var pair in aria.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq).Trim().Equals("label", StringComparison.OrdinalIgnoreCase) && pair.Substring(eq + 1).Trim().Length > 0)
                    return true;
            }
            return false;
        }

        /// <summary>Activates the element: invoke, else toggle, else select.</summary>
        public static bool Click(this IUIAutomationElement element)
        {
            if (element.GetCurrentPattern((int)UIAPatternID.Invoke) is IUIAutomationInvokePattern invoke)
                invoke.Invoke();
            else if (element.GetCurrentPattern((int)UIAPatternID.Toggle) is IUIAutomationTogglePattern toggle)
                toggle.Toggle();
            else if (element.GetCurrentPattern((int)UIAPatternID.SelectionItem) is IUIAutomationSelectionItemPattern item)
                item.Select();
            else
                return false;
            return true;
        }

        /// <summary>UIA's right click: shows the element's context menu; false when the element cannot.</summary>
        public static bool RightClick(this IUIAutomationElement element)
        {
            if (element is not IUIAutomationElement3 element3)
                return false;
            element3.ShowContextMenu();
            return true;
        }

        private static readonly Lazy<IUIAutomation> s_automation = new Lazy<IUIAutomation>(() => new CUIAutomation());

        /// <summary>The text pattern of the element, else of its nearest ancestor that has one (the document or edit
        /// holding it: 010 takes each element's text range from it with RangeFromChild).</summary>
        public static IUIAutomationTextPattern FindTextPattern(this IUIAutomationElement element)
        {
            for (var current = element; current != null; current = s_automation.Value.RawViewWalker.GetParentElement(current))
            {
                if (current.GetCurrentPattern((int)UIAPatternID.Text) is IUIAutomationTextPattern pattern)
                    return pattern;
            }
            return null;
        }

        public static IUIAutomationTextPattern FindTextPatternOrThrow(this IUIAutomationElement element) =>
            element.FindTextPattern() ?? throw new InvalidOperationException("The element has no text pattern");

        public static IUIAutomationTextChildPattern GetTextChildPattern(this IUIAutomationElement element) =>
            element.GetCurrentPattern((int)UIAPatternID.TextChild) as IUIAutomationTextChildPattern;

        public static string GetRuntimeIDAsString(this IUIAutomationElement element) => string.Join(".", element.GetRuntimeId() ?? Array.Empty<int>());

        public static IEnumerable<IUIAutomationElement> Iterate(this IUIAutomationElementArray elements)
        {
            int length = elements?.Length ?? 0;
            for (int i = 0; i < length; ++i)
                yield return elements.GetElement(i);
        }

        public static IEnumerable<IUIAutomationElement> ReverseIterate(this IUIAutomationElementArray elements)
        {
            for (int i = (elements?.Length ?? 0) - 1; i >= 0; --i)
                yield return elements.GetElement(i);
        }

        // text patterns and ranges
        public static IUIAutomationTextRange3 RangeFromChildOrThrow(this IUIAutomationTextPattern pattern, IUIAutomationElement child) =>
            pattern.RangeFromChild(child) as IUIAutomationTextRange3 ?? throw new InvalidOperationException("No text range for the child element");

        public static IUIAutomationTextRange3 CloneOrThrow(this IUIAutomationTextRange3 range) =>
            range.Clone() as IUIAutomationTextRange3 ?? throw new InvalidOperationException("The text range could not be cloned");

        public static IUIAutomationElement GetEnclosingElementOrThrow(this IUIAutomationTextRange3 range) =>
            range.GetEnclosingElement() ?? throw new InvalidOperationException("The text range has no enclosing element");

        public static string GetText(this IUIAutomationTextRange range) => range.GetText(-1);

        public static object[] GetAttributeValues(this IUIAutomationTextRange3 range, UIATextAttributeID[] attributes)
        {
            int[] ids = attributes.Select(a => (int)a).ToArray();
            return range.GetAttributeValues(ids, ids.Length);
        }

        public static UIAStyleID? GetStyleID(this IUIAutomationTextRange3 range) =>
            range.GetAttributeValue((int)UIATextAttributeID.StyleId) is int id ? (UIAStyleID)id : null;

        public static bool IsDegenerate(this IUIAutomationTextRange3 range) => range.CompareEndpoints(Start, range, End) == 0;
        public static bool HasVisibleText(this IUIAutomationTextRange3 range) => !string.IsNullOrWhiteSpace(range.GetText(-1));

        public static int CompareStartToStart(this IUIAutomationTextRange3 range, IUIAutomationTextRange other) => range.CompareEndpoints(Start, other, Start);
        public static int CompareEndToEnd(this IUIAutomationTextRange3 range, IUIAutomationTextRange other) => range.CompareEndpoints(End, other, End);
        public static int CompareEndToStart(this IUIAutomationTextRange3 range, IUIAutomationTextRange other) => range.CompareEndpoints(End, other, Start);

        /// <summary>Whether the range lies inside <paramref name="other"/>.</summary>
        public static bool IsWithin(this IUIAutomationTextRange3 range, IUIAutomationTextRange other) =>
            range.CompareEndpoints(Start, other, Start) >= 0 && range.CompareEndpoints(End, other, End) <= 0;

        public static void MoveStartToStart(this IUIAutomationTextRange3 range, IUIAutomationTextRange other) => range.MoveEndpointByRange(Start, other, Start);
        public static void MoveEndToEnd(this IUIAutomationTextRange3 range, IUIAutomationTextRange other) => range.MoveEndpointByRange(End, other, End);
        public static void MoveStartToEnd(this IUIAutomationTextRange3 range, IUIAutomationTextRange other) => range.MoveEndpointByRange(Start, other, End);
        public static void MoveEndToStart(this IUIAutomationTextRange3 range, IUIAutomationTextRange other) => range.MoveEndpointByRange(End, other, Start);
        /// <summary>Collapses the range to its end.</summary>
        public static void MoveStartToEnd(this IUIAutomationTextRange3 range) => range.MoveEndpointByRange(Start, range, End);
        /// <summary>Collapses the range to its start.</summary>
        public static void MoveEndToStart(this IUIAutomationTextRange3 range) => range.MoveEndpointByRange(End, range, Start);

        public static void MoveToRange(this IUIAutomationTextRange3 range, IUIAutomationTextRange other)
        {
            // Start first: moving it past the end drags the end along, which the second move then sets.
            range.MoveEndpointByRange(Start, other, Start);
            range.MoveEndpointByRange(End, other, End);
        }

        public static void EnsureVisible(this IUIAutomationTextRange3 range, bool alignToTop) => range.ScrollIntoView(alignToTop ? 1 : 0);

        /// <summary>Collapses the range to the start of its line; true when that moved it.</summary>
        public static bool BeginningOfLine(this IUIAutomationTextRange3 range)
        {
            var line = range.CloneOrThrow();
            line.ExpandToEnclosingUnit(TextUnit.TextUnit_Line);
            bool moved = range.CompareEndpoints(Start, line, Start) != 0 || !range.IsDegenerate();
            range.MoveEndpointByRange(Start, line, Start);
            range.MoveEndToStart();
            return moved;
        }

        /// <summary>Collapses the range to the end of its line, before a closing line break; true when that moved it.</summary>
        public static bool EndOfLine(this IUIAutomationTextRange3 range)
        {
            var line = range.CloneOrThrow();
            line.ExpandToEnclosingUnit(TextUnit.TextUnit_Line);
            string text = line.GetText(-1) ?? string.Empty;
            if (text.EndsWith("\n") || text.EndsWith("\r"))
                line.MoveEndpointByUnit(End, TextUnit.TextUnit_Character, -1);
            bool moved = range.CompareEndpoints(Start, line, End) != 0 || !range.IsDegenerate();
            range.MoveEndpointByRange(End, line, End);
            range.MoveStartToEnd();
            return moved;
        }

        /// <summary>The bounding rectangle of all of the range's line rectangles, in screen pixels.</summary>
        public static Interop.Ace.tagRECT GetRect(this IUIAutomationTextRange3 range)
        {
            double[] rects = range.GetBoundingRectangles() ?? Array.Empty<double>();
            var result = new Interop.Ace.tagRECT();
            for (int i = 0; i + 3 < rects.Length; i += 4)
            {
                int left = (int)rects[i], top = (int)rects[i + 1];
                int right = (int)(rects[i] + rects[i + 2]), bottom = (int)(rects[i + 1] + rects[i + 3]);
                if (i == 0)
                {
                    result = new Interop.Ace.tagRECT { left = left, top = top, right = right, bottom = bottom };
                    continue;
                }
                result.left = Math.Min(result.left, left);
                result.top = Math.Min(result.top, top);
                result.right = Math.Max(result.right, right);
                result.bottom = Math.Max(result.bottom, bottom);
            }
            return result;
        }
    }
}
