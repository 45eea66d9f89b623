/*
 * Tests for the import paths: text goes to Importer.ImportAsync with a Source saying where it came
 * from. Each test checks the returned ImportNotice and, where links were taken, the servers in
 * CoreData. Classify is tested on its own, ScreenQr.Decode on pixels built here, and
 * RunningPrograms.List against the test's own process. The tests share the "core" collection and
 * reset the core before each test.
 */
using Microsoft.UI.Xaml.Controls;
using ShrimpNG.Services;
using Xunit;
using ZXing;
using ZXing.QrCode;

namespace ShrimpNG.Tests;

// Links pasted, typed, read from a file or a QR code, through the app's Importer and CoreData.
[Collection("core")]
public class ImportTests(StandInCore core) : IAsyncLifetime
{
    public Task InitializeAsync() => core.ResetAsync();

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task A_text_with_a_subscription_and_a_server_link_brings_both_in_and_a_second_time_is_already_added()
    {
        await using var served = await Served.StartAsync();
        served.Bodies["sub"] = "vless://id@127.0.0.1:1#Porto";
        // Prose, a subscription URL and a server link are mixed in one text, and the importer has
        // to pick out both links.
        var text = $"From my provider: {served.Url("sub")}\nand a spare one trojan://secret@127.0.0.1:2#Spare";

        var notice = await Importer.ImportAsync(text, Importer.Source.Clipboard);
        Assert.Equal((InfoBarSeverity.Success, Texts.Added), (notice.Severity, notice.Title));
        // The names are sorted before comparing, so the order in which they arrive does not
        // matter.
        Assert.Equal(["Porto", "Spare"], CoreData.Current.Servers.Select(s => s.Name).Order());

        // The same subscription URL, typed this time, is refused as already added.
        var again = await Importer.ImportAsync(served.Url("sub"), Importer.Source.Typed);
        Assert.Equal((InfoBarSeverity.Error, Texts.SubscriptionAlreadyAdded), (again.Severity, again.Title));
    }

    [Fact]
    public async Task A_text_without_links_gets_its_sources_own_words()
    {
        // With no links in it, a File source gets the file-specific title and hint, while a Typed
        // bare domain with no scheme gets NotALink.
        Assert.Equal(new ImportNotice(InfoBarSeverity.Error, Texts.NoLinksInFile, Texts.NoLinksInFileHint),
            await Importer.ImportAsync("just words", Importer.Source.File));
        Assert.Equal(Texts.NotALink, (await Importer.ImportAsync("example.com", Importer.Source.Typed)).Title);
    }

    [Fact]
    public void Classify_tells_a_subscription_a_server_several_links_and_nothing()
    {
        // The surrounding spaces are ignored. An install-sub link wrapping a percent-encoded URL
        // also counts as a subscription, one share link is a Server, and two are Servers.
        Assert.Equal(Importer.Kind.Subscription, Importer.Classify(" https://sub.example/mine "));
        Assert.Equal(Importer.Kind.Subscription, Importer.Classify("shrimpng://install-sub/https%3A%2F%2Fsub.example%2Fmine"));
        Assert.Equal(Importer.Kind.Server, Importer.Classify("vless://id@host.example:443#One"));
        Assert.Equal(Importer.Kind.Servers, Importer.Classify("vless://id@a.example:443 trojan://pw@b.example:443"));
        Assert.Equal(Importer.Kind.Nothing, Importer.Classify("hello, world"));
    }

    [Fact]
    public void A_QR_code_on_the_screen_gives_its_link_back_and_a_blank_screen_nothing()
    {
        const string link = "vless://id@host.example:443?security=reality#QR";
        var matrix = new QRCodeWriter().encode(link, BarcodeFormat.QR_CODE, 300, 300);
        // A white screen with the code in it, as ScreenQr.Capture gives it: 32-bit BGR, top row first.
        const int width = 400, height = 360;
        // An all-255 buffer is a white screen: 400 × 360 pixels at 4 bytes each.
        var pixels = Enumerable.Repeat((byte)255, width * height * 4).ToArray();
        for (var y = 0; y < matrix.Height; y++)
            for (var x = 0; x < matrix.Width; x++)
                if (matrix[x, y])
                    pixels.AsSpan(((y + 30) * width + x + 50) * 4, 3).Clear();

        // Decode takes a list of shots and returns the texts it read, so a blank screen gives an
        // empty list.
        Assert.Equal([link], ScreenQr.Decode([new ScreenQr.Shot(pixels, width, height)]));
        Assert.Empty(ScreenQr.Decode([new ScreenQr.Shot(Enumerable.Repeat((byte)255, width * height * 4).ToArray(), width, height)]));
    }

    [Fact]
    public void The_running_programs_include_this_one()
    {
        var programs = RunningPrograms.List();
        // The test process is found by its full path, and FileName must be the last part of that
        // path.
        var self = Assert.Single(programs, p => p.Path == Environment.ProcessPath);
        Assert.Equal(Path.GetFileName(Environment.ProcessPath), self.FileName);
    }
}
