// Stand-in for the ShrimpNG core service: fetching subscriptions and reading share links.
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using ShrimpNG.Core.V1;

namespace ShrimpCore;

/// <summary>A fetch that failed, classified the way the app words it.</summary>
public sealed class FetchException(FetchFailure failure, string message) : Exception(message)
{
    public FetchFailure Failure { get; } = failure;
}

public static class Fetch
{
    private const int MaxBytes = 8 * 1024 * 1024;
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };

    /// <summary>A share link: scheme://…@host:port…#name.</summary>
    public sealed record Link(string Text, string Protocol, string Name, string Host, int Port, string Transport, string Security);

    /// <summary>The share links a subscription serves: one a line, or that text in base64.</summary>
    public static async Task<List<Link>> LinksAsync(Uri url, CancellationToken token)
    {
        var body = Encoding.UTF8.GetString(await GetAsync(url, token));
        if (body.Trim().Length == 0) throw Failure(FetchReason.Empty, "the subscription is empty");
        if (!body.Contains("://") && FromBase64(body.Trim()) is { } decoded) body = decoded;
        var links = body.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(Parse).OfType<Link>().ToList();
        return links.Count > 0 ? links : throw Failure(FetchReason.NoServers, "the subscription has no servers");
    }

    /// <summary>One file under a source address; null when it can't be had.</summary>
    public static async Task<byte[]?> FileAsync(string source, string name, CancellationToken token)
    {
        try { return await GetAsync(new Uri(new Uri(source.TrimEnd('/') + "/"), name), token); }
        catch (Exception e) when (e is FetchException or UriFormatException) { return null; }
    }

    private static async Task<byte[]> GetAsync(Uri url, CancellationToken token)
    {
        try
        {
            using var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
            if (!response.IsSuccessStatusCode)
                throw new FetchException(new FetchFailure { Reason = FetchReason.HttpStatus, HttpStatus = (int)response.StatusCode },
                    $"HTTP {(int)response.StatusCode}");
            if (response.Content.Headers.ContentLength > MaxBytes) throw Failure(FetchReason.TooLarge, "too large");
            var body = await response.Content.ReadAsByteArrayAsync(token);
            return body.Length <= MaxBytes ? body : throw Failure(FetchReason.TooLarge, "too large");
        }
        catch (HttpRequestException e)
        {
            throw Failure(e.HttpRequestError switch
            {
                HttpRequestError.NameResolutionError => FetchReason.HostNotFound,
                HttpRequestError.SecureConnectionError when e.InnerException is AuthenticationException => FetchReason.Certificate,
                HttpRequestError.SecureConnectionError => FetchReason.Tls,
                HttpRequestError.ConnectionError when e.InnerException is SocketException { SocketErrorCode: SocketError.ConnectionRefused } => FetchReason.Refused,
                HttpRequestError.ConnectionError => FetchReason.Unreachable,
                _ => FetchReason.ConnectionLost,
            }, e.Message);
        }
        catch (TaskCanceledException) when (!token.IsCancellationRequested)
        {
            throw Failure(FetchReason.Timeout, "timed out");
        }
    }

    private static FetchException Failure(FetchReason reason, string message) => new(new FetchFailure { Reason = reason }, message);

    private static string? FromBase64(string text)
    {
        var standard = text.Replace('-', '+').Replace('_', '/').Replace("\n", "").Replace("\r", "");
        try { return Encoding.UTF8.GetString(Convert.FromBase64String(standard.PadRight((standard.Length + 3) / 4 * 4, '='))); }
        catch (FormatException) { return null; }
    }

    /// <summary>The link's server, or null for a line that isn't a share link.</summary>
    public static Link? Parse(string text)
    {
        var scheme = text.IndexOf("://", StringComparison.Ordinal);
        if (scheme <= 0 || !text[..scheme].All(char.IsAsciiLetterOrDigit) || text[..scheme].ToLowerInvariant() is "http" or "https") return null;
        var rest = text[(scheme + 3)..];
        var hash = rest.IndexOf('#');
        var name = hash < 0 ? "" : Uri.UnescapeDataString(rest[(hash + 1)..]);
        if (hash >= 0) rest = rest[..hash];
        var query = rest.IndexOf('?');
        var parameters = query < 0 ? "" : rest[(query + 1)..];
        var authority = (query < 0 ? rest : rest[..query]).Split('/')[0];
        var hostPort = authority[(authority.LastIndexOf('@') + 1)..];
        var colon = hostPort.LastIndexOf(':');
        if (colon <= 0 || !int.TryParse(hostPort[(colon + 1)..], out var port) || port is <= 0 or > 65535) return null;
        var host = hostPort[..colon].Trim('[', ']');
        string Parameter(string key) => parameters.Split('&').Select(p => p.Split('=', 2))
            .FirstOrDefault(p => p.Length == 2 && p[0] == key)?[1] ?? "";
        return new Link(text, text[..scheme].ToUpperInvariant(), name.Length > 0 ? name : host, host, port, Parameter("type"), Parameter("security"));
    }
}
