// Stand-in for the ShrimpNG core service: the Core gRPC service, with its state in memory.
using System.Net.Sockets;
using System.Threading.Channels;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using ShrimpNG.Core.V1;
using RpcStatus = Google.Rpc.Status;
using Status = ShrimpNG.Core.V1.Status;

namespace ShrimpCore;

public sealed class CoreService(IConfiguration config, IHostApplicationLifetime lifetime) : Core.CoreBase
{
    private static readonly string[] Levels = ["off", "error", "warning", "info", "debug"];

    private sealed record Entry(Server Server, string Link, string Host, int Port);

    private readonly object _gate = new();
    private readonly List<Subscription> _subscriptions = [];
    private readonly List<Entry> _servers = [];
    private readonly List<Channel<State>> _watchers = [];
    private readonly Logs _logs = new();
    private readonly Dictionary<string, byte[]> _geoData = [];
    private int _nextId;
    private ulong _version = 1;
    private string _selected = "";
    private string _chainEntry = "", _chainEntryName = "";
    private Routing _routing = new() { Preset = Preset.RussiaDirect };
    private readonly Settings _settings = NewSettings();
    private readonly GeoFiles _geo = NewGeoFiles(config);
    private State _connection = new() { Status = Status.Disconnected };
    private string _error = "";

