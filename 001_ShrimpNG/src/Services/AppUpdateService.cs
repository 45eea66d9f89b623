/*
 * Runs the app-update lifecycle for one channel on the dispatcher thread: restoring a cached
 * signed feed, checking the server, downloading a verified installer and installing it. Every job
 * goes through RunAsync. RunAsync allows only one Work at a time and tags it with the channel and
 * a generation number. Changing the channel increments the generation, so IsCurrent and IsSelected
 * reject results from older work. A one-minute timer and network changes call Tick, which then
 * calls PumpAsync. PumpAsync restores the cached feed once, runs a due auto-check, and
 * auto-downloads the offer. Results go to State, Error, Offer and History, and Changed tells
 * listeners to refresh.
 */
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Microsoft.UI.Dispatching;
using Windows.Networking.Connectivity;
using ShrimpNG.Updates;
using WindowsIdentity = System.Security.Principal.WindowsIdentity;

namespace ShrimpNG.Services;

/// <summary>Checks, downloads and installs app updates on the UI thread, one job at a time.</summary>
internal sealed partial class AppUpdateService : IDisposable
{
    private enum Job { Restore, Check, AutoCheck, Download, AutoDownload, Install }

    /// <summary>
    /// Generation is a snapshot that is later compared with _generation. RunAsync disposes the
    /// token source when the job ends.
    /// </summary>
    private sealed class Work(Job kind, UpdateChannel channel, int generation) : IDisposable
    {
        internal Job Kind { get; } = kind;
        internal UpdateChannel Channel { get; } = channel;
        internal int Generation { get; } = generation;
        internal CancellationTokenSource Cancellation { get; } = new();
        internal CancellationToken Token => Cancellation.Token;
        public void Dispose() => Cancellation.Dispose();
    }

    private readonly AppSettings _settings = AppSettings.Current;
    private readonly DispatcherQueue _queue;
    private readonly DispatcherQueueTimer _timer;
    private readonly HttpClient _http;
    private readonly UpdateClient _client;
    private readonly AppUpdateCache _cache;
    private readonly string _architecture;
    private readonly int _windowsBuild;
    private UpdateChannel _channel;
    private int _generation;
    /// <summary>
    /// This starts true, so the first pump restores the cached feed before any check. CheckNowAsync
    /// does nothing while it is set.
    /// </summary>
    private bool _restorePending = true;
    private bool _watchingNetwork;
    private bool _disposed;
    private Work? _work;
    /// <summary>
    /// Holds the SHA-256 of the build whose download last started or was cancelled, so PumpAsync
    /// does not download it again automatically. Showing a new feed clears it. Tick also clears it
    /// when it stops an auto-download that is no longer allowed.
    /// </summary>
    private string? _attemptedDownload;
    /// <summary>
    /// Makes ReadyToNotify fire at most once per version.
    /// </summary>
    private Version? _lastNotified;
    private byte[]? _verifiedEnvelope;

    internal Version InstalledVersion { get; } = Version.Parse(typeof(App).Assembly.GetName().Version!.ToString(3));
    internal string InstalledLabel => $"ShrimpNG {InstalledVersion}";
    internal AppUpdateState State { get; private set; }
    internal AppUpdateError Error { get; private set; }
    internal int? HttpError { get; private set; }
    internal DateTimeOffset? LastChecked { get; private set; }
    internal IReadOnlyList<UpdateRelease> History { get; private set; } = Array.Empty<UpdateRelease>();
    internal UpdateOffer? Offer { get; private set; }
    internal long Downloaded { get; private set; }
    internal bool IsBusy => _work is not null;
    internal bool IsInstalling => _work?.Kind == Job.Install;
    /// <summary>
    /// True from the moment a download's cancellation is requested until its job finishes.
    /// </summary>
    internal bool CancellingDownload => State == AppUpdateState.Downloading && (_work?.Cancellation.IsCancellationRequested ?? false);

    internal bool HasVersionBadge => State is AppUpdateState.DownloadFailed
        or AppUpdateState.Ready or AppUpdateState.InstallFailed;

    internal event Action? Changed;
    internal event Action<Version>? ReadyToNotify;

