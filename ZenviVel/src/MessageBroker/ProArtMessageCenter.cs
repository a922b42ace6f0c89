namespace ZenviVel.MessageBroker
{
    /// <summary>
    /// The callback function necessitate a unique name or a method.
    /// Otherwise, when multiple parties subscribe with identical 
    /// callback functions.
    /// The last party to subscribe and unsubscribe would find success, 
    /// while the remaining parties encounter issues during the removal process
    /// As they cannot accurately identify specific remove target from subscribers list.
    /// </summary>
    public class ProArtMessageCenter : IProArtMessageCenter, IDisposable
    {
        /// <summary>
        /// Keyed by the message type T; each list holds Action&lt;ProArtMessage&lt;T&gt;&gt;
        /// delegates stored as Delegate.
        /// </summary>
        private readonly Dictionary<Type, List<Delegate>> _subscribers;
        /// <summary>
        /// Keeps only the most recent envelope per type, so a late subscriber can receive it on
        /// subscribing.
        /// </summary>
        private Dictionary<Type, object> _latestMessage;
        /// <summary>
        /// Guards both dictionaries and the lists, which handlers on pool tasks and pages on the
        /// UI thread reach at the same time.
        /// </summary>
        private readonly object _lock = new object();

        public ProArtMessageCenter()
        {
            _subscribers = new Dictionary<Type, List<Delegate>>();
            _latestMessage = new Dictionary<Type, object>();
        }

        /// <summary>
        /// Null message or source is dropped silently and is not recorded as the latest message.
        /// </summary>
        public void Publish<T>(object source, T message)
        {
            if (message == null || source == null)
                return;

            ProArtMessage<T> payload = new ProArtMessage<T>(message, source);
            List<Action<ProArtMessage<T>>> handlers;
            lock (_lock)
            {
                // Stored before the subscriber check, so a message published with no listeners is
                // still replayed to the next subscriber.
                _latestMessage[typeof(T)] = payload;
                if (!_subscribers.ContainsKey(typeof(T)))
                    return;

                var actions = _subscribers[typeof(T)];
                if (actions == null || actions.Count == 0)
                    return;
                handlers = actions.Select(item => item as Action<ProArtMessage<T>>).ToList();
            }
            // Each handler runs on its own task, so handlers may run concurrently, in no set
            // order, and after Publish returns; their exceptions are not seen here.
            handlers.ForEach(handler => Task.Factory.StartNew(() => handler?.Invoke(payload)));
        }

        /// <summary>
        /// A duplicate delegate is ignored and gets no replay. Unlike Publish, the replay runs
        /// synchronously on the caller's thread.
        /// </summary>
        public void Subscribe<T>(Action<ProArtMessage<T>> subscription, bool skipPreviousMessage = false)
        {
            object previousMessage = null;
            lock (_lock)
            {
                List<Delegate> actions = _subscribers.ContainsKey(typeof(T)) ? _subscribers[typeof(T)] : new List<Delegate>();
                if (!actions.Contains(subscription))
                {
                    actions.Add(subscription);
                    if (skipPreviousMessage == false)
                    {
                        previousMessage = _latestMessage.ContainsKey(typeof(T)) ? _latestMessage[typeof(T)] : null;
                    }
                }

                _subscribers[typeof(T)] = actions;
            }
            // The replay runs outside the lock, so a subscription that publishes or waits on
            // another thread that publishes does not block the center.
            if (previousMessage != null)
            {
                subscription((ProArtMessage<T>)previousMessage);
            }
        }

        /// <summary>
        /// Removes one matching delegate by delegate equality; the type entry is dropped once its
        /// list is empty.
        /// </summary>
        public void Unsubscribe<T>(Action<ProArtMessage<T>> subscription)
        {
            lock (_lock)
            {
                if (!_subscribers.ContainsKey(typeof(T)))
                    return;

                List<Delegate> actions = _subscribers[typeof(T)];

                if (actions.Contains(subscription))
                    actions.Remove(subscription);

                if (actions.Count == 0)
                    _subscribers.Remove(typeof(T));
            }
        }

        /// <summary>
        /// Only subscribers are cleared; the latest messages stay and would be replayed to later
        /// subscribers.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                _subscribers?.Clear();
            }
        }
    }
}
