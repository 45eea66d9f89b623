using System.ComponentModel;
using ShrimpNG.Updates;

namespace ShrimpNG.Services;

internal sealed partial class AppUpdateService
{
    /// <summary>
    /// Asks first; then hands the verified envelope and the installer, checked once more, to the
    /// elevated update helper.
    /// </summary>
    private async Task InstallAsync(Work work, UpdateOffer offer, nint owner, Func<CancellationToken, Task<bool>> confirm)
    {
        if (!await confirm(work.Token) || !IsCurrent(work) || _verifiedEnvelope is not { } envelope) return;
        SetState(AppUpdateState.Installing);
        Changed?.Invoke();
        try
        {
            await using var installer = await _client.OpenVerifiedInstallerAsync(offer.Build, _cache.DirectoryPath, work.Token);
            var exitCode = await AppUpdateLauncher.RunAsync(InstalledVersion, work.Channel, envelope, installer, owner, work.Token);
            // On success the helper replaces and restarts the app, so Installing stays until then.
            if (IsCurrent(work) && exitCode != 0) SetState(AppUpdateState.InstallFailed);
        }
        catch (UpdateFileException) { if (IsCurrent(work)) SetState(AppUpdateState.DownloadFailed, AppUpdateError.Corrupt); }
        // A helper that can't be started, a refused elevation or a broken hand-off.
        catch (Exception error) when (error is IOException or UnauthorizedAccessException or InvalidOperationException
            or Win32Exception or OperationCanceledException)
        {
            if (IsCurrent(work)) SetState(AppUpdateState.InstallFailed);
        }
    }
}
