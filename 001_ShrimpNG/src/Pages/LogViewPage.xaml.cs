using Grpc.Core;
using ShrimpNG.Controls;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using ShrimpNG.Core.V1;
using Microsoft.Windows.AppLifecycle;
using ShrimpNG.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace ShrimpNG.Pages;

public sealed partial class LogViewPage : Page
{
    private LogTarget _target = new(null!);                 // what this page was opened on
    private List<LogLine> _all = [];                        // read so far, the reading offset is _offset
    private readonly DispatcherQueueTimer _readTimer;       // feeds the read while ON
    private ObservableCollection<LogLine> _shown = [];      // what the list binds to, _all filtered
    private readonly DispatcherQueueTimer _copiedTimer;     // reverts the copy button
    private string _query = "";                             // the needle, empty means all
    private long _offset;                                   // first byte not read yet
    private long _size;                                     // file size at the last read
    private bool _reading;                                  // one read at a time
    private bool _loaded;                                   // first read already done
    private bool _active = true;                            // a session is on; the service log has no end
    private string _servicePath = "";                       // the service log path
    private double _timeWidth;                              // width of the time column
    private ScrollViewer? _scroller;                        // the list's scroller, found once
    private bool _follow = true;                            // at the end, so a new line keeps it there
    private bool _scrolling;                                // set by the code, the handler skips it

    public LogViewPage()
    {
        InitializeComponent();

        _readTimer = DispatcherQueue.CreateTimer();
        _readTimer.Interval = TimeSpan.FromSeconds(1);
        _readTimer.Tick += (_, _) => _ = ReadAsync();

        _copiedTimer = DispatcherQueue.CreateTimer();
        _copiedTimer.Interval = TimeSpan.FromSeconds(2);
        _copiedTimer.IsRepeating = false;
        _copiedTimer.Tick += (_, _) => CopyText.Text = Texts.Copy;

        LogList.ItemsSource = _shown;
        LogList.LayoutUpdated += (_, _) => KeepAtEnd();
        Loaded += (_, _) => _ = StartAsync();
        Unloaded += (_, _) => { _readTimer.Stop(); _copiedTimer.Stop(); };
    }

