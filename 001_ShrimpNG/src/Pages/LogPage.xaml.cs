using System.ComponentModel;
using Grpc.Core;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ShrimpNG.Controls;
using ShrimpNG.Core.V1;
using ShrimpNG.Services;

namespace ShrimpNG.Pages;

/// <summary>
/// Record equality compares Session, so equal sessions give equal targets.
/// </summary>
public sealed record LogTarget(LogSession Session);

/// <summary>
/// The log: its level, the whole service log, and one row per connection that opens its own log.
/// </summary>
public sealed partial class LogsPage : Page
{
    // The core's names of the levels, in the order of Texts.LogLevels.
    private static readonly string[] Levels = ["off", "error", "warning", "info", "debug"];

    private bool _rendering;

    public LogsPage()
    {
        InitializeComponent();
        Crumbs.Fill(CrumbBar, Texts.Log, (Texts.Settings, () => App.MainWindow?.Navigate("settings")));
        foreach (var level in Texts.LogLevels) LevelBox.Items.Add(level);
        // A connection that starts or ends changes the rows, so the page follows the state while shown.
        Loaded += (_, _) =>
        {
            ConnectionState.Current.PropertyChanged += OnStateChanged;
            _ = LoadAsync();
        };
        Unloaded += (_, _) => ConnectionState.Current.PropertyChanged -= OnStateChanged;
    }

    /// <summary>The session's server, or a stand-in name when it had none.</summary>
    internal static string SessionName(LogSession session) =>
        session.ServerName.Trim() is { Length: > 0 } name ? name : Texts.SessionUntitled;

    /// <summary>The subscription the session's server came from; a hand-added server has none.</summary>
    internal static string SubscriptionName(LogSession session) =>
        session.SubscriptionId.Length == 0 ? Texts.AddedByHand
        : session.SubscriptionName.Trim() is { Length: > 0 } name ? name : Texts.SessionUntitled;

    /// <summary>The session's mode and how many records its log holds.</summary>
    internal static string Details(LogSession session, long records) =>
        $"{Texts.ModeName(session.Mode)} · {Wording.Records(records)}";

    private void OnStateChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(ConnectionState.Status) or nameof(ConnectionState.CoreAvailable)) _ = LoadAsync();
    }

    private async Task LoadAsync()
    {
        LogSettings settings;
        List<LogSession> sessions;
        try
        {
            settings = await CoreClient.Api.GetLogSettingsAsync(new GetLogSettingsRequest());
            sessions = [.. (await CoreClient.Api.ListLogSessionsAsync(new ListLogSessionsRequest())).Sessions];
        }
        catch (RpcException)
        {
            LevelBox.IsEnabled = false;
            SessionsNote.Text = Texts.NoCoreShrimp;
            SessionsNote.Visibility = Visibility.Visible;
            return;
        }
        Render(settings, sessions);
    }

    private void Render(LogSettings settings, List<LogSession> sessions)
    {
        _rendering = true;
        try
        {
            LevelBox.SelectedIndex = Array.IndexOf(Levels, settings.Level);
            LevelBox.IsEnabled = true;
        }
        finally
        {
            _rendering = false;
        }
        var ended = sessions.Where(s => !s.Active).ToList();
        SessionsCountText.Text = sessions.Count.ToString();
        AverageLengthText.Text = ended.Count == 0 ? "—" : Wording.Duration((long)ended.Average(s => s.EndedAtMs - s.StartedAtMs));
        SessionsNote.Text = settings.Level == "off" ? Texts.SessionsOff : sessions.Count == 0 ? Texts.SessionsEmpty : "";
        SessionsNote.Visibility = SessionsNote.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        SessionList.Children.Clear();
        foreach (var session in sessions) SessionList.Children.Add(Row(session));
        ClearHistoryButton.IsEnabled = ended.Count > 0;
    }

    // When it ran (or that it is recording now), where it came from and what it holds.
    private Button Row(LogSession session)
    {
        var when = session.Active
            ? $"{Wording.When(session.StartedAtMs)} · {Texts.Recording}"
            : $"{Wording.When(session.StartedAtMs)} · {Wording.Duration(session.EndedAtMs - session.StartedAtMs)}";
        var text = new StackPanel();
        var name = new RichTextBlock();
        Emoji.SetText(name, SessionName(session));
        text.Children.Add(name);
        text.Children.Add(new TextBlock
        {
            Text = $"{when} · {SubscriptionName(session)} · {Details(session, session.Records)}",
            Style = (Style)Resources["HintStyle"],
        });
        var row = new Button { Style = (Style)Resources["RowStyle"], Content = text };
        row.Click += (_, _) => Frame.Navigate(typeof(LogViewPage), new LogTarget(session));
        return row;
    }

    private async void LevelBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_rendering || LevelBox.SelectedIndex < 0) return;
        try { await CoreClient.Api.SetLogLevelAsync(new SetLogLevelRequest { Level = Levels[LevelBox.SelectedIndex] }); }
        catch (RpcException) { }
        // Either way the page shows the level the core now has.
        await LoadAsync();
    }

    private void ServiceLog_Click(object sender, RoutedEventArgs e) => Frame.Navigate(typeof(LogViewPage));

    private async void ClearHistory_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = XamlRoot,
            RequestedTheme = ActualTheme,
            Title = Texts.ClearHistory,
            Content = new TextBlock { Text = Texts.ClearHistoryConfirm, TextWrapping = TextWrapping.Wrap },
            PrimaryButtonText = Texts.LogClear,
            CloseButtonText = Texts.Cancel,
            DefaultButton = ContentDialogButton.Close,
        };
        if (await dialog.ShowAsync() != ContentDialogResult.Primary) return;
        try { await CoreClient.Api.ClearLogAsync(new ClearLogRequest { Sessions = true }); }
        catch (RpcException) { }
        await LoadAsync();
    }
}
