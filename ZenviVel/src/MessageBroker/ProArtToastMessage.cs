namespace ZenviVel.MessageBroker
{ 
    /// <summary>
    /// Message to notify user and pop up the toast message.
    /// </summary>
    public class ProArtToastMessage
    {
        /// <summary>
        /// The message to show.
        /// </summary>
        public string Messsage { get; set; } = string.Empty;
        /// <summary>
        /// The time to end this message, default is 3 seconds.
        /// </summary>
        public TimeSpan DisplayTime { get; set; } = TimeSpan.FromSeconds(3);
    }
}
