using System.IO.Pipes;
using System.Text;

namespace ShrimpNG.Services;

// A pasted or QR-decoded subscription link goes through one parser.
internal static class SubscriptionLink
{
    /// <summary>
    /// Caps the wrapper length in characters for Extract; SendAsync also applies it to the UTF-8
    /// byte count, which keeps every frame within the listener's buffer.
    /// </summary>
    internal const int MaxLinkLength = 8_192;
    private const string Scheme = "shrimpng://";
    private const string LaunchArgument = "--subscription-link";
    /// <summary>
    /// Throwing on invalid bytes makes malformed UTF-8 and lone surrogates fail instead of becoming
    /// replacement characters; Decode turns that failure into null.
    /// </summary>
    private static readonly UTF8Encoding Utf8 = new(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);

    /// <summary>
    /// Launch is false only when the flag is missing; when the flag is present but the arguments
    /// are not exactly program, flag, link, or the link fails Extract, Launch is true with Raw and
    /// Link null.
    /// </summary>
    internal static (bool Launch, string? Raw, string? Link) ReadLaunch(string[] args)
    {
        if (!args.Skip(1).Contains(LaunchArgument, StringComparer.Ordinal))
            return default;

        if (args is { Length: 3 } && args[1] == LaunchArgument)
        {
            var raw = args[2];
            if (Extract(raw) is { } link) return (Launch: true, Raw: raw, Link: link);
        }

        return (Launch: true, Raw: null, Link: null);
    }

    internal static string? Extract(string link)
    {
        if (link is not { Length: > 0 and <= MaxLinkLength } ||
            !link.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase) ||
            link.Contains(' ') ||
            !HasValidText(link))
            return null;

        var value = link.AsSpan(Scheme.Length);
        // The command word ends at the first '/', '?' or '#' and must match install-sub, add or
        // sub exactly, case-sensitively, although the scheme itself is matched ignoring case.
        var firstSlash = value.IndexOfAny('/', '?', '#');
        if (firstSlash < 0 ||
            (!value[..firstSlash].SequenceEqual("install-sub".AsSpan()) &&
             !value[..firstSlash].SequenceEqual("add".AsSpan()) &&
             !value[..firstSlash].SequenceEqual("sub".AsSpan())))
            return null;

        value = value[firstSlash..];
        var anchor = value.IndexOf('#');
        // Slicing at the first '#' keeps the fragment out of query parsing; the fragment is
        // decoded only if it is later appended to the target.
        var fragment = anchor < 0 ? default : value[(anchor + 1)..];
        var withoutFragment = anchor < 0 ? value : value[..anchor];
        var query = withoutFragment.IndexOf('?');
        string? explicitUrl = null;
        if (query >= 0)
        {
            var parameters = withoutFragment[(query + 1)..];
            foreach (var range in parameters.Split('&'))
            {
                var parameter = parameters[range];
                var separator = parameter.IndexOf('=');
                // Keys match "url" exactly and case-sensitively; the first url parameter ends the
                // search, so any later one is ignored.
                var key = separator < 0 ? parameter : parameter[..separator];
                if (!key.SequenceEqual("url".AsSpan()))
                    continue;

                // A known parameter has exactly one value, and empty is not a URL.
                explicitUrl = separator < 0 ? "" : Decode(parameter[(separator + 1)..], query: true);
                if (explicitUrl is null)
                    return null;
                break;
            }
            // The query is dropped so that the path form, used when url is absent or blank, sees
            // only the path.
            withoutFragment = withoutFragment[..query];
        }

        if (string.IsNullOrWhiteSpace(explicitUrl))
        {
            // Path form: the text after the command word must be a '/' followed by at least one
            // character, and that remainder is the percent-encoded target.
            if (withoutFragment.Length < 2 || withoutFragment[0] != '/')
                return null;

            if (Decode(withoutFragment[1..]) is not { } decoded) return null;
            explicitUrl = decoded;

            // Clipboard/HTML length limits can drop one slash from the encoded
            // scheme separator; restore it, but never create http:/evil.example.
            var slash = explicitUrl.IndexOf('/');
            if (slash >= 0 &&
                (slash + 1 == explicitUrl.Length || explicitUrl[slash + 1] != '/') &&
                (explicitUrl.AsSpan(0, slash).Equals("https:".AsSpan(), StringComparison.OrdinalIgnoreCase) ||
                 explicitUrl.AsSpan(0, slash).Equals("http:".AsSpan(), StringComparison.OrdinalIgnoreCase)))
                explicitUrl = explicitUrl.Insert(slash, "/");
        }

