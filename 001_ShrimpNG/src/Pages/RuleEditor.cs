/*
 * Edits one routing rule in a content dialog. The constructor builds the form and splits the
 * rule's entries into site chips and program chips. EditAsync shows the dialog in a loop:
 * StepAside records a Next value and hides the dialog, so the program picker or a delete can run,
 * and then the same editor, with its fields intact, is shown again. Save goes through
 * Dialog_PrimaryButtonClick, which folds in any typed text, builds a RoutingRule, puts it into a
 * clone of the current routing and sends that to the core; if the core refuses, the dialog stays
 * open with a message. RenderChips and UpdateSave keep the chip rows and the Save button in step
 * with the lists and boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using ShrimpNG.Controls;
using ShrimpNG.Core.V1;
using ShrimpNG.Services;
using WinRT.Interop;
using Windows.Storage.Pickers;
using Windows.System;
using static ShrimpNG.Services.Texts;

namespace ShrimpNG.Pages;

/// <summary>The rule dialog's flow: the dialog closes, the sub-dialog does one thing and hands the result back.</summary>
internal sealed class RuleEditor
{
    /// <summary>
    /// Entries carrying this prefix are programs and all others are sites; the constructor strips
    /// it so _programs holds bare names, and Build adds it back.
    /// </summary>
    private const string ProcessPrefix = "process:";

    private readonly RulesPage _page;
    /// <summary>
    /// Besides marking a new rule, this decides whether Save replaces an existing rule or appends
    /// one, and whether a Delete button is offered.
    /// </summary>
    private readonly RoutingRule? _rule;   // null: a new rule
    private readonly ContentDialog _dialog;
    private readonly TextBox _name;
    private readonly WrapPanel _siteChips = new(), _programChips = new();
    private readonly TextBox _siteBox;        // a site, a glob, an address or a range
    private readonly TextBox _port;
    private readonly ComboBox _network;
    private readonly TextBox _protocols;
    private readonly DropDownButton _target;
    private readonly TextBlock _error;
    /// <summary>
    /// These lists are what the chips show and what Build writes out, sites first and then
    /// programs, each in the order added.
    /// </summary>
    private readonly List<string> _sites = [], _programs = [];   // entries (no prefix) and program names
    /// <summary>
    /// Starts as a clone of the rule's target, so picking from the menu leaves the caller's rule
    /// untouched until a save.
    /// </summary>
    private RuleTarget _chosen;
    /// <summary>
    /// Set by StepAside just before hiding the dialog and read by EditAsync once ShowAsync returns;
    /// it is reset to None before each showing, so Save, Cancel and Esc leave it at None.
    /// </summary>
    private Next _next = Next.None;

    private enum Next { None, PickPrograms, Delete }

    private RuleEditor(RulesPage page, RoutingRule? rule)
    {
        // Entries separate into site chips and program chips.
        foreach (var entry in rule?.Entries ?? [])
            if (entry.StartsWith(ProcessPrefix, System.StringComparison.Ordinal))
                _programs.Add(entry[ProcessPrefix.Length..]);
            else
                _sites.Add(entry);
        _page = page;
        _rule = rule;
        // A new rule defaults to a Direct target.
        _chosen = rule?.Target.Clone() ?? new() { Kind = RuleTargetKind.Direct };

        var form = new StackPanel { Width = 480 };

        // ————— What matches —————
        form.Children.Add(Label(RuleName, first: true));
        _name = new TextBox { Text = rule?.Name ?? "", PlaceholderText = RuleNamePlaceholder, MaxLength = 200 };
        form.Children.Add(_name);

        form.Children.Add(Label(SitesAndAddresses));
        _siteChips.Margin = new(0, 0, 0, 6);
        form.Children.Add(_siteChips);
        _siteBox = new TextBox { PlaceholderText = SitesPlaceholder, IsSpellCheckEnabled = false };
        // Enter turns the typed text into a chip and is marked handled, so the key goes no
        // further.
        _siteBox.KeyDown += (_, e) => { if (e.Key == VirtualKey.Enter) { AddTyped(); e.Handled = true; } };
        var addSite = new Button { Content = Add };
        addSite.Click += (_, _) => AddTyped();
        var siteRow = new Grid { ColumnSpacing = 8 };
        siteRow.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        siteRow.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
        siteRow.Children.Add(_siteBox);
        Grid.SetColumn(addSite, 1);
        siteRow.Children.Add(addSite);
        form.Children.Add(siteRow);

        form.Children.Add(Label(Programs));
        _programChips.Margin = new(0, 0, 0, 6);
        form.Children.Add(_programChips);
        var addRunning = IconButton("\uE7C4", ChooseRunning);
        // Running programs are chosen in a separate dialog, so this one steps aside; EditAsync
        // runs the picker after the dialog has closed.
        addRunning.Click += (_, _) => StepAside(Next.PickPrograms);
        var addFile = IconButton("\uE8B7", ChooseFile);
        addFile.Click += async (_, _) => await ChooseFileAsync();
        form.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Children = { addRunning, addFile } });
        form.Children.Add(Secondary(RuleAnyMatches, new(0, 6, 0, 0)));

        // ————— More (closed while empty) —————
        _port = new() { Text = rule?.Port ?? "", PlaceholderText = "443, 1000-2000", IsSpellCheckEnabled = false };
        _network = new() { HorizontalAlignment = HorizontalAlignment.Stretch };
        foreach (var (text, tag) in new[] { (TcpAndUdp, ""), ("TCP", "tcp"), ("UDP", "udp") })
            _network.Items.Add(new ComboBoxItem { Content = text, Tag = tag });
        // The stored network maps to an item: "tcp" gives 1, "udp" gives 2, and anything else,
        // including empty or a new rule, gives 0 (TCP and UDP).
        _network.SelectedIndex = rule?.Network switch { "tcp" => 1, "udp" => 2, _ => 0 };
        // Protocols are shown joined with ", "; Build splits them back apart.
        _protocols = new() { Text = string.Join(", ", rule?.Protocols ?? []), PlaceholderText = "http, tls, bittorrent", IsSpellCheckEnabled = false };

        var more = new Grid { ColumnSpacing = 12, RowSpacing = 4 };
        // Three equal columns: labels in row 0, boxes in row 1, and the hint spanning all three in
        // row 2.
        for (var i = 0; i < 3; i++) more.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
        more.RowDefinitions.Add(new() { Height = GridLength.Auto });
        more.RowDefinitions.Add(new() { Height = GridLength.Auto });
        more.RowDefinitions.Add(new() { Height = GridLength.Auto });
        foreach (var (column, label, box) in new[] { (0, Port, (FrameworkElement)_port), (1, Network, _network), (2, Protocol, _protocols) })
        {
            var l = Secondary(label, default);
            Grid.SetColumn(l, column);
            more.Children.Add(l);
            Grid.SetColumn(box, column);
            Grid.SetRow(box, 1);
            more.Children.Add(box);
        }
        var hint = Secondary(RuleMoreHint, new(0, 4, 0, 0));
        Grid.SetRow(hint, 2);
        Grid.SetColumnSpan(hint, 3);
        more.Children.Add(hint);
        form.Children.Add(new Expander
        {
            Header = RuleMore,
            Content = more,
            IsExpanded = (rule?.Port.Length > 0) || (rule?.Network.Length > 0) || (rule?.Protocols.Count > 0),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Margin = new(0, 12, 0, 0),
        });

        // ————— Where to send —————
        form.Children.Add(Label(SendTo));
        _target = new DropDownButton { MinWidth = 300, HorizontalContentAlignment = HorizontalAlignment.Left };
        AutomationProperties.SetName(_target, SendTo);
        // Needs _target to exist, because SetTarget writes its content and flyout.
        SetTarget(_chosen);
        form.Children.Add(_target);

        _error = new TextBlock { Style = (Style)page.Resources["RuleErrorStyle"], Visibility = Visibility.Collapsed, Margin = new(0, 12, 0, 0) };
        form.Children.Add(_error);

        // Only an existing rule has an Id that Delete could remove.
        if (rule is not null)
        {
            var delete = IconButton("\uE74D", Delete);
            delete.Margin = new(0, 16, 0, 0);
            delete.Click += (_, _) => StepAside(Next.Delete);
            form.Children.Add(delete);
        }

        _dialog = new()
        {
            XamlRoot = page.XamlRoot,
            RequestedTheme = page.ActualTheme,
            Title = rule is null ? NewRule : RuleTitle,
            Content = new ScrollViewer { Content = form, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new(0, 0, 16, 0) },
            PrimaryButtonText = Save, CloseButtonText = Cancel,
            DefaultButton = ContentDialogButton.Primary,
        };
        // These handlers call UpdateSave, which writes to _dialog, so they are attached only after
        // the dialog exists; the RenderChips call below sets the first Save state.
        _dialog.PrimaryButtonClick += Dialog_PrimaryButtonClick;
        _siteBox.TextChanged += (_, _) => UpdateSave();
        _port.TextChanged += (_, _) => UpdateSave();
        _protocols.TextChanged += (_, _) => UpdateSave();
        _network.SelectionChanged += (_, _) => UpdateSave();
        RenderChips();
    }

    /// <summary>
    /// Save is enabled once anything could match: a chip, typed site text, a port, a specific
    /// network or protocols. A name or target alone is not enough, so a rule with only a name
    /// cannot be saved.
    /// </summary>
    private void UpdateSave() => _dialog.IsPrimaryButtonEnabled =
        _sites.Count > 0 || _programs.Count > 0 || _siteBox.Text.Trim().Length > 0
        || _port.Text.Trim().Length > 0 || _network.SelectedIndex > 0 || _protocols.Text.Trim().Length > 0;

    /// <summary>The rule dialog: edits until Save, Cancel or Esc. A sub-dialog closes it to do its
    /// one thing, then the dialog reopens with everything still in it.</summary>
    public static async Task EditAsync(RulesPage page, RoutingRule? rule)
    {
        // A single editor lives across the loop, so each reopening shows everything typed before.
        var editor = new RuleEditor(page, rule);
        while (true)
        {
            editor._next = Next.None;
            await editor._dialog.ShowAsync();
            switch (editor._next)
            {
                case Next.PickPrograms:
                    // The picker receives the current programs; AddProgram skips any name already
                    // present.
                    foreach (var picked in await ProgramPicker.PickAsync(page, editor._programs))
                        editor.AddProgram(picked);
                    break;
                case Next.Delete:
                    // Removes the rule with this Id from the list handed over by SaveRulesAsync;
                    // rule is non-null here because Delete exists only for existing rules, and if
                    // the Id is no longer there nothing is removed.
                    await page.SaveRulesAsync(list =>
                    {
                        var match = list.FirstOrDefault(r => r.Id == rule!.Id);
                        if (match is not null) list.Remove(match);
                    });
                    return;
                // Save, Cancel and Esc all end the edit.
                default:
                    return;
            }
        }
    }

    private void StepAside(Next next)
    {
        _next = next;
        _dialog.Hide();
    }

    private void AddTyped()
    {
        // An empty result adds nothing and returns early, leaving the box text and any error as
        // they are.
        var entry = RulesPage.ToEntry(_siteBox.Text);
        if (entry.Length == 0) return;
        if (entry.StartsWith(ProcessPrefix, System.StringComparison.Ordinal))
            AddProgram(entry[ProcessPrefix.Length..]);   // process names are programs, whatever box they were typed in
        else if (!_sites.Contains(entry, System.StringComparer.OrdinalIgnoreCase))
        {
            _sites.Add(entry);
            RenderChips();
        }
        // Clearing the box fires TextChanged, which reruns UpdateSave.
        _siteBox.Text = "";
        _error.Visibility = Visibility.Collapsed;
    }

    private void AddProgram(string name)
    {
        // Empty names and case-insensitive duplicates are ignored, so "App.exe" is skipped after
        // "app.exe".
        if (name.Length > 0 && !_programs.Contains(name, System.StringComparer.OrdinalIgnoreCase))
        {
            _programs.Add(name);
            RenderChips();
        }
    }

    private async Task ChooseFileAsync()
    {
        var picker = new FileOpenPicker();
        // A desktop WinUI picker must be tied to the owner window's handle before it can show.
        InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(App.MainWindow));
        picker.FileTypeFilter.Add(".exe");
        // The process name, the same for any build of an app: what the core matches.
        var file = await picker.PickSingleFileAsync();
        // Null means the picker was cancelled; otherwise only the file name, such as "tool.exe",
        // is kept, never the folder.
        if (file is not null) AddProgram(file.Name);
    }

    /// <summary>Rebuilds the chip rows; empty rows leave, so no leftover gap while the inputs say everything.</summary>
    private void RenderChips()
    {
        // Both rows are rebuilt from scratch, and each chip's remove action captures the string it
        // shows.
        _siteChips.Children.Clear();
        foreach (var site in _sites) _siteChips.Children.Add(Chip(RulesPage.EntryLabel(site), () => _sites.Remove(site)));
        _siteChips.Visibility = _sites.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        _programChips.Children.Clear();
        foreach (var program in _programs)
            _programChips.Children.Add(Chip(new TextBlock { Text = program }, () => _programs.Remove(program)));
        _programChips.Visibility = _programs.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // Counts may have changed, so Save's state is worked out again.
        UpdateSave();
    }

    private Border Chip(FrameworkElement label, Action remove)
    {
        var remover = new Button { Style = (Style)_page.Resources["ChipRemoveStyle"], Content = new FontIcon { Glyph = "\uE711", FontSize = 8 } };
        ToolTipService.SetToolTip(remover, Remove);
        remover.Click += (_, _) =>
        {
            // The entry is removed from its list first, then the rows are rebuilt so the chip
            // disappears and Save is rechecked.
            remove();
            RenderChips();
        };
        label.VerticalAlignment = VerticalAlignment.Center;
        // Only text labels are shrunk; other elements from EntryLabel keep their own sizes.
        if (label is TextBlock text) text.FontSize = 12;
        return new Border
        {
            Style = (Style)_page.Resources["EntryChipStyle"],
            Child = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, Children = { label, remover } },
        };
    }

    /// <summary>The recipient, with the menu to pick another.</summary>
    private void SetTarget(RuleTarget target)
    {
        _chosen = target;
        _target.Content = RulesPage.TargetLabel(target);
        // The menu is built with SetTarget as its callback, so each choice comes back here and
        // refreshes both label and menu.
        _target.Flyout = RulesPage.TargetMenu(target, SetTarget);
    }

    /// <summary>OK saves; anything the core refuses stays put with its message above the button.</summary>
    private async void Dialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // The deferral keeps the dialog from closing while the async save runs; completing it in
        // finally means an exception still releases it.
        var deferral = args.GetDeferral();
        try
        {
            // Text typed but not yet added becomes a chip before Build reads the lists.
            AddTyped();   // Enter or Tab on the last box, as plainly as the Add button
            if (!await SaveAsync())
                args.Cancel = true;   // the dialog stays, with the message still on it
        }
        finally
        {
            deferral.Complete();
        }
    }

    /// <summary>
    /// Builds the rule from the form; the caller's rule is read only for its Id and Enabled.
    /// </summary>
    private RoutingRule Build()
    {
        var rule = new RoutingRule
        {
            Id = _rule?.Id ?? "",   // minted by the core when empty
            Name = _name.Text.Trim(),
            Enabled = _rule?.Enabled ?? true,   // a disabled rule stays disabled: OK and Enter settle its fields, not its switch
            Port = new string(_port.Text.Where(c => !char.IsWhiteSpace(c)).ToArray()),   // "80 , 443-900" is the shape the ranges are typed in
            Network = (string)((ComboBoxItem)_network.SelectedItem).Tag!,
            Target = new() { Kind = _chosen.Kind, ServerId = _chosen.ServerId },
        };
        rule.Entries.AddRange(_sites);
        rule.Entries.AddRange(_programs.Select(p => ProcessPrefix + p));
        // Splits on commas, semicolons and spaces and lowercases, so "HTTP; tls" becomes ["http",
        // "tls"].
        rule.Protocols.AddRange(_protocols.Text.Split([',', ';', ' '], System.StringSplitOptions.RemoveEmptyEntries).Select(p => p.ToLowerInvariant()));
        return rule;
    }

    private async Task<bool> SaveAsync()
    {
        var routing = CoreData.Current.Routing;
        // With no routing loaded this returns false with no message, so the dialog simply stays
        // open.
        if (routing is null) return false;
        var rule = Build();
        var updated = routing.Clone();
        // The lookup is by Id in the clone; a new rule, or one whose Id is no longer in the list,
        // is appended instead.
        var index = _rule is null ? -1 : updated.Rules.ToList().FindIndex(r => r.Id == _rule.Id);
        if (index >= 0) updated.Rules[index] = rule; else updated.Rules.Add(rule);
        // Any earlier message is hidden before the new attempt.
        _error.Visibility = Visibility.Collapsed;
        try
        {
            // Only RpcException is caught below; other exceptions from this call propagate to the
            // caller.
            await CoreData.Current.SetRoutingAsync(updated);
            return true;
        }
        catch (RpcException ex)
        {
            _error.Text = Reason(ex, rule);
            _error.Visibility = Visibility.Visible;
            // The dialog grows with the message; the button and the text may end up below the
            // window's edge, so the dialog is brought into view.
            _error.UpdateLayout();
            _error.StartBringIntoView();
            return false;
        }
    }

    /// <summary>What the core refused, naming the entry it refused where the message quotes one.</summary>
    private static string Reason(RpcException ex, RoutingRule rule)
    {
        // When the core is unreachable, that message takes precedence over whatever the status
        // says.
        if (!ConnectionState.Current.CoreAvailable) return NoCoreShrimp;
        var detail = ex.Status.Detail;
        // For these two codes the first entry whose quoted form appears in the detail is named: a
        // detail quoting "process:foo.exe" gives "foo.exe", reported through NoSuchCode for
        // NotFound and BadEntry otherwise.
        if (ex.StatusCode is StatusCode.InvalidArgument or StatusCode.NotFound)
            foreach (var entry in rule.Entries)
                if (detail.Contains($@"""{entry}""", System.StringComparison.Ordinal))
                {
                    var name = entry.StartsWith(ProcessPrefix, System.StringComparison.Ordinal) ? entry[ProcessPrefix.Length..] : entry;
                    return ex.StatusCode == StatusCode.NotFound ? NoSuchCode(name) : BadEntry(name);
                }
        // With any other code, or no quoted entry, the core's raw detail is shown after the
        // generic prefix.
        return $"{SaveFailed}: {detail}";
    }

    /// <summary>A field label; the first one has no space above it.</summary>
    private static TextBlock Label(string text, bool first = false) =>
        new() { Text = text, Margin = new(0, first ? 0 : 16, 0, 6) };

    /// <summary>
    /// Wrapped secondary text in the app-wide style, used for hints and the small labels over the
    /// extra fields.
    /// </summary>
    private static TextBlock Secondary(string text, Thickness margin) => new()
    {
        Text = text,
        Style = (Style)Application.Current.Resources["SecondaryTextStyle"],
        TextWrapping = TextWrapping.Wrap,
        Margin = margin,
    };

    /// <summary>
    /// A button whose content is an icon glyph next to a text caption.
    /// </summary>
    private static Button IconButton(string glyph, string text) => new()
    {
        Content = new StackPanel
        {
            Orientation = Orientation.Horizontal, Spacing = 8,
            Children = { new FontIcon { Glyph = glyph, FontSize = 14 }, new TextBlock { Text = text } },
        },
    };
}
