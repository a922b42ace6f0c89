/*
 * Message type holding one string property that defaults to empty.
 */
namespace ZenviVel.MessageBroker
{
    public class AgentBallonMessage
    {
		string BallonMessage { get; set; } = string.Empty;
    }
}