        // A target URL without a fragment of its own inherits the wrapper fragment.
        var urlAnchor = explicitUrl.IndexOf('#');
        // url is the target without its own fragment; the scheme, space and Uri checks apply to
        // it, while the returned string keeps the fragment.
        var url = urlAnchor < 0 ? explicitUrl : explicitUrl[..urlAnchor];
        // A target ending in a bare '#' also takes the wrapper fragment, since url holds only the
        // part before that '#'.
        if ((urlAnchor < 0 || urlAnchor == explicitUrl.Length - 1) && fragment.Length > 0)
        {
            if (Decode(fragment) is not { } decodedFragment)
                return null;
            explicitUrl = url + "#" + decodedFragment;
        }
        // The full result is checked again for characters that decoding may have produced, such as
        // controls or quotes from escapes.
        if (!HasValidText(explicitUrl) ||
            url.Contains(' ') ||
            (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
             !url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) ||
            !Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
            uri.Host.Length == 0 ||
            !uri.IsWellFormedOriginalString())
            return null;

        return explicitUrl;
    }

    // Tabs, newlines, and other controls need no URL characters and are not
    // valid URL whitespace; reject them and Unicode controls/bidi overrides.
    private static bool HasValidText(string text)
    {
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            if (char.IsControl(c) || (char.IsWhiteSpace(c) && c != ' ') ||
                c is '"' or '<' or '>' or '\\' or '\u061C' or '\u200E' or '\u200F' or >= '\u202A' and <= '\u202E' or >= '\u2066' and <= '\u2069')
                return false;
            // Trace: "%41" passes and i skips both digits; "%4" at the end of the text, or "%G1",
            // is rejected.
            if (c == '%')
            {
                // Every escape must be complete and hexadecimal.
                if (i + 2 >= text.Length || !Uri.IsHexDigit(text[i + 1]) || !Uri.IsHexDigit(text[i + 2]))
                    return false;
                i += 2;
            }
        }
        return true;
    }

    /// <summary>
    /// Decoding works on UTF-8 bytes so that a multi-byte escape such as %C3%A9 becomes one
    /// character; callers pass only pieces of text that has already passed HasValidText.
    /// </summary>
    private static string? Decode(ReadOnlySpan<char> text, bool query = false)
    {
        try
        {
            var bytes = new byte[Utf8.GetByteCount(text)];
            Utf8.GetBytes(text, bytes);
            var writer = 0;
            for (var i = 0; i < bytes.Length; i++)
            {
                var value = bytes[i];
                if (value == (byte)'%')
                {
                    // No bounds check is needed because HasValidText guarantees two hex digits
                    // after every '%', and a piece taken at '?', '#' or '&' cannot split an
                    // escape.
                    value = (byte)((Uri.FromHex((char)bytes[i + 1]) << 4) | Uri.FromHex((char)bytes[i + 2]));
                    i += 2;
                }
                else if (query && value == (byte)'+')
                    value = (byte)' ';
                // writer never moves past i, so decoding in place never overwrites bytes still to
                // be read.
                bytes[writer++] = value;
            }
            return Utf8.GetString(bytes, 0, writer);
        }
        catch (Exception e) when (e is EncoderFallbackException or DecoderFallbackException)
        {
            return null;
        }
    }
}

// Single-instance hand-off. Never block forwarding behind a busy/stalled first
// instance.
internal static class SubscriptionLinkPipe
{
    /// <summary>
    /// CurrentUserOnly limits both ends of the pipe to the same user; Asynchronous lets the awaited
    /// calls and their cancellation tokens work without blocking a thread.
    /// </summary>
    private const PipeOptions Options = PipeOptions.CurrentUserOnly | PipeOptions.Asynchronous;
    private static readonly TimeSpan Deadline = TimeSpan.FromSeconds(3);
    // A link of the maximum length takes at most three UTF-8 bytes per
    // character; no partial frame can be waited for unbounded.
    private const int MaxBytes = 3 * SubscriptionLink.MaxLinkLength;
    /// <summary>
    /// The only byte a sender treats as success; any other reply, or no reply, means the link was
    /// not taken.
    /// </summary>
    private const byte Queued = 1;
    private static readonly UTF8Encoding Utf8 = new(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);

