/*
 * Converts Markdown to HTML through one shared Markdig pipeline that enables the advanced
 * extensions and turns single line breaks into hard breaks, then unwraps output that is a single
 * paragraph.
 */
using Markdig;
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ImageRecognition
{
    [Obfuscation(Exclude = true)]
    public class MarkdownHelper
    {
        private static readonly MarkdownPipeline _markdownPipeline =
            new MarkdownPipelineBuilder()
                .UseAdvancedExtensions()
                .UseSoftlineBreakAsHardlineBreak()
                .Build();

        [Obfuscation(Exclude = true)]
        public static string ToHtml(string markdown)
        {
            string htmlContent = Markdig.Markdown.ToHtml(markdown, _markdownPipeline);

            // Example: "hi *you*" renders as "<p>hi <em>you</em></p>" and becomes "hi
            // <em>you</em>"; output with two paragraphs has an inner </p, fails the match and is
            // returned as is.
            return Regex.Replace(htmlContent.Trim(), @"^<p\b[^>]*>((?:(?!</?p\b)[\s\S])*)</p>$", "$1");
        }
    }
}
