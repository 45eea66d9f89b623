using ShrimpNG.Services;
using Windows.Storage;

namespace ShrimpNG.Pages;

/// <summary>
/// A log entry, split into time, severity and text.
/// </summary>
sealed record LogLine(string Raw, string Time, string Kind, string Text)
{
    /// <summary>
    /// Entries look like "2026-07-14 15:16:15.592 D kos_init". Anything that does
    /// not fit keeps its raw text and gets no time or severity.
    /// </summary>
    public static LogLine Parse(string raw, bool withDate)
    {
        // Rejects anything under 25 characters or without the separators at fixed offsets, so
        // every index read below is in range.
        if (raw.Length < 25 || raw[4] != '-' || raw[7] != '-' || raw[10] != ' '
            || raw[13] != ':' || raw[16] != ':' || raw[19] != '.' || raw[23] != ' ')
        {
            return new LogLine(raw, "", "", raw);
        }

        // Characters 11 to 22 are the clock with milliseconds, e.g. "15:16:15.592".
        var clock = raw.Substring(11, 12);
        var time = !withDate ? clock
            : Texts.IsEnglish ? $"{raw.Substring(5, 2)}/{raw.Substring(8, 2)} {clock}"
                              : $"{raw.Substring(8, 2)}.{raw.Substring(5, 2)} {clock}";
        // Character 24 is the severity letter; text starts at 26, so a 25- or 26-character entry
        // yields empty text.
        return new LogLine(raw, time, raw[24].ToString(), raw.Length > 26 ? raw.Substring(26) : "");
    }
}
