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

    // Pages subscribe and unsubscribe on the UI thread while handlers, each on its own task,
    // publish: the center is used from several threads at once and must stay whole.
    [Fact]
    public void PublishSubscribeAndUnsubscribeFromSeveralThreadsAtOnce()
    {
        IProArtMessageCenter center = new ProArtMessageCenter();
        Parallel.For(0, 4, thread =>
        {
            for (int i = 0; i < 20000; i++)
            {
                Action<ProArtMessage<int>> handler = m => _ = thread;
                center.Subscribe(handler);
                center.Publish(this, i);
                center.Unsubscribe(handler);
            }
        });

        int? delivered = null;
        center.Subscribe<int>(m => delivered = m.Message, skipPreviousMessage: false);
        Assert.NotNull(delivered);
    }
}
