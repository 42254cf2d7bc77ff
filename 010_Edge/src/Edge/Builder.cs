using System;
using Interop.UIAutomation;
using UIAExtensions;
using WelteRen;

namespace Edge
{
    /// <summary>
    /// Builds the content of a text range: its text (with text properties), the elements embedded in it,
    /// heading styles, and a caret marker where the caret range starts.
    /// </summary>
    internal class Builder
    {
        private readonly IUIAutomationTextPattern m_textPattern;
        private bool m_caretAdded;

        public Builder(IUIAutomationTextPattern textPattern)
        {
            if (textPattern == null)
            {
                throw new Exception("Builder expected 'textPattern' not to be null");
            }
            m_textPattern = textPattern;
        }

        public Content? Build(IUIAutomationTextRange3 range, IUIAutomationTextRange3 caretRange)
        {
            if (range == null)
            {
                throw new Exception("Build expected 'range' not to be null");
            }

            m_caretAdded = false;

            // The element that encloses the whole range (a link, button, list item...) holds the text.
            var enclosing = range.GetEnclosingElementBuildCache(ContentGenerator.CreateCacheRequest());
            Content content = (enclosing == null ? null : ContentGenerator.Create(enclosing)) ?? new Content();

            AddRange(content, range, caretRange);
            return content;
        }

        // Text between the embedded elements goes to 'parent'; each element gets its own content holding its text.
        private void AddRange(Content parent, IUIAutomationTextRange3 range, IUIAutomationTextRange3 caretRange)
        {
            var rest = range.CloneOrThrow();
            var children = range.GetChildren();
            if (children != null)
            {
                var cacheRequest = ContentGenerator.CreateCacheRequest();
                foreach (IUIAutomationElement child in children.Iterate())
                {
                    var childRange = m_textPattern.RangeFromChild(child) as IUIAutomationTextRange3;
                    if (childRange == null)
                    {
                        continue;
                    }

                    // Skip an element outside what is left of the range; keep the part of it that lies within.
                    if (childRange.CompareEndToStart(rest) < 0
                        || childRange.CompareEndpoints(TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start, rest, TextPatternRangeEndpoint.TextPatternRangeEndpoint_End) > 0)
                    {
                        continue;
                    }
                    if (childRange.CompareStartToStart(rest) < 0)
                    {
                        childRange.MoveStartToStart(rest);
                    }
                    if (childRange.CompareEndToEnd(rest) > 0)
                    {
                        childRange.MoveEndToEnd(rest);
                    }

                    var before = rest.CloneOrThrow();
                    before.MoveEndToStart(childRange);
                    AddText(parent, before, caretRange);

                    Content childContent = ContentGenerator.Create(child.BuildUpdatedCache(cacheRequest)) ?? new Content();
                    AddText(childContent, childRange, caretRange);
                    parent.Children.Add(childContent);

                    rest.MoveStartToEnd(childRange);
                }
            }

            AddText(parent, rest, caretRange);
        }

        // Adds the text of 'range' split at the caret, inside a style content when the text is a heading.
        private void AddText(Content parent, IUIAutomationTextRange3 range, IUIAutomationTextRange3 caretRange)
        {
            var styleID = range.GetStyleID();
            if (styleID.HasValue && NavServices.IsHeadingStyle(styleID.Value))
            {
                var styleContent = ContentGenerator.Create(styleID.Value);
                parent.Children.Add(styleContent);
                parent = styleContent;
            }

            if (!m_caretAdded && caretRange != null
                && caretRange.CompareStartToStart(range) >= 0
                && caretRange.CompareEndpoints(TextPatternRangeEndpoint.TextPatternRangeEndpoint_Start, range, TextPatternRangeEndpoint.TextPatternRangeEndpoint_End) < 0)
            {
                var beforeCaret = range.CloneOrThrow();
                beforeCaret.MoveEndToStart(caretRange);
                AddTextContent(parent, beforeCaret);

                parent.Children.Add(new Content { Data = new Caret() });
                m_caretAdded = true;

                var afterCaret = range.CloneOrThrow();
                afterCaret.MoveStartToStart(caretRange);
                AddTextContent(parent, afterCaret);
                return;
            }

            AddTextContent(parent, range);
        }

        private static void AddTextContent(Content parent, IUIAutomationTextRange3 range)
        {
            if (range.IsDegenerate())
            {
                return;
            }

            var content = ContentGenerator.Create(range);
            if (content != null)
            {
                parent.Children.Add(content);
            }
        }
    }
}
