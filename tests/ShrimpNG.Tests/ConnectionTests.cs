/*
 * Tests that drive the connection through the same static singletons the pages use,
 * ConnectionState.Current and CoreData.Current, against a core run by the shared StandInCore
 * fixture. Each test starts from ResetAsync. Most tests get their servers by serving share links
 * over loopback with Served and adding that URL as a subscription, so the servers arrive through
 * the core's fetch. The "core" collection keeps these tests from running in parallel with the
 * other classes in it, since they share one core and the static state. Values that are checked
 * only after the awaited call has returned are polled with Eventually instead of asserted at once.
 */
using System.Net;
using System.Net.Sockets;
using ShrimpNG.Core.V1;
using ShrimpNG.Pages;
using ShrimpNG.Services;
using Xunit;
using static ShrimpNG.Tests.StandInCore;

namespace ShrimpNG.Tests;

// The connection's jobs as the pages run them: through ConnectionState and CoreData, against the
// stand-in core.
[Collection("core")]
public class ConnectionTests(StandInCore core) : IAsyncLifetime
{
    /// <summary>
    /// Both properties are expression-bodied, so each use reads Current again instead of holding an
    /// instance from construction.
    /// </summary>
    private static ConnectionState State => ConnectionState.Current;
    private static CoreData Data => CoreData.Current;

    /// <summary>
    /// Runs before every test, so each one starts against the core as ResetAsync leaves it, not
    /// with what an earlier test in the collection added.
    /// </summary>
    public Task InitializeAsync() => core.ResetAsync();

    /// <summary>
    /// There is nothing to undo here, because each test disposes its own Served with await using.
    /// </summary>
    public Task DisposeAsync() => Task.CompletedTask;

    // A subscription of the given share links, served on loopback and added as SubscriptionsPage adds it.
    private static async Task<(Served Served, Subscription Subscription)> SubscribeAsync(params string[] links)
    {
        // The caller owns the returned Served and must dispose it; every test here does that with
        // await using.
        var served = await Served.StartAsync();
        // The links go in one per line under the path "sub"; for example, two links give
        // "link1\nlink2".
        served.Bodies["sub"] = string.Join('\n', links);
        return (served, await Data.AddSubscriptionAsync(served.Url("sub")));
    }

    /// <summary>
    /// Single throws when no server or more than one server has the name, so every lookup also
    /// asserts that the name is unique.
    /// </summary>
    private static Server Named(string name) => Data.Servers.Single(s => s.Name == name);

    [Fact]
    public async Task The_power_button_connects_and_disconnects_and_needs_a_server()
    {
        // No server has been selected since the reset, so the toggle must leave the status
        // Disconnected and set an error rather than throw.
        await State.ToggleAsync();
        Assert.Equal(ConnectionStatus.Disconnected, State.Status);
        Assert.NotEmpty(State.Error);

        var (served, _) = await SubscribeAsync("vless://id@127.0.0.1:1#Amsterdam");
        await using var _ = served;
        await Data.SelectAsync(Named("Amsterdam").Id);
        await State.ToggleAsync();
        // Once the toggle is awaited, the state is settled: Status and Shown agree, Busy is
        // cleared, Error is empty and ServerName is the selected server's name.
        Assert.Equal((ConnectionStatus.Connected, ConnectionStatus.Connected, false, "", "Amsterdam"),
            (State.Status, State.Shown, State.Busy, State.Error, State.ServerName));
        // ConnectedSince is only checked to be within the last minute, not against an exact time.
        Assert.True(State.ConnectedSince > DateTimeOffset.Now.AddMinutes(-1));

        await State.ToggleAsync();
        Assert.Equal(ConnectionStatus.Disconnected, State.Shown);
    }

