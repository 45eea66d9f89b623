using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using ImageSource = Microsoft.UI.Xaml.Media.ImageSource;

namespace ShrimpNG.Services;

/// <summary>Looks up Apple's emoji artwork for the text elements of a name, from the bundled
/// <c>apple.pack</c>, so the emoji can be drawn as images beside the plain text.</summary>
public static class AppleEmoji
{
    private static readonly string PackPath = Path.Combine(AppContext.BaseDirectory, "Assets", "Emoji", "apple.pack");

    private static readonly string IndexPath = Path.Combine(AppContext.BaseDirectory, "Assets", "Emoji", "apple.idx");

    /// <summary>
    /// The index is parsed once, on the first lookup that gets past the emoji test, and reused for
    /// the process lifetime.
    /// </summary>
    private static readonly Lazy<Dictionary<string, (long Offset, int Length)>> Index = new(LoadIndex);

    /// <summary>
    /// Holds UI-bound images keyed by codepoint key; unsynchronised, so Get belongs on one thread.
    /// </summary>
    private static readonly Dictionary<string, BitmapImage> Images = [];

    /// <summary>The image for one rendered element, or null when Apple has no artwork for it.</summary>
    public static ImageSource? Get(string element)
    {
        if (!LooksLikeEmoji(element))
        {
            return null;
        }

        var key = Key(element);
        if (Images.TryGetValue(key, out var cached))
        {
            return cached;
        }

        if (Read(key) is not { } png)
        {
            return null;
        }

        var bitmap = new BitmapImage();
        // The decoded bitmap is cached per key, so repeated names reuse one image; the cache is
        // never trimmed.
        bitmap.SetSource(new MemoryStream(png).AsRandomAccessStream());
        return Images[key] = bitmap;
    }

    /// <summary>The PNG bytes for one rendered element, or null when Apple has no artwork for it. The
    /// decoded <see cref="ImageSource"/> is bound to one UI thread; the raw bytes are not.</summary>
    public static byte[]? GetPng(string element) => LooksLikeEmoji(element) ? Read(Key(element)) : null;

    private static byte[]? Read(string key)
    {
        var index = Index.Value;
        // The index may list an element without its FE0F selectors, so a key like "2764-fe0f"
        // falls back to "2764" when the full form is missing.
        if (!index.TryGetValue(key, out var entry) && !index.TryGetValue(key.Replace("-fe0f", ""), out entry))
        {
            return null;
        }

        try
        {
            // Each read opens the pack afresh and copies only this entry's bytes, so nothing holds
            // the file open between lookups.
            var png = new byte[entry.Length];
            using var pack = File.OpenRead(PackPath);
            pack.Seek(entry.Offset, SeekOrigin.Begin);
            pack.ReadExactly(png);
            return png;
        }
        catch (IOException)
        {
            return null;
        }
    }

    /// <summary>Splits a name into plain text and emoji elements, in order. Consecutive plain elements
    /// are returned as one run, since each becomes its own <see cref="TextBlock"/>.
    /// </summary>
    public static IEnumerable<(string Text, ImageSource? Image)> Split(string text)
    {
        var plain = new StringBuilder();

        var elements = StringInfo.GetTextElementEnumerator(text);
        while (elements.MoveNext())
        {
            var element = elements.GetTextElement();
            var image = Get(element);
            if (image is null)
            {
                plain.Append(element);
                continue;
            }

            // Pending plain text is flushed before the emoji, so the runs keep the name's order.
            if (plain.Length > 0)
            {
                yield return (plain.ToString(), null);
                plain.Clear();
            }
            yield return (element, image);
        }

        if (plain.Length > 0)
        {
            yield return (plain.ToString(), null);
        }
    }

    /// <summary>The name with every emoji removed and any leading separator trimmed — used where only
    /// the plain text of a name can be shown.</summary>
    public static string Strip(string text)
    {
        var sb = new StringBuilder();

        var elements = StringInfo.GetTextElementEnumerator(text);
        while (elements.MoveNext())
        {
            var element = elements.GetTextElement();
            if (LooksLikeEmoji(element))
            {
                continue;
            }

            // A space that would follow another space is dropped, so removing an emoji between two
            // spaces leaves a single gap.
            if (element == " " && sb.Length > 0 && sb[^1] == ' ')
            {
                continue;
            }
            sb.Append(element);
        }

        // Removing a leading emoji can leave a separator such as "| " at the front; it is trimmed,
        // then any space it exposed.
        return sb.ToString().Trim().TrimStart('|', '-', '·', ':').Trim();
    }

