/*
 * Holds one flag, isFree, which defaults to false.
 */
using ZenviVel.Models;

namespace ZenviVel.MessageBroker
{
    public class HITToolStatus
    {
        public bool isFree { get; set; } = false;
    }
}
