using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace ShrimpNG.Updates;

/// <summary>
/// What the app and the update helper agree on. The helper is a separate elevated program installed
/// with the app (not in this repo): the app starts it with a request id and the channel, and
/// writes to the pipe named after the request, in this order:
/// <list type="number">
/// <item>the verified feed envelope: its length as a 32-bit little-endian integer, then its bytes;</item>
/// <item>the installer: its length as a 64-bit little-endian integer, then its bytes.</item>
/// </list>
/// The helper checks the envelope and the installer again before it runs anything.
/// </summary>
public static class UpdateInstallProtocol
{
    /// <summary>The feed's build key for this architecture, or null when the feed has none for it.</summary>
    public static string? ArchitectureName(Architecture architecture) => architecture switch
    {
        Architecture.X64 => "x64",
        Architecture.Arm64 => "arm64",
        _ => null,
    };

    /// <summary>The helper's file name in the install folder; each installed version has its own.</summary>
    public static string HelperFileName(Version installed) => $"ShrimpNG.Update-{installed.ToString(3)}.exe";

    public static string PipeName(Guid request) => $"ShrimpNG.Update.{request:N}";

    public static async Task SendAsync(Stream pipe, byte[] envelope, Stream installer, CancellationToken token)
    {
        var header = new byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(header, envelope.Length);
        await pipe.WriteAsync(header, token).ConfigureAwait(false);
        await pipe.WriteAsync(envelope, token).ConfigureAwait(false);
        var length = new byte[8];
        BinaryPrimitives.WriteInt64LittleEndian(length, installer.Length - installer.Position);
        await pipe.WriteAsync(length, token).ConfigureAwait(false);
        await installer.CopyToAsync(pipe, token).ConfigureAwait(false);
        await pipe.FlushAsync(token).ConfigureAwait(false);
    }
}
