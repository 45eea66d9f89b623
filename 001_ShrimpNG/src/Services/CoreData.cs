using System.ComponentModel;
using Grpc.Core;
using ShrimpNG.Core.V1;

namespace ShrimpNG.Services;

// The core's data, published to the UI: subscriptions, servers, routing and
// settings, refreshed whenever the core reports a change.
public sealed class CoreData {
    /// <summary>
    /// Single shared instance; constructing it subscribes to ConnectionState and may start a
    /// refresh, so the first access has side effects.
    /// </summary>
    public static CoreData Current { get; } = new();

    /// <summary>
    /// Replaced as a whole on each refresh, never mutated in place, so a reader holding the old
    /// list sees a consistent snapshot.
    /// </summary>
    public IReadOnlyList<Subscription> Subscriptions { get; private set; } = [];
    public IReadOnlyList<Server> Servers { get; private set; } = [];

    /// <summary>
    /// Empty until the first refresh or until ConnectionState reports a selection.
    /// </summary>
    public string SelectedServerId { get; private set; } = "";

    // Ping results by server id, in milliseconds. A negative value means a
    // timeout. Filled by TestLatencyAsync.
    public Dictionary<string, int> Pings { get; } = new();

    // Identifiers that have already been sent to the core, so as not to run the
    // same server twice.
    private readonly HashSet<string> _testing = new();

    /// <summary>
    /// Private so that only Current exists; a second instance would subscribe to ConnectionState
    /// again and refresh twice.
    /// </summary>
    private CoreData() {
        ConnectionState.Current.PropertyChanged += OnConnectionChanged;

        // A panel started before the core can't ask; once it appears, the data
        // is fetched. A restarted core raises the version and we refresh.
        if (ConnectionState.Current.CoreAvailable) {
            _ = TryRefreshAsync();
        }
    }

    /// <summary>
    /// False until RefreshAsync has completed once; Routing and Settings are unset before then.
    /// </summary>
    public bool IsLoaded { get; private set; }

    // Identifiers of servers currently being tested. UI reads set to show
    // the waiting color without repeated RPCs.
    public IReadOnlySet<string> Testing => _testing;

    /// <summary>
    /// Assigned by RefreshAsync and SetRoutingAsync; unset until the first successful refresh.
    /// </summary>
    public Routing Routing { get; private set; }

    public Settings Settings { get; private set; }

    public event EventHandler? Changed;

    // A single ping result for this server. The badge will be repainted alone,
    // without refreshing the entire sidebar.
    public event EventHandler<string>? PingChanged;

    public event EventHandler? RoutingChanged;

    /// <summary>
    /// Null when the selected id is empty or no longer in the list, for example after its
    /// subscription was removed.
    /// </summary>
    public Server? SelectedServer =>
        Servers.FirstOrDefault(s => s.Id == SelectedServerId);

    // Without SortByPing the servers keep the core's order. With it, each run
    // of servers from one subscription is sorted by ping, ascending; group
    // headers stay where they are.
    public IEnumerable<Server> Ordered(IEnumerable<Server> servers) {
        if (!AppSettings.Current.SortByPing) {
            return servers;
        }

        var ordered = new List<Server>();
        var run = new List<Server>();

        void Flush() {
            // OrderBy is a stable sort, so servers with equal rank keep the core's order. With
            // pings 80, timeout and none, the order is 80, none, timeout.
            ordered.AddRange(run.OrderBy(PingRank));
            run.Clear();
        }

        foreach (var server in servers) {
            // A header ends the current run, so servers are never sorted across a header.
            if (server.CategoryHeader) {
                Flush();
                ordered.Add(server);
                continue;
            }

            // A new subscription group is re-sorted starting from zero.
            if (run.Count > 0 && run[0].SubscriptionId != server.SubscriptionId) {
                Flush();
            }

            run.Add(server);
        }

        // Emits the trailing run that no header or subscription change has closed.
        Flush();
        return ordered;
    }

    // Servers without group headings are the same set that TestLatency
    // considers.
    public static IEnumerable<Server> ServersOnly(IEnumerable<Server> servers) =>
        servers.Where(s => !s.CategoryHeader);

    // Lower is better. The unmeasured are behind the measured ones, and a
    // timeout is at the end. Ties keep the order the core returned.
    private long PingRank(Server server) =>
        Pings.TryGetValue(server.Id, out var delay)
            ? delay < 0 ? long.MaxValue : delay
            : long.MaxValue - 1;

