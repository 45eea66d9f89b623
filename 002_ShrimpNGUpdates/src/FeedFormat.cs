/*
 * Parses and strictly checks an update feed for one channel. ParseEnvelope splits the outer JSON
 * into raw payload and signature bytes, and ParsePayload turns payload bytes into an
 * UpdateManifest. Every object goes through Fields, which rejects unknown, duplicated or missing
 * keys, so any change to the exact shape throws UpdateFeedException. Installer URLs are rebuilt
 * from the origin, version and architecture and must match the feed's text. Arrays are bounded,
 * and history may hold only distinct versions strictly older than the latest.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.Json;

namespace ShrimpNG.Updates;

internal static class FeedFormat
{
    internal const int MaxEnvelopeBytes = 512 * 1024;
    /// <summary>
    /// Upper bound enforced on each build's size: 512 MiB, which is 536,870,912 bytes.
    /// </summary>
    internal const long MaxInstallerBytes = 512L * 1024 * 1024;
    /// <summary>
    /// Lowest value Build accepts for a build's minWindowsBuild field.
    /// </summary>
    internal const int MinWindowsBuild = 17763;
    internal const string WindowsReleases = "/releases/windows/";
    internal const string InstallerPrefix = "/releases/windows/ShrimpNG-";

    private const int MaxHistory = 100;
    private const int MaxNoteLines = 32;
    private const int MaxNoteLineLength = 512;
    private const int MaxVersionLength = 32;

    /// <summary>
    /// Deeper nesting makes JsonDocument.Parse throw JsonException, not UpdateFeedException. The
    /// deepest expected path is root, notes, language, array, string, which stays within this
    /// limit.
    /// </summary>
    private static readonly JsonDocumentOptions JsonOptions = new()
    {
        MaxDepth = 8,
    };

    /// <summary>
    /// Gives the wire name that the payload's channel field must equal. An undefined enum value
    /// throws instead of matching anything.
    /// </summary>
    internal static string ChannelName(UpdateChannel channel) =>
        channel switch
        {
            UpdateChannel.Stable => "stable",
            UpdateChannel.Beta => "beta",
            _ => throw new ArgumentOutOfRangeException(nameof(channel)),
        };

    internal static (byte[] Payload, byte[] Signature) ParseEnvelope(ReadOnlyMemory<byte> bytes)
    {
        // The root must be an object with exactly payload and signature. Both must be canonical
        // base64, and malformed base64 surfaces as FormatException from Convert.
        using var document = JsonDocument.Parse(bytes, JsonOptions);
        var fields = Fields(document.RootElement, "payload", "signature");
        return (Base64(fields["payload"]), Base64(fields["signature"]));
    }

    internal static UpdateManifest ParsePayload(
        ReadOnlyMemory<byte> payload,
        Uri origin,
        UpdateChannel channel)
    {
        using var document = JsonDocument.Parse(payload, JsonOptions);
        var fields = Fields(
            document.RootElement,
            "schema",
            "product",
            "channel",
            "version",
            "date",
            "builds",
            "notes",
            "history");
        // The ValueKind test rejects a string such as "1" before TryGetInt32 is tried.
        if (fields["schema"].ValueKind != JsonValueKind.Number ||
            !fields["schema"].TryGetInt32(out var schema) ||
            schema != 1)
        {
            throw new UpdateFeedException("Unsupported update feed schema.");
        }
        if (Text(fields["product"]) != "ShrimpNG.Windows" ||
            Text(fields["channel"]) != ChannelName(channel))
        {
            throw new UpdateFeedException("Update feed product or channel does not match the request.");
        }

        // Release reads only version, date and notes from the root dictionary and ignores its
        // other keys.
        var latest = Release(fields);
        var builds = new Dictionary<string, UpdateBuild>(StringComparer.Ordinal);
        var byArchitecture = fields["builds"];
        if (byArchitecture.ValueKind != JsonValueKind.Object)
        {
            throw new UpdateFeedException("The update feed builds must be an object.");
        }
        foreach (var property in byArchitecture.EnumerateObject())
        {
            // Only x64 and arm64 are accepted. ContainsKey catches a key repeated in the JSON,
            // because EnumerateObject yields every occurrence.
            if (property.Name is not ("x64" or "arm64") || builds.ContainsKey(property.Name))
            {
                throw new UpdateFeedException("Invalid or duplicated installer architecture.");
            }
            builds.Add(property.Name, Build(property.Value, origin, latest.Version, property.Name));
        }
        // An empty builds object passes the loop, so it is rejected here.
        if (builds.Count == 0)
        {
            throw new UpdateFeedException("The update feed includes no installers.");
        }

        var history = new List<UpdateRelease>();
        var seen = new HashSet<Version>();
        foreach (var element in BoundedArray(fields["history"], MaxHistory))
        {
            var past = Release(Fields(element, "version", "date", "notes"));
            // With latest 2.1.0, a history entry of 2.1.0 or 3.0.0 throws, and so does a repeat of
            // 1.0.0. Entries need no particular order.
            if (past.Version >= latest.Version || !seen.Add(past.Version))
            {
                throw new UpdateFeedException("History includes a non-older or duplicated release.");
            }
            history.Add(past);
        }
        return new UpdateManifest(
            channel,
            latest,
            new ReadOnlyDictionary<string, UpdateBuild>(builds),
            history.AsReadOnly());
    }

    private static UpdateBuild Build(
        JsonElement element,
        Uri origin,
        Version version,
        string arch)
    {
        var fields = Fields(element, "url", "sha256", "size", "minWindowsBuild");
        // The prefix starts with '/', so it replaces the origin's path and keeps its scheme and
        // host. Version 1.2.3 and arch x64 give /releases/windows/ShrimpNG-1.2.3-x64-setup.exe.
        var expected = new Uri(origin, $"{InstallerPrefix}{version}-{arch}-setup.exe");
        // Comparison is exact and ordinal, so the feed must spell the URL in the normalized
        // AbsoluteUri form.
        if (Text(fields["url"]) != expected.AbsoluteUri)
        {
            throw new UpdateFeedException("The installer URL is not the expected versioned release URL.");
        }
        var sha = Text(fields["sha256"]);
        if (!IsDigest(sha))
        {
            throw new UpdateFeedException("Invalid installer SHA-256.");
        }
        // Size must be an integer from 1 through MaxInstallerBytes. Fractions, zero and negative
        // numbers all fail.
        if (fields["size"].ValueKind != JsonValueKind.Number ||
            !fields["size"].TryGetInt64(out var size) ||
            size is <= 0 or > MaxInstallerBytes)
        {
            throw new UpdateFeedException("Invalid installer size.");
        }
        if ((fields["minWindowsBuild"].ValueKind != JsonValueKind.Number ||
             !fields["minWindowsBuild"].TryGetInt32(out var minimum) || minimum < MinWindowsBuild))
        {
            throw new UpdateFeedException("Invalid minimum Windows build.");
        }
        return new UpdateBuild(expected, sha, size, minimum);
    }

    /// <summary>
    /// Accepts only 64 lowercase hex digits, the text form of 32 bytes. Uppercase digits are
    /// rejected.
    /// </summary>
    internal static bool IsDigest(string digest) =>
        digest is not null && digest.Length == 64 && digest.All(static c => c is >= '0' and <= '9' or >= 'a' and <= 'f');

    /// <summary>
    /// Returns null rather than throwing. Five characters is the shortest form, "0.0.0". Each part
    /// must be ASCII digits with no leading zero except a lone "0", so "1.02.3" and "1.2" fail.
    /// Version.TryParse still catches a part too large for an int, such as "99999999999.0.0".
    /// </summary>
    internal static Version? ThreePartVersion(string text)
    {
        if (text.Length is < 5 or > MaxVersionLength)
        {
            return null;
        }
        var parts = text.Split('.');
        if (parts.Length != 3 ||
            !parts.All(static p => p.Length > 0 && (p.Length == 1 || p[0] != '0') && p.All(char.IsAsciiDigit)) ||
            !Version.TryParse(text, out var parsed))
        {
            return null;
        }
        return parsed;
    }

    private static UpdateRelease Release(Dictionary<string, JsonElement> fields)
    {
        var version = ThreePartVersion(Text(fields["version"])) ??
                      throw new UpdateFeedException("Invalid release version.");
        // The date must match yyyy-MM-dd exactly, so single-digit months or days are rejected.
        if (!DateOnly.TryParseExact(
                Text(fields["date"]),
                "yyyy-MM-dd",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var date))
        {
            throw new UpdateFeedException("Invalid release date.");
        }
        var notes = new Dictionary<string, IReadOnlyList<string>>(StringComparer.Ordinal);
        // Notes must hold exactly the en and ru keys, each an array of at most MaxNoteLines
        // strings.
        foreach (var (language, value) in Fields(fields["notes"], "en", "ru"))
        {
            var lines = new List<string>();
            foreach (var line in BoundedArray(value, MaxNoteLines))
            {
                var text = Text(line);
                // Control characters include newline and tab. U+2028 and U+2029 are also excluded,
                // so every note stays one line of at most 512 characters.
                if (text.Length > MaxNoteLineLength ||
                    text.Any(static c => char.IsControl(c) || c is '\u2028' or '\u2029'))
                {
                    throw new UpdateFeedException("Release notes must contain bounded single lines of text.");
                }
                lines.Add(text);
            }
            notes.Add(language, lines.AsReadOnly());
        }
        return new UpdateRelease(version, date, new ReadOnlyDictionary<string, IReadOnlyList<string>>(notes));
    }

    /// <summary>
    /// Matching is ordinal and case-sensitive. TryAdd catches a repeated key. Because every stored
    /// key is expected and distinct, a count below expected.Length means a key was missing.
    /// </summary>
    private static Dictionary<string, JsonElement> Fields(JsonElement element, params string[] expected)
    {
        if (element.ValueKind != JsonValueKind.Object)
        {
            throw new UpdateFeedException("Expected an object in the update feed.");
        }
        var fields = new Dictionary<string, JsonElement>(expected.Length, StringComparer.Ordinal);
        foreach (var property in element.EnumerateObject())
        {
            if (!expected.Contains(property.Name, StringComparer.Ordinal) ||
                !fields.TryAdd(property.Name, property.Value))
            {
                throw new UpdateFeedException("Unexpected or duplicated field in the update feed.");
            }
        }
        if (fields.Count != expected.Length)
        {
            throw new UpdateFeedException("Missing required field in the update feed.");
        }
        return fields;
    }

    /// <summary>
    /// The length is checked before enumeration, so an oversized array is rejected without reading
    /// its items.
    /// </summary>
    private static JsonElement.ArrayEnumerator BoundedArray(JsonElement value, int limit)
    {
        if (value.ValueKind != JsonValueKind.Array || value.GetArrayLength() > limit)
        {
            throw new UpdateFeedException("Invalid or oversized array in the update feed.");
        }
        return value.EnumerateArray();
    }

    private static string Text(JsonElement element)
    {
        if (element.ValueKind != JsonValueKind.String)
        {
            throw new UpdateFeedException("Expected a string in the update feed.");
        }
        // The ValueKind check above means GetString returns non-null here.
        return element.GetString()!;
    }

    private static byte[] Base64(JsonElement element)
    {
        var text = Text(element);
        var value = Convert.FromBase64String(text);
        // A round trip rejects any text that Convert decodes but would not produce itself, such as
        // base64 with embedded whitespace.
        if (Convert.ToBase64String(value) != text)
        {
            throw new UpdateFeedException("Expected canonical base64 in the update envelope.");
        }
        return value;
    }
}