    internal AppUpdateService(DispatcherQueue queue)
    {
        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // The cache folder must be fully qualified. If UpdateClient's constructor throws, the
        // HttpClient created just before it is disposed.
        if (!Path.IsPathFullyQualified(localAppData)) throw new InvalidOperationException("The per-user update cache is unavailable.");
        _cache = new AppUpdateCache(Path.Combine(localAppData, "ShrimpNG", "updates"));
        _queue = queue;
        _channel = PreferredChannel;
        // Redirects and cookies are turned off for all update requests.
        _http = new(new SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false });
        try { _client = new(_http, AppUpdateTrust.Origin, AppUpdateTrust.PublicKey); }
        catch { _http.Dispose(); throw; }
        _timer = queue.CreateTimer();
        _timer.Interval = TimeSpan.FromMinutes(1);
        _timer.IsRepeating = true;
        _timer.Tick += (_, _) => Tick();
        _architecture = ShrimpNG.Updates.UpdateInstallProtocol.ArchitectureName(RuntimeInformation.OSArchitecture);
        _windowsBuild = Environment.OSVersion.Version.Build;
    }

    private UpdateChannel PreferredChannel => _settings.AppUpdateBeta ? UpdateChannel.Beta : UpdateChannel.Stable;

    internal void Start()
    {
        // The settings are saved only when RecordAppVersion reports a change.
        if (_settings.RecordAppVersion(InstalledVersion)) _settings.Save();
        try
        {
            // If subscribing to network changes fails, the timer alone drives Tick, and Dispose
            // does not try to unsubscribe.
            NetworkInformation.NetworkStatusChanged += OnNetworkChanged;
            _watchingNetwork = true;
        }
        catch (Exception error) when (IsNetworkStatusError(error)) { }
        _timer.Start();
        _ = PumpAsync();
    }

    /// <summary>
    /// Switching the channel clears the offer, history and state, and increments the generation.
    /// Any running work then becomes stale, so its later results are ignored and its cancellation
    /// is swallowed in RunAsync. Turning off auto-check only cancels an auto-check that is running.
    /// </summary>
    internal void PreferencesChanged()
    {
        if (_disposed) return;
        if (_channel != PreferredChannel)
        {
            _channel = PreferredChannel;
            _generation++;
            _restorePending = true;
            _attemptedDownload = null;
            Offer = null;
            _verifiedEnvelope = null;
            History = Array.Empty<UpdateRelease>();
            LastChecked = null;
            SetState(AppUpdateState.Idle);
            _work?.Cancellation.Cancel();
        }
        else if (_work?.Kind == Job.AutoCheck && !_settings.AutoCheckAppUpdates)
        {
            _work.Cancellation.Cancel();
        }
        Tick();
    }

    /// <summary>
    /// Does nothing until PumpAsync has started the restore and cleared _restorePending.
    /// </summary>
    internal Task CheckNowAsync() => _restorePending ? Task.CompletedTask : RunAsync(Job.Check, CheckAsync);
    /// <summary>
    /// The offer must be the same instance as the current Offer, so an offer from a replaced feed
    /// is ignored.
    /// </summary>
    internal Task DownloadNowAsync(UpdateOffer offer) => ReferenceEquals(offer, Offer) &&
        State is AppUpdateState.Available or AppUpdateState.DownloadFailed
        ? RunAsync(Job.Download, work => DownloadAsync(work, offer)) : Task.CompletedTask;

    /// <summary>Cancels a running download and keeps the same build from being downloaded again automatically.</summary>
    internal void CancelDownload()
    {
        // Records the build's hash so PumpAsync does not restart the same download automatically.
        if (_work is { Kind: Job.Download or Job.AutoDownload } work && IsCurrent(work))
        {
            _attemptedDownload = Offer?.Build.Sha256;
            work.Cancellation.Cancel();
            Changed?.Invoke();
        }
    }

    internal Task InstallNowAsync(UpdateOffer offer, nint owner, Func<CancellationToken, Task<bool>> confirm) =>
        ReferenceEquals(offer, Offer) && State is AppUpdateState.Ready or AppUpdateState.InstallFailed
        ? RunAsync(Job.Install, work => InstallAsync(work, offer, owner, confirm)) : Task.CompletedTask;

    /// <summary>
    /// Network events can arrive on another thread, so Tick is queued onto the dispatcher.
    /// </summary>
    private void OnNetworkChanged(object? sender) => _queue.TryEnqueue(Tick);

    private void Tick()
    {
        if (_disposed) return;
        // If auto-download is no longer allowed, for example on a metered network, the running
        // download is stopped. The hash is cleared so the download can resume once it is allowed
        // again.
        if (_work is { Kind: Job.AutoDownload } work && IsCurrent(work) && !CanAutoDownload())
        {
            _attemptedDownload = null;
            work.Cancellation.Cancel();
        }
        Changed?.Invoke();
        _ = PumpAsync();
    }

    private async Task PumpAsync()
    {
        if (_disposed || IsBusy) return;
        // The generation is captured before the restore, so if the channel changes meanwhile, the
        // later steps stop at CanSchedule.
        var generation = _generation;
        if (_restorePending)
        {
            _restorePending = false;
            await RunAsync(Job.Restore, RestoreAsync);
        }
        if (!CanSchedule(generation)) return;
        if (_settings.AppUpdateCheckDue(DateTimeOffset.UtcNow)) await RunAsync(Job.AutoCheck, CheckAsync);
        // Auto-download runs only when an offer is Available, its build was not already attempted,
        // and the settings and network allow it.
        if (!CanSchedule(generation) || State != AppUpdateState.Available ||
            Offer is not { } offer || offer.Build.Sha256 == _attemptedDownload || !CanAutoDownload()) return;
        await RunAsync(Job.AutoDownload, work => DownloadAsync(work, offer));
    }

    private bool CanSchedule(int generation) => !_disposed && !IsBusy && _generation == generation;
    private bool CanAutoDownload() => _settings.CanAutoDownloadAppUpdate(IsUnrestricted);

    private static bool IsUnrestricted()
    {
        try
        {
            var cost = NetworkInformation.GetInternetConnectionProfile()?.GetConnectionCost();
            // A missing connection profile, roaming, or being near or over the data limit counts
            // as restricted. Network API errors also count as restricted.
            return cost is { NetworkCostType: NetworkCostType.Unrestricted, Roaming: false, OverDataLimit: false, ApproachingDataLimit: false };
        }
        catch (Exception error) when (IsNetworkStatusError(error)) { return false; }
    }

    private static bool IsNetworkStatusError(Exception error) =>
        error is COMException or InvalidOperationException or UnauthorizedAccessException;

    /// <summary>
    /// A call made while another job runs returns at once, so requests are dropped, not queued. In
    /// the finally block, if the service was disposed during the job, the HttpClient is disposed
    /// here because Dispose left it to the running job. If a channel change set _restorePending,
    /// the pump runs again.
    /// </summary>
    private async Task RunAsync(Job job, Func<Work, Task> run)
    {
        if (_disposed || IsBusy) return;
        var work = new Work(job, _channel, _generation);
        _work = work;
        try
        {
            Changed?.Invoke();
            await run(work);
        }
        catch (OperationCanceledException) when (!IsCurrent(work)) { }
        finally
        {
            _work = null;
            work.Dispose();
            if (_disposed) _http.Dispose();
            else
            {
                Changed?.Invoke();
                if (_restorePending) _ = PumpAsync();
            }
        }
    }

    /// <summary>
    /// IsSelected stays true after cancellation; IsCurrent does not. The finally blocks use
    /// IsSelected to roll back state after a cancel.
    /// </summary>
    private bool IsSelected(Work work) => !_disposed && ReferenceEquals(_work, work) && work.Generation == _generation;
    private bool IsCurrent(Work work) => IsSelected(work) && !work.Token.IsCancellationRequested;

    private async Task RestoreAsync(Work work)
    {
        // Returns quietly when there is no cached envelope. A cached feed that fails verification
        // is also ignored, and the state stays Idle.
        if (await _cache.ReadAsync(work.Channel, work.Token) is not (var envelope, var cachedAt) || !IsCurrent(work)) return;
        try
        {
            await ShowFeedAsync(work, _client.VerifyFeed(envelope, work.Channel), cachedAt);
        }
        catch (UpdateFeedException) { }
    }

    private async Task CheckAsync(Work work)
    {
        // The state before the check is kept, so a cancelled check can put it back instead of
        // leaving Checking.
        var previousState = State;
        var previousError = Error;
        var previousHttp = HttpError;
        // The attempt time is saved before the request, so it is stored even when the check fails.
        _settings.LastAppUpdateAttempt = DateTimeOffset.UtcNow;
        _settings.Save();
        SetState(AppUpdateState.Checking);
        Changed?.Invoke();
        try
        {
            var feed = await _client.CheckAsync(work.Channel, work.Token);
            if (!IsCurrent(work)) return;
            var checkedAt = DateTimeOffset.UtcNow;
            await _cache.SaveAsync(work.Channel, feed.Envelope, work.Token);
            await ShowFeedAsync(work, feed, checkedAt);
        }
        catch (UpdateFeedException) { FailCheck(work, AppUpdateError.Feed); }
        catch (HttpRequestException error) { FailCheck(work, AppUpdateError.Network, error.StatusCode is null ? null : (int)error.StatusCode); }
        catch (Exception error) when (error is IOException or OperationCanceledException or TimeoutException)
        {
            FailCheck(work, AppUpdateError.Network);
        }
        finally
        {
            // A cancelled check falls into the catch, where FailCheck does nothing because the
            // work is no longer current. This block then restores the previous state.
            if (IsSelected(work) && work.Token.IsCancellationRequested) SetState(previousState, previousError, previousHttp);
        }
    }

    private void FailCheck(Work work, AppUpdateError error, int? httpError = null)
    {
        if (!IsCurrent(work)) return;
        Offer = null;
        _verifiedEnvelope = null;
        SetState(AppUpdateState.CheckFailed, error, httpError);
    }

    private async Task ShowFeedAsync(Work work, SignedUpdateFeed feed, DateTimeOffset checkedAt)
    {
        if (!IsCurrent(work)) return;
        var manifest = feed.Manifest;
        // With no known architecture there is no offer. The state can still be Available when the
        // latest version is newer than the installed one.
        var offer = _architecture is null
            ? null
            : manifest.GetOffer(InstalledVersion, _architecture, _windowsBuild);
        // For example, latest 1.5.0 against installed 1.4.2 gives Available, while latest 1.4.2
        // gives UpToDate.
        var state = manifest.Latest.Version <= InstalledVersion ? AppUpdateState.UpToDate : AppUpdateState.Available;
        var error = AppUpdateError.None;
        if (offer is not null)
        {
            state = AppUpdateState.Available;
            // A cached installer is opened with verification to decide between Ready and
            // DownloadFailed/Corrupt. An I/O or access error leaves the state at Available.
            if (File.Exists(_client.InstallerPath(offer.Build, _cache.DirectoryPath)))
            {
                try
                {
                    using (await _client.OpenVerifiedInstallerAsync(offer.Build, _cache.DirectoryPath, work.Token))
                        state = AppUpdateState.Ready;
                }
                catch (UpdateFileException) { state = AppUpdateState.DownloadFailed; error = AppUpdateError.Corrupt; }
                catch (Exception failure) when (failure is IOException or UnauthorizedAccessException) { }
            }
        }
        // This is checked again after the await, because the channel may have changed or the work
        // may have been cancelled meanwhile.
        if (!IsCurrent(work)) return;
        Offer = offer;
        _verifiedEnvelope = offer is null ? null : feed.Envelope;
        // The history includes the latest release and is sorted newest first.
        History = manifest.History
            .Prepend(manifest.Latest)
            .OrderByDescending(release => release.Version)
            .ToArray();
        LastChecked = checkedAt;
        _attemptedDownload = null;
        SetState(state, error);
    }

    private async Task DownloadAsync(Work work, UpdateOffer offer)
    {
        // The hash is recorded before downloading, so a failed or cancelled download is not
        // retried automatically until a new feed is shown.
        _attemptedDownload = offer.Build.Sha256;
        Downloaded = 0;
        SetState(AppUpdateState.Downloading);
        Changed?.Invoke();
        var progress = new Progress<(long Downloaded, long Total)>(value =>
        {
            if (IsCurrent(work) && State == AppUpdateState.Downloading)
            {
                // Progress is clamped to the build's declared size. For example, a report of 12 MB
                // for a 10 MB build shows 10 MB.
                Downloaded = Math.Clamp(value.Downloaded, 0, offer.Build.Size);
                Changed?.Invoke();
            }
        });
        try
        {
            await _client.DownloadAsync(offer.Build, _cache.DirectoryPath, progress, work.Token);
            if (!IsCurrent(work)) return;
            SetState(AppUpdateState.Ready);
            // Only automatic downloads trigger ReadyToNotify, and only once per version.
            if (work.Kind == Job.AutoDownload && _lastNotified != offer.Release.Version)
            {
                _lastNotified = offer.Release.Version;
                ReadyToNotify?.Invoke(offer.Release.Version);
            }
        }
        catch (UpdateFileException) { if (IsCurrent(work)) SetState(AppUpdateState.DownloadFailed, AppUpdateError.Corrupt); }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException or HttpRequestException or OperationCanceledException or TimeoutException)
        {
            if (IsCurrent(work)) SetState(AppUpdateState.DownloadFailed, AppUpdateError.Network);
        }
        finally
        {
            // A cancelled download that is still selected returns to Available. The cancellation
            // catch above leaves the state alone because IsCurrent is then false.
            if (IsSelected(work) && work.Token.IsCancellationRequested) SetState(AppUpdateState.Available);
        }
    }

    private void SetState(AppUpdateState state, AppUpdateError error = AppUpdateError.None, int? httpError = null) =>
        (State, Error, HttpError) = (state, error, httpError);

    /// <summary>
    /// When a job is running, only its cancellation is requested, and RunAsync's finally block
    /// disposes the HttpClient. Otherwise the client is disposed here.
    /// </summary>
    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _timer.Stop();
        if (_watchingNetwork)
        {
            try { NetworkInformation.NetworkStatusChanged -= OnNetworkChanged; }
            catch (Exception error) when (IsNetworkStatusError(error)) { }
        }
        if (_work is { } work) work.Cancellation.Cancel();
        else _http.Dispose();
    }
}
