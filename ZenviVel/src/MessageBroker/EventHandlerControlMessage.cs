/*
 * Pairs an EventTrigger with an enable flag, both set only by the constructor; before it runs,
 * Trigger defaults to None and IsEnable to true.
 */
namespace ZenviVel.MessageBroker
{
	public class EventHandlerControlMessage
	{
        public enum EventTrigger
        {
            None = 0,
            DisplaySettingChanged = 1,
            DialogFilterChanged = 2,
        }

        public EventTrigger Trigger { get; private set; } = EventTrigger.None;

        public bool IsEnable { get; private set; } = true;

        public EventHandlerControlMessage(EventTrigger trigger, bool isEnable)
        {
            Trigger = trigger;
            IsEnable = isEnable;
        }
    }
}
