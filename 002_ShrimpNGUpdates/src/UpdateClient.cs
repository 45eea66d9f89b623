using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;

namespace ShrimpNG.Updates;

/// <summary>
/// Reads a channel's signed feed from the update origin, and downloads and checks installers.
/// Only feeds whose payload carries a valid ECDSA P-256 / SHA-256 signature by the given key are
/// believed; installers are believed only when their size and SHA-256 match the feed.
/// </summary>
public sealed class UpdateClient
{
    private const int BufferSize = 81920;

    private readonly HttpClient _http;
    private readonly Uri _origin;
    private readonly ECDsa _key;

    /// <summary>
    /// The key is a SubjectPublicKeyInfo of a P-256 key; anything else throws CryptographicException
    /// or ArgumentException here.
    /// </summary>
    public UpdateClient(HttpClient http, Uri origin, byte[] publicKey)
    {
        _http = http;
        _origin = origin;
        _key = ECDsa.Create();
        _key.ImportSubjectPublicKeyInfo(publicKey, out _);
        if (_key.ExportParameters(false).Curve.Oid.Value != ECCurve.NamedCurves.nistP256.Oid.Value)
            throw new ArgumentException("The update key is not a P-256 key.", nameof(publicKey));
    }

    /// <summary>Fetches and verifies the channel's feed; a failed request throws HttpRequestException with its status.</summary>
    public async Task<SignedUpdateFeed> CheckAsync(UpdateChannel channel, CancellationToken token)
    {
        var url = new Uri(_origin, $"{FeedFormat.WindowsReleases}{FeedFormat.ChannelName(channel)}.json");
        using var response = await _http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"The update feed answered {(int)response.StatusCode}.", null, response.StatusCode);
        await using var body = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false);
        // One byte over the limit is enough to know the feed is too large.
        var envelope = new MemoryStream();
        var buffer = new byte[BufferSize];
        int read;
        while ((read = await body.ReadAsync(buffer, token).ConfigureAwait(false)) > 0)
        {
            envelope.Write(buffer, 0, read);
            if (envelope.Length > FeedFormat.MaxEnvelopeBytes) throw new UpdateFeedException("The update feed is too large.");
        }
        return VerifyFeed(envelope.ToArray(), channel);
    }

    /// <summary>The manifest of a signed envelope, or UpdateFeedException when it isn't one for this channel.</summary>
    public SignedUpdateFeed VerifyFeed(byte[] envelope, UpdateChannel channel)
    {
        if (envelope.Length > FeedFormat.MaxEnvelopeBytes) throw new UpdateFeedException("The update feed is too large.");
        try
        {
            var (payload, signature) = FeedFormat.ParseEnvelope(envelope);
            if (!_key.VerifyData(payload, signature, HashAlgorithmName.SHA256))
                throw new UpdateFeedException("The update feed signature is not valid.");
            return new SignedUpdateFeed(FeedFormat.ParsePayload(payload, _origin, channel), envelope);
        }
        catch (Exception e) when (e is JsonException or FormatException or CryptographicException)
        {
            throw new UpdateFeedException("The update feed is not a valid signed feed.", e);
        }
    }

    /// <summary>Where the installer of this build is kept in the cache folder: its release file name.</summary>
    public string InstallerPath(UpdateBuild build, string directory) =>
        Path.Combine(directory, Path.GetFileName(build.Url.AbsolutePath));

    /// <summary>
    /// Downloads the installer to a temporary file beside it and moves it into place only once its
    /// size and SHA-256 match the feed.
    /// </summary>
    public async Task DownloadAsync(UpdateBuild build, string directory, IProgress<(long Downloaded, long Total)>? progress, CancellationToken token)
    {
        Directory.CreateDirectory(directory);
        var temporary = Path.Combine(directory, $"{Guid.NewGuid():N}.download");
        try
        {
            using (var response = await _http.GetAsync(build.Url, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                await using var body = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false);
                await using var file = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None, BufferSize, useAsync: true);
                using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
                var buffer = new byte[BufferSize];
                long downloaded = 0;
                int read;
                while ((read = await body.ReadAsync(buffer, token).ConfigureAwait(false)) > 0)
                {
                    downloaded += read;
                    if (downloaded > build.Size) throw new UpdateFileException("The installer is larger than the feed says.");
                    hash.AppendData(buffer, 0, read);
                    await file.WriteAsync(buffer.AsMemory(0, read), token).ConfigureAwait(false);
                    progress?.Report((downloaded, build.Size));
                }
                if (downloaded != build.Size || Convert.ToHexStringLower(hash.GetHashAndReset()) != build.Sha256)
                    throw new UpdateFileException("The installer does not match the feed.");
            }
            File.Move(temporary, InstallerPath(build, directory), overwrite: true);
        }
        finally
        {
            try { File.Delete(temporary); }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
        }
    }

    /// <summary>
    /// The cached installer, open for reading and shared only with other readers, after its size
    /// and SHA-256 were checked against the feed.
    /// </summary>
    public async Task<Stream> OpenVerifiedInstallerAsync(UpdateBuild build, string directory, CancellationToken token)
    {
        var stream = new FileStream(InstallerPath(build, directory), FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, useAsync: true);
        try
        {
            if (stream.Length != build.Size ||
                Convert.ToHexStringLower(await SHA256.HashDataAsync(stream, token).ConfigureAwait(false)) != build.Sha256)
                throw new UpdateFileException("The cached installer does not match the feed.");
            stream.Position = 0;
            return stream;
        }
        catch
        {
            await stream.DisposeAsync().ConfigureAwait(false);
            throw;
        }
    }
}
