/*
 * Shows the connection status, the mode (VPN or proxy), the selected server and the routing
 * preset, and swaps all of that for a first-run panel that adds a subscription while the core is
 * up, data is loaded and there are no subscriptions or servers. Loaded attaches handlers to
 * ConnectionState, CoreData, the clipboard and window activation, then refreshes every section;
 * Unloaded detaches the same handlers and stops the clock. State and data events are routed to the
 * Update methods that own the affected controls. Clicking the server card opens a flyout with the
 * servers of the selected server's subscription; _group and _groupRows describe that list while it
 * is filled and are cleared when it closes. RpcException from chain, switch and latency calls is
 * swallowed.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using ShrimpNG.Controls;
using ShrimpNG.Core.V1;
using ShrimpNG.Models;
using ShrimpNG.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.System;
using DispatcherQueueTimer = Microsoft.UI.Dispatching.DispatcherQueueTimer;
using DispatcherQueuePriority = Microsoft.UI.Dispatching.DispatcherQueuePriority;

namespace ShrimpNG.Pages;

/// <summary>
/// Главная: состояние подключения, режим, сервер и маршрутизация; при первом запуске — добавление подписки
/// </summary>
public sealed partial class HomePage : Page
{
    /// <summary>
    /// Set(true) only while the core is available and a connection change is in progress;
    /// UpdateStatus drives it.
    /// </summary>
    private readonly Breathing _breathing;
    /// <summary>
    /// Ticks once a second so the connected-time subtitle advances; UpdateStatus starts it only
    /// while connected and stops it otherwise.
    /// </summary>
    private readonly DispatcherQueueTimer _clock;
    /// <summary>
    /// Server id to the row shown in the flyout; OnPingChanged uses it to refresh only rows
    /// currently listed, and a repeated id keeps the last row.
    /// </summary>
    private readonly Dictionary<string, ServerRow> _groupRows = [];
    /// <summary>
    /// ChainNoticeKey of the connection whose skip notice the user closed, compared in UpdateChain.
    /// </summary>
    private string _chainNoticeClosed = "";
    /// <summary>
    /// Set by FillGroup and cleared when the flyout closes; OnDataChanged and OnPingChanged touch
    /// the list only while it is non-null.
    /// </summary>
    private SubscriptionGroup? _group;
    /// <summary>
    /// Row the context menu was opened for; each menu handler clears it before awaiting, so one row
    /// is never acted on twice.
    /// </summary>
    private ServerRow? _menuRow;

    public HomePage()
    {
        InitializeComponent();
        _breathing = new(PowerButton, PowerIcon);
        _clock = DispatcherQueue.CreateTimer();
        _clock.Interval = TimeSpan.FromSeconds(1);
        _clock.Tick += (_, _) => UpdateStatus();
        // Handlers attach on Loaded and detach on Unloaded, so shared singletons stop calling into
        // a page that has left the tree.
        Loaded += (_, _) =>
        {
            State.PropertyChanged += OnStateChanged;
            CoreData.Current.Changed += OnDataChanged;
            CoreData.Current.PingChanged += OnPingChanged;
            CoreData.Current.RoutingChanged += OnRoutingChanged;
            Clipboard.ContentChanged += OnClipboardChanged;
            if (App.MainWindow != null)
                App.MainWindow.Activated += OnWindowActivated;
            // A full refresh, because state and data may have changed while the page was not
            // loaded.
            UpdateStatus();
            UpdateMode();
            UpdateServer();
            UpdateRouting();
            UpdateFirstRun();
            UpdateChain();
        };
        Unloaded += (_, _) =>
        {
            State.PropertyChanged -= OnStateChanged;
            CoreData.Current.Changed -= OnDataChanged;
            CoreData.Current.PingChanged -= OnPingChanged;
            CoreData.Current.RoutingChanged -= OnRoutingChanged;
            Clipboard.ContentChanged -= OnClipboardChanged;
            if (App.MainWindow != null)
                App.MainWindow.Activated -= OnWindowActivated;
            // Stopped here because UpdateStatus, which normally stops it, no longer runs after
            // unload.
            _clock.Stop();
        };
    }

    private static ConnectionState State => ConnectionState.Current;

    /// <summary>
    /// Status, mode and chain depend on several state properties, so all three refresh on any
    /// change; first-run visibility depends only on CoreAvailable among them.
    /// </summary>
    private void OnStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        UpdateStatus();
        UpdateMode();
        UpdateChain();
        if (e.PropertyName == nameof(ConnectionState.CoreAvailable))
            UpdateFirstRun();
    }

    /// <summary>
    /// A data change can replace the selected server, its routing card text and the first-run
    /// condition; an open flyout is refreshed or rebuilt.
    /// </summary>
    private void OnDataChanged(object? sender, EventArgs e)
    {
        UpdateServer();
        UpdateRouting();
        UpdateFirstRun();
        if (_group != null) RefreshGroup();
    }

    /// <summary>
    /// All four must hold: with the core running but data not yet loaded this is false, so the
    /// first-run panel does not appear while servers are still arriving.
    /// </summary>
    private bool IsFirstRun =>
        State.CoreAvailable &&
        CoreData.Current.IsLoaded &&
        CoreData.Current.Subscriptions.Count == 0 &&
        CoreData.Current.Servers.Count == 0;

    /// <summary>
    /// FirstRun and MainPanel are mutually exclusive; entering first run also rechecks the
    /// clipboard for something to offer.
    /// </summary>
    private void UpdateFirstRun()
    {
        var first = IsFirstRun;
        FirstRun.Visibility = first ? Visibility.Visible : Visibility.Collapsed;
        MainPanel.Visibility = first ? Visibility.Collapsed : Visibility.Visible;
        if (first) _ = UpdateClipboardOfferAsync();
    }

    /// <summary>
    /// The check is queued on the page's dispatcher queue because it updates UI controls.
    /// </summary>
    private void OnClipboardChanged(object? sender, object e)
        => DispatcherQueue.TryEnqueue(() => _ = UpdateClipboardOfferAsync());

    /// <summary>
    /// Reactivation rechecks the clipboard, since something may have been copied in another window
    /// meanwhile.
    /// </summary>
    private void OnWindowActivated(object sender, WindowActivatedEventArgs e)
    {
        if (e.WindowActivationState != WindowActivationState.Deactivated)
            _ = UpdateClipboardOfferAsync();
    }

    // Баннер появляется только если подходит именно то, что названо. Никакой
    // “импортировать из буфера” — в буфере может быть что угодно.
    private async Task UpdateClipboardOfferAsync()
    {
        // Outside first run the banner is closed instead of being left with a stale offer.
        if (!IsFirstRun)
        {
            ClipboardOffer.IsOpen = false;
            return;
        }
        // The default arm also covers Nothing, but then the banner stays closed, so that message
        // is never shown.
        var kind = Importer.Classify(await Importer.ReadClipboardAsync());
        ClipboardOffer.Message = kind switch
        {
            Importer.Kind.Subscription => Texts.ClipboardHasSubscription,
            Importer.Kind.Server => Texts.ClipboardHasServer,
            _ => Texts.ClipboardHasServers
        };
        // Only several servers get the plural button label.
        ClipboardOfferButton.Content = kind == Importer.Kind.Servers
            ? Texts.AddThem : Texts.AddIt;
        ClipboardOffer.IsOpen = kind != Importer.Kind.Nothing;
    }

    /// <summary>
    /// The clipboard is read again on click, so what is added is what is on it now, not what the
    /// banner classified earlier.
    /// </summary>
    private async void AddFromClipboard_Click(object sender, RoutedEventArgs e)
    {
        var text = await Importer.ReadClipboardAsync();
        await AddAsync(text, Importer.Source.Clipboard);
    }

    private async void AddLink_Click(object sender, RoutedEventArgs e)
        => await AddFromBoxAsync();

    private async void LinkBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key != VirtualKey.Enter) return;
        e.Handled = true;
        await AddFromBoxAsync();
    }

    /// <summary>
    /// Whitespace-only input returns without calling the importer.
    /// </summary>
    private async Task AddFromBoxAsync()
    {
        if (LinkBox.Text.Trim().Length == 0) return;
        // Поле очищается, только если ссылка добавлена
        if (await AddAsync(LinkBox.Text, Importer.Source.Typed)) LinkBox.Text = "";
    }

    /// <summary>
    /// Returns true for any severity except Error, so warnings count as success; the old notice is
    /// closed first and the busy indicator is hidden in finally even if the import throws.
    /// </summary>
    private async Task<bool> AddAsync(string text, Importer.Source source)
    {
        FirstRunBusy.Visibility = Visibility.Visible;
        FirstRunNotice.IsOpen = false;
        try
        {
            var notice = await Importer.ImportAsync(text, source);
            if (notice.Severity == InfoBarSeverity.Error)
            {
                FirstRunNotice.Severity = notice.Severity;
                Emoji.SetInfoBarText(FirstRunNotice, notice.Title, notice.Message);
                FirstRunNotice.IsOpen = true;
                return false;
            }
            // Успех виден по тому, что страница сменилась
            return true;
        }
        finally
        {
            FirstRunBusy.Visibility = Visibility.Collapsed;
        }
    }

    private void OnRoutingChanged(object? sender, EventArgs e) => UpdateRouting();

    /// <summary>
    /// A null Routing or an unlisted preset falls back to the RussiaDirect texts.
    /// </summary>
    private void UpdateRouting()
    {
        var (title, hint) = CoreData.Current.Routing?.Preset switch
        {
            Preset.RussiaDirect => (Texts.PresetRussiaDirect, Texts.PresetRussiaDirectHint),
            Preset.All => (Texts.PresetAll, Texts.PresetAllHint),
            Preset.ForeignViaProxy => (Texts.PresetForeignViaProxy, Texts.PresetForeignViaProxyHint),
            Preset.SelectedViaProxy => (Texts.PresetSelectedViaProxy, Texts.PresetSelectedViaProxyHint),
            _ => (Texts.PresetRussiaDirect, Texts.PresetRussiaDirectHint)
        };
        RouteTitle.Text = title;
        RouteSubtitle.Text = hint;
        // Правила подписки заменяют выбор движка — об этом на карточке говорится отдельно
        if (CoreData.Current.SelectedServer?.FullConfig == true)
            RouteSubtitle.Text = Texts.OverSubscriptionRules;
    }

    /// <summary>
    /// Pings arrive per server id: the card updates only for the selected server, and flyout rows
    /// only when the id is among the listed ones, along with the group's testing state and ping
    /// button.
    /// </summary>
    private void OnPingChanged(object? sender, string id)
    {
        if (id == CoreData.Current.SelectedServerId) UpdateServer();
        if (_group != null && _groupRows.TryGetValue(id, out var row))
        {
            row.Refresh();
            _group.UpdateTesting();
            UpdateGroupPing();
        }
    }

    /// <summary>
    /// The switch arms are tried in order: no core first, then connected, then an error only when
    /// not busy, so a retry in progress shows the plain not-connected text instead of the previous
    /// error.
    /// </summary>
    private void UpdateStatus()
    {
        var status = State.Shown;

        PowerButton.IsEnabled = State.CoreAvailable;
        PowerButton.Style = (Style)Application.Current.Resources[
            status == ConnectionStatus.Connected ? "AccentButtonStyle" : "DefaultButtonStyle"];
        _breathing.Set(State.CoreAvailable && State.Busy);
        SpeedLine.Opacity = 0;

        // For a connection one hour, two minutes and three seconds old the subtitle reads 01:02:03
        // followed by a dot and the mode name.
        var mode = Texts.ModeName(State.Mode);
        (StatusTitle.Text, var hint) = State switch
        {
            { CoreAvailable: false } => (Texts.NoCore, Texts.CoreNotRunning),
            { Shown: ConnectionStatus.Connected } =>
                (Texts.Connected, $"{DateTimeOffset.Now - State.ConnectedSince:hh\\:mm\\:ss} · {mode}"),
            { Error.Length: > 0, Busy: false } => (Texts.ConnectFailed, State.Error),
            _ => (Texts.NotConnected, Texts.ClickToConnect)
        };
        Emoji.SetText(StatusSubtitle, hint);
        // The accessible name names the action the button will perform, not the current status.
        AutomationProperties.SetName(PowerButton,
            status == ConnectionStatus.Connected ? Texts.Disconnect : Texts.Connect);

        if (status == ConnectionStatus.Connected) _clock.Start();
        else _clock.Stop();
    }

    /// <summary>
    /// Any mode other than Vpn is shown as proxy.
    /// </summary>
    private void UpdateMode()
    {
        var vpn = State.Mode == ConnectionMode.Vpn;
        VpnRadio.IsChecked = vpn;
        ProxyRadio.IsChecked = !vpn;
        VpnSelection.Visibility = vpn ? Visibility.Visible : Visibility.Collapsed;
        ProxySelection.Visibility = vpn ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// The pill shows whenever a chain entry is set and the core is available; the entry-to-exit
    /// pair appears only while connected and ChainVia is non-empty, otherwise the hub entry text
    /// from the entry name.
    /// </summary>
    private void UpdateChain()
    {
        var entry = State.ChainEntryName;
        ChainPill.Visibility = State.CoreAvailable && entry.Length > 0
            ? Visibility.Visible : Visibility.Collapsed;

        var live = State.CoreAvailable && State.Shown == ConnectionStatus.Connected;
        var via = live ? State.ChainVia : "";
        if (via.Length > 0)
        {
            Emoji.SetText(ChainEntryText, via.Trim());
            Emoji.SetText(ChainExitText, State.ServerName.Trim());
            ChainExitLine.Visibility = Visibility.Visible;
        }
        else
        {
            Emoji.SetText(ChainEntryText, Texts.ChainHubEntry(entry));
            ChainExitLine.Visibility = Visibility.Collapsed;
        }

        // The skip notice needs a live connection, a set entry, a non-zero ChainSkip and no close
        // recorded for this connection's key.
        var skip = live && entry.Length > 0 ? State.ChainSkip : 0;
        var notice = skip != 0 && ChainNoticeKey() != _chainNoticeClosed;
        if (notice) ChainSkipNotice.Message = Texts.ChainSkip(skip, State.ChainSkipProtocol);
        ChainSkipNotice.IsOpen = notice;
        ChainSkipNotice.Visibility = notice ? Visibility.Visible : Visibility.Collapsed;
    }

    // Закрытие одного подключения важно не переносить на следующее: новое должно дать знать снова
    private static string ChainNoticeKey() => State.ConnectedSince.ToUnixTimeMilliseconds().ToString();

    /// <summary>
    /// Recording the key and re-running UpdateChain hides the notice until ConnectedSince changes.
    /// </summary>
    private void ChainSkipNotice_CloseButtonClick(InfoBar sender, object args)
    {
        _chainNoticeClosed = ChainNoticeKey();
        UpdateChain();
    }

    /// <summary>
    /// An empty id turns the chain off.
    /// </summary>
    private async void ChainOff_Click(object sender, RoutedEventArgs e)
        => await SetChainEntryAsync("");

    private async void Row_ChainClick(object sender, RoutedEventArgs e)
    {
        if (((ServerRowView)sender).Row is { } row) await ToggleChainEntryAsync(row);
    }

    /// <summary>
    /// A row that is already the entry clears the chain; any other row becomes the entry.
    /// </summary>
    private static Task ToggleChainEntryAsync(ServerRow row)
        => SetChainEntryAsync(row.IsChainEntry ? "" : row.Id);

    // Любая неудача — прокси работает и без этого, на главной это ничего не меняет
    private static async Task SetChainEntryAsync(string id)
    {
        try { await CoreData.Current.SetChainEntryAsync(id); }
        catch (Grpc.Core.RpcException) { }
    }

    /// <summary>
    /// With no server the card shows a placeholder and Server_Click navigates to subscriptions
    /// instead of opening the flyout; the chevron glyph differs between the two cases.
    /// </summary>
    private void UpdateServer()
    {
        var data = CoreData.Current;
        var server = data.SelectedServer;
        if (server == null)
        {
            ServerFlag.Visibility = Visibility.Collapsed;
            ServerIcon.Visibility = Visibility.Visible;
            Emoji.SetText(ServerName, Texts.NoServer);
            Emoji.SetText(ServerSubtitle,
                data.Subscriptions.Count == 0 ? Texts.AddSubscriptionThere : Texts.ChooseServerThere);
            PingBadge.Visibility = Visibility.Collapsed;
            ServerChevron.Glyph = "\uE76C";
            return;
        }

        ServerChevron.Glyph = "\uE70D";
        // A leading flag emoji is split from the name and shown as an image, hiding the generic
        // icon.
        var (flag, rest) = AppleEmoji.SplitLeading(server.Name.Trim());
        ServerFlag.Source = flag;
        ServerFlag.Visibility = flag != null ? Visibility.Visible : Visibility.Collapsed;
        ServerIcon.Visibility = flag == null ? Visibility.Visible : Visibility.Collapsed;
        Emoji.SetText(ServerName, rest);

        // An empty SubscriptionId means the server was added by hand; a subscription that cannot
        // be found yields null, and empty parts are dropped so no stray separators remain.
        var bySubscription = server.SubscriptionId.Length == 0
            ? Texts.AddedByHand : data.SubscriptionOf(server)?.Name;
        var subtitle = new[] { bySubscription, Wording.Protocol(server), server.ServerDescription.Trim() }
            .Where(s => !string.IsNullOrEmpty(s));
        Emoji.SetText(ServerSubtitle, string.Join(" · ", subtitle));

        // Negative pings get the none style, 0 to 149 good, 150 and above fair: 149 is good, 150
        // is fair.
        if (data.Pings.TryGetValue(server.Id, out var ping))
        {
            PingText.Text = Wording.Ping(ping);
            PingText.Style = (Style)Application.Current.Resources[
                ping < 0 ? "PingNoneTextStyle" : ping < 150 ? "PingGoodTextStyle" : "PingFairTextStyle"];
            PingBadge.Visibility = Visibility.Visible;
        }
        else PingBadge.Visibility = Visibility.Collapsed;
    }

    private async void PowerButton_Click(object sender, RoutedEventArgs e)
        => await State.ToggleAsync();

    private async void VpnCard_Click(object sender, RoutedEventArgs e)
        => await State.SetModeAsync(ConnectionMode.Vpn);

    private async void ProxyCard_Click(object sender, RoutedEventArgs e)
        => await State.SetModeAsync(ConnectionMode.Proxy);

    private void Server_Click(object sender, RoutedEventArgs e)
    {
        // Нет сервера — флайаут всё равно пришлось бы закрыть (FillGroup его закрывает), и останется пусто
        if (CoreData.Current.SelectedServer == null)
        {
            App.MainWindow?.Navigate("subscriptions");
            return;
        }
        FillGroup();
        GroupPanel.Width = ServerCard.ActualWidth - 2;
        // Панель не должна вылезать за окно
        var top = ServerCard.TransformToVisual(null).TransformPoint(new(0, ServerCard.ActualHeight)).Y;
        GroupList.MaxHeight = Math.Max(132, XamlRoot.Size.Height - top - 120);
        GroupFlyout.ShowAt(ServerCard);
    }

    /// <summary>
    /// Lists only servers sharing the selected server's SubscriptionId, in the order data.Ordered
    /// gives; hides the flyout if the selection vanished while it was open.
    /// </summary>
    private void FillGroup()
    {
        var data = CoreData.Current;
        var server = data.SelectedServer;
        if (server == null)
        {
            GroupFlyout.Hide();
            return;
        }

        var rows = data.Ordered(data.Servers)
            .Where(s => s.SubscriptionId == server.SubscriptionId)
            .Select(ServerRow.Of)
            .ToList();
        // Servers without a known subscription get a hand-added group whose count includes only
        // non-header rows.
        _group = data.SubscriptionOf(server) is { } sub
            ? new(sub, rows)
            : SubscriptionGroup.AddedByHand(rows.Count(r => !r.IsHeader), rows);

        // Rebuilt with the rows so ping events find the rows now shown.
        _groupRows.Clear();
        foreach (var row in rows) _groupRows[row.Id] = row;
        Emoji.SetText(GroupTitle, _group.Title);
        GroupSummary.Text = _group.Summary;
        GroupList.ItemsSource = _group.Servers;
        // Выбранный сервер выделен сразу: по нему прокручивает GroupFlyout_Opened
        GroupList.SelectedItem = _groupRows.GetValueOrDefault(server.Id);
        UpdateGroupPing();
    }

    /// <summary>
    /// If the ids and their order are unchanged, the existing rows are kept and only their chain
    /// markers and the selection refresh; any difference rebuilds the whole list.
    /// </summary>
    private void RefreshGroup()
    {
        var data = CoreData.Current;
        if (_group != null && data.SelectedServer is { } server &&
            data.Ordered(data.Servers).Where(s => s.SubscriptionId == server.SubscriptionId)
                .Select(s => s.Id).SequenceEqual(_group.Servers.Select(r => r.Id)))
        {
            foreach (var row in _group.Servers) row.RefreshChain();
            GroupList.SelectedItem = _groupRows.GetValueOrDefault(server.Id);
            return;
        }
        FillGroup();
    }

    /// <summary>
    /// Header rows get no menu; the menu opens at the pointer when a position is available,
    /// otherwise at the source element, as from the keyboard.
    /// </summary>
    private void GroupList_ContextRequested(UIElement sender, ContextRequestedEventArgs e)
    {
        var row = ServerRowView.RowOf(GroupList, e.OriginalSource);
        if (row == null || row.IsHeader) return;
        e.Handled = true;
        _menuRow = row;
        var menu = (MenuFlyout)Resources["GroupRowMenu"];
        // Метки до показа: Tag уже говорит, что за пункт — значит и меняем его отсюда
        foreach (var item in menu.Items.OfType<MenuFlyoutItem>())
            item.Text = item.Tag as string == "chain" ? row.ChainCommand : Texts.CheckPing;
        if (e.TryGetPosition(GroupList, out var point))
            menu.ShowAt(GroupList, new FlyoutShowOptions { Position = point });
        else
            menu.ShowAt((FrameworkElement)e.OriginalSource);
    }

    private async void MenuPing_Click(object sender, RoutedEventArgs e)
    {
        if (_menuRow is { } row) { _menuRow = null; await TestAsync([row.Id]); }
    }

    private async void MenuChain_Click(object sender, RoutedEventArgs e)
    {
        if (_menuRow is { } row) { _menuRow = null; await ToggleChainEntryAsync(row); }
    }

    /// <summary>
    /// The button is disabled while a test runs or when the group has no servers, and the spinner
    /// replaces the icon meanwhile.
    /// </summary>
    private void UpdateGroupPing()
    {
        var busy = _group?.IsTesting == true;
        GroupPingButton.IsEnabled = !busy && _group is { HasServers: true };
        GroupPingIcon.Visibility = busy ? Visibility.Collapsed : Visibility.Visible;
        GroupPingRing.IsActive = busy;
    }

    /// <summary>
    /// Assumes equal row heights: with an extent of 1000 and 20 rows each is 50, so index 9 centres
    /// at 475 and a viewport of 600 scrolls to 175.
    /// </summary>
    private void GroupFlyout_Opened(object sender, object e)
    {
        if (GroupList.SelectedItem is not ServerRow selected || _group == null) return;
        if (ScrollViewerOf(GroupList) is { } scroll && _group.Servers.Count > 0)
        {
            var row = scroll.ExtentHeight / _group.Servers.Count;
            var top = (_group.Servers.IndexOf(selected) + .5) * row - scroll.ViewportHeight / 2;
            scroll.ChangeView(null, Math.Max(0, top), null, true);
        }
        // Focus is queued at low priority so the item container exists after layout.
        DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
            (GroupList.ContainerFromItem(selected) as ListViewItem)?.Focus(FocusState.Programmatic));
    }

    /// <summary>
    /// Depth-first search returning the first ScrollViewer found, or null.
    /// </summary>
    private static ScrollViewer? ScrollViewerOf(DependencyObject root)
    {
        for (int i = 0, n = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(root); i < n; i++)
        {
            var child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(root, i);
            if (child is ScrollViewer scroll) return scroll;
            if (ScrollViewerOf(child) is { } nested) return nested;
        }
        return null;
    }

    private void GroupFlyout_Closed(object sender, object e)
    {
        // Строки пережили бы сервер, которому принадлежали
        _group = null;
        _groupRows.Clear();
    }

    /// <summary>
    /// The flyout hides first; headers, non-rows and the already selected server do nothing.
    /// </summary>
    private async void GroupList_ItemClick(object sender, ItemClickEventArgs e)
    {
        GroupFlyout.Hide();
        var row = e.ClickedItem as ServerRow;
        if (row == null || row.IsHeader || row.Id == CoreData.Current.SelectedServerId) return;
        try { await CoreData.Current.SwitchToAsync(row.Id); }
        catch (Grpc.Core.RpcException) { }
    }

    /// <summary>
    /// Tests every non-header row in the list at once.
    /// </summary>
    private async void GroupPing_Click(object sender, RoutedEventArgs e)
    {
        if (_group != null) await TestAsync(_group.Servers.Where(r => !r.IsHeader).Select(r => r.Id).ToList());
    }

    private async void Row_PingClick(object sender, RoutedEventArgs e)
    {
        if (((ServerRowView)sender).Row is { } row) await TestAsync([row.Id]);
    }

    private static async Task TestAsync(IReadOnlyCollection<string> ids)
    {
        try { await CoreData.Current.TestLatencyAsync(ids); }
        catch (Grpc.Core.RpcException) { }
    }

    /// <summary>
    /// The flyout is hidden before leaving the page so it does not stay open over the next one.
    /// </summary>
    private void AllSubscriptions_Click(object sender, RoutedEventArgs e)
    {
        GroupFlyout.Hide();
        App.MainWindow?.Navigate("subscriptions");
    }

    private void Routing_Click(object sender, RoutedEventArgs e)
        => App.MainWindow?.Navigate("rules");
}
