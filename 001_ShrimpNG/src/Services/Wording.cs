/*
 * Turns counts, times, byte sizes, dates and server settings into short display strings in Russian
 * or English, checking Texts.IsEnglish or calling Texts.T on each call. Russian word forms come
 * from Plural. Summary builds a subscription's line from Servers, Ago, Gigabytes and Date. The two
 * cached cultures supply decimal separators and Russian month names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ShrimpNG.Core.V1;

namespace ShrimpNG.Services;

/// <summary>
/// Фразы программы на русском или английском — в зависимости от текущего языка.
/// </summary>
public static class Wording
{
    private static readonly CultureInfo Russian = CultureInfo.GetCultureInfo("ru-RU");
    private static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-US");

    // Варианты русского слова по числу: «1 сервер», «2 сервера», «5 серверов».
    public static string Plural(long n, string one, string few, string many)
    {
        // Worked cases: 21 gives one (mod10 1, mod100 21), 11 and 12–14 give many, 22 gives few. A
        // negative n has a negative remainder in C#, so it falls through to many.
        long mod10 = n % 10, mod100 = n % 100;
        if (mod10 == 1 && mod100 != 11) return one;
        if (mod10 >= 2 && mod10 <= 4 && (mod100 < 12 || mod100 > 14)) return few;
        return many;
    }

    public static string Servers(int n)
        => Texts.IsEnglish ? $"{n} {(n == 1 ? "server" : "servers")}" : $"{n} {Plural(n, "сервер", "сервера", "серверов")}";

    public static string Ago(DateTimeOffset time)
    {
        // Each unit is truncated, so 90 minutes shows "1 h ago". A time in the future gives a
        // negative span, which is under one minute and shows "just now".
        var ago = DateTimeOffset.Now - time;
        if (ago.TotalMinutes < 1) return Texts.T("только что", "just now");
        if (ago.TotalHours < 1) return Texts.T($"{(int)ago.TotalMinutes} мин назад", $"{(int)ago.TotalMinutes} min ago");
        if (ago.TotalDays < 1) return Texts.T($"{(int)ago.TotalHours} ч назад", $"{(int)ago.TotalHours} h ago");
        var days = (int)ago.TotalDays;
        return Texts.IsEnglish ? $"{days} {(days == 1 ? "day" : "days")} ago" : $"{days} {Plural(days, "день", "дня", "дней")} назад";
    }

    public static string Gigabytes(long bytes)
    {
        // Uses binary units. Below 10 GiB it keeps one optional decimal: 1.5 GiB shows "1.5" in
        // English and "1,5" in Russian. From 10 GiB up it rounds to whole numbers, so 12.7 shows
        // "13".
        double gb = bytes / (1024.0 * 1024 * 1024);
        return gb.ToString(bytes < 10L * 1024 * 1024 * 1024 ? "0.#" : "0", Texts.IsEnglish ? English : Russian)
            + Texts.T(" ГБ", " GB");
    }

    public static string Date(DateTimeOffset date)
    {
        var local = date.ToLocalTime();
        bool sameYear = local.Year == DateTime.Now.Year;
        if (Texts.IsEnglish)
            return local.ToString(sameYear ? "MMMM d" : "MMMM d, yyyy", English);
        // Genitive month names give "5 марта" rather than the nominative form. The index is month
        // minus one because the array starts at zero.
        var month = Russian.DateTimeFormat.MonthGenitiveNames[local.Month - 1];
        return sameYear ? $"{local.Day} {month}" : $"{local.Day} {month} {local.Year}";
    }

    /// <summary>Строка под названием подписки в списке.</summary>
    public static string Summary(Subscription s)
    {
        var parts = new List<string> { Servers(s.ServerCount) };
        if (s.UpdatedAtMs > 0)
            parts.Add(Texts.T("обновлена ", "updated ") + Ago(DateTimeOffset.FromUnixTimeMilliseconds(s.UpdatedAtMs)));

        string traffic = "";
        if (s.Total > 0)
        {
            // Clamped at zero, so usage above the quota shows zero left instead of a negative
            // amount.
            var left = Gigabytes(System.Math.Max(0, s.Total - s.Upload - s.Download));
            traffic = Texts.T("осталось " + left, left + " left");
        }
        string until = s.ExpireAtMs > 0
            ? Texts.T("до ", "until ") + Date(DateTimeOffset.FromUnixTimeMilliseconds(s.ExpireAtMs))
            : "";

        // The comma appears only when both parts exist. Otherwise the non-empty part is added
        // alone, and if both are empty nothing is added.
        if (traffic.Length > 0 && until.Length > 0) parts.Add(traffic + ", " + until);
        else if (traffic.Length + until.Length > 0) parts.Add(traffic + until);
        return string.Join(" · ", parts);
    }

    /// <summary>Способ подключения: «VLESS · XHTTP · Reality».</summary>
    public static string Protocol(Server s)
    {
        var parts = new List<string>();
        if (s.Protocol.Length > 0) parts.Add(s.Protocol);
        // Transport keys not in the table add nothing. Both "h2" and "http" show as HTTP/2.
        if (Transports.TryGetValue(s.Transport, out var t)) parts.Add(t);
        if (s.Security == "reality") parts.Add("Reality");
        return string.Join(" · ", parts);
    }

    private static readonly Dictionary<string, string> Transports = new()
    {
        ["xhttp"] = "XHTTP", ["ws"] = "WS", ["grpc"] = "gRPC",
        ["httpupgrade"] = "HTTPUpgrade", ["kcp"] = "mKCP",
        ["h2"] = "HTTP/2", ["http"] = "HTTP/2", ["quic"] = "QUIC",
    };

    public static string Records(long n)
    {
        string s = n.ToString("N0", Texts.IsEnglish ? English : Russian);
        return Texts.IsEnglish ? $"{s} {(n == 1 ? "record" : "records")}" : $"{s} {Plural(n, "запись", "записи", "записей")}";
    }

    public static string Duration(long ms)
    {
        // Negative input counts as zero. For example, 3725000 ms is 3725 s, which shows "1h 2m
        // 5s". Zero units are skipped, so 3600000 shows "1h", and 0 shows "0s".
        long seconds = System.Math.Max(0, ms) / 1000;
        long h = seconds / 3600, m = seconds % 3600 / 60, s = seconds % 60;
        var parts = new List<string>();
        if (h > 0) parts.Add(Texts.T($"{h}ч", $"{h}h"));
        if (m > 0) parts.Add(Texts.T($"{m}м", $"{m}m"));
        if (s > 0 || (h == 0 && m == 0)) parts.Add(Texts.T($"{s}с", $"{s}s"));
        return string.Join(" ", parts);
    }

    public static string When(long unixMs)
    {
        var t = DateTimeOffset.FromUnixTimeMilliseconds(unixMs).ToLocalTime();
        // The invariant culture keeps these fixed patterns unaffected by the system locale.
        return t.ToString(Texts.IsEnglish ? "M/d/yy h:mm tt" : "dd.MM.yy HH:mm", CultureInfo.InvariantCulture);
    }

    /// <summary>Размер файла: «832 КБ» / «12,4 МБ».</summary>
    public static string FileSize(long bytes)
    {
        var culture = Texts.IsEnglish ? English : Russian;
        // Below 1 MiB the kilobytes are rounded up, so 1 byte shows "1 KB" and 0 shows "0 KB".
        return bytes < 1024L * 1024
            ? System.Math.Ceiling(bytes / 1024d).ToString("0", culture) + Texts.T(" КБ", " KB")
            : (bytes / 1024.0 / 1024.0).ToString("0.#", culture) + Texts.T(" МБ", " MB");
    }

    /// <summary>Задержка: «нет ответа» / «47 мс».</summary>
    public static string Ping(int? ms) => ms switch
    {
        null => "",
        < 0 => Texts.T("нет ответа", "no response"),
        _ => Texts.T($"{ms} мс", $"{ms} ms"),
    };
}
