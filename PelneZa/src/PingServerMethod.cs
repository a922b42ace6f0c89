/*
 * An IPC request that asks the server to run its method named Ping.
 */
using H.IpcGenerators;

namespace PelneZa
{
    public class PingServerMethod : RunMethodRequest
    {
        public PingServerMethod()
        {
            Name = "Ping";
        }
    }
}
