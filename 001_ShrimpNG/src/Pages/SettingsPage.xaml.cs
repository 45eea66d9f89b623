using Grpc.Core;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using ShrimpNG.Core.V1;
using ShrimpNG.Controls;
using ShrimpNG.Services;
using System.ComponentModel;
using System.Reflection;
using Windows.ApplicationModel.DataTransfer;
using Windows.System;
using DispatcherQueueTimer = Microsoft.UI.Dispatching.DispatcherQueueTimer;
using DispatcherQueuePriority = Microsoft.UI.Dispatching.DispatcherQueuePriority;
using Settings = ShrimpNG.Services.AppSettings;

namespace ShrimpNG.Pages;

/// <summary>
/// Startup, connection, latency tests, the app's own look and language, the core and the HWID.
/// </summary>
public sealed partial class SettingsPage : Page
{
    private const int DeveloperClicks = 10;
    private const int DeveloperHintFrom = 7;
    private const long ClickPauseMs = 1500;

    private static readonly string[] Themes = ["system", "light", "dark"];

    private readonly DispatcherQueueTimer _hintTimer;
    private readonly DispatcherQueueTimer _copiedTimer;
    private readonly DispatcherQueueTimer _geoTimer;
    private GeoFiles _geo;
    private bool _geoUpdating;
    private static readonly SubscriptionUpdate[] SubUpdates =
        [SubscriptionUpdate.Auto, SubscriptionUpdate.Every12Hours, SubscriptionUpdate.Daily, SubscriptionUpdate.Manual];

    // The cores the interface can switch between — a system-wide setting, kept next to the
    // subscription refresh in the daemon's settings.
    private static readonly CoreEngine[] CoreEngines = [CoreEngine.Rynet, CoreEngine.Xray];
    private bool _rendering;
    private int _clicks;
    private long _lastClickMs;
    private Info _info;
    private AppUpdateService _appUpdates;
    private readonly Style _iconStyle;
    private readonly Style _hintStyle;

    public SettingsPage()
    {
        InitializeComponent();
        VersionText.Text = AppVersion;
        _iconStyle = CustomHwidIcon.Style;
        _hintStyle = CustomHwidHint.Style;

        _hintTimer = DispatcherQueue.CreateTimer();
        _hintTimer.Interval = TimeSpan.FromSeconds(3);
        _hintTimer.IsRepeating = false;
        _hintTimer.Tick += (_, _) => DeveloperHint.Visibility = Visibility.Collapsed;

        _copiedTimer = DispatcherQueue.CreateTimer();
        _copiedTimer.Interval = TimeSpan.FromSeconds(2);
        _copiedTimer.IsRepeating = false;
        _copiedTimer.Tick += (_, _) => ShowCopied(false);

        _geoTimer = DispatcherQueue.CreateTimer();
        _geoTimer.Interval = TimeSpan.FromSeconds(2);
        _geoTimer.IsRepeating = false;
        _geoTimer.Tick += (_, _) => LoadGeoAsync();

        Loaded += (_, _) =>
        {
            ConnectionState.Current.PropertyChanged += OnStateChanged;
            CoreData.Current.Changed += OnDataChanged;
            _appUpdates = App.Updates;
            if (_appUpdates is not null) _appUpdates.Changed += RenderAppUpdateBadge;
            RenderAppUpdateBadge();
            Render();
            ShowServiceAsync();
            LoadGeoAsync();
        };
        Unloaded += (_, _) =>
        {
            ConnectionState.Current.PropertyChanged -= OnStateChanged;
            CoreData.Current.Changed -= OnDataChanged;
            if (_appUpdates is not null)
            {
                _appUpdates.Changed -= RenderAppUpdateBadge;
                _appUpdates = null;
            }
            _hintTimer.Stop();
            _copiedTimer.Stop();
            _geoTimer.Stop();
        };
    }

