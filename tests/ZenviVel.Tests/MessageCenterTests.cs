using Xunit;
using ZenviVel.MessageBroker;

namespace ZenviVel.Tests;

public class MessageCenterTests
{
    // Subscribers get each published message; a window that subscribes later (the main window to
    // the display list) gets the last message at once only when it asks for it, and by default
    // nothing published before it subscribed.
    [Fact]
    public async Task PublishesToSubscribersAndReplaysTheLastMessageOnRequest()
    {
        IProArtMessageCenter center = new ProArtMessageCenter();
        var delivered = new TaskCompletionSource<string>();
        center.Subscribe<string>(m => delivered.TrySetResult(m.Message));

        center.Publish(this, "first");
        Assert.Equal("first", await delivered.Task.WaitAsync(TimeSpan.FromSeconds(5)));

        center.Publish(this, "second");
        string? replayed = null, skipped = null;
        center.Subscribe<string>(m => replayed = m.Message, skipPreviousMessage: false);
        center.Subscribe<string>(m => skipped = m.Message);
        Assert.Equal("second", replayed);
        Assert.Null(skipped);
    }
}