    // Re-sort the list that is already loaded, without asking the core again.
    public void Reorder() => Changed?.Invoke(this, EventArgs.Empty);

    public Subscription? SubscriptionOf(Server server) =>
        Subscriptions.FirstOrDefault(s => s.Id == server.SubscriptionId);

    private void OnConnectionChanged(object? sender, PropertyChangedEventArgs e) {
        var c = ConnectionState.Current;
        // Returning here matters because the full refresh already brings in the selection, chain
        // and version.
        if (e.PropertyName == nameof(ConnectionState.CoreAvailable) && c.CoreAvailable) {
            _ = TryRefreshAsync();
            return;
        }

        // Changed from elsewhere (another panel, a relaunch): take the
        // selection from the core without asking it again.
        if (e.PropertyName == nameof(ConnectionState.SelectedServerId) && c.SelectedServerId != SelectedServerId) {
            // The id is taken without checking that it is in Servers; SelectedServer stays null
            // until a refresh brings it.
            SelectedServerId = c.SelectedServerId;
            Changed?.Invoke(this, EventArgs.Empty);
            return;
        }

        if (e.PropertyName is nameof(ConnectionState.ChainEntryId)
            or nameof(ConnectionState.ChainEntryName)) {
            Changed?.Invoke(this, EventArgs.Empty);
            return;
        }

        if (e.PropertyName == nameof(ConnectionState.DataVersion)) {
            _ = TryRefreshAsync();
        }
    }

    /// <summary>
    /// The four calls run in sequence and are assigned only after all succeed, so a failing call
    /// leaves the previous data untouched. An RpcException propagates; use TryRefreshAsync where
    /// failure is expected.
    /// </summary>
    public async Task RefreshAsync() {
        var subs = await CoreClient.Api.ListSubscriptionsAsync(new ListSubscriptionsRequest());
        var servers = await CoreClient.Api.ListServersAsync(new ListServersRequest());
        var routing = await CoreClient.Api.GetRoutingAsync(new GetRoutingRequest());
        var settings = await CoreClient.Api.GetSettingsAsync(new GetSettingsRequest());

        Subscriptions = subs.Subscriptions.ToList();
        Servers = servers.Servers.ToList();
        SelectedServerId = servers.SelectedServerId;
        Routing = routing;
        Settings = settings;
        IsLoaded = true;
        // Changed fires before RoutingChanged; both fire on every refresh even if nothing differs.
        Changed?.Invoke(this, EventArgs.Empty);
        RoutingChanged?.Invoke(this, EventArgs.Empty);
    }

    public async Task TryRefreshAsync() {
        try {
            await RefreshAsync();
        }
        catch (Grpc.Core.RpcException) {
            // The core is not ready yet; a later change refreshes again.
        }
    }