    private static Settings NewSettings()
    {
        // The automatic id is this machine's own, as the real core derives it.
        var hwid = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)))[..16].ToLowerInvariant();
        return new Settings
        {
            SubscriptionUpdate = SubscriptionUpdate.Auto, Mode = Mode.Vpn, SendHwid = true, CustomHwid = "",
            AutomaticHwid = hwid, Hwid = hwid, CoreEngine = CoreEngine.Rynet,
        };
    }

    // The geo files' sources come from the configuration (GeoSources, separated by ';').
    private static GeoFiles NewGeoFiles(IConfiguration config)
    {
        var geo = new GeoFiles { AutoUpdate = true };
        geo.Sources.AddRange((config["GeoSources"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        geo.Source = geo.Sources.FirstOrDefault() ?? "";
        return geo;
    }

    // ---- State ----

    public override Task<Info> GetInfo(GetInfoRequest request, ServerCallContext context) =>
        Task.FromResult(new Info { CoreVersion = typeof(CoreService).Assembly.GetName().Version?.ToString(3) ?? "" });

    public override async Task WatchState(WatchStateRequest request, IServerStreamWriter<State> responseStream, ServerCallContext context)
    {
        var channel = Channel.CreateUnbounded<State>();
        lock (_gate)
        {
            _watchers.Add(channel);
            channel.Writer.TryWrite(CurrentState());
        }
        // The stream ends with the call, or when the server stops.
        using var end = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken, lifetime.ApplicationStopping);
        try
        {
            await foreach (var state in channel.Reader.ReadAllAsync(end.Token))
                await responseStream.WriteAsync(state);
        }
        catch (OperationCanceledException) { }
        finally
        {
            lock (_gate) _watchers.Remove(channel);
        }
    }

    private State CurrentState()
    {
        var state = _connection.Clone();
        if (state.Status != Status.Connected) state.Mode = _settings.Mode;
        state.Error = _error;
        state.SelectedServerId = _selected;
        state.DataVersion = _version;
        state.CoreEngine = state.Status == Status.Connected ? _settings.CoreEngine : CoreEngine.Unspecified;
        state.ChainEntryId = _chainEntry;
        state.ChainEntryName = _chainEntryName;
        if (_chainEntry.Length > 0 && state.Status == Status.Connected)
        {
            var entry = Find(_chainEntry);
            var exit = Find(state.ServerId);
            if (entry is null) state.ChainSkip = ChainSkip.EntryGone;
            else if (entry == exit) state.ChainSkip = ChainSkip.Same;
            else if (exit?.Server.Unchainable == true)
            {
                state.ChainSkip = ChainSkip.ExitProtocol;
                state.ChainSkipProtocol = exit.Server.Protocol;
            }
            else state.ChainVia = entry.Server.Name;
        }
        return state;
    }

    // Called under the lock after every change; dataChanged for subscriptions, servers, routing
    // and settings.
    private void Publish(bool dataChanged = false)
    {
        if (dataChanged) _version++;
        var state = CurrentState();
        foreach (var watcher in _watchers) watcher.Writer.TryWrite(state);
    }

    private Entry? Find(string id) => _servers.FirstOrDefault(e => e.Server.Id == id);

    private string NewId(string kind) => $"{kind}{++_nextId}";

    // ---- Subscriptions ----

    public override Task<ListSubscriptionsResponse> ListSubscriptions(ListSubscriptionsRequest request, ServerCallContext context)
    {
        lock (_gate) return Task.FromResult(new ListSubscriptionsResponse { Subscriptions = { _subscriptions.Select(s => s.Clone()) } });
    }

    public override async Task<Subscription> AddSubscription(AddSubscriptionRequest request, ServerCallContext context)
    {
        try
        {
            return await AddAsync(request.Url, context.CancellationToken);
        }
        catch (FetchException e)
        {
            throw Failed(StatusCode.FailedPrecondition, e.Message, e.Failure);
        }
    }

    private async Task<Subscription> AddAsync(string url, CancellationToken token)
    {
        url = url.Trim();
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Scheme is not ("http" or "https"))
            throw new RpcException(new(StatusCode.InvalidArgument, $"not an http(s) address: {url}"));
        lock (_gate)
            if (_subscriptions.Any(s => SameAddress(s.Url, url)))
                throw new RpcException(new(StatusCode.AlreadyExists, $"subscription already added: {url}"));
        var links = await Fetch.LinksAsync(uri, token);
        lock (_gate)
        {
            if (_subscriptions.Any(s => SameAddress(s.Url, url)))
                throw new RpcException(new(StatusCode.AlreadyExists, $"subscription already added: {url}"));
            var name = uri.Fragment.Length > 1 ? Uri.UnescapeDataString(uri.Fragment[1..]) : uri.Host;
            var subscription = new Subscription { Id = NewId("sub"), Url = url, Name = name };
            _subscriptions.Add(subscription);
            PutServers(subscription, links);
            Log('I', $"subscription {name} added: {subscription.ServerCount} servers");
            Publish(dataChanged: true);
            return subscription.Clone();
        }
    }

    private static bool SameAddress(string a, string b) =>
        string.Equals(a.Split('#')[0], b.Split('#')[0], StringComparison.OrdinalIgnoreCase);

    // The subscription's servers become these links; a link it had before keeps its server id.
    private void PutServers(Subscription subscription, List<Fetch.Link> links)
    {
        var before = _servers.Where(e => e.Server.SubscriptionId == subscription.Id).ToList();
        var at = before.Count > 0 ? _servers.IndexOf(before[0]) : _servers.FindIndex(e => e.Server.SubscriptionId.Length == 0);
        _servers.RemoveAll(before.Contains);
        var entries = links.Select(link => NewEntry(link, subscription.Id, before.FirstOrDefault(e => e.Link == link.Text)?.Server.Id)).ToList();
        _servers.InsertRange(at < 0 ? _servers.Count : at, entries);
        subscription.ServerCount = entries.Count;
        subscription.UpdatedAtMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        subscription.LastError = "";
        subscription.LastFailure = null;
    }

    private Entry NewEntry(Fetch.Link link, string subscriptionId, string? id = null) => new(new Server
    {
        Id = id ?? NewId("srv"), SubscriptionId = subscriptionId, Name = link.Name, Protocol = link.Protocol,
        Transport = link.Transport, Security = link.Security,
    }, link.Text, link.Host, link.Port);

    public override async Task<Subscription> UpdateSubscription(UpdateSubscriptionRequest request, ServerCallContext context)
    {
        string url;
        lock (_gate) url = Subscription(request.Id).Url;
        List<Fetch.Link>? links = null;
        FetchException? failure = null;
        try { links = await Fetch.LinksAsync(new Uri(url), context.CancellationToken); }
        catch (FetchException e) { failure = e; }
        lock (_gate)
        {
            var subscription = Subscription(request.Id);
            if (links is not null) PutServers(subscription, links);
            else
            {
                subscription.LastError = failure!.Message;
                subscription.LastFailure = failure.Failure;
                Log('W', $"subscription {subscription.Name} not updated: {failure.Message}");
            }
            Publish(dataChanged: true);
            return subscription.Clone();
        }
    }

    private Subscription Subscription(string id) => _subscriptions.FirstOrDefault(s => s.Id == id)
        ?? throw new RpcException(new(StatusCode.NotFound, $"no subscription {id}"));

    public override Task<RemoveSubscriptionResponse> RemoveSubscription(RemoveSubscriptionRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            _subscriptions.Remove(Subscription(request.Id));
            DropServers(e => e.Server.SubscriptionId == request.Id);
            return Task.FromResult(new RemoveSubscriptionResponse());
        }
    }

    private void DropServers(Predicate<Entry> which)
    {
        _servers.RemoveAll(which);
        if (Find(_selected) is null) _selected = "";
        Publish(dataChanged: true);
    }

    public override async Task<ImportResponse> Import(ImportRequest request, ServerCallContext context)
    {
        var response = new ImportResponse();
        foreach (var line in request.Text.Split((char[])['\r', '\n', ' ', '\t'], StringSplitOptions.RemoveEmptyEntries))
        {
            try
            {
                if (line.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || line.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    response.Subscriptions.Add(await AddAsync(line, context.CancellationToken));
                else if (Fetch.Parse(line) is { } link)
                    lock (_gate)
                    {
                        var entry = NewEntry(link, "");
                        _servers.Add(entry);
                        response.Servers.Add(entry.Server.Clone());
                        Publish(dataChanged: true);
                    }
                else
                    throw new RpcException(new(StatusCode.InvalidArgument, $"neither an http(s) address nor a share link: {line}"));
            }
            catch (RpcException e)
            {
                response.Failures.Add(new ImportFailure { Url = line, Code = (int)e.StatusCode, Message = e.Status.Detail });
            }
            catch (FetchException e)
            {
                response.Failures.Add(new ImportFailure { Url = line, Code = (int)StatusCode.FailedPrecondition, Message = e.Message, Failure = e.Failure });
            }
        }
        return response;
    }

    private static RpcException Failed(StatusCode code, string message, FetchFailure failure) =>
        new RpcStatus { Code = (int)code, Message = message, Details = { Any.Pack(failure) } }.ToRpcException();

    // ---- Servers ----

    public override Task<ListServersResponse> ListServers(ListServersRequest request, ServerCallContext context)
    {
        lock (_gate)
            return Task.FromResult(new ListServersResponse { Servers = { _servers.Select(e => e.Server.Clone()) }, SelectedServerId = _selected });
    }

    public override Task<SelectServerResponse> SelectServer(SelectServerRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            _selected = Server(request.Id).Server.Id;
            Publish();
            return Task.FromResult(new SelectServerResponse());
        }
    }

    private Entry Server(string id) => Find(id) ?? throw new RpcException(new(StatusCode.NotFound, $"no server {id}"));

    public override Task<RemoveServersResponse> RemoveServers(RemoveServersRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            DropServers(e => request.Ids.Contains(e.Server.Id));
            return Task.FromResult(new RemoveServersResponse());
        }
    }

    public override Task<SetChainEntryResponse> SetChainEntry(SetChainEntryRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            _chainEntryName = request.ServerId.Length == 0 ? "" : Server(request.ServerId).Server.Name;
            _chainEntry = request.ServerId;
            Publish();
            return Task.FromResult(new SetChainEntryResponse());
        }
    }

    // ---- Connection ----

    public override Task<State> Connect(ConnectRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            if (Find(_selected) is not { } entry)
            {
                _error = "no server selected";
                Publish();
                return Task.FromResult(CurrentState());
            }
            EndSession();
            var mode = request.Mode == Mode.Unspecified ? _settings.Mode : request.Mode;
            var subscription = _subscriptions.FirstOrDefault(s => s.Id == entry.Server.SubscriptionId);
            _error = "";
            _connection = new State
            {
                Status = Status.Connected, Mode = mode, ServerId = entry.Server.Id, ServerName = entry.Server.Name,
                ProxyHost = "127.0.0.1", ProxyPort = config.GetValue<uint>("ProxyPort", 10808),
                ConnectedAtMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
            _logs.Begin(new LogSession
            {
                Id = NewId("log"), StartedAtMs = _connection.ConnectedAtMs, Active = true, ServerId = entry.Server.Id,
                ServerName = entry.Server.Name, Address = $"{entry.Host}:{entry.Port}", SubscriptionId = entry.Server.SubscriptionId,
                SubscriptionName = subscription?.Name ?? "", Mode = mode,
            });
            Log('I', $"connected to {entry.Server.Name} ({entry.Host}:{entry.Port}), {mode} mode");
            Publish();
            return Task.FromResult(CurrentState());
        }
    }

    public override Task<State> Disconnect(DisconnectRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            EndSession();
            _connection = new State { Status = Status.Disconnected };
            Publish();
            return Task.FromResult(CurrentState());
        }
    }

    private void EndSession()
    {
        if (_connection.Status != Status.Connected) return;
        Log('I', $"disconnected from {_connection.ServerName}");
        _logs.End();
    }

    public override async Task TestLatency(TestLatencyRequest request, IServerStreamWriter<LatencyResult> responseStream, ServerCallContext context)
    {
        List<(string Id, string Host, int Port)> targets;
        lock (_gate) targets = request.ServerIds.Select(Find).OfType<Entry>().Select(e => (e.Server.Id, e.Host, e.Port)).ToList();
        await foreach (var result in Task.WhenEach(targets.Select(t => MeasureAsync(t.Id, t.Host, t.Port))))
            await responseStream.WriteAsync(await result);
    }

    // The time a TCP connect to the server takes, at most three seconds.
    private static async Task<LatencyResult> MeasureAsync(string id, string host, int port)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(3));
        using var socket = new TcpClient();
        var started = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            await socket.ConnectAsync(host, port, timeout.Token);
            return new LatencyResult { ServerId = id, DelayMs = (int)Math.Max(1, started.ElapsedMilliseconds) };
        }
        catch (Exception e) when (e is SocketException or OperationCanceledException)
        {
            return new LatencyResult { ServerId = id, DelayMs = -1, Error = e is SocketException ? e.Message : "timeout" };
        }
    }

    // ---- Routing, settings, geo files ----

    public override Task<Routing> GetRouting(GetRoutingRequest request, ServerCallContext context)
    {
        lock (_gate) return Task.FromResult(_routing.Clone());
    }

    public override Task<Routing> SetRouting(SetRoutingRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            var routing = request.Routing ?? new Routing();
            if (routing.Preset == Preset.Unspecified) routing.Preset = _routing.Preset;
            foreach (var rule in routing.Rules)
            {
                if (rule.Id.Length == 0) rule.Id = NewId("rule");
                var server = rule.Target?.Kind == RuleTargetKind.Server ? rule.Target : null;
                var target = server is null ? null : Find(server.ServerId);
                rule.TargetMissing = server is not null && target is null;
                if (target is not null) server!.ServerName = target.Server.Name;
            }
            _routing = routing;
            Publish(dataChanged: true);
            return Task.FromResult(_routing.Clone());
        }
    }

    public override Task<Settings> GetSettings(GetSettingsRequest request, ServerCallContext context)
    {
        lock (_gate) return Task.FromResult(_settings.Clone());
    }

    public override Task<Settings> SetSettings(SetSettingsRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            var given = request.Settings ?? new Settings();
            if (given.SubscriptionUpdate != SubscriptionUpdate.Unspecified) _settings.SubscriptionUpdate = given.SubscriptionUpdate;
            if (given.Mode != Mode.Unspecified) _settings.Mode = given.Mode;
            if (given.HasSendHwid) _settings.SendHwid = given.SendHwid;
            if (given.HasCustomHwid) _settings.CustomHwid = given.CustomHwid.Trim();
            if (given.CoreEngine != CoreEngine.Unspecified) _settings.CoreEngine = given.CoreEngine;
            _settings.Hwid = _settings.CustomHwid.Length > 0 ? _settings.CustomHwid : _settings.AutomaticHwid;
            Publish(dataChanged: true);
            return Task.FromResult(_settings.Clone());
        }
    }

    public override Task<GeoFiles> GetGeoFiles(GetGeoFilesRequest request, ServerCallContext context)
    {
        lock (_gate) return Task.FromResult(_geo.Clone());
    }

    public override Task<GeoFiles> SetGeoFiles(SetGeoFilesRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            if (request.HasSource && !_geo.Sources.Contains(request.Source))
                throw new RpcException(new(StatusCode.InvalidArgument, $"unknown geo files source: {request.Source}"));
            if (request.HasAutoUpdate) _geo.AutoUpdate = request.AutoUpdate;
            if (request.HasSource) _geo.Source = request.Source;
            return Task.FromResult(_geo.Clone());
        }
    }

    public override async Task<UpdateGeoFilesResponse> UpdateGeoFiles(UpdateGeoFilesRequest request, ServerCallContext context)
    {
        string source;
        lock (_gate)
        {
            source = _geo.Source;
            _geo.Updating = true;
        }
        var response = new UpdateGeoFilesResponse();
        foreach (var name in new[] { "geoip.dat", "geosite.dat" })
        {
            var data = await Fetch.FileAsync(source, name, context.CancellationToken);
            lock (_gate)
            {
                var outcome = data switch
                {
                    null => GeoFileOutcome.Unreachable,
                    // An HTML page or nothing at all is what a network that replaces answers sends.
                    [] or [(byte)'<', ..] => GeoFileOutcome.NotGeoFile,
                    _ when _geoData.TryGetValue(name, out var held) && held.AsSpan().SequenceEqual(data) => GeoFileOutcome.Unchanged,
                    _ => GeoFileOutcome.Updated,
                };
                if (outcome == GeoFileOutcome.Updated)
                {
                    _geoData[name] = data!;
                    _geo.UpdatedAtMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                }
                response.Results.Add(new GeoFileResult { Name = name, Outcome = outcome });
            }
        }
        lock (_gate)
        {
            _geo.Updating = false;
            response.State = _geo.Clone();
        }
        return response;
    }

    // ---- Logs ----

    // A line for the service log and the running session's, when the level records its kind.
    private void Log(char kind, string text)
    {
        if ("EWID".IndexOf(kind) + 1 <= Array.IndexOf(Levels, _logs.Level))
            _logs.Write($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {kind} {text}");
    }

    public override Task<LogSettings> GetLogSettings(GetLogSettingsRequest request, ServerCallContext context)
    {
        lock (_gate) return Task.FromResult(_logs.Settings());
    }

    public override Task<LogSettings> SetLogLevel(SetLogLevelRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            if (!Levels.Contains(request.Level))
                throw new RpcException(new(StatusCode.InvalidArgument, $"unknown log level: {request.Level}"));
            _logs.Level = request.Level;
            Log('I', $"log level {request.Level}");
            return Task.FromResult(_logs.Settings());
        }
    }

    public override Task<ListLogSessionsResponse> ListLogSessions(ListLogSessionsRequest request, ServerCallContext context)
    {
        lock (_gate) return Task.FromResult(new ListLogSessionsResponse { Sessions = { _logs.Sessions() } });
    }

    public override Task<ReadLogResponse> ReadLog(ReadLogRequest request, ServerCallContext context)
    {
        lock (_gate)
            return Task.FromResult(request.HasSessionId
                ? _logs.ReadSession(request.SessionId, request.Offset) ?? throw new RpcException(new(StatusCode.NotFound, $"no log session {request.SessionId}"))
                : _logs.ReadService(request.Offset));
    }

    public override Task<ClearLogResponse> ClearLog(ClearLogRequest request, ServerCallContext context)
    {
        lock (_gate)
        {
            if (request.Sessions) _logs.ClearSessions();
            if (request.Service) _logs.ClearService();
            return Task.FromResult(new ClearLogResponse());
        }
    }
}
