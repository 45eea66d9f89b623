/*
 * Hosts the app's main window. It sizes and centres the window for the monitor's DPI and work
 * area, then maps navigation menu tags to page types shown in a content frame. `Navigate` selects
 * a menu item, and the selection or invoke handlers call `Open`, which navigates only when the
 * page type differs. Update dialogs are tracked in `_updateDialog` so only one is shown, and only
 * while the window is in the foreground and no other ContentDialog is open. A language change
 * rebuilds the current page with its last parameter, then restores its scroll offset and focused
 * control.
 */
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using ShrimpNG.Pages;
using ShrimpNG.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace ShrimpNG;

public sealed partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        ExtendsContentIntoTitleBar = true;
        SetTitleBar(AppTitleBar);
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "ShrimpNG.ico"));
        AppWindow.TitleBar.PreferredTheme = TitleBarTheme.UseDefaultAppMode;
        // 96 DPI is 100% scaling, so 144 DPI gives 1.5 and the 1000x720 base becomes 1500x1080,
        // clamped below to the work area.
        double scale = GetDpiForWindow(Win32Interop.GetWindowFromWindowId(AppWindow.Id)) / 96.0;
        var workArea = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Primary).WorkArea;
        var size = new Windows.Graphics.SizeInt32(
            Math.Min((int)(1000 * scale), workArea.Width),
            Math.Min((int)(720 * scale), workArea.Height));
        // Centres within the work area, e.g. a 1500-wide window in a 1920-wide area at X=0 gets
        // left edge 210.
        AppWindow.MoveAndResize(new Windows.Graphics.RectInt32(
            workArea.X + (workArea.Width - size.Width) / 2,
            workArea.Y + (workArea.Height - size.Height) / 2,
            size.Width, size.Height));
        if (AppWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.PreferredMinimumWidth = (int)(760 * scale);
            presenter.PreferredMinimumHeight = (int)(560 * scale);
        }
        ApplyTheme();
        ConnectionState.Current.PropertyChanged += (_, _) => UpdateStatus();
        UpdateStatus();
        Texts.LanguageChanged += (_, _) => DispatcherQueue.TryEnqueue(ShowLanguage);
        // Remembers the last navigation parameter so `ShowLanguage` can rebuild the page with it.
        ContentFrame.Navigated += (_, e) => _parameter = e.Parameter;
        // Selecting the first item raises `Nav_SelectionChanged`, which opens that item's page.
        Nav.SelectedItem = Nav.MenuItems[0];
    }

    /// <summary>
    /// Keys must match the `NavigationViewItem` `Tag` values; `Open` ignores tags missing here.
    /// </summary>
    private static readonly Dictionary<string, Type> PageTypes = new()
    {
        ["home"] = typeof(HomePage),
        ["subscriptions"] = typeof(SubscriptionsPage), ["rules"] = typeof(RulesPage),
        ["settings"] = typeof(SettingsPage),
    };

    public void Navigate(string tag)
    {
        NavigationViewItem? item = Nav.MenuItems.Concat(Nav.FooterMenuItems)
            .OfType<NavigationViewItem>()
            .FirstOrDefault(i => i.Tag as string == tag);
        if (item == null) return;
        // Re-selecting the current item raises no selection change, so the page is opened
        // directly, e.g. to leave UpdatesPage while the settings item stays selected.
        if (Nav.SelectedItem == item)
            Open(tag, new SuppressNavigationTransitionInfo());
        Nav.SelectedItem = item;
    }

    private void Open(string tag, NavigationTransitionInfo transition)
    {
        // Skipping navigation when the page type is already shown keeps the current page instance
        // and its state.
        if (PageTypes.TryGetValue(tag, out Type? page) && ContentFrame.CurrentSourcePageType != page)
            ContentFrame.Navigate(page, null, transition);
    }

    /// <summary>
    /// UpdatesPage has no menu item, so settings is selected first to highlight it, then
    /// UpdatesPage is pushed without a transition.
    /// </summary>
    internal void OpenUpdatesPage()
    {
        if (ContentFrame.CurrentSourcePageType == typeof(UpdatesPage))
            return;
        Navigate("settings");
        ContentFrame.Navigate(typeof(UpdatesPage), null, new SuppressNavigationTransitionInfo());
    }

    internal nint UpdateDialogOwner =>
        Win32Interop.GetWindowFromWindowId(AppWindow.Id);

    [DllImport("user32.dll")]
    private static extern uint GetDpiForWindow(nint hwnd);
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(nint hwnd);
    [DllImport("user32.dll")]
    private static extern nint GetForegroundWindow();

    /// <summary>
    /// Presents only when no update dialog is tracked, the root has a XamlRoot, this window is
    /// foreground, and no ContentDialog popup is already open.
    /// </summary>
    internal bool CanPresentUpdateDialog =>
        _updateDialog == null &&
        Root.XamlRoot is { } root &&
        GetForegroundWindow() == UpdateDialogOwner &&
        !VisualTreeHelper.GetOpenPopupsForXamlRoot(root).Any(popup => popup.Child is ContentDialog);

    internal async Task<ContentDialogResult?> ShowUpdateDialogAsync(
        ContentDialog dialog, CancellationToken token = default)
    {
        // Returns null for a cancelled token, an unpresentable window, or a failing `ShowAsync`;
        // callers see null rather than an exception.
        if (token.IsCancellationRequested || !CanPresentUpdateDialog)
            return null;

        dialog.XamlRoot = Root.XamlRoot;
        dialog.RequestedTheme = Root.ActualTheme;
        _updateDialog = dialog;
        using CancellationTokenRegistration registration = token.Register(
            () => DispatcherQueue.TryEnqueue(() =>
            {
                // The token callback can run off the UI thread, hence the enqueue, and the
                // identity check keeps a late cancellation from hiding a newer dialog.
                if (_updateDialog == dialog)
                    dialog.Hide();
            }));
        try
        {
            return await dialog.ShowAsync();
        }
        catch (Exception ex) when (ex is COMException or InvalidOperationException)
        {
            return null;
        }
        finally
        {
            // Clearing in `finally` lets `CanPresentUpdateDialog` allow the next dialog however
            // this one ended.
            _updateDialog = null;
        }
    }

    public void ShowAndActivate()
    {
        AppWindow.Show();
        // A minimized window is restored before activation so it actually appears.
        if (AppWindow.Presenter is OverlappedPresenter { State: OverlappedPresenterState.Minimized } presenter)
            presenter.Restore();
        Activate();
        SetForegroundWindow(Win32Interop.GetWindowFromWindowId(AppWindow.Id));
    }

    internal async Task ShowSubscriptionConfirmationAsync(string url, CancellationToken stop)
    {
        ShowAndActivate();
        // Before Root loads it has no XamlRoot; waiting ends early with an exception if `stop` is
        // cancelled.
        if (!Root.IsLoaded)
        {
            var loaded = new TaskCompletionSource(
                TaskCreationOptions.RunContinuationsAsynchronously);
            void Loaded(object sender, RoutedEventArgs args) => loaded.TrySetResult();
            Root.Loaded += Loaded;
            try { await loaded.Task.WaitAsync(stop); }
            finally { Root.Loaded -= Loaded; }
        }
        if (Root.XamlRoot is not { } root) return;
        // Waiting until open popups close keeps the add dialog from colliding with another dialog.
        await WaitForPopupsAsync(root, stop);
        Navigate("subscriptions");
        // Called explicitly so the frame holds SubscriptionsPage before the type check below; it
        // does nothing if that page is already shown.
        Open("subscriptions", new SuppressNavigationTransitionInfo());
        if (ContentFrame.Content is SubscriptionsPage page)
            await page.ShowAddByUrlAsync(Root, url, stop);
    }

    internal static async Task WaitForPopupsAsync(XamlRoot root, CancellationToken stop)
    {
        // Re-checks after each close, since another popup may still be open or open meanwhile.
        while (!stop.IsCancellationRequested)
        {
            Popup? popup = VisualTreeHelper.GetOpenPopupsForXamlRoot(root)
                .FirstOrDefault(p => p.IsOpen);
            if (popup == null) break;
            var closed = new TaskCompletionSource(
                TaskCreationOptions.RunContinuationsAsynchronously);
            void Closed(object? sender, object args) => closed.TrySetResult();
            popup.Closed += Closed;
            try { await closed.Task.WaitAsync(stop); }
            finally { popup.Closed -= Closed; }
        }
        // Cancellation always surfaces as OperationCanceledException, even when the loop ended
        // without awaiting.
        stop.ThrowIfCancellationRequested();
    }

    public void ApplyTheme()
    {
        // Any value other than "light" or "dark" follows the system theme.
        SetTheme(AppSettings.Current.Theme switch
        {
            "light" => ElementTheme.Light,
            "dark" => ElementTheme.Dark,
            _ => ElementTheme.Default,
        });
    }

    private void SetTheme(ElementTheme theme)
    {
        Root.RequestedTheme = theme;
        // Keeps the caption buttons' colours matched to the content theme.
        AppWindow.TitleBar.PreferredTheme = theme switch
        {
            ElementTheme.Light => TitleBarTheme.Light,
            ElementTheme.Dark => TitleBarTheme.Dark,
            _ => TitleBarTheme.UseDefaultAppMode,
        };
    }

    private void Nav_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        if (args.SelectedItem is NavigationViewItem { Tag: string tag })
            Open(tag, args.RecommendedNavigationTransitionInfo);
    }

    private void Nav_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        // Invoking the already-selected item raises no SelectionChanged, so it is reopened here,
        // e.g. returning from UpdatesPage to settings.
        if (args.InvokedItemContainer is NavigationViewItem
            {
                Tag: string tag
            } &&
            Nav.SelectedItem == args.InvokedItemContainer)
            Open(tag, args.RecommendedNavigationTransitionInfo);
    }

    private object? _parameter;
    private ContentDialog? _updateDialog;

    private void ShowLanguage()
    {
        // Refreshes x:Bind text on the window itself; pages are rebuilt below because their text
        // is fixed at creation.
        Bindings.Update();
        UpdateStatus();
        if (ContentFrame.Content is not Page current) return;
        // Scroll offset and focus are captured before navigation replaces the page.
        double offset = (current.Content as ScrollViewer)?.VerticalOffset ?? 0;
        Control? focus = FocusManager.GetFocusedElement(current.XamlRoot) as Control;
        FocusState focusState = focus != null && focus.FocusState == FocusState.Keyboard
            ? FocusState.Keyboard : FocusState.Programmatic;
        // A focused ComboBoxItem belongs to an open drop-down, so focus is restored to its owning
        // ComboBox instead.
        if (focus is ComboBoxItem combo) focus = ItemsControl.ItemsControlFromItemContainer(combo);
        string? focused = (focus as FrameworkElement)?.Name;
        // Navigating to the same type with the saved parameter creates a fresh page showing the
        // new language.
        ContentFrame.Navigate(current.GetType(), _parameter,
            new SuppressNavigationTransitionInfo());
        if (ContentFrame.Content is not Page fresh) return;
        void Restore(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the restore run only on the first Loaded.
            fresh.Loaded -= Restore;
            (fresh.Content as ScrollViewer)?.ChangeView(null, offset, null, disableAnimation: true);
            if (string.IsNullOrEmpty(focused)) return;
            // Focus is queued at low priority so it runs after the rebuilt page's layout; the
            // element is found again by Name.
            DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
                (fresh.FindName(focused) as Control)?.Focus(focusState));
        }
        fresh.Loaded += Restore;
    }

    private void UpdateStatus()
    {
        // A missing core outranks connection state, so "no core" shows even if `Shown` says
        // connected.
        ConnectionState state = ConnectionState.Current;
        (string text, string dotStyle) = !state.CoreAvailable
            ? (Texts.NoCore, "StatusDotOffStyle")
            : state.Shown == ConnectionStatus.Connected
            ? (Texts.Connected, "StatusDotOnStyle")
            : (Texts.NotConnected, "StatusDotOffStyle");
        StatusText.Text = text;
        StatusDot.Style = (Style)Application.Current.Resources[dotStyle];
    }
}
