using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

using ShrimpNG.Core.V1;
using ShrimpNG.Services;

namespace ShrimpNG.Models;

// ---- Server list row -----------------------------------------------------

/// <summary>
/// One row of the server list. The name's flag is split out once, at
/// construction, and bound as its own element ahead of the emoji-aware text:
/// an inline flag inherits the text's baseline, so a row mixing languages
/// would jump around vertically.
/// </summary>
public sealed class ServerRow : INotifyPropertyChanged
{
    public static ServerRow Of(Server server)
    {
        var core = CoreData.Current;
        // A ping absent from the core's data becomes null, which the row renders as no reading at
        // all; a stored negative value still counts as a failed one.
        int? ping = core.Pings.TryGetValue(server.Id, out var ms) ? ms : null;
        return new ServerRow(server, ping, core.Testing.Contains(server.Id), core.ChainRoleOf(server.Id, server.Unchainable));
    }

    public ServerRow(Server server, int? ping, bool testing = false, ChainRole role = ChainRole.None)
    {
        Id = server.Id;
        FullName = server.Name.Trim();
        (Flag, Name) = AppleEmoji.SplitLeading(FullName);
        Protocol = Wording.Protocol(server);
        Description = server.ServerDescription.Trim();
        IsHeader = server.CategoryHeader;
        // A negative server count hides the figure, and rows other than headers always get the
        // empty string.
        Count = IsHeader && server.CategoryServerCount >= 0 ? " · " + server.CategoryServerCount : "";
        // An empty subscription id is what marks a server as added by hand.
        AddedByHand = server.SubscriptionId.Length == 0;
        Unchainable = server.Unchainable;
        IsTesting = testing;
        // A header has no formula, so it never carries a role.
        ChainRole = IsHeader ? ChainRole.None : role;
        // Runs last: SetPing raises change events, and every field the bindings read must already
        // be set.
        SetPing(ping);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string Id { get; }

    /// <summary>Full name, flag included — what the copy buttons put down.</summary>
    public string FullName { get; }

    /// <summary>Hand-made, no subscription: the only kind Modify and Remove exist for.</summary>
    public bool AddedByHand { get; }

    /// <summary>The flag this name used to start with, null when it started with text.</summary>
    public ImageSource? Flag { get; }
    public bool HasFlag => Flag is not null;
    public bool HasNoFlag => Flag is null;

    /// <summary>The name, flag removed.</summary>
    public string Name { get; }

    public string Protocol { get; }
    public string Description { get; }

    /// <summary>
    /// The description, for the rows that put it after the name. Lead with
    /// the bullet: headers show their description above instead.
    /// </summary>
    public string DescriptionAfterName =>
        Description.Length > 0 ? " · " + Description : "";
    public Visibility HeaderDescriptionVisibility =>
        IsHeader && Description.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

    public bool IsHeader { get; }

    // Header rows show the subscription's name once and nothing else; the rest
    // of the columns belong to the servers underneath.
    public Visibility HeaderVisibility => IsHeader ? Visibility.Visible : Visibility.Collapsed;
    public Visibility ServerVisibility => IsHeader ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>The header's server count, led by a bullet; empty for other rows.</summary>
    public string Count { get; }

    // ---- Ping ------------------------------------------------------------

    public string Ping { get; private set; } = "";
    /// <summary>
    /// Looked up from the application's resources, so a row can only be made once those are loaded.
    /// </summary>
    public Style PingStyle { get; private set; } = Resource("PingGoodTextStyle");

    public void SetPing(int? ms)
    {
        Ping = Wording.Ping(ms);
        // Negative means no answer, 150 ms and above is fair, and the rest is good; a null ping
        // falls to the default arm and is styled good, e.g. 149 is good and 150 is fair.
        PingStyle = Resource(ms switch { < 0 => "PingNoneTextStyle", >= 150 => "PingFairTextStyle", _ => "PingGoodTextStyle" });
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Ping)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PingStyle)));
    }

    /// <summary>
    /// True while this row is being tested. Drives the spinner over the row,
    /// which takes the ping's place while it runs.
    /// </summary>
    public bool IsTesting { get; private set; }
    public Visibility PingVisibility => IsTesting ? Visibility.Collapsed : Visibility.Visible;

    public void SetTesting(bool testing)
    {
        // Unchanged values return early, so repeated refreshes raise no events.
        if (IsTesting == testing) return;
        IsTesting = testing;
        PropertyChanged?.Invoke(this, new(nameof(IsTesting)));
        PropertyChanged?.Invoke(this, new(nameof(PingVisibility)));
    }

    /// <summary>
    /// Read the ping and the testing flag again from the core's data.
    /// </summary>
    public void Refresh()
    {
        var core = CoreData.Current;
        // Unlike SetTesting, SetPing always raises its two events, even when the value is
        // unchanged.
        SetPing(core.Pings.TryGetValue(Id, out var ms) ? ms : null);
        SetTesting(core.Testing.Contains(Id));
    }

    // ---- Chain role --------------------------------------------------------

    /// <summary>
    /// True when this server cannot take part in a chain.
    /// </summary>
    public bool Unchainable { get; }

    /// <summary>What the chain does with this row — <see cref="ChainRole.None"/> for a server the chain is neither through nor to.</summary>
    public ChainRole ChainRole { get; private set; }

    /// <summary>Carries the entry formula — the row the toggle would clear.</summary>
    public bool IsChainEntry => ChainRole == ChainRole.Entry;

    /// <summary>
    /// The badge's words: the first hop and the last one.
    /// </summary>
    public string ChainRoleText => ChainRole switch
    {
        ChainRole.Entry => Texts.ChainRoleEntry,
        ChainRole.Exit => Texts.ChainRoleExit,
        _ => "",
    };

    public Visibility ChainRoleVisibility => ChainRole == ChainRole.None ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>What shows the filled shield over the button — the server that has the entry.</summary>
    public Visibility ChainEntryVisibility => IsChainEntry ? Visibility.Visible : Visibility.Collapsed;
    public Visibility NotChainEntryVisibility => IsChainEntry ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>What clicking the button does — what its own icon shows already.</summary>
    public string ChainCommand => IsChainEntry ? Texts.ChainEntryUnset : Texts.ChainEntrySet;

    /// <summary>Read the role again from the core's data.</summary>
    public void RefreshChain()
    {
        // Headers are forced to None here as in the constructor, so a refresh never gives one a
        // badge.
        var role = IsHeader ? ChainRole.None : CoreData.Current.ChainRoleOf(Id, Unchainable);
        // Nothing is raised when the role is unchanged; otherwise every property derived from the
        // role is raised together so the badge, the shield and the command text cannot disagree.
        if (role == ChainRole) return;
        ChainRole = role;
        foreach (var name in new[]
        {
            nameof(ChainRole), nameof(IsChainEntry),
            nameof(ChainRoleText), nameof(ChainRoleVisibility),
            nameof(ChainEntryVisibility), nameof(NotChainEntryVisibility), nameof(ChainCommand),
        }) PropertyChanged?.Invoke(this, new(name));
    }

    private static Style Resource(string key) => (Style)Application.Current.Resources[key];
}