    private bool IsService => _target.Session is null;

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // A null session marks the service log, so a missing parameter falls back to the service
        // log.
        _target = e.Parameter as LogTarget ?? new LogTarget(null!);
        var name = IsService ? Texts.WholeServiceLog : LogsPage.SessionName(_target.Session!);
        Crumbs.Fill(Title, name,
            (Texts.Settings, () => App.MainWindow?.Navigate("settings")),
            (Texts.Log, () => Frame.Navigate(typeof(LogsPage))));
        ClearButton.Visibility = IsService ? Visibility.Visible : Visibility.Collapsed;
        RenderSubtitle();
    }

    private async Task StartAsync()
    {
        // a service log has no session, its path and size are asked once
        if (IsService && ConnectionState.Current.CoreAvailable)
        {
            try
            {
                var settings = await CoreClient.Api.GetLogSettingsAsync(new GetLogSettingsRequest());
                _servicePath = settings.ServiceLogPath;
                // Set before the first read so the subtitle shows a size even if the read fails;
                // each read then replaces it with the size the core reports.
                _size = settings.ServiceLogSize;
            }
            catch (RpcException) { }
        }
        await ReadAsync();
        _readTimer.Start();
    }

    // draining from the offset until a call brings no line or reaches the end
    private async Task ReadAsync()
    {
        // The timer fires every second while a read can take longer; this guard keeps two drains
        // from moving _offset at once and appending the same lines twice.
        if (_reading || !ConnectionState.Current.CoreAvailable) return;
        _reading = true;
        var wasActive = _active;
        // A restart rebinds the whole list, so only the first read, a restart reported by the
        // core, or a read after Clear replaces what is shown; every other read appends.
        var restart = !_loaded;                             // the first read, later ones are the same run
        var added = new List<LogLine>();
        try
        {
            var withDate = IsService;                       // a service run spans days, a subscription one run
            ReadLogRequest request;
            ReadLogResponse response;
            do
            {
                request = new ReadLogRequest { Offset = _offset };
                if (IsService) request.Service = true;
                else request.SessionId = _target.Session!.Id;
                response = await CoreClient.Api.ReadLogAsync(request);
                // Lines gathered before the restart in this same drain belong to the old content,
                // so they are dropped and the list is rebuilt from what follows.
                if (response.Restarted)                     // the log was emptied, read again from the start
                {
                    restart = true;
                    added.Clear();
                }
                foreach (var line in response.Lines) added.Add(LogLine.Parse(line, withDate));
                _offset = response.Next;
                _size = response.Size;
                _active = IsService || response.Active;     // a service log has no end, a session one ends
            } while (response.Lines.Count != 0 && response.Next < response.Size);
        }
        catch (RpcException)                                // the session was deleted or the core is gone
        {
            // The calls before the failure moved _offset past their lines, so those are shown.
            if (added.Count == 0) { _reading = false; return; }
        }
        _reading = false;
        _loaded = true;
        Show(added, restart);
        // Only the transition from running to ended stops the timer, so a session already ended
        // when the page opened still gets its first read but never polls again.
        if (!IsService && wasActive && !_active)
        {
            _readTimer.Stop();                              // no more writer, nothing to read
            await RefreshSessionAsync();                    // the counters were final at done, the session row has them
        }
        RenderSubtitle();
    }

    // the stopped session from the list, its counters and the time it ended
    private async Task RefreshSessionAsync()
    {
        try
        {
            var all = await CoreClient.Api.ListLogSessionsAsync(new ListLogSessionsRequest());
            var session = all.Sessions.FirstOrDefault(s => s.Id == _target.Session!.Id);
            if (session is not null) _target = new LogTarget(session);
        }
        catch (RpcException) { }
    }

    // a restart rebinds the collection and scrolls to the end, later lines are added in place to keep the position
    private void Show(List<LogLine> added, bool restart)
    {
        if (restart)
        {
            _all = added;
            _shown = new ObservableCollection<LogLine>(_all.Where(Matches));
            LogList.ItemsSource = _shown;
            ScrollToEnd();
            return;
        }
        if (added.Count == 0) return;
        _all.AddRange(added);
        foreach (var line in added.Where(Matches)) _shown.Add(line);
    }

    /// <summary>
    /// Empty query matches every line; the same ordinal ignore-case compare is used for the
    /// highlight ranges, so every shown line has at least one highlight.
    /// </summary>
    private bool Matches(LogLine line) => _query.Length == 0 || line.Text.Contains(_query, StringComparison.OrdinalIgnoreCase);

    // the sessions cell: when it ran, which subscription it belongs to, its address, and the counters or the size
    private void RenderSubtitle()
    {
        if (IsService)
        {
            Subtitle.Text = _servicePath.Length > 0
                ? $"{_servicePath} · {Wording.FileSize(_size)}"
                : Wording.FileSize(_size);
            return;
        }
        var session = _target.Session!;
        var parts = new List<string>
        {
            session.Active && _active
                ? $"{Wording.When(session.StartedAtMs)} — {Texts.SessionNow}"
                : $"{Wording.When(session.StartedAtMs)} · {Wording.Duration(session.EndedAtMs - session.StartedAtMs)}",
            LogsPage.SubscriptionName(session),
        };
        if (session.Address.Length > 0) parts.Add(session.Address);
        parts.Add(LogsPage.Details(session, _loaded ? _all.Count : session.Records));
        Subtitle.Text = string.Join(" · ", parts);
    }

    // the list's own scroller, found in the visual tree once
    private ScrollViewer? Scroller
    {
        get
        {
            if (_scroller is null && FindScroller(LogList) is { } found)
            {
                _scroller = found;
                found.ViewChanged += (_, e) =>
                {
                    if (e.IsIntermediate) return;
                    // ChangeView from KeepAtEnd raises this event too; without the flag a
                    // programmatic jump that lands short of the bottom would turn following off.
                    if (_scrolling) { _scrolling = false; return; }  // the code has moved it, not a scroll by the user
                    // Within 4 pixels of the bottom counts as at the end, so rounding in
                    // ScrollableHeight does not stop the view from following.
                    _follow = found.VerticalOffset >= found.ScrollableHeight - 4;
                };
            }
            return _scroller;
        }
    }

    private static ScrollViewer? FindScroller(DependencyObject root)
    {
        for (var i = 0; i < Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(root); i++)
        {
            var child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(root, i);
            if (child is ScrollViewer scroller) return scroller;
            if (FindScroller(child) is { } found) return found;
        }
        return null;
    }

    // when following, after the layout changes (a line added or moved), down to the end
    private void KeepAtEnd()
    {
        if (!_follow) return;
        var scroll = Scroller;
        // The 1 pixel tolerance avoids calling ChangeView on every layout pass when the view is
        // already at the end, which would raise ViewChanged again and loop.
        if (scroll is not null && scroll.VerticalOffset < scroll.ScrollableHeight - 1)
        {
            _scrolling = true;
            scroll.ChangeView(null, scroll.ScrollableHeight, null, true);
        }
    }

    private void ScrollToEnd()
    {
        _follow = true;
        // ScrollIntoView on an empty list would index past the end; with nothing shown only
        // following is turned back on so the next lines keep the end.
        if (_shown.Count > 0) LogList.ScrollIntoView(_shown[^1]);
    }

    private void SearchBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        var query = sender.Text.Trim();
        // Trimmed text is compared, so typing spaces around the same query does not rebuild and
        // rescroll the list.
        if (query == _query) return;
        _query = query;
        // A new collection is bound instead of filtering in place, so the list is rebuilt once
        // rather than raising one change per removed line.
        _shown = new ObservableCollection<LogLine>(_all.Where(Matches));
        LogList.ItemsSource = _shown;
        ScrollToEnd();
    }

    // the timestamp column, one width for the page so the rows line up, built once with the template's own text style
    private void LogList_ContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
    {
        if (args.InRecycleQueue || args.Item is not LogLine line
            || args.ItemContainer.ContentTemplateRoot is not Grid grid || grid.Children.Count != 3) return;
        var time = (TextBlock)grid.Children[0];
        var kind = (TextBlock)grid.Children[1];
        var text = (TextBlock)grid.Children[2];
        // Measured once per page from a sample of the widest timestamp form; the service form
        // carries a date part, a session form only the time of day.
        if (_timeWidth == 0)
        {
            var measure = new TextBlock { Style = time.Style, Text = IsService ? "00.00 00:00:00.000" : "00:00:00.000" };
            measure.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
            _timeWidth = Math.Ceiling(measure.DesiredSize.Width);
        }
        // Set on every container because containers are recycled and the template column is Auto,
        // which would size to each row's own text.
        grid.ColumnDefinitions[0].Width = new GridLength(_timeWidth);
        time.Text = line.Time;
        kind.Text = line.Kind;
        text.Text = line.Text;
        // the kind and the line take the log's own styles, the code only tints the kind of a problem
        (kind.Style, text.Style) = line.Kind switch
        {
            "·" => (StyleOf("LogKindStyle"), StyleOf("LogServiceStyle")),
            "E" => (StyleOf("LogErrorKindStyle"), StyleOf("LogErrorStyle")),
            "W" => (StyleOf("LogWarningKindStyle"), StyleOf("LogTextStyle")),
            _ => (StyleOf("LogKindStyle"), StyleOf("LogTextStyle")),
        };
        // A recycled container keeps the highlighter of the line it showed before, so it is
        // cleared even when there is no query.
        text.TextHighlighters.Clear();
        if (_query.Length > 0)
        {
            var highlighter = new TextHighlighter { Background = MatchBackground, Foreground = MatchForeground };
            // The search restarts after the end of each match, so overlapping hits are not marked;
            // for "aa" in "aaaa" the ranges are 0 and 2.
            for (var index = line.Text.IndexOf(_query, StringComparison.OrdinalIgnoreCase); index >= 0;
                 index = line.Text.IndexOf(_query, index + _query.Length, StringComparison.OrdinalIgnoreCase))
                highlighter.Ranges.Add(new TextRange(index, _query.Length));
            text.TextHighlighters.Add(highlighter);
        }
        // a screen reader reads the line as it is, not the three pieces
        AutomationProperties.SetName(args.ItemContainer, line.Raw);
        // Marking it handled tells the list that this handler has filled the container.
        args.Handled = true;
    }

    // the log's own style, from the page's resources
    private Style StyleOf(string key) => (Style)Resources[key];

    private void Copy_Click(object sender, RoutedEventArgs e)
    {
        var package = new DataPackage();
        package.SetText(string.Join("\r\n", _shown.Select(l => l.Raw)));   // what is filtered, with its text
        Clipboard.SetContent(package);
        CopyText.Text = Texts.Copied;
        // Stopping first restarts the two second delay, so repeated clicks keep the copied text
        // until two seconds after the last one.
        _copiedTimer.Stop();
        _copiedTimer.Start();
    }

    // the whole log read so far, written as its raw lines to a file the user picks
    private async void Save_Click(object sender, RoutedEventArgs e)
    {
        var picker = new FileSavePicker { SuggestedStartLocation = PickerLocationId.DocumentsLibrary };
        picker.SuggestedFileName = IsService
            ? $"shrimpng-service-{DateTime.Now:yyyy-MM-dd}"
            : $"shrimpng-{DateTimeOffset.FromUnixTimeMilliseconds(_target.Session!.StartedAtMs).ToLocalTime():yyyy-MM-dd-HHmm}";
        picker.FileTypeChoices.Add(Texts.Log, [".log"]);
        InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(App.MainWindow!));
        var file = await picker.PickSaveFileAsync();
        if (file is null) return;
        // UTF-8 without a byte order mark.
        try { await File.WriteAllLinesAsync(file.Path, _all.Select(l => l.Raw), new UTF8Encoding(false)); }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            // a locked or read-only file: said in a dialog, the log stays as it is
            await new ContentDialog
            {
                XamlRoot = XamlRoot,
                RequestedTheme = ActualTheme,
                Title = Texts.SaveFailed,
                Content = error.Message,
                CloseButtonText = Texts.AppUpdateOk,
            }.ShowAsync();
        }
    }

    private async void Clear_Click(object sender, RoutedEventArgs e)
    {
        try { await CoreClient.Api.ClearLogAsync(new ClearLogRequest { Service = true }); }
        catch (RpcException) { return; }  // the core is gone, the next read finds it out
        // The offset and the loaded flag are both reset so the next read starts at byte zero and
        // replaces the list instead of appending to the old lines.
        _offset = 0;
        _loaded = false;
        await ReadAsync();                 // from the start again, as a first read
    }

    // dark text on a yellow highlighter
    private static readonly SolidColorBrush MatchBackground = new(Windows.UI.Color.FromArgb(255, 255, 213, 79));
    private static readonly SolidColorBrush MatchForeground = new(Windows.UI.Color.FromArgb(255, 26, 26, 26));
}