    [Fact]
    public async Task The_mode_is_saved_in_the_core_and_a_connection_goes_in_it()
    {
        await State.SetModeAsync(ConnectionMode.Proxy);
        Assert.Equal(ConnectionMode.Proxy, State.Mode);
        // The mode is read back from the core's own settings through CoreClient.Api, so this
        // checks that it was stored in the core and not only in ConnectionState.
        Assert.Equal(ConnectionMode.Proxy, (await CoreClient.Api.GetSettingsAsync(new())).Mode);

        var (served, _) = await SubscribeAsync("vless://id@127.0.0.1:1#Riga");
        await using var _ = served;
        await Data.SelectAsync(Named("Riga").Id);
        // The mode is switched before the toggle, and the connection is expected to come up in the
        // new mode.
        await State.SetModeAsync(ConnectionMode.Vpn);
        await State.ToggleAsync();
        Assert.Equal((ConnectionStatus.Connected, ConnectionMode.Vpn), (State.Status, State.Mode));
    }

    [Fact]
    public async Task A_subscription_brings_its_servers_and_a_switch_reconnects_a_live_connection()
    {
        // The first link carries type=ws and security=reality and a percent-encoded fragment. The
        // fragment becomes the server name looked up below, and the query parts make up the label
        // that Wording.Protocol gives.
        var (served, subscription) = await SubscribeAsync(
            "vless://id@127.0.0.1:1?type=ws&security=reality#%F0%9F%87%B3%F0%9F%87%B1%20Amsterdam",
            "trojan://secret@127.0.0.1:2#Frankfurt");
        await using var _ = served;
        Assert.Equal(2, subscription.ServerCount);
        var amsterdam = Named("🇳🇱 Amsterdam");
        Assert.Equal("VLESS · WS · Reality", Wording.Protocol(amsterdam));
        // A server from a subscription carries that subscription's Id. A hand-added server carries
        // "" instead (see the removal test).
        Assert.Equal(subscription.Id, Named("Frankfurt").SubscriptionId);

        await Data.SelectAsync(amsterdam.Id);
        // Assert.Same requires SelectedServer to be the same object that Data.Servers holds.
        Assert.Same(amsterdam, Data.SelectedServer);
        await State.ToggleAsync();
        // Switching while connected reconnects. ServerName has already changed when the call
        // returns, but SelectedServerId is polled.
        await Data.SwitchToAsync(Named("Frankfurt").Id);
        Assert.Equal((ConnectionStatus.Connected, "Frankfurt"), (State.Status, State.ServerName));
        await Eventually(() => State.SelectedServerId == Named("Frankfurt").Id);
    }

    [Fact]
    public async Task The_ping_test_times_a_listening_server_and_fails_a_closed_port()
    {
        // Port 0 lets the system choose a free port. The listener accepts connections, which gives
        // "Open" a port that answers.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var open = ((IPEndPoint)listener.LocalEndpoint).Port;
        // "Closed" uses the port that FreePort gives, where nothing is listening.
        var (served, _) = await SubscribeAsync($"vless://id@127.0.0.1:{open}#Open", $"vless://id@127.0.0.1:{FreePort()}#Closed");
        await using var _ = served;

        // The listener is stopped only after the test run is awaited, so Open's port answers for
        // the whole run.
        await Data.TestLatencyAsync(Data.Servers.Select(s => s.Id));
        listener.Stop();
        // A server that answers gets a value from 0 to 3000, and a failed test is stored as a
        // negative value.
        Assert.InRange(Data.Pings[Named("Open").Id], 0, 3000);
        Assert.True(Data.Pings[Named("Closed").Id] < 0);
        // After the await, no server is left in Testing.
        Assert.Empty(Data.Testing);
    }

