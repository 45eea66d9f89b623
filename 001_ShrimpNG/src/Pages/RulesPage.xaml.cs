using System.Collections.ObjectModel;
using Google.Protobuf.Collections;
using ShrimpNG.Core.V1;
using ShrimpNG.Services;
using Windows.System;
using ShrimpNG.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;

namespace ShrimpNG.Pages;

// Routing: a preset with its list of entries (simple view) and the ordered rules, each with
// its own target (expert view). The core validates on save; what it rejects shows in the
// page's notices, or beside the entry box for a typed entry.
public sealed partial class RulesPage : Page
{
    // What a rule entry's saying is preceded with for programs — the routing core's own tag.
    internal const string ProcessPrefix = "process:";

    /// <summary>
    /// Set while Render fills the controls. Setting IsChecked or IsOn fires Checked and Toggled,
    /// and without this guard each render would save the routing again and start a loop of saves
    /// and renders.
    /// </summary>
    private bool _rendering;
    private readonly ObservableCollection<FrameworkElement> _ruleRows = new();

    public RulesPage()
    {
        InitializeComponent();
        // The handlers are added on Loaded and removed on Unloaded, so a page that is no longer
        // shown stops rendering and isn't kept alive by the shared CoreData.
        Loaded += (_, _) =>
        {
            CoreData.Current.RoutingChanged += OnRoutingChanged;
            CoreData.Current.Changed += OnRoutingChanged;
            Render();
        };
        Unloaded += (_, _) =>
        {
            CoreData.Current.RoutingChanged -= OnRoutingChanged;
            CoreData.Current.Changed -= OnRoutingChanged;
        };
    }

    // ---- View switch ------------------------------------------------------

