/*
 * Tests for the two steps that take a link at startup: SubscriptionLink.ReadLaunch reads it from
 * the arguments, and SubscriptionLinkPipe carries it from a second instance to a listener, here on
 * a pipe with a unique name.
 */
using ShrimpNG.Services;
using Xunit;

namespace ShrimpNG.Tests;

// The start's hand-off of a shrimpng:// link: read from the command line, forwarded over the pipe.
public class SubscriptionLinkTests
{
    [Fact]
    public void ReadLaunch_gives_the_target_of_a_good_link_and_nothing_for_a_malformed_one()
    {
        var good = SubscriptionLink.ReadLaunch(["ShrimpNG.exe", "--subscription-link", "shrimpng://install-sub/https%3A%2F%2Fsub.example%2Fmine#Home"]);
        // The result holds the raw link and the decoded target, with the fragment kept. For the
        // ftp target, only the first item stays true and both strings come back null.
        Assert.Equal((true, "shrimpng://install-sub/https%3A%2F%2Fsub.example%2Fmine#Home", "https://sub.example/mine#Home"), good);

        var malformed = SubscriptionLink.ReadLaunch(["ShrimpNG.exe", "--subscription-link", "shrimpng://install-sub/ftp%3A%2F%2Fsub.example"]);
        Assert.Equal((true, (string?)null, (string?)null), malformed);
    }

    [Fact]
    public async Task A_second_instance_hands_the_link_to_the_first_over_the_pipe()
    {
        // A fresh name per run keeps this pipe from meeting any other listener.
        var name = "ShrimpNG.Tests." + Guid.NewGuid().ToString("N");
        using var stop = new CancellationTokenSource();
        var accepted = new TaskCompletionSource<string>();
        // The listener runs on a pool thread, and its callback completes the TaskCompletionSource
        // with the URL.
        var listening = Task.Run(() => SubscriptionLinkPipe.ListenAsync(name, url => accepted.TrySetResult(url), stop.Token));

        // The add?url= form is also decoded to its target. SendAsync reports true once the link
        // has been handed over.
        Assert.True(await SubscriptionLinkPipe.SendAsync(name, "shrimpng://add?url=https%3A%2F%2Fsub.example%2Fpiped"));
        // The five-second limit makes a lost message fail the test instead of hanging it.
        Assert.Equal("https://sub.example/piped", await accepted.Task.WaitAsync(TimeSpan.FromSeconds(5)));

        // Cancelling ends ListenAsync, which is awaited so that it has stopped before the test
        // finishes.
        stop.Cancel();
        await listening;
    }
}
