/*
 * Exposes a customer id and token, and shows balloon notifications with optional timeout.
 */
namespace ZenviVel.ProArtAgentApp
{
    public interface IAgentManager
    {
        string CusId { get;  }
        string Token { get; }
        void ShowBalloon(string title, string message, int? timeout);
    }
}
