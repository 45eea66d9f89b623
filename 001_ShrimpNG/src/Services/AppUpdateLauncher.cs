/*
 * Starts the update helper elevated and passes it the signed envelope and installer stream through
 * a named pipe. It first requires that the app runs from Program Files\ShrimpNG and that neither
 * that folder nor the helper file is a reparse point. It then creates a one-instance outbound pipe
 * named from a fresh GUID, with an ACL that gives the current user full control and Administrators
 * read rights only. It starts the helper with "runas", passing that GUID and the channel, and
 * sends the data once the helper connects. Sending has a two-minute limit, and the method returns
 * the helper's exit code.
 */
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using ShrimpNG.Updates;

namespace ShrimpNG.Services;

/// <summary>Starts the installed update helper elevated and streams the update to it over a private pipe.</summary>
internal static class AppUpdateLauncher
{
    /// <summary>Returns the exit code of the elevated update helper.</summary>
    internal static async Task<int> RunAsync(Version installed, UpdateChannel channel, byte[] envelope, Stream installer, nint owner, CancellationToken token)
    {
        var programFiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ShrimpNG");
        // The base directory, with its trailing separator trimmed, must equal the Program Files
        // folder, ignoring case. For example, "...\ShrimpNG\" trims to "...\ShrimpNG" and matches.
        // GetAttributes throws if the folder does not exist.
        if (!Path.IsPathFullyQualified(programFiles) ||
            !Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory).Equals(programFiles, StringComparison.OrdinalIgnoreCase) ||
            (File.GetAttributes(programFiles) & FileAttributes.ReparsePoint) != 0)
        {
            throw new InvalidOperationException("The installed update host is unavailable.");
        }
        // The helper's file name depends on the installed version, so each installed build
        // launches its own helper.
        var host = Path.Combine(programFiles, UpdateInstallProtocol.HelperFileName(installed));
        if (!File.Exists(host) || (File.GetAttributes(host) & FileAttributes.ReparsePoint) != 0)
        {
            throw new InvalidOperationException("The installed update host is not a regular file.");
        }
        // A new GUID gives every run its own pipe name. It is passed to the helper in "N" form,
        // which is 32 hex digits with no dashes.
        var request = Guid.NewGuid();
        using var identity = WindowsIdentity.GetCurrent();
        var ownerSid = identity.User ?? throw new InvalidOperationException("No update pipe owner.");
        var security = new PipeSecurity();
        // Protecting the ACL without copying inherited rules leaves only the two rules added
        // below.
        security.SetAccessRuleProtection(true, false);
        security.AddAccessRule(new PipeAccessRule(ownerSid, PipeAccessRights.FullControl, AccessControlType.Allow));
        // Administrators get read rights only, because the pipe is outbound and the elevated
        // helper only reads from it.
        security.AddAccessRule(new PipeAccessRule(
            new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
            PipeAccessRights.ReadData | PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.ReadAttributes |
            PipeAccessRights.ReadPermissions | PipeAccessRights.Synchronize,
            AccessControlType.Allow));
        // Arguments: at most one server instance, no inbound buffer, and a 64 KiB outbound buffer.
        using var pipe = NamedPipeServerStreamAcl.Create(
            UpdateInstallProtocol.PipeName(request), PipeDirection.Out, 1, PipeTransmissionMode.Byte,
            PipeOptions.Asynchronous, 0, 65536, security);
        // This check comes before the elevated start, so a cancelled call never raises an
        // elevation prompt.
        token.ThrowIfCancellationRequested();
        // Shell execute with the "runas" verb requests elevation. Any error dialogs are parented
        // to the owner window.
        var startInfo = new ProcessStartInfo
        {
            FileName = host,
            WorkingDirectory = programFiles,
            UseShellExecute = true,
            Verb = "runas",
            ErrorDialogParentHandle = owner
        };
        startInfo.ArgumentList.Add(request.ToString("N"));
        startInfo.ArgumentList.Add(channel == UpdateChannel.Beta ? "beta" : "stable");
        using var process = Process.Start(startInfo) ?? throw new InvalidOperationException("The update host did not start.");
        // The deadline covers only connecting and sending. Waiting for the process uses the
        // caller's token alone.
        using var deadline = CancellationTokenSource.CreateLinkedTokenSource(token);
        deadline.CancelAfter(TimeSpan.FromMinutes(2));

        async Task Sending()
        {
            await pipe.WaitForConnectionAsync(deadline.Token).ConfigureAwait(false);
            await UpdateInstallProtocol.SendAsync(pipe, envelope, installer, deadline.Token).ConfigureAwait(false);
        }

        var sending = Sending();
        var exited = process.WaitForExitAsync(token);
        // If the helper exits while the send is still pending, it will never read the data. The
        // send is cancelled, and its broken-pipe or cancellation exception is swallowed. In every
        // other case, send errors propagate.
        if (await Task.WhenAny(sending, exited).ConfigureAwait(false) == exited && !sending.IsCompleted)
        {
            deadline.Cancel();
            try { await sending.ConfigureAwait(false); }
            catch (Exception error) when (error is IOException or OperationCanceledException) { }
        }
        else
        {
            await sending.ConfigureAwait(false);
        }
        // When sending finished first, this waits for the helper to finish so that ExitCode is
        // available.
        await exited.ConfigureAwait(false);
        return process.ExitCode;
    }
}
