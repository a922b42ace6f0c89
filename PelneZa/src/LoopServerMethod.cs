/*
 * An IPC request that asks the server to run its method named Loop.
 */
using H.IpcGenerators;

namespace PelneZa
{
    public class LoopServerMethod : RunMethodRequest
    {
        public LoopServerMethod()
        {
            Name = "Loop";
        }
    }
}