    /// <summary>Splits an emoji off the front of a name, or (null, text) when there is none.</summary>
    public static (ImageSource? Image, string Text) SplitLeading(string text)
    {
        // The emoji is looked for past any leading whitespace; without one the name comes back untouched.
        var trimmed = text.TrimStart();
        // An empty or all-whitespace name has no first element to test.
        if (trimmed.Length == 0)
        {
            return (null, text);
        }

        var element = StringInfo.GetNextTextElement(trimmed);
        if (Get(element) is { } image)
        {
            // The remainder drops separators after the emoji, so "🦐 | Shrimp" yields "Shrimp".
            return (image, trimmed[element.Length..].TrimStart(' ', '|', '-', '·', ':'));
        }

        return (null, text);
    }

    /// <summary>Splits a name's leading emoji off as its element string, for a renderer that needs
    /// the element rather than an <see cref="ImageSource"/>.
    /// </summary>
    /// <returns>The emoji element and the remainder, or (null, name) when there is none.</returns>
    public static (string? Emoji, string Remainder) LeadingEmoji(string text)
    {
        var trimmed = text.TrimStart();
        if (trimmed.Length == 0)
        {
            return (null, text);
        }

        string element = StringInfo.GetNextTextElement(trimmed);
        if (!LooksLikeEmoji(element))
        {
            return (null, text);
        }

        return (element, trimmed[element.Length..].TrimStart(' ', '|', '-', '·', ':'));
    }

    /// <summary>Whether a text element renders as an emoji: it carries a variation selector, keycap or
    /// joiner, starts with a codepoint of the emoji blocks U+1F000 to U+1FAFF, or is one of the BMP
    /// characters listed below.</summary>
    private static bool LooksLikeEmoji(string element)
    {
        if (element.Length == 0)
        {
            return false;
        }

        // FE0F (emoji presentation), 20E3 (keycap) or 200D (joiner) anywhere marks a sequence as
        // emoji even when its first codepoint is plain text, as with "1" plus keycap.
        if (element.Contains('\uFE0F') || element.Contains('\u20E3') || element.Contains('\u200D'))
        {
            return true;
        }

        // ConvertToUtf32 reads a surrogate pair as one codepoint; an unpaired surrogate throws.
        int cp = char.ConvertToUtf32(element, 0);
        return cp is >= 0x1F000 and <= 0x1FAFF || Array.Exists(BmpEmojiPresentation,
            (range) => cp >= range.First && cp <= range.Last);
    }

    /// <summary>The Unicode ranges reachable without a variation selector that render as emoji.</summary>
    private static readonly (int First, int Last)[] BmpEmojiPresentation =
    [
        (0x231A, 0x231B), (0x23E9, 0x23EC), (0x23F0, 0x23F0), (0x23F3, 0x23F3),
        (0x25FD, 0x25FE), (0x2614, 0x2615), (0x2648, 0x2653), (0x267F, 0x267F),
        (0x2693, 0x2693), (0x26A1, 0x26A1), (0x26AA, 0x26AB), (0x26BD, 0x26BE),
        (0x26C4, 0x26C5), (0x26CE, 0x26CE), (0x26D4, 0x26D4), (0x26EA, 0x26EA),
        (0x26F2, 0x26F3), (0x26F5, 0x26F5), (0x26FA, 0x26FA), (0x26FD, 0x26FD),
        (0x2705, 0x2705), (0x270A, 0x270B), (0x2728, 0x2728), (0x274C, 0x274C),
        (0x274E, 0x274E), (0x2753, 0x2755), (0x2757, 0x2757), (0x2795, 0x2797),
        (0x27B0, 0x27B0), (0x27BF, 0x27BF), (0x2B1B, 0x2B1C), (0x2B50, 0x2B50),
        (0x2B55, 0x2B55)
    ];

    /// <summary>The hyphenated lowercase codepoints, as <c>apple.pack</c>'s entries are named.</summary>
    private static string Key(string element)
    {
        var key = new StringBuilder();
        var i = 0;

        while (i < element.Length)
        {
            if (key.Length > 0)
            {
                key.Append('-');
            }
            // Each codepoint is at least four hex digits, e.g. "❤️" gives "2764-fe0f" and "😀"
            // gives "1f600".
            key.Append(char.ConvertToUtf32(element, i).ToString("x4"));
            // A surrogate pair is one codepoint, so the index advances past both chars.
            i += char.IsSurrogatePair(element, i) ? 2 : 1;
        }

        return key.ToString();
    }

    private static Dictionary<string, (long Offset, int Length)> LoadIndex()
    {
        // Lines must be "key offset length"; others are skipped, and a later duplicate key
        // replaces an earlier one.
        var index = new Dictionary<string, (long, int)>(5000);
        try
        {
            foreach (var line in File.ReadLines(IndexPath))
            {
                var parts = line.Split(' ');
                if (parts.Length == 3 && long.TryParse(parts[1], out var offset)
                    && int.TryParse(parts[2], out var length))
                {
                    index[parts[0]] = (offset, length);
                }
            }
        }
        catch (IOException) { }
        return index;
    }
}
