using System.Runtime.InteropServices;
using Grpc.Core;
using Microsoft.UI.Xaml.Controls;
using ShrimpNG.Core.V1;
using Windows.ApplicationModel.DataTransfer;

namespace ShrimpNG.Services;

/// <summary>
/// Links from the clipboard, a file, a QR code or the link box: found in the text, imported into
/// the core, and the outcome worded as one notice.
/// </summary>
public static class Importer
{
    /// <summary>Where the text came from; a text without links is answered in that source's words.</summary>
    public enum Source { Clipboard, File, Qr, Typed }

    /// <summary>What a text holds: one subscription address, one server link, several links, or nothing usable.</summary>
    public enum Kind { Nothing, Subscription, Server, Servers }

    // The largest file read, as FileTooLargeHint says.
    private const long MaxFileBytes = 3 * 1024 * 1024;

    /// <summary>The clipboard's text; empty when it holds none or can't be read.</summary>
    public static async Task<string> ReadClipboardAsync()
    {
        try
        {
            var content = Clipboard.GetContent();
            return content.Contains(StandardDataFormats.Text) ? await content.GetTextAsync() : "";
        }
        catch (Exception e) when (e is COMException or UnauthorizedAccessException)
        {
            // The clipboard can be busy or remote-locked.
            return "";
        }
    }

    /// <summary>The file's text; null when it is too large to be a list of links. A read error throws.</summary>
    public static async Task<string?> ReadFileAsync(string path) =>
        new FileInfo(path).Length > MaxFileBytes ? null : await File.ReadAllTextAsync(path);

    public static Kind Classify(string text) => Links(text) switch
    {
        [] => Kind.Nothing,
        [var link] => IsSubscription(link) ? Kind.Subscription : Kind.Server,
        _ => Kind.Servers,
    };

    public static async Task<ImportNotice> ImportAsync(string text, Source source)
    {
        var links = Links(text);
        if (links.Count == 0) return NoLinks(source);
        try
        {
            return Notice(await CoreData.Current.ImportAsync(string.Join('\n', links)));
        }
        catch (RpcException e)
        {
            return new(InfoBarSeverity.Error, Describe(e), "");
        }
    }

    /// <summary>A failed call in words: no core when it can't be reached, else what the core said.</summary>
    public static string Describe(RpcException e) =>
        e.StatusCode == StatusCode.Unavailable || !ConnectionState.Current.CoreAvailable ? Texts.NoCoreShrimp
        : FetchText.FailureOf(e) is { } failure ? Texts.SubscriptionNotDownloaded(FetchText.Reason(failure, e.Status.Detail))
        : e.Status.Detail;

    // The subscription addresses and server share links in the text, in order; a shrimpng:// link
    // gives the subscription address it carries.
    private static List<string> Links(string text) => text
        .Split((char[])[' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries)
        .Select(word => word.Trim('"', '\'', '<', '>', '(', ')', '[', ']', ',', ';'))
        .Select(word => word.StartsWith("shrimpng://", StringComparison.OrdinalIgnoreCase) ? SubscriptionLink.Extract(word) : word)
        .OfType<string>()
        .Where(word => IsSubscription(word) || IsShareLink(word))
        .Distinct()
        .ToList();

    private static bool IsSubscription(string link) =>
        Uri.TryCreate(link, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https" && uri.Host.Length > 0;

    private static bool IsShareLink(string link)
    {
        var scheme = link.IndexOf("://", StringComparison.Ordinal);
        return scheme > 0 && link.Length > scheme + 3 && link[..scheme].All(char.IsAsciiLetterOrDigit) && !IsSubscription(link);
    }

    private static ImportNotice NoLinks(Source source) => source switch
    {
        Source.Clipboard => new(InfoBarSeverity.Error, Texts.NoLinksInClipboard, Texts.NoLinksInClipboardHint),
        Source.File => new(InfoBarSeverity.Error, Texts.NoLinksInFile, Texts.NoLinksInFileHint),
        Source.Qr => new(InfoBarSeverity.Error, Texts.NoLinksInQr, Texts.NoLinksInQrHint),
        _ => new(InfoBarSeverity.Error, Texts.NotALink, Texts.NotALinkHint),
    };

    private static ImportNotice Notice(ImportResponse response)
    {
        var (subscriptions, servers, failures) = (response.Subscriptions, response.Servers, response.Failures);
        var added = subscriptions.Count + servers.Count;
        if (failures.Count == 0)
        {
            return (subscriptions.Count, servers.Count) switch
            {
                (1, 0) => new(InfoBarSeverity.Success, Texts.SubscriptionAdded, subscriptions[0].Name + ": " + Wording.Servers(subscriptions[0].ServerCount)),
                (0, 1) => new(InfoBarSeverity.Success, Texts.ServerAdded, servers[0].Name.Trim()),
                (0, var n) => new(InfoBarSeverity.Success, Texts.ServersAddedTitle(n), Texts.ServersAddedHint),
                _ => new(InfoBarSeverity.Success, Texts.Added, Lines(response)),
            };
        }
        if (added == 0 && failures.Count == 1) return new(InfoBarSeverity.Error, Alone(failures[0]), "");
        return added == 0
            ? new(InfoBarSeverity.Error, Texts.SubscriptionsNotAdded, Lines(response))
            : new(InfoBarSeverity.Warning, Texts.NotAllAdded, Lines(response));
    }

    // A failure that is the whole outcome: a sentence of its own.
    private static string Alone(ImportFailure failure) => failure switch
    {
        { Code: (int)StatusCode.AlreadyExists } => Texts.SubscriptionAlreadyAdded,
        { Code: (int)StatusCode.InvalidArgument } => Texts.NotASubscriptionAddress,
        { Failure.Reason: FetchReason.NoServers } => Texts.SubscriptionHasNoServers,
        { Failure: { } fetch } => Texts.SubscriptionNotDownloaded(FetchText.Reason(fetch, failure.Message)),
        _ => failure.Message,
    };

    // One line a subscription added or not, and one for the servers.
    private static string Lines(ImportResponse response)
    {
        var lines = response.Subscriptions.Select(s => Texts.SubscriptionLine(s.Name, Wording.Servers(s.ServerCount))).ToList();
        if (response.Servers.Count > 0) lines.Add(Texts.ServersAddedLine(response.Servers.Count));
        lines.AddRange(response.Failures.Select(f => Texts.SubscriptionLine(f.Url, f switch
        {
            { Code: (int)StatusCode.AlreadyExists } => Texts.AlreadyAdded,
            { Failure.Reason: FetchReason.NoServers } => Texts.NoUsableServers,
            { Failure: { } fetch } => Texts.NotDownloaded(FetchText.Reason(fetch, f.Message)),
            _ => f.Message,
        })));
        return string.Join('\n', lines);
    }
}
