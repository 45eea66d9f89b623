using System.ComponentModel;
using System.Drawing;
using H.NotifyIcon.Core;
using Microsoft.UI.Dispatching;

namespace ShrimpNG.Services;

/// <summary>
/// The shrimp in the notification area: its tooltip and icon tell the connection's state, a click
/// opens the window, and its menu opens the app, the server choice, or exits. It follows the
/// connection and the language by itself.
/// </summary>
public sealed class TrayIcon : IDisposable
{
    // What the notification area shows of a tooltip at the most.
    private const int MaxToolTip = 127;

    private readonly TrayIconWithContextMenu _icon = new("ShrimpNG");
    private readonly PopupMenuItem _open, _chooseServer, _exit;
    private readonly Dictionary<string, Icon> _icons = [];

    /// <summary>Raised when the update notification is clicked.</summary>
    public event Action? UpdateNotificationClicked;

    public TrayIcon(Action show, Action chooseServer, Action exit)
    {
        // The icon raises its clicks on a thread of its own; the actions touch the window, so they run on this one.
        var ui = DispatcherQueue.GetForCurrentThread();
        _open = new PopupMenuItem(Texts.OpenApp, (_, _) => ui.TryEnqueue(show.Invoke));
        _chooseServer = new PopupMenuItem(Texts.ChooseServer, (_, _) => ui.TryEnqueue(chooseServer.Invoke));
        _exit = new PopupMenuItem(Texts.Exit, (_, _) => ui.TryEnqueue(exit.Invoke));
        _icon.ContextMenu = new PopupMenu { Items = { _open, _chooseServer, new PopupMenuSeparator(), _exit } };
        _icon.MessageWindow.MouseEventReceived += (_, e) =>
        {
            if (e.MouseEvent == MouseEvent.IconLeftMouseUp) ui.TryEnqueue(show.Invoke);
            else if (e.MouseEvent == MouseEvent.BalloonToolTipClicked) UpdateNotificationClicked?.Invoke();
        };
        Update();
        _icon.Create();
        ConnectionState.Current.PropertyChanged += OnStateChanged;
        Texts.LanguageChanged += OnLanguageChanged;
    }

    /// <summary>Shows the state as it is now: the tooltip, the icon (one colour when the user asks for it) and the menu's words.</summary>
    public void Update()
    {
        var state = ConnectionState.Current;
        var connected = state.CoreAvailable && state.Shown == ConnectionStatus.Connected;
        var server = connected ? state.ServerName : CoreData.Current.SelectedServer?.Name ?? "";
        var tip = !state.CoreAvailable ? Texts.TrayNoService
            : connected ? Texts.TrayConnected(state.Mode)
            : Texts.TrayNotConnected;
        if (state.CoreAvailable && server.Trim().Length > 0) tip += "\n" + Texts.TrayServer(server.Trim());
        _icon.UpdateToolTip(tip.Length > MaxToolTip ? tip[..MaxToolTip] : tip);
        _icon.UpdateIcon(IconOf(AppSettings.Current.TrayMonochrome ? "TrayMonochrome"
            : !state.CoreAvailable ? "TrayNoService"
            : connected ? "TrayConnected"
            : "TrayNotConnected").Handle);
        _open.Text = Texts.OpenApp;
        _chooseServer.Text = Texts.ChooseServer;
        _exit.Text = Texts.Exit;
    }

    /// <summary>A notification from the shrimp; a click on it raises UpdateNotificationClicked.</summary>
    public void NotifyUpdate(string title, string text) => _icon.ShowNotification(title, text);

    private void OnStateChanged(object? sender, PropertyChangedEventArgs e) => Update();

    private void OnLanguageChanged(object? sender, EventArgs e) => Update();

    private Icon IconOf(string name)
    {
        if (!_icons.TryGetValue(name, out var icon))
            _icons[name] = icon = new Icon(Path.Combine(AppContext.BaseDirectory, "Assets", name + ".ico"));
        return icon;
    }

    public void Dispose()
    {
        ConnectionState.Current.PropertyChanged -= OnStateChanged;
        Texts.LanguageChanged -= OnLanguageChanged;
        _icon.Dispose();
        foreach (var icon in _icons.Values) icon.Dispose();
    }
}