    [Fact]
    public async Task The_chain_entry_marks_entry_and_exit_and_a_live_connection_goes_through_it()
    {
        var (served, _) = await SubscribeAsync("vless://id@127.0.0.1:1#Entry", "vless://id@127.0.0.1:2#Exit");
        await using var _ = served;
        var (entry, exit) = (Named("Entry").Id, Named("Exit").Id);
        await Data.SelectAsync(exit);
        await State.ToggleAsync();

        // Exit is selected and connected, then Entry is set as the chain entry. ChainRoleOf marks
        // the two servers as entry and exit.
        await Data.SetChainEntryAsync(entry);
        Assert.Equal((entry, "Entry"), (State.ChainEntryId, State.ChainEntryName));
        Assert.Equal((ChainRole.Entry, ChainRole.Exit), (Data.ChainRoleOf(entry, false), Data.ChainRoleOf(exit, false)));
        // The live connection's ChainVia only changes afterwards, so it is polled.
        await Eventually(() => State.ChainVia == "Entry");

        // An empty id clears the chain entry, and the former entry's role goes back to None.
        await Data.SetChainEntryAsync("");
        Assert.Equal(ChainRole.None, Data.ChainRoleOf(entry, false));
    }

    [Fact]
    public async Task Update_all_reports_the_subscription_whose_source_now_fails()
    {
        var (served, subscription) = await SubscribeAsync("vless://id@127.0.0.1:1#Oslo");
        await using var _ = served;
        // With no bodies left, the subscription URL answers 404, as the asserts below confirm.
        served.Bodies.Clear();

        // UpdateAllAsync returns the subscriptions that failed; here there is exactly one.
        var failed = Assert.Single(await Data.UpdateAllAsync());
        Assert.Equal(subscription.Id, failed.Id);
        Assert.Equal((FetchReason.HttpStatus, 404), (failed.LastFailure.Reason, failed.LastFailure.HttpStatus));
        Assert.Contains("404", FetchText.Reason(failed.LastFailure, failed.LastError));
        // A failed update keeps the servers from the last good fetch, so Oslo is still listed
        // exactly once.
        Assert.Single(Data.Servers, s => s.Name == "Oslo");
    }

    [Fact]
    public async Task Removing_a_subscription_takes_its_servers_and_a_hand_added_server_goes_alone()
    {
        var (served, subscription) = await SubscribeAsync("vless://id@127.0.0.1:1#Kyiv");
        await using var _ = served;
        // A single server link imported by hand is not tied to any subscription, so its
        // SubscriptionId is "".
        var added = Assert.Single((await Data.ImportAsync("trojan://secret@127.0.0.1:3#Mine")).Servers);
        Assert.Equal("", Named("Mine").SubscriptionId);

        // Removing the subscription takes Kyiv away but leaves the hand-added server.
        // RemoveServersAsync then removes servers by a list of ids.
        await Data.RemoveSubscriptionAsync(subscription.Id);
        Assert.Empty(Data.Subscriptions);
        Assert.Equal(["Mine"], Data.Servers.Select(s => s.Name));
        await Data.RemoveServersAsync([added.Id]);
        Assert.Empty(Data.Servers);
    }

    [Fact]
    public async Task Routing_and_settings_go_to_the_core_and_back_as_the_pages_send_them()
    {
        // RefreshAsync loads the core's routing before the test edits a clone of it and sends back
        // the whole routing.
        await Data.RefreshAsync();
        var routing = Data.Routing.Clone();
        routing.Preset = Preset.ForeignViaProxy;
        routing.Proxy.Add("example.com");
        routing.Rules.Add(new RoutingRule { Name = "Games", Enabled = true, Entries = { "process:steam.exe" }, Target = new() { Kind = RuleTargetKind.Direct } });
        await Data.SetRoutingAsync(routing);
        Assert.Equal(Preset.ForeignViaProxy, Data.Routing.Preset);
        Assert.Contains("example.com", Data.Routing.Proxy);
        // The rule is sent without an Id, and it comes back with a non-empty one from the core.
        Assert.NotEmpty(Assert.Single(Data.Routing.Rules, r => r.Name == "Games").Id);

        // SettingsPage sends only the field it changes.
        var automatic = Data.Settings.AutomaticHwid;
        // Each patch sets only one field. SubscriptionUpdate is never sent, so it stays Auto.
        await Data.SetSettingsAsync(new() { CustomHwid = "my-device" });
        await Data.SetSettingsAsync(new() { SendHwid = false });
        Assert.Equal(("my-device", false, SubscriptionUpdate.Auto), (Data.Settings.Hwid, Data.Settings.SendHwid, Data.Settings.SubscriptionUpdate));
        // Sending an empty CustomHwid makes Hwid fall back to the automatic value saved above.
        await Data.SetSettingsAsync(new() { CustomHwid = "", SendHwid = true });
        Assert.Equal(automatic, Data.Settings.Hwid);
    }

