/*
 * Starts the tray app and keeps it to one instance per session. Launch arguments are read first,
 * and a malformed activation with no subscription link exits at once. The process that creates the
 * named mutex becomes the primary. Any later launch passes its subscription link through a pipe or
 * sets a show event, then exits. The primary captures the UI dispatcher so that thread-pool and
 * pipe callbacks can queue window work onto it, and it builds the window, tray and update service.
 * The _exiting flag makes ExitApp run once and stops queued callbacks from showing UI during
 * shutdown.
 */
using System.Linq;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ShrimpNG.Pages;
using ShrimpNG.Services;
using ShrimpNG.Updates;

namespace ShrimpNG;

/// <summary>Application entry: applies config, runs the tray, single-instance guard.</summary>
public partial class App : Application
{
    /// <summary>
    /// Set from 0 to 1 with Interlocked so that only one subscription confirmation is queued or
    /// open at a time; links that arrive meanwhile are dropped.
    /// </summary>
    private int _subscriptionPromptPending;
    private AppUpdateService? _appUpdates;
    /// <summary>
    /// True while a What's New callback waits on the window dispatcher, so repeated Activated or
    /// Changed events do not queue it twice.
    /// </summary>
    private bool _whatsNewQueued;
    private MainWindow? _window;
    private TrayIcon? _tray;
    private Mutex? _instance;
    private EventWaitHandle? _showSignal;
    private RegisteredWaitHandle? _showWait;
    /// <summary>
    /// Set only by ExitApp. OnClosing then lets the close go through, and queued callbacks check it
    /// before they show UI.
    /// </summary>
    private bool _exiting;

    public App() => InitializeComponent();

    /// <summary>Null until the window is launched.</summary>
    public static MainWindow? MainWindow => (Current as App)?._window;

    internal static AppUpdateService? Updates => (Current as App)?._appUpdates;

    /// <summary>Refreshes the tray icon and menu for new state. No-op before launch or after exit.</summary>
    public static void RefreshTray() => (Current as App)?._tray?.Update();

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        var (malformedActivation, forwardUrl, subscriptionUrl) = SubscriptionLink.ReadLaunch(Environment.GetCommandLineArgs());
        // A malformed activation exits before the mutex exists, so it neither claims the instance
        // nor wakes the running one.
        if (malformedActivation && subscriptionUrl is null)
        {
            Exit();
            return;
        }

        // primary is true only if this call created the mutex. The field keeps the mutex for the
        // life of the process, so later launches find it.
        _instance = new Mutex(true, "Local\\ShrimpNG.App", out bool primary);
        // Auto-reset means each Set wakes the registered wait callback once.
        _showSignal = new EventWaitHandle(false, EventResetMode.AutoReset, "Local\\ShrimpNG.Show");
        if (!primary)
        {
            // Hand focus to the running (e.g. tray-only) instance: allow it to
            // take the foreground — its own notify icon then activates.
            AllowSetForegroundWindow(ASFW_ANY);
            // The result is awaited synchronously. If there is no link, or the pipe send fails,
            // the show signal is used instead, so the running instance still comes forward.
            if (forwardUrl is null || !SubscriptionLinkPipe.SendAsync(SubscriptionPipeName(), forwardUrl).GetAwaiter().GetResult())
            {
                _showSignal.Set();
            }
            Exit();
            return;
        }

        // Captured here because the show-signal callback runs on a thread-pool thread and must get
        // back to the UI thread.
        var ui = DispatcherQueue.GetForCurrentThread();
        // A second launch wakes the running instance from tray-only mode.
        _showWait = ThreadPool.RegisterWaitForSingleObject(_showSignal,
            (_, _) => ui.TryEnqueue(ShowWindow), null, Timeout.Infinite, executeOnlyOnce: false);
        // The prompt runs on this dispatcher only after OnLaunched returns, and by then _window is
        // assigned.
        if (subscriptionUrl is { } cliLink)
        {
            EnqueueSubscriptionPrompt(ui, cliLink);
        }
        ListenForSubscriptionLinks(ui);

        Texts.Apply(AppSettings.Current.Language);
        ConnectionState.Current.Start();
        _window = new MainWindow();
        // Routes the window's close button through OnClosing, which can hide to the tray instead
        // of exiting.
        _window.AppWindow.Closing += OnClosing;
        // The tray callbacks are: show, show then open the subscriptions page, and exit.
        _tray = new TrayIcon(ShowWindow, () =>
        {
            ShowWindow();
            _window.Navigate("subscriptions");
        }, ExitApp);

