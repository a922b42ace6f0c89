namespace ZenviVel.MessageBroker
{   
    /// <summary>
    /// Message envelope.
    /// Source -> sender
    /// Payload -> Transfer message
    /// When -> Sent time
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ProArtMessage<T>
    {
        public object Source { get; private set; }
        public T Message { get; private set; }
        public DateTime When { get; private set; }

        /// <summary>
        /// When is stamped in UTC at construction, so a replayed message keeps its original send
        /// time.
        /// </summary>
        public ProArtMessage(T payload, object source)
        {
            Source = source;
            Message = payload;
            When = DateTime.UtcNow;
        }
    }
}
