/*
 * Disposable publish/subscribe hub keyed by payload type T; Subscribe defaults skipPreviousMessage
 * to true.
 */
using System;

namespace ZenviVel.MessageBroker
{
    public interface IProArtMessageCenter : IDisposable
    {
        void Publish<T>(object source, T payload);
        void Subscribe<T>(Action<ProArtMessage<T>> subscription, bool skipPreviousMessage = true);
        void Unsubscribe<T>(Action<ProArtMessage<T>> subscription);
    }
}
