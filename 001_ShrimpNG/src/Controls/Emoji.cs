/*
 * Renders text that can contain emoji pictures into RichTextBlock and Image elements through
 * attached properties, and fills InfoBar bodies the same way. Setting Text, After or AfterBrush
 * rebuilds the block's inlines: AppleEmoji.Split pieces with an image become InlineUIContainer
 * images, and the rest become runs. A block that is one line, ellipsis-trimmed and stretched
 * instead keeps a Line object of text elements and images. On each size change, Fit
 * binary-searches how many of those pieces fit the usable width, measuring them with one shared
 * TextBlock, and shows that prefix with an ellipsis. While the text is shortened, the block's
 * automation name carries the whole text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using ShrimpNG.Services;

namespace ShrimpNG.Controls;

public static class Emoji
{
    /// <summary>
    /// Shared by every Measure call and reset to the target block's font settings each time, so
    /// probing does not create a TextBlock per measurement.
    /// </summary>
    private static TextBlock measurer;

    /// <summary>
    /// Main text of a RichTextBlock; Text, After and AfterBrush share OnTextChanged, so changing
    /// any of them rebuilds the whole content.
    /// </summary>
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.RegisterAttached("Text", typeof(string), typeof(Emoji),
            new PropertyMetadata(null, OnTextChanged));

    public static string GetText(DependencyObject element) => (string)element.GetValue(TextProperty);
    public static void SetText(DependencyObject element, string value) => element.SetValue(TextProperty, value);

    // Text that follows the main text and may be drawn in its own brush.
    public static readonly DependencyProperty AfterProperty =
        DependencyProperty.RegisterAttached("After", typeof(string), typeof(Emoji),
            new PropertyMetadata(null, OnTextChanged));
    /// <summary>
    /// Applies only to the After text; null leaves that Span in the block's own foreground.
    /// </summary>
    public static readonly DependencyProperty AfterBrushProperty =
        DependencyProperty.RegisterAttached("AfterBrush", typeof(Brush), typeof(Emoji),
            new PropertyMetadata(null, OnTextChanged));

    public static string GetAfter(DependencyObject element) => (string)element.GetValue(AfterProperty);
    public static void SetAfter(DependencyObject element, string value) => element.SetValue(AfterProperty, value);

    public static Brush GetAfterBrush(DependencyObject element) => (Brush)element.GetValue(AfterBrushProperty);
    public static void SetAfterBrush(DependencyObject element, Brush value) => element.SetValue(AfterBrushProperty, value);

    /// <summary>
    /// Sets an Image's Source to the AppleEmoji picture for the string; null is looked up as the
    /// empty string.
    /// </summary>
    public static readonly DependencyProperty GlyphProperty =
        DependencyProperty.RegisterAttached("Glyph", typeof(string), typeof(Emoji),
            new PropertyMetadata(null, OnGlyphChanged));

    public static string GetGlyph(DependencyObject element) => (string)element.GetValue(GlyphProperty);
    public static void SetGlyph(DependencyObject element, string value) => element.SetValue(GlyphProperty, value);

    /// <summary>A wrapping piece of text for an InfoBar body or a dialog.</summary>
    public static RichTextBlock Block(string text)
    {
        // Wraps at whole words, so the one-line fitting path in OnTextChanged is not taken for
        // these blocks.
        var block = new RichTextBlock { TextWrapping = TextWrapping.WrapWholeWords, IsTextSelectionEnabled = false };
        SetText(block, text);
        return block;
    }

    /// <summary>
    /// Holds the text Announce speaks; while it has no local value, the bar has not yet been given
    /// its IsOpen callback.
    /// </summary>
    static readonly DependencyProperty SpokenProperty =
        DependencyProperty.RegisterAttached("Spoken", typeof(string), typeof(Emoji), new PropertyMetadata(null));

    /// <summary>
    /// Puts <paramref name="title"/> and <paramref name="message"/> into the InfoBar's body as one wrapping block,
    /// and has the bar announce them when it opens.
    /// </summary>
    public static void SetInfoBarText(InfoBar bar, string title, string message)
    {
        // Only the first call on a bar subscribes, so repeated calls update the spoken text
        // without stacking callbacks.
        if (bar.ReadLocalValue(SpokenProperty) == DependencyProperty.UnsetValue)
            bar.RegisterPropertyChangedCallback(InfoBar.IsOpenProperty, (d, _) => Announce((InfoBar)d));
        // Title "Saved" and message "Done" give "Saved. Done"; if either is empty the other is
        // used alone, and an empty result is skipped by Announce.
        bar.SetValue(SpokenProperty, title.Length > 0 && message.Length > 0 ? $"{title}. {message}" : title + message);
        // The bar's own title and message are emptied so the text appears once, in the block
        // below.
        bar.Title = "";
        bar.Message = "";
        var block = new RichTextBlock { TextWrapping = TextWrapping.WrapWholeWords, IsTextSelectionEnabled = false,
            Margin = new Thickness(0, 14, 16, 14) };
        // A block taller than two font sizes counts as wrapped and gets an 18 bottom margin
        // instead of 14; at font size 14 that is any height over 28.
        block.SizeChanged += (_, e) => block.Margin = new Thickness(0, 14, 16,
            e.NewSize.Height > block.FontSize * 2 ? 18 : 14);
        var paragraph = new Paragraph();
        if (title.Length > 0)
        {
            paragraph.Inlines.Add(new Run { Text = title, FontWeight = FontWeights.SemiBold });
            // An en space plus a thin space separate the bold title from the message; no separator
            // is added without a message.
            if (message.Length > 0)
                paragraph.Inlines.Add(new Run { Text = "\u2002\u2009" });
        }
        AddInlines(paragraph, message, block.FontSize);
        block.Blocks.Add(paragraph);
        bar.Content = block;
    }

    private static void Announce(InfoBar bar)
    {
        // Nothing is announced on closing or when there is no text.
        if (!bar.IsOpen || bar.GetValue(SpokenProperty) is not string { Length: > 0 } spoken)
            return;
        // Warnings and errors use ImportantAll processing; other severities use
        // CurrentThenMostRecent.
        var severe = bar.Severity is InfoBarSeverity.Warning or InfoBarSeverity.Error;
        FrameworkElementAutomationPeer.FromElement(bar)?.RaiseNotificationEvent(
            AutomationNotificationKind.Other,
            severe ? AutomationNotificationProcessing.ImportantAll : AutomationNotificationProcessing.CurrentThenMostRecent,
            spoken, "InfoBarOpenedActivityId");
    }

    private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Other element types are ignored; null Text or After count as empty.
        if (d is not RichTextBlock block) return;
        string text = GetText(block) ?? "", after = GetAfter(block) ?? "";
        if (!OneLine(block)) { Show(block, text, after); return; }

        // One line, truncated: how much fits is known only at arrange, so remeasure there.
        if (block.GetValue(LineProperty) == null)
            block.SizeChanged += (sender, _) => Fit((RichTextBlock)sender);
        var pieces = new List<Piece>();
        pieces.AddRange(Pieces(text, after: false));
        pieces.AddRange(Pieces(after, after: true));
        // Text pieces come before After pieces. Spoken is both strings joined and passed through
        // AppleEmoji.Strip.
        var line = new Line(pieces.ToArray(), AppleEmoji.Strip(text + after));
        // A fresh Line starts with Width and Shown at -1, so the next Fit cannot return early. The
        // SizeChanged handler above is added only while no Line is stored, so one handler serves
        // later updates.
        block.SetValue(LineProperty, line);
        // Before layout the full text is shown with Shown set to match, and the first SizeChanged
        // runs Fit.
        if (block.ActualWidth > 0) { Fit(block); return; }
        line.Shown = line.Pieces.Length;
        var (shown, tail) = line.Strings(line.Shown, false);
        Show(block, shown, tail);
    }

    private static bool OneLine(RichTextBlock block) =>
        block.TextTrimming is TextTrimming.CharacterEllipsis or TextTrimming.WordEllipsis
        && block.TextWrapping == TextWrapping.NoWrap
        && block.HorizontalAlignment == HorizontalAlignment.Stretch;

    /// <summary>
    /// Finds the largest number of leading pieces that fit the usable width, and rebuilds the
    /// content only when that number changes.
    /// </summary>
    private static void Fit(RichTextBlock block)
    {
        if (block.GetValue(LineProperty) is not Line line) return;
        // The width this block is to occupy, and no more.
        double width = LayoutInformation.GetAvailableSize(block).Width - block.Margin.Left - block.Margin.Right;
        // An explicit Width caps it; NaN means Width is unset.
        if (!double.IsNaN(block.Width)) width = Math.Min(width, block.Width);
        // MaxWidth defaults to infinity, so with no finite bound the width stays infinite and
        // every piece is shown.
        width = Math.Min(width, block.MaxWidth) - block.Padding.Left - block.Padding.Right;
        // Non-positive widths and changes under half a pixel return without measuring.
        if (width <= 0 || width == line.Width || Math.Abs(width - line.Width) < 0.5) return;
        line.Width = width;

        int best = line.Pieces.Length;
        if (!double.IsPositiveInfinity(width) && Measure(block, line, best) > width)
        {
            // The full text overflows, so counts 0 to Length-1 are searched. The upper midpoint
            // lets low = mid make progress: low 3, high 4 tests 4. If nothing fits, the result is
            // 0, which shows just the ellipsis.
            int low = 0, high = best - 1;
            while (low < high)
            {
                int mid = (low + high + 1) / 2;
                if (Measure(block, line, mid) <= width) low = mid; else high = mid - 1;
            }
            best = low;
        }
        if (best != line.Shown)
        {
            line.Shown = best;
            var (shown, tail) = line.Strings(best, false);
            Show(block, shown, tail);
        }
        // Named records that Fit set the automation name itself, so a name set elsewhere is
        // neither overwritten nor cleared.
        bool named = (bool)block.GetValue(NamedProperty);
        if (best < line.Pieces.Length)
        {
            if (named || block.ReadLocalValue(AutomationProperties.NameProperty) == DependencyProperty.UnsetValue)
            {
                AutomationProperties.SetName(block, line.Spoken);
                block.SetValue(NamedProperty, true);
            }
        }
        else if (named)
        {
            // Every piece fits again, so the name Fit supplied is removed.
            block.ClearValue(AutomationProperties.NameProperty);
            block.SetValue(NamedProperty, false);
        }
    }

    /// <summary>
    /// Width in pixels of the first count pieces as Strings builds them, ellipsis included.
    /// </summary>
    private static double Measure(RichTextBlock block, Line line, int count)
    {
        var (shown, tail) = line.Strings(count, measuring: true);
        measurer ??= new TextBlock { TextWrapping = TextWrapping.NoWrap };
        var m = measurer;
        m.FontFamily = block.FontFamily;
        m.FontSize = block.FontSize;
        m.FontStyle = block.FontStyle;
        m.FontStretch = block.FontStretch;
        m.CharacterSpacing = block.CharacterSpacing;
        m.IsTextScaleFactorEnabled = block.IsTextScaleFactorEnabled;
        m.Inlines.Clear();
        // Weights mirror Show: main text in the block's weight, After text normal.
        m.Inlines.Add(new Run { Text = shown, FontWeight = block.FontWeight });
        m.Inlines.Add(new Run { Text = tail, FontWeight = FontWeights.Normal });
        m.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
        // Images were measured as zero-width U+2060, so each adds ceil(1.33 × font size) plus its
        // 1-pixel side margins. At font size 14 that is ceil(18.62) + 2 = 21 per image, plus one
        // pixel overall.
        return m.DesiredSize.Width + line.Images(count) * (Math.Ceiling(block.FontSize * 1.33) + 2) + 1;
    }

    // An emoji picture is one piece; other text is split into its text elements.
    static IEnumerable<Piece> Pieces(string text, bool after)
    {
        // Newlines become spaces because the pieces form one line. Each text element stays a
        // single piece, so truncation cannot cut inside a combined character sequence.
        foreach (var (str, img) in AppleEmoji.Split(text.Replace('\n', ' ')))
        {
            if (img != null) { yield return new(str, true, after); continue; }
            var elements = StringInfo.GetTextElementEnumerator(str);
            while (elements.MoveNext())
                yield return new((string)elements.Current, false, after);
        }
    }

    /// <summary>
    /// Replaces the block's content with one paragraph; After goes in a normal-weight Span that
    /// takes AfterBrush when set.
    /// </summary>
    private static void Show(RichTextBlock block, string text, string after)
    {
        var paragraph = new Paragraph();
        AddInlines(paragraph.Inlines, text, block.FontSize);
        if (after.Length > 0)
        {
            var span = new Span { FontWeight = FontWeights.Normal };
            if (GetAfterBrush(block) is { } brush)
                span.Foreground = brush;
            AddInlines(span.Inlines, after, block.FontSize);
            paragraph.Inlines.Add(span);
        }
        block.Blocks.Clear();
        block.Blocks.Add(paragraph);
    }

    private static void AddInlines(Paragraph paragraph, string text, double fontSize) => AddInlines(paragraph.Inlines, text, fontSize);

    private static void AddInlines(InlineCollection inlines, string text, double fontSize)
    {
        // Images are 1.33 times the font size, lowered by a quarter font size through a negative
        // bottom margin; at size 12 they are 15.96 square and dropped 3.
        double size = fontSize * 1.33, pad = fontSize * 0.25;
        foreach (var (str, img) in AppleEmoji.Split(text))
        {
            if (img != null)
            {
                inlines.Add(new InlineUIContainer { Child = new Image
                    { Source = img, Width = size, Height = size, Margin = new Thickness(1, 0, 1, -pad) } });
                continue;
            }
            // Each '\n' becomes a LineBreak and empty segments add no Run, so "a\n\nb" gives a,
            // two breaks, b.
            var parts = str.Split('\n');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0) inlines.Add(new LineBreak());
                if (parts[i].Length > 0) inlines.Add(new Run { Text = parts[i] });
            }
        }
    }

    private static void OnGlyphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is Microsoft.UI.Xaml.Controls.Image image)
            image.Source = AppleEmoji.Get(e.NewValue as string ?? "");
    }

    private static readonly DependencyProperty LineProperty =
        DependencyProperty.RegisterAttached("Line", typeof(object), typeof(Emoji), new PropertyMetadata(null));

    private static readonly DependencyProperty NamedProperty =
        DependencyProperty.RegisterAttached("Named", typeof(bool), typeof(Emoji), new PropertyMetadata(false));

    /// <summary>
    /// One text element or one emoji picture; After says which of the two strings it belongs to.
    /// </summary>
    private sealed record Piece(string Text, bool Image, bool After);

    /// <summary>
    /// Per-block fitting state stored in LineProperty; Width and Shown start at -1 so the first Fit
    /// matches neither.
    /// </summary>
    private sealed class Line(Piece[] pieces, string spoken)
    {
        public Piece[] Pieces { get; } = pieces;
        public string Spoken { get; } = spoken;
        public double Width { get; set; } = -1;
        public int Shown { get; set; } = -1;

        public int Images(int count) => Pieces.Take(count).Count(p => p.Image);

        public (string Shown, string Tail) Strings(int count, bool measuring)
        {
            var shown = new StringBuilder();
            var tail = new StringBuilder();
            foreach (var p in Pieces.Take(count))
                (p.After ? tail : shown).Append(measuring && p.Image ? "\u2060" : p.Text);
            if (count < Pieces.Length)
            {
                // The ellipsis follows the last kept piece, in the After string if that piece came
                // from After, with trailing whitespace dropped first. Pieces H, i, space, t cut at
                // 3 give "Hi…".
                var sb = count > 0 && Pieces[count - 1].After ? tail : shown;
                while (sb.Length > 0 && char.IsWhiteSpace(sb[^1])) sb.Length--;
                sb.Append('…');
            }
            return (shown.ToString(), tail.ToString());
        }
    }
}