    /// <summary>
    /// Returns true only after a one-byte acknowledgement; a missing listener, a refused link, a
    /// timeout or a closed pipe all give false.
    /// </summary>
    internal static async Task<bool> SendAsync(string name, string link)
    {
        if (link.Length > SubscriptionLink.MaxLinkLength ||
            Utf8.GetByteCount(link) > SubscriptionLink.MaxLinkLength)
            return false;

        // One token covers connecting, writing and reading the reply, so the whole exchange is
        // bounded by the three-second deadline.
        using (var timeout = new CancellationTokenSource(Deadline)) // local-only: foreign SYSTEM/AppContainer user cannot authenticate
        using (var client = new NamedPipeClientStream(".", name, PipeDirection.InOut, Options))
        {
            try
            {
                await client
                    .ConnectAsync(timeout.Token)
                    .ConfigureAwait(false);
                // The frame is a 4-byte little-endian count of the UTF-8 bytes that follow, the
                // layout ListenAsync reads.
                var request = new byte[4 + Utf8.GetByteCount(link)];
                var written = Utf8.GetBytes(link, request.AsSpan(4));
                System.Buffers.Binary.BinaryPrimitives.WriteInt32LittleEndian(request.AsSpan(), written);
                await client.WriteAsync(request, timeout.Token).ConfigureAwait(false);
                var reply = new byte[1];
                await client
                    .ReadExactlyAsync(reply.AsMemory(), timeout.Token)
                    .ConfigureAwait(false);
                return reply[0] == Queued;
            }
            catch (Exception e) when (e is IOException or OperationCanceledException or
                TimeoutException or UnauthorizedAccessException or InvalidOperationException or
                ArgumentException)
            {
                return false;
            }
        }
    }

    // One listener thread, one client at a time, bounded read/reply deadlines.
    internal static async Task ListenAsync(
        string name,
        Func<string, bool> tryAccept,
        CancellationToken stop)
    {
        // One buffer is reused for every client; it is large enough for the length prefix plus the
        // largest body the listener accepts.
        var buffer = new byte[4 + MaxBytes];
        try
        {
            // The outer loop builds a fresh server instance whenever the inner loop gives up on
            // the current one; cancellation of stop raised outside the per-client handler ends the
            // method quietly.
            while (!stop.IsCancellationRequested)
            {
                // A single allowed instance means only one client is served at a time; the same
                // instance is reused after each Disconnect.
                using var pipe = new NamedPipeServerStream(
                    name,
                    PipeDirection.InOut,
                    maxNumberOfServerInstances: 1,
                    PipeTransmissionMode.Byte,
                    Options);
                while (!stop.IsCancellationRequested)
                {
                    try
                    {
                        await pipe
                            .WaitForConnectionAsync(stop)
                            .ConfigureAwait(false);
                    }
                    catch (IOException)
                    {
                        break; // a broken accept instance cannot be recovered
                    }

                    // A new linked deadline per client bounds all reads and writes for that client
                    // to three seconds, while stop can still end it sooner.
                    using var timeout = CancellationTokenSource.CreateLinkedTokenSource(stop);
                    timeout.CancelAfter(Deadline);
                    try
                    {
                        await pipe
                            .ReadExactlyAsync(buffer.AsMemory(0, 4), timeout.Token)
                            .ConfigureAwait(false);
                        var length = System.Buffers.Binary.BinaryPrimitives.ReadInt32LittleEndian(buffer);
                        // A length of zero, a negative length or one above MaxBytes gets no reply;
                        // the sender's read then ends and it returns false.
                        if (length is > 0 and <= MaxBytes)
                        {
                            // Unify message/pipe transmission semantics and
                            // avoid blocking for an unbounded remainder.
                            await pipe
                                .ReadExactlyAsync(buffer.AsMemory(4, length), timeout.Token)
                                .ConfigureAwait(false);
                            var link = SubscriptionLink.Extract(Utf8.GetString(buffer, 4, length));
                            // tryAccept runs only for a link that passes Extract here too, and not
                            // after the deadline has passed, so a late link is never taken without
                            // an acknowledgement.
                            if (link is not null && !timeout.IsCancellationRequested && tryAccept(link))
                            {
                                var ack = buffer.AsMemory(0, 1);
                                ack.Span[0] = Queued;
                                await pipe
                                    .WriteAsync(ack, timeout.Token)
                                    .ConfigureAwait(false);
                                // Hold this one accepted client until it closes.
                                // The sender immediately disposes after its ACK.
                                await pipe
                                    .ReadAsync(ack, timeout.Token)
                                    .ConfigureAwait(false);
                            }
                        }
                    }
                    catch (Exception e) when (e is IOException or OperationCanceledException or
                        DecoderFallbackException)
                    {
                        // Never let one bad local client kill the hand-off.
                    }
                    finally
                    {
                        // Clearing after every client keeps one client's link bytes from remaining
                        // in the shared buffer.
                        Array.Clear(buffer);
                    }

                    try
                    {
                        // Disconnecting frees the instance for the next client; if that fails, the
                        // inner loop is left and a new instance is created.
                        pipe.Disconnect();
                    }
                    catch (IOException)
                    {
                        break;
                    }
                }
            }
        }
        catch (OperationCanceledException) when (stop.IsCancellationRequested)
        {
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // No forwarding is better than crashing.
        }
    }
}