    [Fact]
    public void Sort_by_ping_orders_each_subscription_run_and_keeps_headers_in_place()
    {
        // S builds a bare server; it belongs to subscription "a" unless another one is given.
        Server S(string id, string subscription = "a", bool header = false) => new() { Id = id, SubscriptionId = subscription, CategoryHeader = header };
        // Pings is shared static state, so it is cleared before the test and again in the finally
        // block. SortByPing is reset there as well.
        Data.Pings.Clear();
        (Data.Pings["slow"], Data.Pings["fast"], Data.Pings["dead"], Data.Pings["b-fast"]) = (300, 40, -1, 10);
        AppSettings.Current.SortByPing = true;
        try
        {
            var ordered = Data.Ordered([S("head", header: true), S("dead"), S("unknown"), S("slow"), S("fast"), S("b-fast", "b")]);
            // The header stays first. Within run "a", servers are ordered fast (40), slow (300),
            // unknown (no ping), dead (-1). b-fast stays after run "a" even with the lowest ping
            // (10), because sorting never crosses subscription runs.
            Assert.Equal(["head", "fast", "slow", "unknown", "dead", "b-fast"], ordered.Select(s => s.Id));
        }
        finally
        {
            AppSettings.Current.SortByPing = false;
            Data.Pings.Clear();
        }
    }

    [Fact]
    public async Task The_core_going_away_and_coming_back_is_seen_and_the_data_follows()
    {
        var (served, _) = await SubscribeAsync("vless://id@127.0.0.1:1#Tallinn");
        await using var _ = served;

        // The app has to notice the core going away and coming back on its own, so CoreAvailable
        // is polled both times.
        await core.StopAsync();
        await Eventually(() => !State.CoreAvailable);
        await core.StartAsync();
        await Eventually(() => State.CoreAvailable);
        // The core that came back is a new one, with nothing in it yet.
        await Eventually(() => Data.Subscriptions.Count == 0);
    }

    [Fact]
    public async Task A_sessions_log_reads_back_in_lines_that_LogLine_splits()
    {
        // The log level is set to info before connecting, so the session's records are written.
        await CoreClient.Api.SetLogLevelAsync(new() { Level = "info" });
        var (served, _) = await SubscribeAsync("vless://id@127.0.0.1:1#Vilnius");
        await using var _ = served;
        await Data.SelectAsync(Named("Vilnius").Id);
        await State.ToggleAsync();
        // One connect followed by one disconnect makes the session read below, with 2 records and
        // no longer active.
        await State.ToggleAsync();

        var session = (await CoreClient.Api.ListLogSessionsAsync(new())).Sessions[0];
        Assert.Equal(("Vilnius", false, 2), (session.ServerName, session.Active, session.Records));
        var read = await CoreClient.Api.ReadLogAsync(new() { SessionId = session.Id });
        // Next equals Size, so a single read from the start returned the whole log.
        Assert.Equal(read.Size, read.Next);
        var lines = read.Lines.Select(l => LogLine.Parse(l, withDate: false)).ToList();
        // LogLine.Parse with withDate false gives each line the kind "I" and a 12-character time.
        Assert.All(lines, l => Assert.Equal(("I", 12), (l.Kind, l.Time.Length)));
        Assert.StartsWith("connected to Vilnius", lines[0].Text);
    }
}