    private void ViewBar_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        bool expert = sender.SelectedItem == ExpertItem;
        SimplePanel.Visibility = expert ? Visibility.Collapsed : Visibility.Visible;
        ExpertPanel.Visibility = expert ? Visibility.Visible : Visibility.Collapsed;
    }

    // ---- Rendering --------------------------------------------------------

    private void OnRoutingChanged(object? sender, EventArgs e) => Render();

    // The presets that proxy by default keep a list of what goes direct, and the other way round.
    private static bool ListGoesDirect(Preset preset) => preset is Preset.All or Preset.RussiaDirect;

    /// <summary>
    /// Returns the live list inside the routing given, so callers pass a clone when they mean to
    /// change it.
    /// </summary>
    private static IList<string> ListOf(Core.V1.Routing routing) => ListGoesDirect(routing.Preset)
        ? routing.Direct
        : routing.Proxy;

    // Popular services as ready chips; the rest is typed into the text box.
    private static readonly (string Tag, string Name)[] Services =
    [
        ("youtube", "YouTube"),
        ("telegram", "Telegram"),
        ("discord", "Discord"),
        ("instagram", "Instagram"),
        ("twitter", "Twitter/X"),
        ("facebook", "Facebook"),
    ];

    /// <summary>
    /// A property, not a field, so the names follow the current language from Texts.T each time the
    /// list is read.
    /// </summary>
    private static (string Code, string Flag, string Name)[] Countries =>
    [
        ("ru", "🇷🇺", Texts.T("Россия", "Russia")),
        ("ua", "🇺🇦", Texts.T("Украина", "Ukraine")),
        ("by", "🇧🇾", Texts.T("Беларусь", "Belarus")),
        ("kz", "🇰🇿", Texts.T("Казахстан", "Kazakhstan")),
        ("cn", "🇨🇳", Texts.T("Китай", "China")),
        ("ir", "🇮🇷", Texts.T("Иран", "Iran")),
        ("us", "🇺🇸", Texts.T("США", "USA")),
        ("de", "🇩🇪", Texts.T("Германия", "Germany")),
        ("fr", "🇫🇷", Texts.T("Франция", "France")),
        ("gb", "🇬🇧", Texts.T("Великобритания", "United Kingdom")),
        ("nl", "🇳🇱", Texts.T("Нидерланды", "Netherlands")),
        ("pl", "🇵🇱", Texts.T("Польша", "Poland")),
        ("tr", "🇹🇷", Texts.T("Турция", "Turkey")),
        ("jp", "🇯🇵", Texts.T("Япония", "Japan")),
    ];

    // The rules in the order the core applies them, one row each, rebuilt from the current routing.
    private void RenderRules(Core.V1.Routing routing)
    {
        // Assigned only once. After that the same collection is cleared and refilled, so the
        // ListView's drag reorder works on _ruleRows itself.
        if (RuleList.ItemsSource is null)
        {
            RuleList.ItemsSource = _ruleRows;
        }
        _ruleRows.Clear();
        foreach (var rule in routing.Rules)
        {
            _ruleRows.Add(RuleRow(rule));
        }
        NoRules.Visibility = routing.Rules.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        RuleList.Visibility = routing.Rules.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    // Grip, on/off switch, what the rule acts on, and its target. The row body opens the
    // rule's own editor (ItemClick).
    private Border RuleRow(RoutingRule rule)
    {
        var row = new Grid { ColumnSpacing = 12 };
        foreach (var width in new[] { GridLength.Auto, GridLength.Auto, new GridLength(1, GridUnitType.Star), GridLength.Auto, GridLength.Auto })
        {
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
        }

        // The grip: dragging the row reorders, and rule order is the priority the core applies them in.
        var handle = new FontIcon { Glyph = "\uE784", FontSize = 12, VerticalAlignment = VerticalAlignment.Center, Style = (Style)Resources["RuleHandleStyle"] };
        row.Children.Add(handle);

        var toggle = new ToggleSwitch
        {
            IsOn = rule.Enabled,
            OnContent = "",
            OffContent = "",
            MinWidth = 0,
            VerticalAlignment = VerticalAlignment.Center,
        };
        AutomationProperties.SetName(toggle, RuleSpokenName(rule));
        // The handler captures the rule as it was at this render. The edit finds the rule by Id in
        // the fresh copy, so a rule removed since then is skipped and the rest still saves.
        toggle.Toggled += (_, _) =>
        {
            // The switch saves at once.
            if (_rendering || toggle.IsOn == rule.Enabled)
            {
                return;
            }
            _ = SaveRulesAsync(rules =>
            {
                var mine = Find(rules, rule.Id);
                if (mine is not null)
                {
                    mine.Enabled = toggle.IsOn;
                }
            });
        };
        Grid.SetColumn(toggle, 1);
        row.Children.Add(toggle);

        // The rule's own name, if it has one, over chips for what it acts on.
        var middle = new StackPanel { Spacing = 4, VerticalAlignment = VerticalAlignment.Center };
        if (rule.Name.Length > 0)
        {
            middle.Children.Add(new TextBlock
            {
                Text = rule.Name,
                Style = (Style)Microsoft.UI.Xaml.Application.Current.Resources["SecondaryTextStyle"],
                TextTrimming = TextTrimming.CharacterEllipsis,
            });
        }
        var entries = new WrapPanel();
        foreach (var entry in rule.Entries)
        {
            entries.Children.Add(Chip(EntryLabel(entry)));
        }
        if (rule.Port.Length > 0)
        {
            entries.Children.Add(Chip(new TextBlock { Text = Texts.Port + ": " + rule.Port }));
        }
        if (rule.Network.Length > 0)
        {
            entries.Children.Add(Chip(new TextBlock { Text = NetworkName(rule.Network) }));
        }
        if (rule.Protocols.Count > 0)
        {
            entries.Children.Add(Chip(new TextBlock { Text = string.Join(", ", rule.Protocols) }));
        }
        middle.Children.Add(entries);
        if (rule.TargetMissing)
        {
            var warning = Emoji.Block("\u26A0\uFE0F " + Texts.RuleServerGone(rule.Target.ServerName.Trim()));
            warning.Style = (Style)Resources["RuleWarningRichStyle"];
            middle.Children.Add(warning);
        }
        Grid.SetColumn(middle, 2);
        row.Children.Add(middle);

        var arrow = new FontIcon { Glyph = "\uE72A", FontSize = 14, Style = (Style)Resources["RuleArrowStyle"] };
        Grid.SetColumn(arrow, 3);
        row.Children.Add(arrow);

        var target = new DropDownButton
        {
            Style = (Style)Resources["RuleTargetStyle"],
            Content = TargetLabel(rule.Target),
        };
        AutomationProperties.SetName(target, Texts.SendTo);
        // The chosen target replaces the whole RuleTarget of the rule with that Id, in a copy of
        // the current rules.
        target.Flyout = TargetMenu(rule.Target, chosen => _ = SaveRulesAsync(rules =>
        {
            var mine = Find(rules, rule.Id);
            if (mine is not null)
            {
                mine.Target = chosen;
            }
        }));
        Grid.SetColumn(target, 4);
        row.Children.Add(target);

        return new Border
        {
            Style = (Style)Resources["RuleCardStyle"],
            // A turned-off rule stays where it is in the plan, but looks the way it behaves.
            Opacity = rule.Enabled ? 1 : 0.7,
            Child = row,
            // Carried so a reorder can be applied as the same edit the other controls make.
            Tag = rule.Id,
        };
    }

    private Border Chip(FrameworkElement label)
    {
        label.VerticalAlignment = VerticalAlignment.Center;
        if (label is TextBlock text)
        {
            text.FontSize = 12;
        }
        return new Border { Style = (Style)Resources["ChipStyle"], Child = label };
    }

    // What the rule's "which connections" field says of the protocol, in words.
    private static string NetworkName(string network) => network switch
    {
        "tcp" => "TCP",
        "udp" => "UDP",
        _ => Texts.TcpAndUdp,
    };

    // What an assistive tech says a row is — its own name, else what it acts on.
    private static string RuleSpokenName(RoutingRule rule) => rule.Name.Length > 0
        ? rule.Name
        : rule.Entries.FirstOrDefault() ?? Texts.RuleTitle;

    /// <summary>
    /// Ids are matched exactly. Returns null when the rule is no longer there.
    /// </summary>
    private static RoutingRule? Find(IEnumerable<RoutingRule> rules, string id) => rules.FirstOrDefault(r => r.Id == id);

    /// <summary>
    /// Any kind other than Direct, Block or Server, Proxy included, reads as "via current
    /// server".
    /// </summary>
    internal static FrameworkElement TargetLabel(RuleTarget target)
    {
        switch (target.Kind)
        {
            case RuleTargetKind.Direct:
                return new TextBlock { Text = Texts.Direct };
            case RuleTargetKind.Block:
                return new TextBlock { Text = Texts.Block };
            case RuleTargetKind.Server:
            {
                // The server's current name while it is in the list, else the one kept with the rule.
                var serverName = CoreData.Current.Servers.FirstOrDefault(s => s.Id == target.ServerId)?.Name ?? target.ServerName;
                var (icon, rest) = AppleEmoji.SplitLeading(serverName.Trim());
                var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
                if (icon is not null)
                {
                    panel.Children.Add(new Image { Source = icon, Width = 16, Height = 16, VerticalAlignment = VerticalAlignment.Center });
                }
                panel.Children.Add(new TextBlock { Text = AppleEmoji.Strip(rest), TextTrimming = TextTrimming.CharacterEllipsis, MaxWidth = 260 });
                return panel;
            }
            default:
                return new TextBlock { Text = Texts.ViaCurrentServer };
        }
    }

    // The target picker: the fixed choices, then the servers grouped by subscription in the
    // subscriptions' order, hand-added ones last. Built on opening, so it shows the list as it is now.
    internal static MenuFlyout TargetMenu(RuleTarget current, Action<RuleTarget> choose)
    {
        var menu = new MenuFlyout { Placement = FlyoutPlacementMode.BottomEdgeAlignedLeft };
        // The items are rebuilt on every opening, so servers added or renamed since the row was
        // built show up.
        menu.Opening += (_, _) =>
        {
            menu.Items.Clear();
            foreach (var (kind, text) in new[]
            {
                (RuleTargetKind.Proxy, Texts.ViaCurrentServer),
                (RuleTargetKind.Direct, Texts.Direct),
                (RuleTargetKind.Block, Texts.Block),
            })
            {
                var item = new RadioMenuFlyoutItem { Text = text, GroupName = "target", IsChecked = current.Kind == kind };
                // Each choice passes a new RuleTarget, so nothing from the old target, such as a
                // server id, carries over.
                item.Click += (_, _) => choose(new RuleTarget { Kind = kind });
                menu.Items.Add(item);
            }

            var data = CoreData.Current;
            // Servers with an empty SubscriptionId are the hand-added ones. They sort with
            // int.MaxValue, after every subscription, including unknown ones, which IndexOf ranks
            // at int.MaxValue - 1.
            var groups = CoreData.ServersOnly(data.Servers)
                .GroupBy(s => s.SubscriptionId)
                .OrderBy(g => g.Key.Length == 0 ? int.MaxValue : IndexOf(data.Subscriptions, g.Key))
                .ToList();
            foreach (var group in groups)
            {
                menu.Items.Add(new MenuFlyoutSeparator());
                // With a single subscription group its title is left out. The hand-added group
                // always keeps its header.
                if (groups.Count > 1 || group.Key.Length == 0)
                {
                    var title = data.Subscriptions.FirstOrDefault(s => s.Id == group.Key)?.Name ?? Texts.AddedByHand;
                    menu.Items.Add(GroupHeader(title));
                }
                foreach (var server in data.Ordered(group))
                {
                    var (icon, rest) = AppleEmoji.SplitLeading(server.Name.Trim());
                    var label = AppleEmoji.Strip(rest);
                    MenuFlyoutItem item;
                    if (server.Balancer)
                    {
                        // A balancer can't be a rule's target: shown, but not offered.
                        item = new MenuFlyoutItem { Text = Texts.NotForRules(label), IsEnabled = false };
                    }
                    else
                    {
                        item = new RadioMenuFlyoutItem
                        {
                            Text = label,
                            GroupName = "target",
                            IsChecked = current.Kind == RuleTargetKind.Server && current.ServerId == server.Id,
                        };
                        item.Click += (_, _) => choose(new RuleTarget { Kind = RuleTargetKind.Server, ServerId = server.Id });
                    }
                    if (icon is not null)
                    {
                        item.Icon = new ImageIcon { Source = icon };
                    }
                    menu.Items.Add(item);
                }
            }
        };
        return menu;
    }

    // A subscription no longer in the list sorts after the known ones, before the hand-added servers.
    private static int IndexOf(IReadOnlyList<Subscription> subscriptions, string id)
    {
        for (int i = 0; i < subscriptions.Count; i++)
        {
            if (subscriptions[i].Id == id)
            {
                return i;
            }
        }
        // One below the hand-added group's key. Unknown subscriptions therefore keep their place
        // between the listed ones and the hand-added ones, for example ranks 0, 1, then MaxValue -
        // 1, then MaxValue.
        return int.MaxValue - 1;
    }

    private static MenuFlyoutItem GroupHeader(string title)
    {
        var (icon, rest) = AppleEmoji.SplitLeading(title.Trim());
        var header = new MenuFlyoutItem { Text = AppleEmoji.Strip(rest), IsEnabled = false, FontSize = 12 };
        if (icon is not null)
        {
            header.Icon = new ImageIcon { Source = icon };
        }
        return header;
    }

    private async void AddRule_Click(object sender, RoutedEventArgs e)
    {
        await RuleEditor.EditAsync(this, null);
    }

    private async void RuleList_ItemClick(object sender, ItemClickEventArgs e)
    {
        // Rows carry the rule's Id in Tag. The rule is looked up again in the current routing, so
        // a rule deleted meanwhile opens nothing.
        var id = (e.ClickedItem as FrameworkElement)?.Tag as string;
        var rule = CoreData.Current.Routing?.Rules.FirstOrDefault(r => r.Id == id);
        if (rule is not null)
        {
            await RuleEditor.EditAsync(this, rule);
        }
    }

    // The rows' new order is saved as the rules' order; rules the rows don't know keep their place at the end.
    private void RuleList_DragItemsCompleted(ListViewBase sender, DragItemsCompletedEventArgs args)
    {
        // By now the ListView has already moved the row inside _ruleRows, so this list is the
        // order as dropped.
        var order = _ruleRows.Select(r => (string)r.Tag).ToList();
        var routing = CoreData.Current.Routing;
        // A drop back in the same place leaves the order unchanged and saves nothing.
        if (routing is null || routing.Rules.Select(r => r.Id).SequenceEqual(order))
        {
            return;
        }
        _ = SaveRulesAsync(rules =>
        {
            // ToDictionary throws if two rules share an Id.
            var byId = rules.ToDictionary(r => r.Id);
            // Ids the rows hold but the rules no longer have are dropped. Rules the rows never
            // showed go after the rest, in their own order.
            var reordered = order.Where(byId.ContainsKey)
                .Select(id => byId[id])
                .Concat(rules.Where(r => !order.Contains(r.Id)))
                .ToList();
            rules.Clear();
            rules.AddRange(reordered);
        });
    }

    // Applies a change to a copy of the rules and saves it; false = not saved (the notice says why).
    internal async Task<bool> SaveRulesAsync(Action<RepeatedField<RoutingRule>> change)
    {
        var routing = CoreData.Current.Routing;
        if (routing is null)
        {
            return false;
        }
        // The change is made on a clone. A failed save leaves CoreData's routing as it was, and
        // the Render in the catch puts the rows, switches and order back to match it.
        var updated = routing.Clone();
        change(updated.Rules);
        // An earlier error is hidden before the new try, so a notice always belongs to the last
        // save.
        RulesNotice.IsOpen = false;
        try
        {
            await CoreData.Current.SetRoutingAsync(updated);
            return true;
        }
        catch (Grpc.Core.RpcException e)
        {
            RulesNotice.Severity = InfoBarSeverity.Error;
            RulesNotice.Title = Texts.SaveFailed;
            // With the core unreachable its status detail would mean little, so the "no core" text
            // is shown instead.
            RulesNotice.Message = ConnectionState.Current.CoreAvailable ? e.Status.Detail : Texts.NoCoreShrimp;
            RulesNotice.IsOpen = true;
            Render();
            return false;
        }
    }

    // An entry to the user is a chip, not a config string: a program by its name, a known
    // service or country by its own name.
    internal static FrameworkElement EntryLabel(string entry)
    {
        // Matched with Ordinal because ToEntry always writes the prefix in this exact spelling.
        if (entry.StartsWith(ProcessPrefix, StringComparison.Ordinal))
        {
            return new TextBlock { Text = Texts.Program(entry[ProcessPrefix.Length..]) };
        }
        foreach (var (tag, name) in Services)
        {
            // Known tags are matched ignoring case, since a typed entry keeps the case it was
            // typed in.
            if (string.Equals(entry, "geosite:" + tag, StringComparison.OrdinalIgnoreCase))
            {
                return new TextBlock { Text = name };
            }
        }
        foreach (var (code, flag, name) in Countries)
        {
            if (string.Equals(entry, "geoip:" + code, StringComparison.OrdinalIgnoreCase))
            {
                return FlagAndName(flag, name);
            }
        }
        return new TextBlock { Text = entry };
    }

    // A built-in service: a chip without a remove control.
    private Border FixedChip(string name)
    {
        return new Border
        {
            Style = (Style)Resources["ChipStyle"],
            Child = new TextBlock { Text = name, Style = (Style)Resources["FixedChipTextStyle"] },
        };
    }

    // The chip carries the look (EntryChipStyle); the remove control is a small button inside it.
    private Border EntryChip(string entry)
    {
        var remove = new Button { Content = new FontIcon { Glyph = "\uE711", FontSize = 8 }, Style = (Style)Resources["ChipRemoveStyle"] };
        ToolTipService.SetToolTip(remove, Texts.Remove);
        remove.Click += (_, _) => Edit(list => list.Remove(entry));
        var text = EntryLabel(entry);
        text.VerticalAlignment = VerticalAlignment.Center;
        if (text is TextBlock plain)
        {
            plain.FontSize = 12;
        }
        return new Border
        {
            Style = (Style)Resources["EntryChipStyle"],
            Child = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, Children = { text, remove } },
        };
    }

    private ToggleButton QuickChip(object content, string entry, IList<string> list)
    {
        var chip = new ToggleButton { Style = (Style)Resources["QuickChipStyle"], Content = content };
        // The chip shows as on when any spelling of the entry, in any case, is in the list.
        chip.IsChecked = list.Any(e => string.Equals(e, entry, StringComparison.OrdinalIgnoreCase));
        chip.Click += (_, _) => Edit(l =>
        {
            // Every case variant is removed. The entry is added, in its lowercase form, only if
            // none was there, so one click toggles it off or on.
            var existing = l.Where(e => string.Equals(e, entry, StringComparison.OrdinalIgnoreCase)).ToList();
            foreach (var e in existing)
            {
                l.Remove(e);
            }
            if (existing.Count == 0)
            {
                l.Add(entry);
            }
        });
        return chip;
    }

    private void Preset_Checked(object sender, RoutedEventArgs e)
    {
        var routing = CoreData.Current.Routing;
        if (_rendering || routing is null)
        {
            return;
        }
        // The radio buttons' Tag holds an enum member name, such as "All". A Tag that
        // isn't one makes Parse throw.
        var preset = Enum.Parse<Preset>((string)((FrameworkElement)sender).Tag);
        // Checked fires for the button that was clicked. Re-checking the current preset saves
        // nothing.
        if (preset != routing.Preset)
        {
            var updated = routing.Clone();
            updated.Preset = preset;
            _ = SaveAsync(updated);
        }
    }

    private void Edit(Action<IList<string>> change)
    {
        var routing = CoreData.Current.Routing;
        if (_rendering || routing is null)
        {
            return;
        }
        var updated = routing.Clone();
        change(ListOf(updated));
        _ = SaveAsync(updated);
    }

    private void Add_Click(object sender, RoutedEventArgs e) => AddEntry();

    private void EntryBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            AddEntry();
            e.Handled = true;
        }
    }

    private void EntryBox_TextChanged(object sender, TextChangedEventArgs e) => EntryError.Visibility = Visibility.Collapsed;

    // Adds the typed entry to the preset's list; the box clears once the core accepts it.
    private async void AddEntry()
    {
        var entry = ToEntry(EntryBox.Text);
        var routing = CoreData.Current.Routing;
        // Whitespace-only text gives an empty entry and nothing is saved.
        if (entry.Length == 0 || routing is null)
        {
            return;
        }
        var updated = routing.Clone();
        var list = ListOf(updated);
        // An entry already in the list isn't added twice, but it still saves, so the box clears on
        // success.
        if (!list.Contains(entry))
        {
            list.Add(entry);
        }
        if (await SaveAsync(updated, entry))
        {
            EntryBox.Text = "";
        }
    }

    // A typed entry in the form the routing core takes: a program (by "process:" or a trailing
    // ".exe") becomes process: with its name, a web address its host without "www." — so
    // "https://www.example.com/" saves "example.com".
    internal static string ToEntry(string text)
    {
        text = text.Trim();
        // The prefix is accepted in any case but always written back as "process:". For example,
        // "Process: chrome" gives "process:chrome.exe".
        if (text.StartsWith(ProcessPrefix, StringComparison.OrdinalIgnoreCase))
        {
            return ProcessPrefix + ProgramName(text[ProcessPrefix.Length..].Trim());
        }
        // A bare "telegram.exe" or a path such as "C:\Apps\tool.exe" is taken as a program.
        if (text.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
        {
            return ProcessPrefix + ProgramName(text);
        }
        // Only http and https addresses are cut down to their host. Other text, such as
        // "geoip:ru", passes through.
        if (Uri.TryCreate(text, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
            text = uri.Host;
        }
        if (text.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
        {
            text = text[4..];
        }
        return text;
    }

    // A path stays as typed. A bare program name takes the spelling of a running process of
    // that name, and always ends in ".exe".
    internal static string ProgramName(string name)
    {
        // A path, with either slash, is kept exactly as typed, with no ".exe" check.
        if (name.Contains('\\') || name.Contains('/'))
        {
            return name;
        }
        // GetProcessesByName takes the name without ".exe". For example, "Chrome.exe" looks up
        // "Chrome".
        var bare = name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? name[..^4] : name;
        // ".exe" on its own leaves nothing to look up and is returned unchanged.
        if (bare.Length == 0)
        {
            return name;
        }
        var running = System.Diagnostics.Process.GetProcessesByName(bare);
        try
        {
            // The running process's own spelling wins. Typing "TELEGRAM" while "Telegram" runs
            // gives "Telegram.exe". With none running, the typed spelling gets ".exe".
            return (running.Length > 0 ? running[0].ProcessName : bare) + ".exe";
        }
        finally
        {
            // Every Process returned holds a handle, so all of them are disposed, not only the
            // first.
            foreach (var process in running)
            {
                process.Dispose();
            }
        }
    }

    // false = rejected (the core names the entry): shows which one, beside the box.
    private async Task<bool> SaveAsync(Core.V1.Routing routing, string? added = null)
    {
        Notice.IsOpen = false;
        EntryError.Visibility = Visibility.Collapsed;
        try
        {
            await CoreData.Current.SetRoutingAsync(routing);
            return true;
        }
        catch (Grpc.Core.RpcException e)
        {
            // Only a save that added a typed entry blames the entry. InvalidArgument and NotFound
            // then go beside the box, and every other failure goes to the page notice.
            bool isOurEntry = added is not null && e.StatusCode is Grpc.Core.StatusCode.InvalidArgument or Grpc.Core.StatusCode.NotFound;
            if (isOurEntry)
            {
                // NotFound is read as an unknown code in the entry, and any other rejection as a
                // malformed entry.
                EntryError.Text = e.StatusCode == Grpc.Core.StatusCode.NotFound ? Texts.NoSuchCode(added!) : Texts.BadEntry(added!);
                EntryError.Visibility = Visibility.Visible;
            }
            else
            {
                Notice.Severity = InfoBarSeverity.Error;
                Notice.Title = Texts.SaveFailed;
                Notice.Message = ConnectionState.Current.CoreAvailable ? e.Status.Detail : Texts.NoCoreShrimp;
                Notice.IsOpen = true;
            }
            // Puts the controls back to the routing the core still holds, since the clone that
            // failed is discarded.
            Render();
            return false;
        }
    }

    // Until the core has given the routing, both views stay dimmed and untouchable.
    private void Render()
    {
        var routing = CoreData.Current.Routing;
        SimplePanel.IsHitTestVisible = routing is not null;
        SimplePanel.Opacity = routing is null ? 0.6 : 1;
        ExpertPanel.IsHitTestVisible = routing is not null;
        ExpertPanel.Opacity = routing is null ? 0.6 : 1;
        var selectedFull = CoreData.Current.SelectedServer;
        // The full-config notice is set before the null check, so it shows even before the routing
        // arrives.
        if (selectedFull?.FullConfig == true)
        {
            Emoji.SetInfoBarText(FullConfigInfo, "", Texts.ServerOwnRules(selectedFull.Name.Trim()));
        }
        FullConfigInfo.IsOpen = selectedFull?.FullConfig ?? false;
        if (routing is null)
        {
            return;
        }
        // Set before any control is touched and cleared in finally, so an exception mid-render
        // can't leave edits blocked for good.
        _rendering = true;
        try
        {
            PresetAll.IsChecked = routing.Preset == Preset.All;
            PresetRussiaDirect.IsChecked = routing.Preset == Preset.RussiaDirect;
            PresetForeignViaProxy.IsChecked = routing.Preset == Preset.ForeignViaProxy;
            PresetSelectedViaProxy.IsChecked = routing.Preset == Preset.SelectedViaProxy;
            ListTitle.Text = routing.Preset switch
            {
                Preset.RussiaDirect => Texts.AlwaysDirect,
                Preset.ForeignViaProxy => Texts.AlsoViaProxy,
                Preset.SelectedViaProxy => Texts.ViaProxy,
                _ => Texts.AlwaysDirect,
            };
            ListSubtitle.Text = routing.Preset switch
            {
                Preset.RussiaDirect => Texts.AlsoDirectHint,
                Preset.ForeignViaProxy => Texts.AlsoViaProxyHint,
                Preset.SelectedViaProxy => Texts.ViaProxyHint,
                _ => Texts.AlwaysDirectHint,
            };
            var list = ListOf(routing);
            // Only the ForeignViaProxy preset shows the services as fixed chips.
            var fixedChips = routing.Preset == Preset.ForeignViaProxy;
            ListChips.Children.Clear();
            if (fixedChips)
            {
                foreach (var (_, name) in Services)
                {
                    ListChips.Children.Add(FixedChip(name));
                }
            }
            foreach (var entry in list)
            {
                // With the services shown as fixed chips, their entries aren't shown a second time.
                var adopted = fixedChips && Services.Any(s => string.Equals(entry, "geosite:" + s.Tag, StringComparison.OrdinalIgnoreCase));
                if (!adopted)
                {
                    ListChips.Children.Add(EntryChip(entry));
                }
            }
            // The empty hint appears only for SelectedViaProxy. With no entries, that preset sends
            // nothing through the proxy.
            EmptyHint.Visibility = routing.Preset == Preset.SelectedViaProxy && list.Count == 0
                ? Visibility.Visible
                : Visibility.Collapsed;

            ServicesPanel.Visibility = routing.Preset == Preset.SelectedViaProxy ? Visibility.Visible : Visibility.Collapsed;
            ServiceChips.Children.Clear();
            foreach (var (tag, name) in Services)
            {
                ServiceChips.Children.Add(QuickChip(
                    new TextBlock { Text = name },
                    "geosite:" + tag,
                    list));
            }

            CountryChips.Children.Clear();
            foreach (var (code, flag, name) in Countries)
            {
                CountryChips.Children.Add(QuickChip(
                    FlagAndName(flag, name),
                    "geoip:" + code,
                    list));
            }
            RenderRules(routing);
        }
        finally
        {
            _rendering = false;
        }
    }

    private static StackPanel FlagAndName(string flag, string name)
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 5 };
        var icon = new Image { Width = 16, Height = 16, VerticalAlignment = VerticalAlignment.Center };
        Emoji.SetGlyph(icon, flag);
        content.Children.Add(icon);
        content.Children.Add(new TextBlock { Text = name, FontSize = 12, VerticalAlignment = VerticalAlignment.Center });
        return content;
    }
}