// ---- Subscription group --------------------------------------------------

/// <summary>
/// A heading and the servers under it. The heading carries what the subscription
/// is — name, summary, validity, update — so no server row has to repeat them.
/// </summary>
public sealed class SubscriptionGroup : INotifyPropertyChanged
{
    public SubscriptionGroup(Subscription subscription, IEnumerable<ServerRow> servers)
    {
        Id = subscription.Id;
        Title = subscription.Name;
        Summary = Wording.Summary(subscription);
        Error = subscription.LastError.Length > 0
            ? Texts.NotUpdated(FetchText.Reason(subscription.LastFailure, subscription.LastError))
            : "";
        Servers = new(servers);
        // A group built with a row already testing starts with its spinner showing.
        UpdateTesting();
    }

    // The heading for servers added by hand, which belong to no subscription.
    private SubscriptionGroup(int count, IEnumerable<ServerRow> servers)
    {
        Id = "";
        Title = Texts.AddedByHand;
        Summary = Wording.Servers(count);
        Error = "";
        Servers = new(servers);
        UpdateTesting();
    }

    public static SubscriptionGroup AddedByHand(int count, IEnumerable<ServerRow> servers) => new(count, servers);

    /// <summary>Empty for the servers added by hand, whose "header" is not a subscription and has nothing to open, update or remove.</summary>
    public string Id { get; }
    public bool IsSubscription => Id.Length > 0;
    public Visibility SubscriptionVisibility => IsSubscription ? Visibility.Visible : Visibility.Collapsed;
    public Visibility AddedByHandVisibility => IsSubscription ? Visibility.Collapsed : Visibility.Visible;

    public string Title { get; }
    public string Summary { get; }
    public string Error { get; }
    public Visibility ErrorVisibility => Error.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
    public bool IsExpanded { get; set; } = true;

    public System.Collections.ObjectModel.ObservableCollection<ServerRow> Servers { get; }
    /// <summary>
    /// Header rows are ignored, so a group holding only its header counts as having no servers.
    /// </summary>
    public bool HasServers => System.Linq.Enumerable.Any(Servers, r => !r.IsHeader);

    // ---- Spinner ------------------------------------------------------

    /// <summary>
    /// True while any of this group's servers is being tested — the heading
    /// shows a spinner in place of its icon button while this runs. Derived
    /// from the rows' own <c>IsTesting</c>, so whatever starts a test does not
    /// have to know about this class.
    /// </summary>
    public bool IsTesting { get; private set; }
    public Visibility IdleVisibility => IsTesting ? Visibility.Collapsed : Visibility.Visible;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>Recompute <see cref="IsTesting"/> from the rows. Call whenever a row's <see cref="ServerRow.IsTesting"/> changes.</summary>
    public void UpdateTesting()
    {
        // Not called from the rows themselves: whoever changes a row's testing flag must call this
        // on its group.
        var testing = System.Linq.Enumerable.Any(Servers, r => r.IsTesting);
        if (IsTesting == testing) return;
        IsTesting = testing;
        PropertyChanged?.Invoke(this, new(nameof(IsTesting)));
        PropertyChanged?.Invoke(this, new(nameof(IdleVisibility)));
    }
}
