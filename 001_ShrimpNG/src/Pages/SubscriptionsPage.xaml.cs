/*
 * Shows subscriptions and their servers as expandable groups, each holding its own ListView of
 * server rows, and turns user actions into calls on CoreData.Current. Rebuild compares a signature
 * of the subscriptions, the ordered server ids and the search filter against the last one, and
 * rebuilds the groups only when it differs; otherwise it only resyncs selection and chain state.
 * The page listens to the Changed and PingChanged events of CoreData.Current only while it is
 * loaded. Most actions go through RunAsync, which catches gRPC errors and reports them in the
 * Notice bar through Show. Context menu items act on the row stored in _menuRow when the menu
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using ShrimpNG.Controls;
using ShrimpNG.Core.V1;
using ShrimpNG.Models;
using ShrimpNG.Services;
using Windows.System;

namespace ShrimpNG.Pages;

/// <summary>
/// Servers and subscriptions in one view. Groups follow <see cref="CoreData.Subscriptions"/>; their
/// rows follow <see cref="CoreData.Servers"/>.
/// </summary>
public sealed partial class SubscriptionsPage : Page
{
    /// <summary>
    /// Server id to the row built by the last rebuild. It holds only servers that passed the
    /// filter, so ping updates for hidden servers find nothing here.
    /// </summary>
    private readonly Dictionary<string, ServerRow> _rows = [];
    /// <summary>
    /// Server id to the group showing it, filled for every row in _rows, which lets OnPingChanged
    /// index it directly.
    /// </summary>
    private readonly Dictionary<string, SubscriptionGroup> _groupOf = [];
    /// <summary>
    /// Lists currently loaded; each registers on Loaded and leaves on Unloaded, so SyncSelection
    /// reaches only live lists.
    /// </summary>
    private readonly HashSet<ListView> _lists = [];
    /// <summary>
    /// Ids of groups the user collapsed. It is never cleared by Rebuild, so the state survives
    /// rebuilds.
    /// </summary>
    private readonly HashSet<string> _collapsed = [];
    /// <summary>
    /// True while SyncList sets SelectedItem, so ServerList_SelectionChanged does not treat that
    /// change as a user click.
    /// </summary>
    private bool _syncing;
    /// <summary>
    /// Signature of the last rebuild. A real signature always contains two '#' separators, so the
    /// empty start value never matches and the first Rebuild always builds.
    /// </summary>
    private string _shown = "";
    private string _filter = "";
    /// <summary>
    /// Keeps the add-by-URL dialog to one at a time.
    /// </summary>
    private bool _showingAddByUrl;
    /// <summary>
    /// Row the context menu was opened for; the menu item handlers take it and clear it.
    /// </summary>
    private ServerRow? _menuRow;

    public SubscriptionsPage()
    {
        InitializeComponent();

        Loaded += async (_, _) =>
        {
            // Paired with the removals in Unloaded, so a page that is loaded again gets each event
            // once.
            CoreData.Current.Changed += OnDataChanged;
            CoreData.Current.PingChanged += OnPingChanged;
            // If another page already refreshed the data, this is the common case for switching tabs.
            // Rebuild once directly; if the signature did not change, RefreshAsync's Changed event does not fire,
            // and Rebuild() also only syncs selection / chain state / ping status.
            Rebuild();
            // A null busy text leaves the Busy indicator hidden during the refresh and keeps any
            // open notice.
            await RunAsync(null, CoreData.Current.RefreshAsync);
        };
        Unloaded += (_, _) =>
        {
            CoreData.Current.Changed -= OnDataChanged;
            CoreData.Current.PingChanged -= OnPingChanged;
        };
    }

    private void OnDataChanged(object? sender, EventArgs e) => Rebuild();

    private void Rebuild()
    {
        var core = CoreData.Current;

        // The signature includes each subscription's last error, which can change without the set of
        // subscriptions changing.
        var signature = string.Join("|",
                                    core.Subscriptions.Select(s => $"{s.Id}/{s.Name}/{s.UpdatedAtMs}/{s.LastError}/{s.ServerCount}")) +
                        "#" + string.Join("|", core.Ordered(core.Servers).Select(s => s.Id)) + "#" + _filter;
        // Example: one subscription "a" named "Home" with 5 servers and no error, servers s1 and
        // s2, no filter, gives "a/Home/…/5#s1|s2#". If nothing in it moved, the existing rows are
        // kept and only refreshed.
        if(signature == _shown)
        {
            SyncSelection();
            foreach(var r in _rows.Values)
                r.RefreshChain();
            return;
        }

        _shown = signature;
        // Both maps are rebuilt from scratch below, so stale ids from a previous build cannot
        // linger.
        _rows.Clear();
        _groupOf.Clear();

        var groups = new List<SubscriptionGroup>();
        foreach(var sub in core.Subscriptions)
        {
            // Servers of this subscription in the core's order, narrowed by the filter. Each row
            // is also recorded in _rows. A subscription with no matching servers still gets a
            // group.
            var rows = core.Ordered(core.Servers)
                           .Where(s => s.SubscriptionId == sub.Id && Matches(s.Name))
                           .Select(s => _rows[s.Id] = ServerRow.Of(s)).ToList();
            // Expansion comes from _collapsed, so a group the user closed stays closed after a
            // rebuild.
            groups.Add(new(sub, rows) { IsExpanded = !_collapsed.Contains(sub.Id) });
        }

        // Servers with an empty SubscriptionId are shown in one extra group, added only when such
        // servers exist.
        var byHand = core.Servers.Where(s => s.SubscriptionId.Length == 0).ToList();
        if(byHand.Count > 0)
        {
            var rows = core.Ordered(byHand).Where(s => Matches(s.Name))
                           .Select(s => _rows[s.Id] = ServerRow.Of(s)).ToList();
            // The count comes from the unfiltered list through CoreData.ServersOnly, while the
            // rows are filtered.
            var group = SubscriptionGroup.AddedByHand(CoreData.ServersOnly(byHand).Count(), rows);
            group.IsExpanded = !_collapsed.Contains(group.Id);
            groups.Add(group);
        }
        // Done after all groups exist, so each row id maps to the group that actually shows it.
        foreach(var group in groups)
            foreach(var row in group.Servers)
                _groupOf[row.Id] = group;

        // New lists created for these groups sync their own selection in ServerList_Loaded.
        Groups.ItemsSource = groups;
        // The empty state appears only when there is no data at all. A filter that hides
        // everything leaves it collapsed.
        EmptyState.Visibility = core.Subscriptions.Count == 0 && core.Servers.Count == 0
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    private void Group_Expanding(Expander sender, ExpanderExpandingEventArgs args)
    {
        // The Expander's Tag holds the group id.
        if(sender.Tag is string id)
            _collapsed.Remove(id);
    }

    private void Group_Collapsed(Expander sender, ExpanderCollapsedEventArgs args)
    {
        if(sender.Tag is string id)
            _collapsed.Add(id);
    }

    /// <summary>
    /// An empty filter matches all names; otherwise a case-insensitive substring check in the
    /// current culture, so "tok" matches "Tokyo 1".
    /// </summary>
    private bool Matches(string name) =>
        _filter.Length == 0 || name.Contains(_filter, StringComparison.CurrentCultureIgnoreCase);

    private void Search_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        // Trimmed, so text of only spaces clears the filter. The filter is part of the signature,
        // so any change forces a full rebuild.
        _filter = sender.Text.Trim();
        Rebuild();
    }

    private void ServerList_Loaded(object sender, RoutedEventArgs e)
    {
        var list = (ListView)sender;
        // A list can load after the last selection change, so it syncs as soon as it appears.
        _lists.Add(list);
        SyncList(list);
    }

    private void ServerList_Unloaded(object sender, RoutedEventArgs e) => _lists.Remove((ListView)sender);

    /// <summary>
    /// Every group has a list of its own. Keeping each list in step with the selected server is what
    /// keeps the selection -- and the check mark it shows -- to one place.
    /// </summary>
    private void SyncSelection()
    {
        foreach(var list in _lists)
            SyncList(list);
    }

    private void SyncList(ListView list)
    {
        _syncing = true;
        try
        {
            // If this list has no row with the selected id, the assignment is null and clears the
            // list's selection.
            list.SelectedItem = list.Items.OfType<ServerRow>().FirstOrDefault(r => r.Id == CoreData.Current.SelectedServerId);
        }
        finally
        {
            // Reset in finally so a failing assignment cannot leave user clicks ignored.
            _syncing = false;
        }
    }

    private async void ServerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var list = (ListView)sender;
        // Header rows are not selectable. Picking one puts the list back on the current server,
        // and the SelectionChanged that this raises returns at the next check because _syncing is
        // set.
        if(!_syncing && list.SelectedItem is ServerRow clicked && clicked.IsHeader)
        {
            SyncList(list);
            return;
        }
        // Selecting the server that is already current, or a change made by SyncList, switches
        // nothing.
        if(_syncing || list.SelectedItem is not ServerRow row || row.Id == CoreData.Current.SelectedServerId)
            return;
        await RunAsync(null, () => CoreData.Current.SwitchToAsync(row.Id));
    }

    private void OnPingChanged(object? sender, string id)
    {
        // Ids without a row here (filtered out or not yet built) are ignored.
        if(_rows.TryGetValue(id, out var row))
        {
            row.Refresh();
            _groupOf[id].UpdateTesting();
        }
    }

    /// <summary>Tests every server of one group.</summary>
    private async void GroupPing_Click(object sender, RoutedEventArgs e)
    {
        // The button's Tag holds the group id, looked up in the groups currently shown. Header
        // rows are left out of the test.
        var id = (string)((FrameworkElement)sender).Tag;
        if(Groups.ItemsSource is IEnumerable<SubscriptionGroup> groups &&
           groups.FirstOrDefault(g => g.Id == id) is { } group)
            await TestAsync(group.Servers.Where(r => !r.IsHeader).Select(r => r.Id).ToList());
    }

    private async void Row_PingClick(object sender, RoutedEventArgs e)
    {
        if(((ServerRowView)sender).Row is { } row)
            await TestAsync([row.Id]);
    }

    private async void PingServer_Click(object sender, RoutedEventArgs e)
    {
        // Exchange takes the row and clears the field in one step, so a second menu action finds
        // null and does nothing.
        if(Interlocked.Exchange(ref _menuRow, null) is { } row)
            await TestAsync([row.Id]);
    }

    private async void Row_ChainClick(object sender, RoutedEventArgs e)
    {
        if(((ServerRowView)sender).Row is { } row)
            await ToggleChainEntryAsync(row);
    }

    private async void ChainServer_Click(object sender, RoutedEventArgs e)
    {
        if(Interlocked.Exchange(ref _menuRow, null) is { } row)
            await ToggleChainEntryAsync(row);
    }

    /// <summary>
    /// A row that is already the chain entry is cleared by passing an empty id; any other row
    /// becomes the entry.
    /// </summary>
    private Task ToggleChainEntryAsync(ServerRow row) =>
        RunAsync(null, () => CoreData.Current.SetChainEntryAsync(row.IsChainEntry ? "" : row.Id));

    private Task TestAsync(IReadOnlyCollection<string> ids) =>
        RunAsync(null, () => CoreData.Current.TestLatencyAsync(ids));

    private async void UpdateButton_Click(object sender, RoutedEventArgs e)
    {
        // Disabled while updating so clicks cannot start overlapping updates. The non-null busy
        // text makes RunAsync show the Busy indicator.
        UpdateButton.IsEnabled = false;
        await RunAsync("", async () =>
        {
            var failed = await CoreData.Current.UpdateAllAsync();
            // Each failed subscription gets its own line, "name: reason".
            if(failed.Count > 0)
                Show(InfoBarSeverity.Warning, Texts.NotAllUpdated,
                     string.Join('\n', failed.Select(f => f.Name + ": " + FetchText.Reason(f.LastFailure, f.LastError))));
        });
        UpdateButton.IsEnabled = true;
    }

    private async void AddByUrl_Click(object sender, RoutedEventArgs e)
    {
        // Leaving the page while the request is pending drops it.
        using var lifetime = new CancellationTokenSource();
        // A named local handler so the finally block can remove exactly this subscription.
        void Cancel(object source, RoutedEventArgs args) => lifetime.Cancel();
        Unloaded += Cancel;
        try
        {
            // No initial URL, so the dialog may prefill from the clipboard.
            await ShowAddByUrlAsync(this, null, lifetime.Token);
        }
        catch(OperationCanceledException)
        {
            // The page went away first.
        }
        finally
        {
            Unloaded -= Cancel;
        }
    }

    // Imports whatever links the clipboard holds.
    private async void Paste_Click(object sender, RoutedEventArgs e) => await PasteAsync();

    /// <summary>
    /// Page-wide paste shortcut. Skipped while a dialog is open so the two cannot stack.
    /// </summary>
    private async void PasteAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        // Marked handled before the check, so the shortcut is consumed even when a dialog blocks
        // it.
        args.Handled = true;
        if(VisualTreeHelper.GetOpenPopupsForXamlRoot(XamlRoot).Any(p => p.Child is ContentDialog))
            return;

        await PasteAsync();
    }

    private async Task PasteAsync()
    {
        var text = await Importer.ReadClipboardAsync();
        await ImportAsync(text, Importer.Source.Clipboard);
    }

    // "From file" menu entry: pick a file and import the links in it.
    private async void FromFile_Click(object sender, RoutedEventArgs e)
    {
        var picker = new Windows.Storage.Pickers.FileOpenPicker();
        // In a desktop WinUI app the picker must be tied to a window handle before it can be
        // shown.
        WinRT.Interop.InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(App.MainWindow));
        // "*" lets any file type be picked.
        picker.FileTypeFilter.Add("*");
        var file = await picker.PickSingleFileAsync();
        if(file == null)
            return;

        string text;
        try
        {
            text = await Importer.ReadFileAsync(file.Path);
        }
        catch(Exception)
        {
            Show(InfoBarSeverity.Error, Texts.FileUnreadable, file.Name);
            return;
        }
        // A null result from the reader is reported as a file that is too large.
        if(text == null)
        {
            Show(InfoBarSeverity.Error, Texts.FileTooLarge, Texts.FileTooLargeHint);
            return;
        }
        await ImportAsync(text, Importer.Source.File);
    }

    private async Task ImportAsync(string text, Importer.Source source)
    {
        // The Busy indicator shows and any old notice closes while importing; the import result
        // then fills the notice bar.
        Busy.Visibility = Visibility.Visible;
        Notice.IsOpen = false;
        try
        {
            var result = await Importer.ImportAsync(text, source);
            Show(result.Severity, result.Title, result.Message);
        }
        finally
        {
            Busy.Visibility = Visibility.Collapsed;
        }
    }

    // Capture the screen and scan it for QR codes. The window is hidden first so it does not cover
    // what lies under it, then brought back.
    private async void QrFromScreen_Click(object sender, RoutedEventArgs e)
    {
        var window = App.MainWindow;
        // Hidden and then delayed by ScreenQr.HideDelay before capturing; the finally brings the
        // window back even if the capture throws.
        window.AppWindow.Hide();
        List<ScreenQr.Shot> shots;
        try
        {
            await Task.Delay(ScreenQr.HideDelay);
            shots = await Task.Run(ScreenQr.Capture);
        }
        finally
        {
            window.ShowAndActivate();
        }

        // The detection also runs off the UI thread.
        Busy.Visibility = Visibility.Visible;
        Notice.IsOpen = false;
        List<string> found;
        try
        {
            found = await Task.Run(() => ScreenQr.Decode(shots));
        }
        finally
        {
            Busy.Visibility = Visibility.Collapsed;
        }

        // Without codes the user gets an error; otherwise all found texts are joined, one per
        // line, and imported as one text.
        if(found.Count == 0)
        {
            Show(InfoBarSeverity.Error, Texts.QrNotFound, Texts.QrNotFoundHint);
            return;
        }
        await ImportAsync(string.Join('\n', found), Importer.Source.Qr);
    }

    // One menu for every server row; what it offers is worked out per row.
    private void ServerList_ContextRequested(UIElement sender, ContextRequestedEventArgs e)
    {
        var list = (ListView)sender;
        // Headers and spots without a row get no menu, and the event stays unhandled.
        if(ServerRowView.RowOf(list, e.OriginalSource) is not { } row || row.IsHeader)
            return;

        e.Handled = true;
        // The menu items act on this row.
        var flyout = (MenuFlyout)Resources["ServerMenu"];
        // Stored before the menu opens, for the menu item handlers to take.
        _menuRow = row;
        foreach(var item in flyout.Items.OfType<MenuFlyoutItem>())
        {
            // Items are told apart by Tag: "remove" deletes, "chain" gets the row's chain text,
            // and any other item checks the ping. Deletion is visible only for rows added by hand.
            var deletion = item.Tag as string == "remove";
            item.Text = item.Tag as string switch
            {
                "remove" => Texts.DeleteServer,
                "chain" => row.ChainCommand,
                _ => Texts.CheckPing
            };
            if(deletion)
                item.Visibility = row.AddedByHand ? Visibility.Visible : Visibility.Collapsed;
        }
        // With no position, as when the menu comes from the keyboard, the menu is placed at the
        // source element.
        if(e.TryGetPosition(list, out var point))
            flyout.ShowAt(list, new FlyoutShowOptions { Position = point });
        else
            flyout.ShowAt((FrameworkElement)e.OriginalSource);
    }

    private async void ServerList_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Only the Delete key on a row added by hand removes it; other keys and rows pass through.
        if(e.Key != VirtualKey.Delete ||
           ServerRowView.RowOf((ListView)sender, e.OriginalSource) is not { AddedByHand: true } row)
            return;

        e.Handled = true;
        await RemoveServerAsync(row);
    }

    private async void RemoveServer_Click(object sender, RoutedEventArgs e)
    {
        if(Interlocked.Exchange(ref _menuRow, null) is { } row)
            await RemoveServerAsync(row);
    }

    private async Task RemoveServerAsync(ServerRow row)
    {
        // Close is the default button, so pressing Enter does not delete.
        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            RequestedTheme = ActualTheme,
            Title = Texts.DeleteServerQuestion,
            Content = Emoji.Block(Texts.ServerWillGo(row.FullName)),
            PrimaryButtonText = Texts.Delete,
            CloseButtonText = Texts.Cancel,
            DefaultButton = ContentDialogButton.Close
        };
        if(await dialog.ShowAsync() != ContentDialogResult.Primary)
            return;

        await RunAsync(null, () => CoreData.Current.RemoveServersAsync(new[] { row.Id }));
    }

    private async void RemoveAllByHand_Click(object sender, RoutedEventArgs e)
    {
        // Ids are gathered before the dialog, so the count it shows matches what is removed.
        var ids = CoreData.Current.Servers.Where(s => s.SubscriptionId.Length == 0).Select(s => s.Id).ToList();
        if(ids.Count == 0)
            return;

        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            RequestedTheme = ActualTheme,
            Title = Texts.DeleteAddedByHandQuestion,
            Content = Texts.ServersWillGo(ids.Count),
            PrimaryButtonText = Texts.Delete,
            CloseButtonText = Texts.Cancel,
            DefaultButton = ContentDialogButton.Close
        };
        if(await dialog.ShowAsync() != ContentDialogResult.Primary)
            return;

        await RunAsync(null, () => CoreData.Current.RemoveServersAsync(ids));
    }

    private async void RemoveSubscription_Click(object sender, RoutedEventArgs e)
    {
        var id = (string)((FrameworkElement)sender).Tag;
        // If the subscription is gone, the dialog shows an empty name.
        var name = CoreData.Current.Subscriptions.FirstOrDefault(s => s.Id == id)?.Name ?? "";
        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            RequestedTheme = ActualTheme,
            Title = Texts.DeleteSubscriptionQuestion,
            Content = Emoji.Block(Texts.SubscriptionWillGo(name)),
            PrimaryButtonText = Texts.Delete,
            CloseButtonText = Texts.Cancel,
            DefaultButton = ContentDialogButton.Close
        };

        if(await dialog.ShowAsync() != ContentDialogResult.Primary)
            return;

        await RunAsync(null, () => CoreData.Current.RemoveSubscriptionAsync(id));
    }

    // ------------------------ add subscription by URL ------------------------

    /// <summary>
    /// Asks for a subscription URL and adds it. Without an initial URL the box is prefilled from the
    /// clipboard when that holds an http(s) link.
    /// </summary>
    /// <remarks>
    /// Waits for open popups on the same root to close first, as only one dialog may be open at a time.
    /// </remarks>
    internal async Task ShowAddByUrlAsync(FrameworkElement owner, string? initialUrl, CancellationToken stop)
    {
        // An owner not in a visual tree has no root to show a dialog on.
        if(owner.XamlRoot is not { } xamlRoot)
            return;

        var box = new TextBox { PlaceholderText = "https://…", MinWidth = 440, Text = initialUrl ?? "" };
        if(initialUrl is null)
        {
            // WaitAsync lets cancellation abandon a slow clipboard read; it throws
            // OperationCanceledException, which AddByUrl_Click catches. Only http(s) text is used
            // as a prefill.
            var text = (await Importer.ReadClipboardAsync().WaitAsync(stop)).Trim();
            if(text.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ||
               text.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                box.Text = text;
        }
        // Checked only after the clipboard read, which may have taken a while.
        if(_showingAddByUrl || stop.IsCancellationRequested)
            return;
        // Set before waiting for popups, and cleared in finally, so a failed or abandoned wait
        // does not block later dialogs.
        _showingAddByUrl = true;
        ContentDialogResult result;
        try
        {
            // Waits until other popups on this root close.
            await MainWindow.WaitForPopupsAsync(xamlRoot, stop);
            // The user moved on to another page meanwhile.
            if(!ReferenceEquals(Frame?.Content, this) || owner.XamlRoot != xamlRoot)
                return;

            var dialog = new ContentDialog
            {
                XamlRoot = xamlRoot,
                RequestedTheme = owner.ActualTheme,
                Title = Texts.SubscriptionByUrl,
                Content = box,
                PrimaryButtonText = Texts.Add,
                CloseButtonText = Texts.Cancel,
                DefaultButton = initialUrl is null ? ContentDialogButton.Primary : ContentDialogButton.None
            };
            if(initialUrl is not null)
                dialog.PrimaryButtonStyle = (Style)Application.Current.Resources["AccentButtonStyle"];
            result = await dialog.ShowAsync();
        }
        finally
        {
            _showingAddByUrl = false;
        }
        // Nothing is added after cancellation, a choice other than Add, or a blank box.
        if(stop.IsCancellationRequested || result != ContentDialogResult.Primary || box.Text.Trim().Length == 0)
            return;

        await RunAsync("", async () =>
        {
            var sub = await CoreData.Current.AddSubscriptionAsync(box.Text.Trim());
            Show(InfoBarSeverity.Success, Texts.SubscriptionAdded, sub.Name + ": " + Wording.Servers(sub.ServerCount));
        });
    }

    // ------------------------ Helper methods ------------------------

    private async Task RunAsync(string? busy, Func<Task> action)
    {
        // Only whether busy is null matters here, not its text.
        if(busy is not null)
        {
            Busy.Visibility = Visibility.Visible;
            Notice.IsOpen = false;
        }
        try
        {
            await action();
        }
        catch(Grpc.Core.RpcException rpc)
        {
            // RPC errors become an error notice described by Importer.Describe; other exceptions
            // pass to the caller.
            Show(InfoBarSeverity.Error, Importer.Describe(rpc), "");
        }
        finally
        {
            // Hidden in every case, also when busy was null and it was never shown here.
            Busy.Visibility = Visibility.Collapsed;
        }
    }

    private void Show(InfoBarSeverity severity, string title, string message)
    {
        // Severity is set, then the text through the Emoji helper, then the bar opens.
        Notice.Severity = severity;
        Emoji.SetInfoBarText(Notice, title, message);
        Notice.IsOpen = true;
    }
}