        // Silent autostart launch (login / Task Scheduler): go straight to the
        // tray instead of popping the window, and connect without being asked.
        if (Autostart.StartedByWindows)
        {
            // Fire-and-forget; the window stays hidden in the tray.
            if (AppSettings.Current.ConnectAtStartup) _ = ConnectAtStartupAsync();
        }
        else
        {
            _window.Activate();
        }
        StartAppUpdates();
    }

    /// <summary>Starts the update service once both the window and tray exist.</summary>
    private void StartAppUpdates()
    {
        if (_window is null || _tray is null) return;
        try
        {
            // If the constructor throws one of these exceptions, _appUpdates stays null and no
            // handlers are attached. The app then runs without updates, and StopAppUpdates does
            // nothing.
            _appUpdates = new AppUpdateService(_window.DispatcherQueue);
        }
        catch (Exception e) when (e is ArgumentException or System.Security.Cryptography.CryptographicException
            or InvalidOperationException)
        {
            return;
        }
        _appUpdates.Changed += QueueWhatsNew;
        _appUpdates.ReadyToNotify += NotifyAppUpdateReady;
        // Each activation retries What's New, because ShowWhatsNewAsync gives up while the window
        // cannot present a dialog.
        _window.Activated += OnUpdateWindowActivated;
        _tray.UpdateNotificationClicked += OpenUpdatesFromNotice;
        _appUpdates.Start();
    }

    /// <summary>Stops releases, worker threads, handlers and UI queue work before exit.</summary>
    private void StopAppUpdates()
    {
        var updates = _appUpdates;
        if (updates is null) return;
        if (_window is not null) _window.Activated -= OnUpdateWindowActivated;
        if (_tray is not null) _tray.UpdateNotificationClicked -= OpenUpdatesFromNotice;
        updates.Changed -= QueueWhatsNew;
        updates.ReadyToNotify -= NotifyAppUpdateReady;
        // The handlers are removed first, and the field is then cleared so that the Updates
        // property and ShowWhatsNewAsync see no service.
        updates.Dispose();
        _appUpdates = null;
    }

    private void NotifyAppUpdateReady(Version version)
    {
        _tray?.NotifyUpdate(Texts.AppUpdateNotifyReady(version), Texts.AppUpdateNotifyText);
    }

    private void OpenUpdatesFromNotice()
    {
        // Exit can begin between enqueue and run, so the callback checks _exiting again.
        _window?.DispatcherQueue.TryEnqueue(() =>
        {
            if (!_exiting)
            {
                ShowWindow();
                _window?.OpenUpdatesPage();
            }
        });
    }

    private void OnUpdateWindowActivated(object sender, WindowActivatedEventArgs e)
    {
        // Any activation state except Deactivated counts.
        if (e.WindowActivationState != WindowActivationState.Deactivated) QueueWhatsNew();
    }

    private void QueueWhatsNew()
    {
        if (_whatsNewQueued || _exiting) return;
        if (!AppSettings.Current.AppWhatsNewPending || _window is null) return;
        // The flag takes TryEnqueue's result, so a failed enqueue leaves it false and the next
        // trigger can try again.
        _whatsNewQueued = _window.DispatcherQueue.TryEnqueue(
            DispatcherQueuePriority.Low,
            () =>
            {
                // Cleared before the async show starts; ShowWhatsNewAsync checks the pending
                // setting again itself.
                _whatsNewQueued = false;
                _ = ShowWhatsNewAsync();
            });
    }

    private async Task ShowWhatsNewAsync()
    {
        var settings = AppSettings.Current;
        if (_exiting || !settings.AppWhatsNewPending) return;
        var updates = _appUpdates;
        if (updates is null || _window is not { CanPresentUpdateDialog: true }) return;
        // If the installed version has no history entry, or the entry has no notes, the pending
        // marker stays set.
        UpdateRelease? release = updates.History.FirstOrDefault(r => r.Version == updates.InstalledVersion);
        if (release is null) return;
        var notes = Texts.AppUpdateNotes(release);
        if (notes.Count == 0) return;
        var dialog = new ContentDialog
        {
            Title = Texts.AppUpdateWhatsNew(release.Version),
            Content = new ScrollViewer
            {
                Content = UpdatesPage.NotesList(notes),
                MaxHeight = 340,
                Padding = new Thickness(0, 0, 12, 0)
            },
            CloseButtonText = Texts.AppUpdateOk,
            DefaultButton = ContentDialogButton.Close
        };
        // A null result means the dialog was not shown.
        var result = await _window.ShowUpdateDialogAsync(dialog);
        // A swallowed dialog must not consume the one-shot marker —
        // show it again on the next surface attempt.
        if (result.HasValue)
        {
            settings.AppWhatsNewPending = false;
            settings.Save();
        }
    }

    private static string SubscriptionPipeName()
    {
        // The session ID and user SID are part of the name, so launches in another session or by
        // another user never reach this listener. If there is no SID, the name ends with a dot.
        using var process = Process.GetCurrentProcess();
        using var identity = WindowsIdentity.GetCurrent();
        return $"ShrimpNG.SubscriptionLink.{process.SessionId}.{identity.User?.Value}";
    }

    private void ListenForSubscriptionLinks(DispatcherQueue queue)
    {
        var pipeName = SubscriptionPipeName();
        var stop = _subscriptionActivationsStop.Token;
        // Runs until ExitApp cancels the token. Each received URL goes through the same
        // single-prompt gate as a command-line link.
        _ = Task.Run(() => SubscriptionLinkPipe.ListenAsync(
            pipeName,
            url => EnqueueSubscriptionPrompt(queue, url),
            stop));
    }

    private bool EnqueueSubscriptionPrompt(DispatcherQueue queue, string url)
    {
        var stop = _subscriptionActivationsStop.Token;
        // The compare-exchange turns 0 into 1. Any other prior value means a prompt is already
        // pending, so the URL is dropped.
        if (stop.IsCancellationRequested ||
            Interlocked.CompareExchange(ref _subscriptionPromptPending, 1, 0) != 0)
        {
            return false;
        }

        if (queue.TryEnqueue(async () =>
            {
                try
                {
                    if (!_exiting && _window is { } window)
                    {
                        await window.ShowSubscriptionConfirmationAsync(url, stop);
                    }
                }
                catch (OperationCanceledException) when (stop.IsCancellationRequested)
                {
                }
                finally
                {
                    // Cleared only after the dialog finishes, not when the callback is queued, so
                    // a second link cannot stack a dialog.
                    Volatile.Write(ref _subscriptionPromptPending, 0);
                }
            }))
        {
            return true;
        }

        // The enqueue failed, so the gate is released here because no callback will clear it.
        Volatile.Write(ref _subscriptionPromptPending, 0);
        return false;
    }

    /// <summary>Connects once a cold autostart has the core up. Best effort.</summary>
    private static async Task ConnectAtStartupAsync()
    {
        var state = ConnectionState.Current;
        // Polls once a second for up to 120 checks, about two minutes. If the core never becomes
        // available, nothing is connected.
        for (int waited = 0; !state.CoreAvailable && waited < 120; waited++)
            await Task.Delay(TimeSpan.FromSeconds(1));
        // Connects only if the status is still Disconnected, so a connection the user started
        // during the wait is not repeated.
        if (state.CoreAvailable && state.Status == ConnectionStatus.Disconnected)
            await state.ConnectAsync();
    }

    private void OnClosing(Microsoft.UI.Windowing.AppWindow sender, Microsoft.UI.Windowing.AppWindowClosingEventArgs args)
    {
        if (_exiting)
        {
            return;
        }
        // The close is always cancelled. ExitApp closes the window again later, and that time
        // _exiting lets it through.
        args.Cancel = true;
        if (AppSettings.Current.CloseToTray)
        {
            sender.Hide();
        }
        else
        {
            ExitApp();
        }
    }

    private void ShowWindow() => _window?.ShowAndActivate();

    private void ExitApp()
    {
        if (_exiting)
        {
            return;
        }
        // Set first, so re-entrant calls and the OnClosing raised by Close below return early.
        _exiting = true;
        // Teardown order: update service, tray, show-signal wait, pipe listener and open prompts,
        // connection, window, then the XAML application.
        StopAppUpdates();
        _tray?.Dispose();
        _showWait?.Unregister(null);
        _subscriptionActivationsStop.Cancel();
        ConnectionState.Current.ShutDown();
        _window?.Close();
        Exit();
    }

    /// <summary>
    /// -1 lets any process bring its window to the foreground.
    /// </summary>
    private const int ASFW_ANY = -1;

    [DllImport("user32.dll")]
    private static extern bool AllowSetForegroundWindow(int processId);

    /// <summary>
    /// Cancelled once in ExitApp. This stops the pipe listener, ends an awaiting subscription
    /// dialog and blocks new prompts.
    /// </summary>
    private readonly CancellationTokenSource _subscriptionActivationsStop = new();
}
