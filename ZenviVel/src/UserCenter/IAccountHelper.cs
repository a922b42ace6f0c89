/*
 * Async account operations that take a ticket or a consent flag plus a logger, and report success
 * as a bool.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace ZenviVel.UserCenter;
public interface IAccountHelper
{
    Task<bool> GetUserId(string ticket, ILogger logger);
    Task<bool> CheckTicket(string ticket, ILogger logger);
    Task<bool> EraseTicket(string ticket, ILogger logger);
    Task<bool> PrivacyAgreentments(bool status, ILogger logger);
}
