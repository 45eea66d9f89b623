/*
 * Test fixtures. StandInCore starts the in-memory core server on a free loopback port and sets
 * SHRIMPNG_CORE to that address. It then starts the app's connection and waits until the core
 * shows as available, and ResetAsync clears core state between tests. Served is a loopback web
 * server that answers each path with its stored body, or 404.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using ShrimpCore;
using ShrimpNG.Services;
using Xunit;

namespace ShrimpNG.Tests;

[CollectionDefinition("core")]
public class CoreCollection : ICollectionFixture<StandInCore>;

/// <summary>
/// The stand-in core on a free loopback port, with the app's connection started against it the
/// way App.OnLaunched starts it.
/// </summary>
public sealed class StandInCore : IAsyncLifetime
{
    /// <summary>
    /// Static, so every restart through StartAsync reuses the same address.
    /// </summary>
    private static readonly string Address = $"http://127.0.0.1:{FreePort()}";
    private WebApplication? _app;

    /// <summary>
    /// Set in the constructor, before InitializeAsync starts the connection.
    /// </summary>
    public StandInCore() => Environment.SetEnvironmentVariable("SHRIMPNG_CORE", Address);

    public async Task InitializeAsync()
    {
        await StartAsync();
        ConnectionState.Current.Start();
        // CoreAvailable is polled rather than assumed true right after Start.
        await Eventually(() => ConnectionState.Current.CoreAvailable);
    }

    public async Task StartAsync()
    {
        _app = ShrimpCoreHost.Build(["--urls", Address]);
        await _app.StartAsync();
    }

    /// <summary>
    /// Disposing frees the port, so a test can stop the core and later call StartAsync to bring it
    /// back on the same address.
    /// </summary>
    public async Task StopAsync() => await _app!.DisposeAsync();

    public Task DisposeAsync() => StopAsync();

    /// <summary>Nothing left from another test: no connection, subscriptions, servers or chain.</summary>
    public async Task ResetAsync()
    {
        var core = CoreClient.Api;
        await core.DisconnectAsync(new());
        await core.SetChainEntryAsync(new());
        foreach (var subscription in (await core.ListSubscriptionsAsync(new())).Subscriptions)
            await core.RemoveSubscriptionAsync(new() { Id = subscription.Id });
        await CoreData.Current.RemoveServersAsync(CoreData.Current.Servers.Select(s => s.Id).ToList());
        // Status arrives through the core's stream, so it is polled instead of read straight after
        // the calls above.
        await Eventually(() => ConnectionState.Current.Status == Core.V1.Status.Disconnected);
    }

    public static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is read back and released for the server
        // to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Waits for what the core's stream brings in its own time.</summary>
    public static async Task Eventually(Func<bool> condition)
    {
        // Counts only the 20 ms delays, so the assert fails after 500 polls, about 10,000 ms.
        for (var waited = 0; !condition(); waited += 20)
        {
            Assert.True(waited < 10_000, "timed out waiting for the core");
            await Task.Delay(20);
        }
    }
}

/// <summary>A loopback web server for subscriptions: each path serves its body, or 404.</summary>
public sealed class Served : IAsyncDisposable
{
    private readonly WebApplication _app;
    private readonly string _address = $"http://127.0.0.1:{StandInCore.FreePort()}";

    public Dictionary<string, string> Bodies { get; } = [];

    private Served()
    {
        _app = WebApplication.Create(["--urls", _address]);
        // The catch-all captures everything after the first slash, so "/a/b.txt" looks up
        // "a/b.txt", the form Url takes. Bodies is read on each request, so it can be filled after
        // the server starts.
        _app.MapGet("/{**path}", (string path) => Bodies.TryGetValue(path, out var body) ? Results.Text(body) : Results.NotFound());
    }

    public static async Task<Served> StartAsync()
    {
        var served = new Served();
        await served._app.StartAsync();
        return served;
    }

    public string Url(string path) => $"{_address}/{path}";

    public ValueTask DisposeAsync() => _app.DisposeAsync();
}
