using System.IO;
using ShrimpNG.Updates;

namespace ShrimpNG.Services;

/// <summary>Keeps the last update-feed envelope per release channel on disk, one file each so Stable and
/// Beta cannot overwrite each other.</summary>
internal sealed class AppUpdateCache
{
    // Envelopes larger than 2 MiB are not cached.
    private const int MaxCachedEnvelopeBytes = 2 * 1024 * 1024;

    public AppUpdateCache(string directory) => DirectoryPath = directory;

    internal string DirectoryPath { get; }

    /// <summary>
    /// Any channel other than Beta shares the stable file.
    /// </summary>
    private string FeedPath(UpdateChannel channel) => Path.Combine(DirectoryPath, channel == UpdateChannel.Beta ? "beta.json" : "stable.json");

    /// The envelope saved for the channel and when it was saved; null when there is none, it can't be
    /// read, or it is larger than SaveAsync would have written.
    internal async Task<(byte[] Envelope, DateTimeOffset CachedAt)?> ReadAsync(UpdateChannel channel, CancellationToken token)
    {
        var path = FeedPath(channel);
        try
        {
            var file = new FileInfo(path);
            if (!file.Exists || file.Length > MaxCachedEnvelopeBytes)
            {
                return null;
            }
            var cachedAt = new DateTimeOffset(file.LastWriteTimeUtc);
            return (await File.ReadAllBytesAsync(path, token), cachedAt);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    /// Stores an envelope for the channel so it can be reused later.
    internal async Task SaveAsync(UpdateChannel channel, byte[] envelope, CancellationToken token)
    {
        if (envelope.Length > MaxCachedEnvelopeBytes)
        {
            return; // Never cache what is too large to be read back.
        }
        // GUID temp names keep concurrent saves from colliding.
        var temporaryPath = Path.Combine(DirectoryPath, $"{Guid.NewGuid():N}.tmp");
        try
        {
            Directory.CreateDirectory(DirectoryPath);
            await File.WriteAllBytesAsync(temporaryPath, envelope, token);
            // A cancellation arriving after the write still prevents replacing the cached file.
            token.ThrowIfCancellationRequested();
            File.Move(temporaryPath, FeedPath(channel), overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // A read-only or momentarily locked profile just means no cache this time.
        }
        finally
        {
            // After a successful move the temp file no longer exists; deleting it then is
            // harmless, and otherwise it clears a partial write. A cancellation exception still
            // propagates to the caller.
            try { File.Delete(temporaryPath); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        }
    }
}
