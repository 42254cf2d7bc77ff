/*
 * Holds WPF helpers used by the account dialogs: opening a link in the default browser, sizing two
 * buttons that share a Grid row, and filling a TextBlock with text and clickable links. The inline
 * builders turn plain text into Runs and LineBreaks through AddWithLineBreaks, inserting a
 * Hyperlink at each token found. The button helper first measures both buttons, then either splits
 * the row into halves or pads the narrower one to match and spreads any spare width over both.
 * None of the helpers keep state beyond a shared separator array.
 */
namespace UserAccountsUI;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;

internal class UIHelper
{
    /// <summary>
    /// Launches a URL in the system's default browser with graceful failure handling.
    /// </summary>
    public static bool TryLaunchInDefaultBrowser(string url)
    {
        try
        {
            // A blank or whitespace URL returns false without logging; only a thrown exception is
            // logged.
            if (string.IsNullOrWhiteSpace(url)) return false;

            // With UseShellExecute set, the URL is handed to the shell, which opens it with the
            // system's registered handler instead of running it as an executable.
            var psi = new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            };
            Process.Start(psi);
            return true;
        }
        catch (Exception ex)
        {
            // Any failure from Process.Start is logged with the URL and exception, and reported to
            // the caller as false.
            SyraRex.Logging.FSLogError(Logger.General, $"Failed to launch external browser for '{url}': {ex}");
            return false;
        }
    }

    /// <summary>
    /// Ensures that two buttons can fit on the same row by adjusting their padding if necessary.
    /// If there is extra space, adds padding to both buttons to fill the extra space on the same row.
    /// </summary>
    public static void ResizeButtonPaddingToFitOnSameRow(ref Button firstButton, ref Button secondButton)
    {
        // Adds the same amount to the left and right padding, capping each side at 64; a side
        // already at 50 plus 25 ends at 64, not 75.
        static void AddExtraPadding(Button b, double addSide)
        {
            Thickness c = b.Padding;
            double left = Math.Min(c.Left + addSide, 64);
            double right = Math.Min(c.Right + addSide, 64);
            b.Padding = new Thickness(
                left,
                c.Top,
                right,
                c.Bottom);
        }

        // The helper only acts when the second button's parent is a Grid; both buttons are assumed
        // to share that Grid.
        if (secondButton.Parent is not Grid grid)
            return;

        // Forces a layout pass so grid.ActualWidth reflects the current size before any arithmetic
        // uses it.
        grid.UpdateLayout();

        // Measure natural widths (including margins, padding)
        secondButton.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        firstButton.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        // Note the crossed names: width1 belongs to secondButton and width2 to firstButton, and
        // the later padding steps keep that pairing.
        double width1 = secondButton.DesiredSize.Width;
        double width2 = firstButton.DesiredSize.Width;

        // The first button's right margin is treated as the gap between the two buttons and is
        // taken out of the row width.
        double margin = firstButton.Margin.Right;

        double gridWidth = grid.ActualWidth;
        // A grid that has not been laid out reports zero or NaN width, so no padding is changed.
        if (double.IsNaN(gridWidth) || gridWidth <= 0)
        {
            return;
        }

        double available = gridWidth - margin;
        if (available <= 0)
        {
            return;
        }

        // When the natural widths overflow the row, each button is sized toward half the available
        // width.
        if (width1 + width2 > available)
        {
            // Both buttons can't fit side-by-side – equalize sizes to half-width.
            var paddingTypeThickness1 = secondButton.Padding;
            var paddingTypeThickness2 = firstButton.Padding;

            // Removing the current horizontal padding leaves the width of content plus margins,
            // which the new padding is built on.
            double padBase1 = width1 - paddingTypeThickness1.Left - paddingTypeThickness1.Right;
            double padBase2 = width2 - paddingTypeThickness2.Left - paddingTypeThickness2.Right;

            double half = available / 2;
            // Padding per side is half the gap to the target width, at least 4: with half = 150
            // and a base of 100, each side gets 25; a base of 160 gives -5, raised to 4.
            double horPad1 = Math.Max(4, (half - padBase1) / 2);
            double horPad2 = Math.Max(4, (half - padBase2) / 2);

            secondButton.Padding = new Thickness(
                horPad1,
                paddingTypeThickness1.Top,
                horPad1,
                paddingTypeThickness1.Bottom);
            firstButton.Padding = new Thickness(
                horPad2,
                paddingTypeThickness2.Top,
                horPad2,
                paddingTypeThickness2.Bottom);

            return;
        }

        // Step 1: Make both buttons equal width on same row by adding padding to the narrower one
        double equalCandidate = Math.Max(width1, width2);

        var paddingThickness1 = secondButton.Padding;
        var paddingThickness2 = firstButton.Padding;

        double extra1 = equalCandidate - width1;
        double extra2 = equalCandidate - width2;

        if (extra1 > 0)
        {
            double half = extra1 / 2;
            secondButton.Padding = new Thickness(
                paddingThickness1.Left + half,
                paddingThickness1.Top,
                paddingThickness1.Right + half,
                paddingThickness1.Bottom);
        }
        if (extra2 > 0)
        {
            double half = extra2 / 2;
            firstButton.Padding = new Thickness(
                paddingThickness2.Left + half,
                paddingThickness2.Top,
                paddingThickness2.Right + half,
                paddingThickness2.Bottom);
        }

        // Step 2: If there is space left, add equal padding to both buttons to fill the row
        secondButton.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        firstButton.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        // Measures again so the equalized widths include the padding just added.
        double finalEqual = Math.Max(secondButton.DesiredSize.Width, firstButton.DesiredSize.Width);

        // If equal (no spare space), stop here.
        if (finalEqual * 2 + margin >= gridWidth - 0.5)
            return;

        // Spare width left after two equal buttons; with 300 available and an equal width of 100,
        // 100 remains.
        double remaining = available - (finalEqual * 2);
        if (remaining <= 0)
            return;

        // Distribute half to each button side
        double addSide = remaining / 2 / 2;

        // Each button has two sides, so a quarter of the remainder goes on each side: 100 / 4 =
        // 25, growing each button by 50 to fill 300, unless the 64 cap stops it first.
        AddExtraPadding(secondButton, addSide);
        AddExtraPadding(firstButton, addSide);
    }

    // Helper building inline content: [before][token][after]
    public static void BuildMessageInlines(
        TextBlock target,
        string message,
        string linkToken,
        Uri linkUri,
        System.Windows.Navigation.RequestNavigateEventHandler navigateHandler = null,
        bool caseInsensitive = true,
        bool append = false)
    {
        // A null target is ignored; null message or token are then treated as empty text.
        if (target == null) return;

        // Clear existing inlines only when not appending
        if (!append)
        {
            target.Inlines.Clear();
        }

        if (message == null) message = string.Empty;
        if (linkToken == null) linkToken = string.Empty;

        var comparison = caseInsensitive
            ? StringComparison.InvariantCultureIgnoreCase
            : StringComparison.InvariantCulture;

        // An empty token never matches, and only the first occurrence of a token is linked.
        int startIndex = linkToken.Length == 0
            ? -1
            : message.IndexOf(linkToken, comparison);

        if (startIndex < 0)
        {
            // Token not found → just add the entire message and bail out.
            AddWithLineBreaks(target, message);
            return;
        }

        // Splits the message around the match: "Visit the portal now" with token "portal" gives
        // "Visit the ", a link, and " now".
        string before = message.Substring(0, startIndex);
        string after = message.Substring(startIndex + linkToken.Length);

        AddWithLineBreaks(target, before);

        // The link shows linkToken as given, so with case-insensitive matching its spelling can
        // differ from the message text it replaces.
        var hyperlink =
            new Hyperlink(new Run(linkToken))
            {
                NavigateUri = linkUri
            };

        if (navigateHandler != null)
        {
            hyperlink.RequestNavigate += navigateHandler;
        }

        target.Inlines.Add(hyperlink);

        AddWithLineBreaks(target, after);
    }

    // Alternative helper supporting multiple tokens and links: [segment][link][segment]...
    public static void BuildMessageInlines(
        TextBlock target,
        string message,
        System.Collections.Generic.IEnumerable<(string token, Uri uri)> links,
        System.Windows.Navigation.RequestNavigateEventHandler navigateHandler = null,
        bool caseInsensitive = true)
    {
        if (target == null) return;
        target.Inlines.Clear();

        if (message == null) message = string.Empty;
        var comparison = caseInsensitive ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;

        // Each token is located at its first occurrence, tokens not found are dropped, and the
        // rest are sorted by position so the message is written left to right.
        var ordered = links != null
            ? links.Select(l => (l.token, l.uri, idx: message.IndexOf(l.token ?? string.Empty, comparison)))
                   .Where(x => x.idx >= 0)
                   .OrderBy(x => x.idx)
                   .ToList()
            : null;

        if (ordered == null || ordered.Count == 0)
        {
            AddWithLineBreaks(target, message);
            return;
        }

        // cursor marks the first character not yet written; text between it and the next link
        // becomes plain runs.
        int cursor = 0;
        foreach (var span in ordered)
        {
            if (span.idx > cursor)
            {
                string segment = message.Substring(cursor, span.idx - cursor);
                AddWithLineBreaks(target, segment);
            }

            var hyperlink =
                new Hyperlink(new Run(span.token))
                {
                    NavigateUri = span.uri
                };
            if (navigateHandler != null)
            {
                hyperlink.RequestNavigate += navigateHandler;
            }

            target.Inlines.Add(hyperlink);

            // Moves past the linked token so the next segment starts right after it.
            cursor = span.idx + span.token.Length;
        }

        // Text after the last link, if any, is written as a plain segment.
        if (cursor < message.Length)
        {
            AddWithLineBreaks(target, message.Substring(cursor));
        }
    }

    /// <summary>
    /// Shared by every AddWithLineBreaks call; both Windows and Unix line endings count as one
    /// break.
    /// </summary>
    private static readonly string[] _lineSeparators = new[] { "\r\n", "\n" };

    private static void AddWithLineBreaks(TextBlock target, string text)
    {
        // Split keeps empty parts, so "a\n\nb" gives "a", "", "b": Run a, two LineBreaks, Run b,
        // and an empty string adds nothing.
        var parts = text.Split(_lineSeparators, StringSplitOptions.None);
        for (int i = 0; i < parts.Length; i++)
        {
            // Empty parts add no Run, but the LineBreak after them is still written so blank lines
            // survive.
            if (parts[i].Length > 0)
            {
                target.Inlines.Add(new Run(parts[i]));
            }
            if (i < parts.Length - 1)
            {
                target.Inlines.Add(new LineBreak());
            }
        }
    }
}