    public async Task SelectAsync(string id) {
        await CoreClient.Api.SelectServerAsync(new SelectServerRequest { Id = id });
        // Set only after the core accepted the call; if it throws, the local selection is
        // unchanged.
        SelectedServerId = id;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    // Choosing another server: the selection is saved in the core, and a live
    // connection is reconnected through ConnectAsync.
    public async Task SwitchToAsync(string id) {
        await SelectAsync(id);
        if (ConnectionState.Current.Status == ConnectionStatus.Connected) {
            await ConnectionState.Current.ConnectAsync();
        }
    }

    // How this server relates to the two-hop chain. The chain is dormant when
    // the panel doesn't know the entry name.
    public ChainRole ChainRoleOf(string id, bool unchainable) {
        var c = ConnectionState.Current;
        // The entry name, not the id, decides whether the chain is active.
        if (c.ChainEntryName.Length == 0) {
            return ChainRole.None;
        }
        if (id == c.ChainEntryId) {
            return ChainRole.Entry;
        }

        // Only the selected server can be the exit, and not when it cannot be chained.
        return id != SelectedServerId || unchainable ? ChainRole.None : ChainRole.Exit;
    }

    public async Task SetChainEntryAsync(string id) {
        await CoreClient.Api.SetChainEntryAsync(new SetChainEntryRequest { ServerId = id });

        // The name is known here, in the list, so as not to wait for the next
        // refresh of the data.
        var name = id.Length == 0
            ? ""
            : (Servers.FirstOrDefault(s => s.Id == id)?.Name.Trim() ?? "");
        ConnectionState.Current.SetChainEntry(id, name);

        // The entry changed: a live route switches exactly like manual ConnectAsync.
        if (ConnectionState.Current.Status == ConnectionStatus.Connected) {
            await ConnectionState.Current.ConnectAsync();
        }
    }

    public async Task<Subscription> AddSubscriptionAsync(string url) {
        var added = await CoreClient.Api.AddSubscriptionAsync(new AddSubscriptionRequest { Url = url });
        await RefreshAsync();
        return added;
    }

    public async Task<IReadOnlyList<Subscription>> UpdateAllAsync() {
        // One at a time: the subscriptions are updated one after another.
        var failed = new List<Subscription>();
        // Copied first because RefreshAsync replaces Subscriptions; a failing RPC throws and skips
        // the final refresh.
        foreach (var sub in Subscriptions.ToList()) {
            var updated = await CoreClient.Api.UpdateSubscriptionAsync(
                new UpdateSubscriptionRequest { Id = sub.Id });
            // A per-subscription error comes back in LastError instead of an exception, so one bad
            // subscription does not stop the rest.
            if (updated.LastError.Length > 0) {
                failed.Add(updated);
            }
        }

        await RefreshAsync();
        return failed;
    }

    public async Task RemoveSubscriptionAsync(string id) {
        await CoreClient.Api.RemoveSubscriptionAsync(new RemoveSubscriptionRequest { Id = id });
        await RefreshAsync();
    }

    public async Task<ImportResponse> ImportAsync(string text) {
        var imported = await CoreClient.Api.ImportAsync(new ImportRequest { Text = text });
        await RefreshAsync();
        return imported;
    }

    public async Task RemoveServersAsync(IEnumerable<string> ids) {
        var request = new RemoveServersRequest();
        request.Ids.AddRange(ids);
        await CoreClient.Api.RemoveServersAsync(request);
        await RefreshAsync();
    }

    public async Task SetRoutingAsync(Routing routing) {
        // The core's returned copy is stored, not the argument, so the UI shows what the core
        // accepted.
        Routing = await CoreClient.Api.SetRoutingAsync(new SetRoutingRequest { Routing = routing });
        RoutingChanged?.Invoke(this, EventArgs.Empty);
    }

    public async Task SetSettingsAsync(Settings settings) {
        // Unlike routing, no event is raised here.
        Settings = await CoreClient.Api.SetSettingsAsync(new SetSettingsRequest { Settings = settings });
    }

    // Measures the listed servers that are not already being measured.
    public async Task TestLatencyAsync(IEnumerable<string> ids) {
        var request = new TestLatencyRequest {
            Method = AppSettings.Current.PingMethod switch {
                "tcp" => LatencyMethod.Tcp,
                "tls" => LatencyMethod.Tls,
                _ => LatencyMethod.Http
            }
        };

        // Group headings are not measured.
        var headers = Servers.Where(s => s.CategoryHeader)
            .Select(s => s.Id).ToHashSet();
        foreach (var id in ids) {
            // Add returns false for an id already under test, so a concurrent call never sends the
            // same server twice.
            if (!headers.Contains(id) && _testing.Add(id)) {
                request.ServerIds.Add(id);
            }
        }

        if (request.ServerIds.Count == 0) {
            return;
        }

        // In flight, not the answered. If the stream is interrupted, these do
        // not remain: the finally block must not leave the colors whirling on.
        var pending = new HashSet<string>(request.ServerIds);
        foreach (var id in pending) {
            // Signals the waiting state for each newly queued server before the stream opens.
            PingChanged?.Invoke(this, id);
        }

        try {
            using var call = CoreClient.Api.TestLatency(request);
            await foreach (var r in call.ResponseStream.ReadAllAsync()) {
                Pings[r.ServerId] = r.DelayMs;
                _testing.Remove(r.ServerId);
                pending.Remove(r.ServerId);
                PingChanged?.Invoke(this, r.ServerId);
            }
        }
        finally {
            foreach (var id in pending) {
                _testing.Remove(id);
                PingChanged?.Invoke(this, id);
            }

            if (AppSettings.Current.SortByPing) {
                // Re-sorts once at the end, even after a failure, instead of on every result.
                Reorder();
            }
        }
    }
}

/// <summary>What a server is in the two-hop chain: its entry, its exit, or neither.</summary>
public enum ChainRole { None, Entry, Exit }
