/*
 * Tests for updates, built entirely here. Payload writes a release as JSON, Envelope signs its
 * UTF-8 bytes with a fresh P-256 key using SHA-256, and Publish serves the result as the stable
 * feed on loopback. UpdateClient is given the served origin and the public key, then checks,
 * verifies, downloads and opens the installer. xUnit makes a new instance for each test, so each
 * test has its own key, server and temporary cache; InitializeAsync and DisposeAsync start and
 * stop the server, and Dispose deletes the cache.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ShrimpNG.Services;
using ShrimpNG.Updates;
using Xunit;

namespace ShrimpNG.Tests;

// The app's updates: a signed feed served on loopback, signed here with a key made here.
public sealed class UpdateTests : IAsyncLifetime, IDisposable
{
    /// <summary>
    /// These 21 ASCII bytes are the served installer. Their length is the feed's size and their
    /// SHA-256 is its default hash.
    /// </summary>
    private const string Installer = "MZ installer of 2.4.1";
    private readonly ECDsa _key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
    private readonly string _cache = Directory.CreateTempSubdirectory("shrimpng-updates").FullName;
    private Served _served = null!;
    private Uri _origin = null!;

    public async Task InitializeAsync()
    {
        _served = await Served.StartAsync();
        // Url("") is the server's root; the feed's installer URLs have to lie under this origin.
        _origin = new Uri(_served.Url(""));
        _served.Bodies["releases/windows/ShrimpNG-2.4.1-x64-setup.exe"] = Installer;
    }

    public async Task DisposeAsync() => await _served.DisposeAsync();

    public void Dispose() => Directory.Delete(_cache, recursive: true);

    /// <summary>
    /// A different key lets a test check that a feed signed with another key is refused.
    /// </summary>
    private UpdateClient Client(ECDsa? key = null) =>
        new(new HttpClient(), _origin, (key ?? _key).ExportSubjectPublicKeyInfo());

    /// <summary>
    /// The defaults give a valid feed. Each parameter breaks one part, and an empty sha256 means
    /// the real hash of Installer is used.
    /// </summary>
    private string Payload(string? installerUrl = null, string history = "2.4.0", string sha256 = "") => JsonSerializer.Serialize(new
    {
        schema = 1, product = "ShrimpNG.Windows", channel = "stable", version = "2.4.1", date = "2026-12-01",
        builds = new Dictionary<string, object>
        {
            ["x64"] = new
            {
                url = installerUrl ?? new Uri(_origin, "/releases/windows/ShrimpNG-2.4.1-x64-setup.exe").AbsoluteUri,
                sha256 = sha256.Length > 0 ? sha256 : Convert.ToHexStringLower(SHA256.HashData(Encoding.ASCII.GetBytes(Installer))),
                size = Installer.Length, minWindowsBuild = 19041,
            },
        },
        notes = new { en = new[] { "Faster" }, ru = new[] { "Быстрее" } },
        history = new[] { new { version = history, date = "2026-11-01", notes = new { en = Array.Empty<string>(), ru = Array.Empty<string>() } } },
    });

    private byte[] Envelope(string payload, Func<byte[], byte[]>? tamper = null)
    {
        var bytes = Encoding.UTF8.GetBytes(payload);
        // The signature always covers the untouched bytes, while tamper changes only the bytes
        // placed in payload, so the two no longer match.
        var signature = _key.SignData(bytes, HashAlgorithmName.SHA256);
        return JsonSerializer.SerializeToUtf8Bytes(new { payload = Convert.ToBase64String(tamper?.Invoke(bytes) ?? bytes), signature = Convert.ToBase64String(signature) });
    }

    /// <summary>
    /// Bodies holds strings, so the envelope goes back through UTF-8.
    /// </summary>
    private void Publish(byte[] envelope) => _served.Bodies["releases/windows/stable.json"] = Encoding.UTF8.GetString(envelope);

    [Fact]
    public async Task A_check_of_a_good_feed_gives_its_manifest_and_the_offer_for_this_machine()
    {
        Publish(Envelope(Payload()));
        var feed = await Client().CheckAsync(UpdateChannel.Stable, default);

        Assert.Equal(new Version(2, 4, 1), feed.Manifest.Latest.Version);
        Assert.Equal([new Version(2, 4, 0)], feed.Manifest.History.Select(r => r.Version));
        // Version 2.3.0 on x64 with Windows build 22631 (above minWindowsBuild 19041) gets an
        // offer. A machine already on 2.4.1 gets none.
        var offer = feed.Manifest.GetOffer(new Version(2, 3, 0), "x64", 22631);
        Assert.Equal(Installer.Length, offer!.Build.Size);
        Assert.Null(feed.Manifest.GetOffer(new Version(2, 4, 1), "x64", 22631));
    }

    [Fact]
    public async Task A_tampered_payload_a_wrong_key_and_a_missing_feed_are_refused()
    {
        var good = Envelope(Payload());
        // Appending one space after signing is enough for the payload to be refused.
        Assert.Throws<UpdateFeedException>(() => Client().VerifyFeed(Envelope(Payload(), b => [.. b, (byte)' ']), UpdateChannel.Stable));
        Assert.Throws<UpdateFeedException>(() => Client(ECDsa.Create(ECCurve.NamedCurves.nistP256)).VerifyFeed(good, UpdateChannel.Stable));
        // A good envelope is refused for Beta, because its payload says stable.
        Assert.Throws<UpdateFeedException>(() => Client().VerifyFeed(good, UpdateChannel.Beta));

        // Nothing has been published in this test, so the fetch fails with HttpRequestException
        // and NotFound before any verification happens.
        var missing = await Assert.ThrowsAsync<HttpRequestException>(() => Client().CheckAsync(UpdateChannel.Stable, default));
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public void The_feed_refuses_an_installer_elsewhere_and_a_history_not_older_than_the_latest()
    {
        // Each payload breaks one rule: the installer on another host, the installer on the origin
        // but named for another version, a history entry equal to the latest, and a history entry
        // newer than it.
        foreach (var payload in new[]
        {
            Payload(installerUrl: "https://elsewhere.example/ShrimpNG-2.4.1-x64-setup.exe"),
            Payload(installerUrl: new Uri(_origin, "/releases/windows/ShrimpNG-2.4.0-x64-setup.exe").AbsoluteUri),
            Payload(history: "2.4.1"),
            Payload(history: "2.5.0"),
        })
            Assert.Throws<UpdateFeedException>(() => Client().VerifyFeed(Envelope(payload), UpdateChannel.Stable));
    }

    [Fact]
    public async Task A_download_reports_progress_and_lands_only_when_it_matches_the_feed()
    {
        var build = Client().VerifyFeed(Envelope(Payload()), UpdateChannel.Stable).Manifest.Builds["x64"];
        var reports = new List<(long Downloaded, long Total)>();
        // SyncProgress records each report before DownloadAsync returns, so the list is complete
        // when it is read.
        await Client().DownloadAsync(build, _cache, new SyncProgress(reports.Add), default);

        // The last report is 21 of 21 bytes.
        Assert.Equal((Installer.Length, Installer.Length), reports[^1]);
        await using (var installer = await Client().OpenVerifiedInstallerAsync(build, _cache, default))
            Assert.Equal(Installer, new StreamReader(installer).ReadToEnd());

        // The good file is deleted first, so the empty check below covers only what the failed
        // download left behind.
        File.Delete(Client().InstallerPath(build, _cache));
        // The hash in this feed does not match the served installer, so the download throws and
        // leaves no file in the cache.
        var wrong = Client().VerifyFeed(Envelope(Payload(sha256: new string('0', 64))), UpdateChannel.Stable).Manifest.Builds["x64"];
        await Assert.ThrowsAsync<UpdateFileException>(() => Client().DownloadAsync(wrong, _cache, null, default));
        Assert.Empty(Directory.GetFiles(_cache));
    }

    [Fact]
    public async Task The_cache_gives_back_what_it_saved_for_each_channel()
    {
        var cache = new AppUpdateCache(_cache);
        // Before anything is saved, a read gives null. Each channel is then stored separately and
        // read back with its bytes and a recent CachedAt.
        Assert.Null(await cache.ReadAsync(UpdateChannel.Stable, default));
        await cache.SaveAsync(UpdateChannel.Stable, [1, 2, 3], default);
        await cache.SaveAsync(UpdateChannel.Beta, [4], default);

        var stable = await cache.ReadAsync(UpdateChannel.Stable, default);
        Assert.Equal([1, 2, 3], stable!.Value.Envelope);
        Assert.True(stable.Value.CachedAt > DateTimeOffset.UtcNow.AddMinutes(-1));
        Assert.Equal([4], (await cache.ReadAsync(UpdateChannel.Beta, default))!.Value.Envelope);
    }

    // Progress<T> posts to the thread pool; this one reports in place.
    private sealed class SyncProgress(Action<(long, long)> report) : IProgress<(long, long)>
    {
        /// <summary>
        /// Calls the action on the reporting thread, at once.
        /// </summary>
        public void Report((long, long) value) => report(value);
    }
}