    private void OnStateChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(ConnectionState.Mode) or nameof(ConnectionState.Status) or nameof(ConnectionState.CoreEngine))
            Render();
        else if (e.PropertyName is nameof(ConnectionState.CoreAvailable))
        {
            Render();
            ShowServiceAsync();
            LoadGeoAsync();
        }
    }

    private void OnDataChanged(object sender, EventArgs e) => Render();

    // Highlights the row that leads to the update when one is available.
    private void RenderAppUpdateBadge()
    {
        var show = _appUpdates?.HasVersionBadge == true;
        var visibility = show ? Visibility.Visible : Visibility.Collapsed;
        if (AppUpdateBadge.Visibility == visibility) return;
        AppUpdateBadge.Visibility = visibility;
        AutomationProperties.SetName(AppUpdatesButton, show ? Texts.AppUpdates + " · " + Texts.AppUpdateBadge : Texts.AppUpdates);
    }

    private void AppUpdates_Click(object sender, RoutedEventArgs e)
    {
        Frame.Navigate(typeof(UpdatesPage));
    }

    private void Render()
    {
        // Every programmatic change to a control raises its Toggled or SelectionChanged handler;
        // while this flag is set, those handlers return early, so filling the page never writes
        // settings back or calls the daemon.
        _rendering = true;
        try
        {
            RenderStartup();
            RenderPing();

            var settings = CoreData.Current.Settings;
            // Index 1 is Proxy only and index 0 is VPN, matching the order of the ComboBoxItems in
            // the markup; any mode other than Proxy shows as VPN.
            ModeBox.SelectedIndex = ConnectionState.Current.Mode == ConnectionMode.Proxy ? 1 : 0;

            var refresh = settings?.SubscriptionUpdate ?? SubscriptionUpdate.Auto;
            // A value missing from SubUpdates gives IndexOf -1; Math.Max turns that into 0, so the
            // box falls back to the first item rather than showing no selection.
            SubUpdateBox.SelectedIndex = Math.Max(0, Array.IndexOf(SubUpdates, refresh));
            // With no settings from the daemon the box shows Auto but stays disabled, so nothing
            // can be sent before the real value is known.
            SubUpdateBox.IsEnabled = settings is not null;
            SubUpdateText.Text = refresh == SubscriptionUpdate.Auto ? Texts.UpdateAutoHint : Texts.UpdateHint;

            RenderHwid(settings);
            RenderGeo();
            RenderCore(settings);

            // Close button behaviour.
            CloseBox.SelectedIndex = Settings.Current.CloseToTray ? 0 : 1;
            CloseText.Text = Settings.Current.CloseToTray ? Texts.CloseToTrayHint : Texts.CloseExitsHint;
            TrayMonochromeSwitch.IsOn = Settings.Current.TrayMonochrome;
            TrayMonochromeState.IsOn = Settings.Current.TrayMonochrome;

            // Theme and language.
            ThemeBox.SelectedIndex = Math.Max(0, Array.IndexOf(Themes, Settings.Current.Theme));
            // Any stored language other than "ru" or "en", including "system", counts as following
            // the system; the box then shows the language in effect and is locked.
            var system = Settings.Current.Language is not "ru" and not "en";
            SystemLanguageSwitch.IsOn = system;
            SystemLanguageState.IsOn = system;
            LanguageBox.SelectedIndex = Texts.IsEnglish ? 1 : 0;
            LanguageBox.IsEnabled = !system;
            LanguageTitle.Style = system ? (Style)Resources["DisabledTitleStyle"] : null;
        }
        finally
        {
            _rendering = false;
        }
    }

    // "Start with Windows" is read afresh on every render. The companion switch follows it:
    // with the app left out of startup there is nothing to connect, so it is greyed out,
    // and the user's choice survives switching startup back on.
    private void RenderStartup()
    {
        var autostart = Autostart.IsEnabled;
        AutostartSwitch.IsOn = autostart;
        AutostartState.IsOn = autostart;

        var connect = Settings.Current.ConnectAtStartup;
        ConnectAtStartupSwitch.IsOn = connect;
        ConnectAtStartupSwitch.IsEnabled = autostart;
        ConnectAtStartupState.IsOn = connect;
        ConnectAtStartupState.TextStyle = autostart ? null : (Style)Resources["DisabledTitleStyle"];
        ConnectAtStartupTitle.Style = autostart ? null : (Style)Resources["DisabledTitleStyle"];
        ConnectAtStartupHint.Style = autostart ? _hintStyle : (Style)Resources["DisabledHintStyle"];
    }

    private void RenderPing()
    {
        var method = Settings.Current.PingMethod;
        var active = method switch
        {
            "tcp" => PingTcpItem,
            "tls" => PingTlsItem,
            _ => PingHttpItem
        };
        active.IsChecked = true;
        PingMethodButton.Content = method is "tcp" or "tls" ? method.ToUpperInvariant() : "HTTP";
        PingMethodHint.Text = active.Text;

        SortByPingSwitch.IsOn = Settings.Current.SortByPing;
        SortByPingState.IsOn = Settings.Current.SortByPing;
    }

    private void AutostartSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        if (_rendering) return;
        Autostart.Set(AutostartSwitch.IsOn);
        Render();
    }

    // The companion switch acts on the app alone — the daemon knows nothing of it.
    private void ConnectAtStartupSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        if (_rendering) return;
        Settings.Current.ConnectAtStartup = ConnectAtStartupSwitch.IsOn;
        Settings.Current.Save();
        Render();
    }

    private void PingMethodItem_Click(object sender, RoutedEventArgs e)
    {
        Settings.Current.PingMethod = (string)((FrameworkElement)sender).Tag;
        Settings.Current.Save();
        Render();
    }

    private void SortByPingSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        if (_rendering) return;
        Settings.Current.SortByPing = SortByPingSwitch.IsOn;
        Settings.Current.Save();
        Render();
        // Re-sort now with the latencies the user already has on screen — a manual sort.
        CoreData.Current.Reorder();
    }

    private void TrayMonochromeSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        if (_rendering) return;
        Settings.Current.TrayMonochrome = TrayMonochromeSwitch.IsOn;
        Settings.Current.Save();
        Render();
        // Repaint the tray right away, so the switch works without a restart.
        App.RefreshTray();
    }

    private void RenderHwid(Core.V1.Settings settings)
    {
        // Until the daemon answers, the switch shows on, the default, and is disabled so the
        // default can't be sent as a choice.
        var send = settings?.SendHwid ?? true;
        HwidSwitch.IsOn = send;
        HwidSwitch.IsEnabled = settings is not null;
        HwidSwitchState.IsOn = send;

        var hwid = settings?.Hwid ?? "";
        // The device ID card is only shown once the daemon has reported a non-empty HWID.
        HwidCard.Visibility = hwid.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        HwidText.Text = hwid;
        HwidStatus.Text = send ? Texts.HwidSent : Texts.HwidNotSent;

        // Developer mode is hidden: the setting only appears after the easter egg.
        DeveloperSection.Visibility = Settings.Current.DeveloperMode ? Visibility.Visible : Visibility.Collapsed;
        // A custom HWID only makes sense while the HWID is sent, so the field is greyed out
        // whenever sending is off or the settings are unknown.
        var custom = settings is not null && send;
        CustomHwidBox.IsEnabled = custom;
        CustomHwidIcon.Style = custom ? _iconStyle : (Style)Resources["DisabledIconStyle"];
        CustomHwidTitle.Style = custom ? null : (Style)Resources["DisabledTitleStyle"];
        CustomHwidHint.Style = custom ? _hintStyle : (Style)Resources["DisabledHintStyle"];
        CustomHwidBox.PlaceholderText = settings?.AutomaticHwid ?? "";
        // Don't overwrite what the user is typing.
        if (CustomHwidBox.FocusState == FocusState.Unfocused)
            CustomHwidBox.Text = settings?.CustomHwid ?? "";
    }

    // The geodata files — one summary line, one row to update them, one switch for the
    // automatic refresh, the choice of source — and the notices beneath that follow from the last update.

    private void RenderGeo()
    {
        var geo = _geo;
        // The ring spins for a refresh started here or one the daemon reports as running,
        // whichever holds.
        var updating = _geoUpdating || geo?.Updating == true;

        // An UpdatedAtMs of zero or below means no refresh has been recorded, so the summary falls
        // back to the built-in files text.
        GeoFilesText.Text = geo is not null && geo.UpdatedAtMs > 0
            ? Texts.GeoUpdated(DateTimeOffset.FromUnixTimeMilliseconds(geo.UpdatedAtMs))
            : Texts.GeoFilesBuiltIn;
        GeoRing.IsActive = updating;
        GeoRing.Visibility = updating ? Visibility.Visible : Visibility.Collapsed;
        // Starting a refresh needs the daemon's state and no refresh already running; this stops
        // two refreshes overlapping from this page.
        GeoUpdateButton.IsEnabled = geo is not null && !updating;

        // Without the daemon's answer the switch shows the default: on.
        var auto = geo?.AutoUpdate ?? true;
        GeoAutoSwitch.IsOn = auto;
        GeoAutoSwitch.IsEnabled = geo is not null;
        GeoAutoState.IsOn = auto;
        GeoAutoText.Text = auto ? Texts.GeoAutoUpdateOn : Texts.GeoAutoUpdateOff;

        // The list is only rebuilt when the sources actually change.
        var sources = geo?.Sources.ToList() ?? new List<string>();
        // Rebuilding the Items on every render would reset the selection and raise
        // SelectionChanged, so the comparison by text guards it.
        if (!GeoSourceBox.Items.Cast<object>().Select(i => i.ToString()).SequenceEqual(sources))
        {
            GeoSourceBox.Items.Clear();
            foreach (var source in sources) GeoSourceBox.Items.Add(source);
        }
        // A current source that is missing from the list gives -1, which leaves the box with no
        // selection.
        GeoSourceBox.SelectedIndex = geo is null ? -1 : sources.IndexOf(geo.Source);
        GeoSourceBox.IsEnabled = geo is not null;

        GeoNotices.Visibility = GeoNotices.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// The pending poll is stopped first, so a reload from any caller never stacks a second timer
    /// tick.
    /// </summary>
    private async Task LoadGeoAsync()
    {
        _geoTimer.Stop();
        if (!ConnectionState.Current.CoreAvailable)
        {
            _geo = null;
            RenderGeoGuarded();
            return;
        }
        // A failed call counts as no state at all, which disables the geodata controls.
        try { _geo = await CoreClient.Api.GetGeoFilesAsync(new GetGeoFilesRequest()); }
        catch (RpcException) { _geo = null; }
        RenderGeoGuarded();
        // Poll while the daemon still runs a refresh kicked off elsewhere.
        if (_geo?.Updating == true && IsLoaded) _geoTimer.Start();
    }

    /// <summary>
    /// RenderGeo sets controls that raise their own change handlers, so it runs under the same
    /// _rendering guard as Render.
    /// </summary>
    private void RenderGeoGuarded()
    {
        _rendering = true;
        try { RenderGeo(); } finally { _rendering = false; }
    }

    /// <summary>Starts the refresh now and reports its outcome.</summary>
    private async void GeoUpdateButton_Click(object sender, RoutedEventArgs e)
    {
        // Set before the call so the ring shows and the button disables at once, before the daemon
        // answers.
        _geoUpdating = true;
        ClearGeoNotices();
        RenderGeoGuarded();

        UpdateGeoFilesResponse response = null;
        // The response carries the new state, so no second GetGeoFiles call is needed on success.
        try { response = await CoreClient.Api.UpdateGeoFilesAsync(new UpdateGeoFilesRequest()); _geo = response.State; }
        catch (RpcException) { }
        _geoUpdating = false;

        // A refused request leaves the notices empty and reloads the state instead.
        if (response is not null) ShowGeoResults(response.Results);
        RenderGeoGuarded();
        if (response is null) await LoadGeoAsync();
    }

    /// <summary>
    /// Turns the outcomes of a refresh into notices — a summary of what happened overall,
    /// plus one for each file that could not be refreshed.
    /// </summary>
    private void ShowGeoResults(IList<GeoFileResult> results)
    {
        // Counts the files that are current after the refresh, whether they were just downloaded
        // or already up to date.
        var updated = results.Count(r => Is(r, GeoFileOutcome.Updated) || Is(r, GeoFileOutcome.Unchanged));

        // At most one summary is shown, checked in this order: any download wins, then all already
        // current; an empty result list gets no summary.
        if (results.Any(r => Is(r, GeoFileOutcome.Updated)))
        {
            // Xray reads these files once, at start-up — a live connection keeps the old ones.
            var hint = ConnectionState.Current.Status == ConnectionStatus.Connected
                ? Texts.GeoTakesEffectLater : "";
            AddGeoNotice(InfoBarSeverity.Success, Texts.GeoFilesUpdated, hint);
        }
        else if (results.Count > 0 && results.All(r => Is(r, GeoFileOutcome.Unchanged)))
        {
            AddGeoNotice(InfoBarSeverity.Informational, Texts.GeoUpToDate, Texts.GeoUpToDateHint);
        }
        else if (updated == 0 && results.Any(r => Is(r, GeoFileOutcome.Unreachable)))
        {
            AddGeoNotice(InfoBarSeverity.Error, Texts.GeoCouldNotUpdate, Texts.GeoUnreachable);
        }

        foreach (var result in results)
        {
            switch (result.Outcome)
            {
                case GeoFileOutcome.LacksCodes:
                    // Example: codes ["RU", "CN"] are shown as "ru, cn".
                    var codes = string.Join(", ", result.MissingCodes.Select(c => c.ToLowerInvariant()));
                    AddGeoNotice(InfoBarSeverity.Warning, Texts.GeoFileNotUpdated(result.Name), Texts.GeoLacksCodes(codes));
                    break;
                case GeoFileOutcome.NotGeoFile:
                    AddGeoNotice(InfoBarSeverity.Warning, Texts.GeoFileNotUpdated(result.Name), Texts.GeoNotGeoFile);
                    break;
                // With no file updated, an undownloaded file is covered by the overall error, so
                // it gets its own notice only when some other file did update.
                case GeoFileOutcome.Unreachable when updated > 0:
                case GeoFileOutcome.Failed:
                    AddGeoNotice(InfoBarSeverity.Error, Texts.GeoFileNotUpdated(result.Name), "");
                    break;
            }
        }
    }

    internal static bool Is(GeoFileResult r, GeoFileOutcome o) => r.Outcome == o;

    private void AddGeoNotice(InfoBarSeverity severity, string title, string message)
    {
        var bar = new InfoBar { Severity = severity, IsClosable = true };
        Emoji.SetInfoBarText(bar, title, message);
        // Closing a notice removes it, and the panel collapses once the last one is gone so it
        // leaves no empty gap.
        bar.Closed += (_, _) =>
        {
            GeoNotices.Children.Remove(bar);
            GeoNotices.Visibility = GeoNotices.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        };
        GeoNotices.Children.Add(bar);
        GeoNotices.Visibility = Visibility.Visible;
        bar.IsOpen = true;
    }

    private void ClearGeoNotices()
    {
        GeoNotices.Children.Clear();
        GeoNotices.Visibility = Visibility.Collapsed;
    }

    private async void GeoAutoSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        if (_rendering) return;
        await SetGeoAsync(new() { AutoUpdate = GeoAutoSwitch.IsOn });
    }

    private async void GeoSourceBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Choosing the source that is already current is ignored, so re-rendering the same list
        // never sends a request.
        if (_rendering || GeoSourceBox.SelectedItem is not string source || source == _geo?.Source) return;
        await SetGeoAsync(new() { Source = source });
    }

    private async Task SetGeoAsync(SetGeoFilesRequest request)
    {
        // On failure _geo keeps its last value, and rendering moves the switch or box back to what
        // the daemon last reported.
        try { _geo = await CoreClient.Api.SetGeoFilesAsync(request); }
        catch (RpcException) { }
        RenderGeoGuarded();
    }

    private void RenderCore(Core.V1.Settings settings)
    {
        // Anything other than Xray, including no settings or Unspecified, is shown as ryNet.
        var engine = settings?.CoreEngine == CoreEngine.Xray ? CoreEngine.Xray : CoreEngine.Rynet;
        CoreBox.SelectedIndex = Array.IndexOf(CoreEngines, engine);
        CoreBox.IsEnabled = settings is not null;

        // The core actually running decides the "In use" line. While connected it is the
        // engine of the running session; while idle it is the requested one, or Xray when
        // ryNet is not present.
        var state = ConnectionState.Current;
        // An Unspecified engine on a live session falls through to the idle rule, as if not
        // connected.
        var running = state.Status == ConnectionStatus.Connected && state.CoreEngine != CoreEngine.Unspecified
            ? state.CoreEngine
            : _info?.RynetPresent == false ? CoreEngine.Xray : engine;
        ShowCoreInUse(CoreName(running));
        CoreLink.NavigateUri = SourceOf(running);

        // Version and About show the requested engine and its version, as known.
        var version = engine == CoreEngine.Xray ? _info?.XrayVersion : _info?.RynetVersion;
        // Without a known version for the requested engine, only the app version is shown.
        VersionText.Text = string.IsNullOrEmpty(version)
            ? AppVersion
            : $"{AppVersion} · {CoreName(engine)} {version}";
        AboutCoreText.Text = Texts.AboutCore(CoreName(engine));
        AboutCoreLink.NavigateUri = SourceOf(engine);
    }

    // The sentence is translated using the core's name as a whole, so the styled span
    // is located in the translated text rather than in a hardcoded template.
    private void ShowCoreInUse(string name)
    {
        var text = Texts.CoreInUse(name);
        // LastIndexOf picks the last match in case the translation contains the name more than
        // once; when the name is not found the text is shown plain, with nothing bold.
        var index = text.LastIndexOf(name, StringComparison.Ordinal);
        CoreInUseText.Inlines.Clear();
        if (index < 0)
        {
            CoreInUseText.Inlines.Add(new Run { Text = text });
            return;
        }
        CoreInUseText.Inlines.Add(new Run { Text = text[..index] });
        CoreInUseText.Inlines.Add(new Run { Text = name, FontWeight = FontWeights.Bold });
        CoreInUseText.Inlines.Add(new Run { Text = text[(index + name.Length)..] });
    }

    private static string CoreName(CoreEngine engine) => engine == CoreEngine.Xray ? "Xray" : "ryNet";

    private static Uri SourceOf(CoreEngine engine) => new(engine == CoreEngine.Xray
        ? "https://github.com/XTLS/Xray-core"
        : "https://github.com/example-org/ryNet");

    private async void CoreBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectedIndex is -1 while the box is being cleared; indexing CoreEngines then would
        // throw.
        if (_rendering || CoreBox.SelectedIndex < 0) return;
        // The page re-renders after the call whether it succeeded or not, so a refused change
        // snaps back to the daemon's value.
        try { await CoreData.Current.SetSettingsAsync(new() { CoreEngine = CoreEngines[CoreBox.SelectedIndex] }); }
        catch (RpcException) { }
        Render();
    }

    private void Log_Click(object sender, RoutedEventArgs e)
    {
        Frame.Navigate(typeof(LogsPage));
    }

    private static string AppVersion =>
        "ShrimpNG " + Assembly.GetExecutingAssembly().GetName().Version?.ToString(3);

    // Asks the daemon what it is — the only signal that the service is really there.
    private async Task ShowServiceAsync()
    {
        var up = ConnectionState.Current.CoreAvailable;
        ServiceDotOn.Visibility = up ? Visibility.Visible : Visibility.Collapsed;
        ServiceDotOff.Visibility = up ? Visibility.Collapsed : Visibility.Visible;

        if (!up)
        {
            ServiceText.Text = Texts.ServiceDown;
            return;
        }
        try
        {
            // The info also feeds RenderCore, hence the full Render below once it arrives.
            _info = await CoreClient.Api.GetInfoAsync(new GetInfoRequest());
            ServiceText.Text = Texts.ServiceRunning(_info.XrayVersion);
        }
        catch (RpcException)
        {
            ServiceText.Text = Texts.ServiceDown;
        }
        Render();
    }

    private async void ModeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_rendering || ModeBox.SelectedIndex < 0) return;
        await ConnectionState.Current.SetModeAsync(ModeBox.SelectedIndex == 1 ? ConnectionMode.Proxy : ConnectionMode.Vpn);
    }

    private async void SubUpdateBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_rendering || SubUpdateBox.SelectedIndex < 0) return;
        try { await CoreData.Current.SetSettingsAsync(new() { SubscriptionUpdate = SubUpdates[SubUpdateBox.SelectedIndex] }); }
        catch (RpcException) { }
        Render();
    }

    private async void HwidSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        if (_rendering) return;
        await SaveAsync(new() { SendHwid = HwidSwitch.IsOn });
    }

    // Pressing Enter saves; moving away from the field saves too.
    private async void CustomHwidBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Marked handled so the Enter doesn't travel on to other handlers.
        if (e.Key != VirtualKey.Enter) return;
        e.Handled = true;
        await SaveCustomHwidAsync();
        // Clearing the field reverts to the automatic HWID — show what it became.
        CustomHwidBox.Text = CoreData.Current.Settings?.CustomHwid ?? "";
        CustomHwidBox.SelectionStart = CustomHwidBox.Text.Length;
    }

    private async void CustomHwidBox_LostFocus(object sender, RoutedEventArgs e) =>
        await SaveCustomHwidAsync();

    private async Task SaveCustomHwidAsync()
    {
        var current = CoreData.Current.Settings;
        // Trimmed text equal to what is stored is not sent again, so losing focus after Enter
        // never saves twice.
        if (current is null || CustomHwidBox.Text.Trim() == current.CustomHwid) return;
        await SaveAsync(new() { CustomHwid = CustomHwidBox.Text });
    }

    /// <summary>
    /// Every failed save, not just the custom HWID, resets the HWID field when it isn't focused;
    /// the Render afterwards restores switches.
    /// </summary>
    private async Task SaveAsync(Core.V1.Settings settings)
    {
        try { await CoreData.Current.SetSettingsAsync(settings); }
        catch (RpcException)
        {
            // Put back what's in effect, if the user isn't mid-typing.
            if (CustomHwidBox.FocusState == FocusState.Unfocused)
                CustomHwidBox.Text = CoreData.Current.Settings?.CustomHwid ?? "";
        }
        Render();
    }

    private void CopyHwidButton_Click(object sender, RoutedEventArgs e)
    {
        var data = new DataPackage();
        data.SetText(HwidText.Text);
        // A failed copy shows no confirmation.
        try { Clipboard.SetContent(data); }
        catch (Exception) { return; }   // the clipboard can be busy or remote-locked
        ShowCopied(true);
        // Restarting the timer means each new copy keeps the confirmation up for a full 2 s.
        _copiedTimer.Stop();
        _copiedTimer.Start();
    }

    // The copied confirmation is a different look of the button itself, so its size stays fixed.
    private void ShowCopied(bool copied)
    {
        CopyState.Opacity = copied ? 0 : 1;
        CopiedState.Opacity = copied ? 1 : 0;
        AutomationProperties.SetName(CopyHwidButton, copied ? Texts.Copied : Texts.Copy);
    }

    // Ten quick clicks on the version reveal the developer settings.
    private void Version_PointerPressed(object sender, PointerRoutedEventArgs e)
    {
        if (e.GetCurrentPoint((UIElement)sender).Properties.IsLeftButtonPressed)
            OnVersionClicked();
    }

    private void OnVersionClicked()
    {
        // Once unlocked, further clicks do nothing.
        if (Settings.Current.DeveloperMode) return;

        var now = Environment.TickCount64;
        // A pause of more than 1500 ms between clicks starts the count over, so only a quick run
        // reaches ten.
        if (now - _lastClickMs > ClickPauseMs) _clicks = 0;
        _lastClickMs = now;

        if (++_clicks >= DeveloperClicks)
        {
            _clicks = 0;
            Settings.Current.DeveloperMode = true;
            Settings.Current.Save();
            ShowDeveloperHint(Texts.DeveloperUnlocked);
            Render();
            // Render first, so the section has its size — only then can it be scrolled into view.
            DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
                DeveloperSection.StartBringIntoView(new BringIntoViewOptions { AnimationDesired = true }));
            return;
        }

        // A subtle countdown closer to the end — before that the click looks like a slip.
        if (_clicks >= DeveloperHintFrom)
            ShowDeveloperHint(Texts.DeveloperSteps(DeveloperClicks - _clicks));
    }

    private void ShowDeveloperHint(string text)
    {
        DeveloperHint.Text = text;
        DeveloperHint.Visibility = Visibility.Visible;
        // Screen readers announce the hint, as the TextBlock is a polite live region.
        FrameworkElementAutomationPeer.FromElement(DeveloperHint)?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
        _hintTimer.Stop();
        _hintTimer.Start();
    }

    private void CloseBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_rendering || CloseBox.SelectedIndex < 0) return;
        Settings.Current.CloseToTray = CloseBox.SelectedIndex == 0;
        Settings.Current.Save();
        Render();
    }

    private void ThemeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_rendering || ThemeBox.SelectedIndex < 0) return;
        Settings.Current.Theme = Themes[ThemeBox.SelectedIndex];
        Settings.Current.Save();
        // The theme applies live to the main window; a null MainWindow just skips it.
        App.MainWindow?.ApplyTheme();
    }

    private void SystemLanguageSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        if (_rendering) return;
        Settings.Current.Language = SystemLanguageSwitch.IsOn
            ? "system"
            : Texts.IsEnglish ? "en" : "ru";
        Settings.Current.Save();
        // Render runs before Apply, since it reads Settings and not the text in effect.
        Render();
        Texts.Apply(Settings.Current.Language);
    }

    private void LanguageBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_rendering || LanguageBox.SelectedIndex < 0) return;
        Settings.Current.Language = LanguageBox.SelectedIndex == 1 ? "en" : "ru";
        Settings.Current.Save();
        Texts.Apply(Settings.Current.Language);
    }
}
