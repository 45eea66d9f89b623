using System;
using System.IO;

namespace ShrimpNG.Updates;

/// <summary>
/// A feed manifest together with the raw signed envelope it was read from.
/// </summary>
public sealed record SignedUpdateFeed(UpdateManifest Manifest, byte[] Envelope);

/// <summary>
/// The feed bytes didn't carry a valid signature or weren't a valid feed payload.
/// </summary>
public sealed class UpdateFeedException : IOException
{
    /// <summary>
    /// Both exceptions derive from IOException, so existing IOException handlers also catch feed
    /// and download failures.
    /// </summary>
    public UpdateFeedException() { }
    /// <summary>
    /// Inner carries the underlying parse or signature failure when there is one.
    /// </summary>
    public UpdateFeedException(string message, Exception? inner = null) : base(message, inner) { }
}

/// <summary>
/// The downloaded installer didn't match the published hash or expected size, or couldn't be installed.
/// </summary>
public sealed class UpdateFileException : IOException
{
    public UpdateFileException() { }
    /// <summary>
    /// Inner carries the underlying hashing or install failure when there is one.
    /// </summary>
    public UpdateFileException(string message, Exception? inner = null) : base(message, inner) { }
}
