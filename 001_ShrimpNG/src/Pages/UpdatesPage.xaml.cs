/*
 * Shows the app update service's status, the update preferences and the release history, and
 * redraws all three whenever the service raises Changed. The page subscribes on Loaded and drops
 * the service on Unloaded, and the renders and handlers check for a null service. RenderStatus and
 * StatusAction_Click read the same State, so the button label chosen for the card matches the step
 * a click takes: check, download, install or cancel. The _rendering flag lets RenderOptions set
 * the switches without Option_Toggled writing those values back to settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ShrimpNG.Controls;
using ShrimpNG.Services;
using ShrimpNG.Updates;

namespace ShrimpNG.Pages;

public sealed partial class UpdatesPage : Page
{
    /// <summary>
    /// Set from App.Updates on each Loaded and cleared on Unloaded; null renders as unsupported
    /// with every switch disabled.
    /// </summary>
    private AppUpdateService? _updates;
    /// <summary>
    /// Last history list drawn, compared by reference so cards are rebuilt only when the service
    /// exposes a different list instance.
    /// </summary>
    private IReadOnlyList<UpdateRelease>? _renderedHistory;
    /// <summary>
    /// True while RenderOptions assigns switch values, so the Toggled events those assignments
    /// raise are ignored.
    /// </summary>
    private bool _rendering;
    private AppUpdateState? _renderedState;

    public UpdatesPage()
    {
        InitializeComponent();
        Crumbs.Fill(CrumbBar, Texts.AppUpdates, (Texts.Settings, () => App.MainWindow?.Navigate("settings")));
        Loaded += (_, _) =>
        {
            _updates = App.Updates;
            // Paired with the removal in Unloaded, so the handler is attached only while the page
            // is loaded.
            if (_updates != null) _updates.Changed += Render;
            Render();
        };
        Unloaded += (_, _) =>
        {
            if (_updates != null)
            {
                _updates.Changed -= Render;
                // Clearing the field makes later clicks return early and makes ConfirmInstallAsync
                // see the page as detached.
                _updates = null;
            }
        };
    }

    private void Render()
    {
        RenderStatus();
        RenderOptions();
        RenderHistory();
    }

    /// <summary>
    /// The status card: what the service is doing or found, and the one action that fits it, the
    /// same action StatusAction_Click takes in that state.
    /// </summary>
    private void RenderStatus()
    {
        var updates = _updates;
        var state = updates?.State;
        InstalledText.Text = updates?.InstalledLabel ?? "";
        var checkedAt = Texts.AppUpdateLastChecked(updates?.LastChecked);
        var size = updates?.Offer?.Build.Size ?? 0;
        var downloaded = updates?.Downloaded ?? 0;
        // A zero or unknown size gives 0 rather than dividing by zero; for example, 150 of 200
        // bytes gives 75.
        var percent = size > 0 ? (int)(100 * downloaded / size) : 0;
        (string title, string detail, string glyph, string? action) = state switch
        {
            null => (Texts.AppUpdateUnsupported, "", "\uE946", null),
            AppUpdateState.Checking => (Texts.AppUpdateChecking, "", "", null),
            AppUpdateState.UpToDate => (Texts.AppUpdateLatest, checkedAt, "\uE930", Texts.AppUpdateCheck),
            AppUpdateState.Available when updates!.Offer is { } offer =>
                (Texts.AppUpdateAvailable(offer.Release.Version), checkedAt, "\uE896", Texts.AppUpdateDownload),
            // A newer release with no build for this machine leaves nothing to do here.
            AppUpdateState.Available or AppUpdateState.Unsupported =>
                (Texts.AppUpdateUnsupported, checkedAt, "\uE946", state == AppUpdateState.Unsupported ? Texts.AppUpdateCheck : null),
            AppUpdateState.CheckFailed => (Texts.AppUpdateCheckFailed, CheckFailureDetail(updates), "\uE7BA", Texts.AppUpdateRetry),
            AppUpdateState.Downloading => (Texts.AppUpdateDownloading(percent),
                Texts.AppUpdateProgress(Wording.FileSize(downloaded), Wording.FileSize(size)), "", Texts.Cancel),
            AppUpdateState.DownloadFailed => (Texts.AppUpdateFailed, DownloadFailureDetail(updates), "\uE7BA", Texts.AppUpdateRetry),
            AppUpdateState.Ready when updates!.Offer is { } ready =>
                (Texts.AppUpdateReady, Texts.AppUpdateReadyDetail(ready.Release.Version), "\uE896", Texts.AppUpdateInstall),
            AppUpdateState.Installing => (Texts.AppUpdateInstalling, "", "", null),
            AppUpdateState.InstallFailed => (Texts.AppUpdateFailed, "", "\uE7BA", Texts.AppUpdateRetry),
            _ => (checkedAt, "", "\uE895", Texts.AppUpdateCheck),
        };
        StatusTitle.Text = title;
        StatusDetail.Text = detail;
        // Failure and check details can be empty, and an empty detail collapses the line instead
        // of leaving a blank gap.
        StatusDetail.Visibility = Show(detail.Length > 0);
        // An empty glyph means work under way: the ring takes the icon's place.
        StatusIcon.Glyph = glyph;
        StatusIcon.Visibility = Show(glyph.Length > 0);
        // The ring only spins while it is visible, so it does no work behind a shown icon.
        BusyRing.IsActive = glyph.Length == 0;
        BusyRing.Visibility = Show(glyph.Length == 0);
        DownloadProgress.Visibility = Show(state == AppUpdateState.Downloading);
        // The value is set on every render even while the bar is hidden, so it already matches
        // when a download starts.
        DownloadProgress.Value = percent;
        StatusAction.Content = action;
        // A null action, as in Checking and Installing, hides the button entirely.
        StatusAction.Visibility = Show(action is not null);
        // Only a running download can be acted on while the service is busy: it can be cancelled, once.
        StatusAction.IsEnabled = state == AppUpdateState.Downloading ? updates?.CancellingDownload == false : updates?.IsBusy == false;
    }

    /// <summary>
    /// A feed error shows the signature message even when an HTTP status is also set. Otherwise an
    /// HTTP status comes next, then the generic network text, and anything else gives an empty
    /// detail, which RenderStatus hides.
    /// </summary>
    private static string CheckFailureDetail(AppUpdateService? updates) =>
        updates is null ? ""
        : updates.Error == AppUpdateError.Feed
            ? Texts.AppUpdateSignatureFailed
            : updates.HttpError is { } http
                ? Texts.AppUpdateHttpError(http)
                : updates.Error == AppUpdateError.Network
                    ? Texts.AppUpdateCheckFailedDetail
                    : "";

    /// <summary>
    /// Only network and corrupt errors get a detail; a null service or any other error yields an
    /// empty string, and the detail line collapses.
    /// </summary>
    private static string DownloadFailureDetail(AppUpdateService? updates) =>
        updates?.Error switch
        {
            AppUpdateError.Network => Texts.AppUpdateFailedDetail(Texts.AppUpdateInterrupted),
            AppUpdateError.Corrupt => Texts.AppUpdateFailedDetail(Texts.AppUpdateCorrupt),
            _ => ""
        };

    private void StatusGrid_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Below 420 pixels the button drops to row 1 under the text with a top margin; otherwise
        // it sits in column 2 beside it.
        bool narrow = e.NewSize.Width < 420;
        Grid.SetRow(StatusAction, narrow ? 1 : 0);
        Grid.SetColumn(StatusAction, narrow ? 1 : 2);
        StatusAction.Margin = narrow ? new Thickness(0, 8, 0, 0) : new Thickness(0);
    }

    private void RenderOptions()
    {
        // The finally block clears the flag even if reading settings throws, so later toggles are
        // not silently ignored.
        _rendering = true;
        try
        {
            var settings = AppSettings.Current;
            // Each value goes to both the switch and its paired state element, so the two always
            // show the same setting.
            AutoCheckSwitch.IsOn = AutoCheckState.IsOn = settings.AutoCheckAppUpdates;
            AutoDownloadSwitch.IsOn = AutoDownloadState.IsOn = settings.AutoDownloadAppUpdates;
            MeteredSwitch.IsOn = MeteredState.IsOn = settings.AvoidMeteredAppUpdates;
            BetaSwitch.IsOn = BetaState.IsOn = settings.AppUpdateBeta;
            bool available = _updates is not null;
            AutoCheckSwitch.IsEnabled = available;
            // Auto-download depends on auto-check, and the metered option depends on both;
            // disabled cards are dimmed to 0.6 opacity.
            AutoDownloadSwitch.IsEnabled = available && settings.AutoCheckAppUpdates;
            MeteredSwitch.IsEnabled = available && settings.AutoCheckAppUpdates && settings.AutoDownloadAppUpdates;
            // The beta channel cannot be changed while an install is under way.
            BetaSwitch.IsEnabled = available && _updates?.IsInstalling != true;
            AutoDownloadCard.Opacity = AutoDownloadSwitch.IsEnabled ? 1 : 0.6;
            MeteredCard.Opacity = MeteredSwitch.IsEnabled ? 1 : 0.6;
        }
        finally
        {
            _rendering = false;
        }
    }

    private void Option_Toggled(object sender, RoutedEventArgs e)
    {
        // Skips toggles raised by rendering, toggles on a detached page and toggles on disabled
        // switches.
        if (_rendering || _updates is null || sender is not ToggleSwitch sw || !sw.IsEnabled) return;
        var settings = AppSettings.Current;
        if (sw == AutoCheckSwitch) settings.AutoCheckAppUpdates = sw.IsOn;
        else if (sw == AutoDownloadSwitch) settings.AutoDownloadAppUpdates = sw.IsOn;
        else if (sw == MeteredSwitch) settings.AvoidMeteredAppUpdates = sw.IsOn;
        else if (sw == BetaSwitch) settings.AppUpdateBeta = sw.IsOn;
        // Settings are saved before the service is told, so the service sees the new values.
        settings.Save();
        _updates.PreferencesChanged();
    }

    private async void StatusAction_Click(object sender, RoutedEventArgs e)
    {
        var updates = _updates;
        if (updates is null) return;
        // This case is handled before the IsBusy check, so a running download can still be
        // cancelled.
        if (updates.State == AppUpdateState.Downloading)
        {
            updates.CancelDownload();
            return;
        }
        if (updates.IsBusy) return;
        // The offer is captured once, so the download and the install confirmation use the same
        // offer.
        var offer = updates.Offer;
        switch (updates.State)
        {
            case AppUpdateState.Available:
            case AppUpdateState.DownloadFailed:
                if (offer is not null)
                {
                    await updates.DownloadNowAsync(offer);
                    // The install prompt follows only a download that reached Ready; a failed or
                    // cancelled download is left for the status card to show.
                    if (updates.State == AppUpdateState.Ready)
                        await ConfirmInstallAsync(updates, offer);
                }
                break;
            case AppUpdateState.Ready:
            case AppUpdateState.InstallFailed:
                if (offer is not null)
                    await ConfirmInstallAsync(updates, offer);
                break;
            // Checking and Installing have no case here, so a click in either state does nothing.
            case AppUpdateState.Idle:
            case AppUpdateState.UpToDate:
            case AppUpdateState.Unsupported:
            case AppUpdateState.CheckFailed:
                await updates.CheckNowAsync();
                break;
        }
    }

    private Task ConfirmInstallAsync(AppUpdateService updates, UpdateOffer offer)
    {
        // If the page has been unloaded, the service has changed, or the window can't show a
        // dialog, no install is started.
        if (!IsLoaded || _updates != updates || App.MainWindow is not { } window || !window.CanPresentUpdateDialog)
            return Task.CompletedTask;
        // The callback receives a token from InstallNowAsync and answers true only when the user
        // picks Install and the page is still loaded after the dialog closes.
        return updates.InstallNowAsync(offer, window.UpdateDialogOwner, async token =>
        {
            var content = new StackPanel { Spacing = 8 };
            content.Children.Add(new TextBlock
            {
                Text = Texts.AppUpdateReadyDetail(offer.Release.Version),
                TextWrapping = TextWrapping.Wrap
            });
            content.Children.Add(new TextBlock { Text = Texts.AppUpdateInstallConfirm, TextWrapping = TextWrapping.Wrap });
            // Close is the default button, so pressing Enter cancels rather than installs.
            var dialog = new ContentDialog
            {
                Title = Texts.AppUpdateReady,
                Content = content,
                PrimaryButtonText = Texts.AppUpdateInstall,
                CloseButtonText = Texts.Cancel,
                DefaultButton = ContentDialogButton.Close
            };
            return await window.ShowUpdateDialogAsync(dialog, token) == ContentDialogResult.Primary
                && IsLoaded;
        });
    }

    private void RenderHistory()
    {
        var history = _updates?.History;
        // Repeated Changed events with the same list skip the rebuild and keep the existing cards.
        if (ReferenceEquals(history, _renderedHistory)) return;
        _renderedHistory = history;
        HistoryCards.Children.Clear();
        // The empty message shows both when there is no history and when the list has no releases.
        EmptyHistory.Visibility = Show(history is not { Count: > 0 });
        if (history is null) return;
        foreach (var release in history)
        {
            var version = release.Version.ToString();
            var date = Texts.AppUpdateReleaseDate(release.Date);
            // The release matching the installed version gets an installed marker after its date.
            if (release.Version == _updates?.InstalledVersion)
                date += " · " + Texts.AppUpdateInstalled;
            var header = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Children =
                {
                    new TextBlock
                    {
                        Text = version,
                        Style = StyleFor("BodyStrongTextBlockStyle")
                    },
                    new TextBlock
                    {
                        Text = date,
                        Style = StyleFor("SecondaryTextStyle"),
                        VerticalAlignment = VerticalAlignment.Center
                    }
                }
            };
            var content = new StackPanel
            {
                Spacing = 6,
                Children =
                {
                    header
                }
            };
            var notes = Texts.AppUpdateNotes(release);
            // Releases without notes show only the header row.
            if (notes.Count > 0) content.Children.Add(NotesList(notes));
            HistoryCards.Children.Add(new Border
            {
                Style = StyleFor("CardBorderStyle"),
                Child = content
            });
        }
    }

    /// <summary>
    /// Each note becomes a two-column row: the bullet sits in an auto-width column and the text in
    /// a star column. Wrapped lines therefore stay aligned after the bullet.
    /// </summary>
    internal static StackPanel NotesList(IReadOnlyList<string> notes)
    {
        var list = new StackPanel { Spacing = 4 };
        foreach (var note in notes)
        {
            var row = new Grid { ColumnSpacing = 8 };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.Children.Add(new TextBlock { Text = "•" });
            var text = new TextBlock { Text = note, TextWrapping = TextWrapping.Wrap };
            Grid.SetColumn(text, 1);
            row.Children.Add(text);
            list.Children.Add(row);
        }

        return list;
    }

    private static Style StyleFor(string key) =>
        (Style)Application.Current.Resources[key];

    /// <summary>
    /// Collapsed removes the element from layout, so hidden parts leave no space behind.
    /// </summary>
    private static Visibility Show(bool visible) => visible ? Visibility.Visible : Visibility.Collapsed;
}
