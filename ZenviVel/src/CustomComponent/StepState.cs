/*
 * Progress of one step: waiting, in progress, or finished.
 */
namespace ZenviVel.CustomComponent;
public enum StepState
{
    Standby = 0,
    Process = 1,
    Done = 2
}
