/*
 * Lets UI code give the dispatcher time to run the work already queued at Render priority or
 * higher, either by blocking or by awaiting.
 */
namespace ZenviVel.Extensions
{
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    public static class DoEventsExtensions
    {
        /// <summary>
        /// Pushes a nested message loop that the Render-priority callback ends, so queued work at
        /// that priority or above runs before this method returns.
        /// </summary>
        public static void DoEvents(this FrameworkElement element)
        {
            DispatcherFrame frame = new DispatcherFrame();
            element.Dispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(parameter =>
            {
                frame.Continue = false;
                return null;
            }), null);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Completes the task from the same Render-priority callback without a nested loop, so
        /// awaiting it yields to that work instead of blocking.
        /// </summary>
        public static Task DoEventsAsync(this FrameworkElement element)
        {
            TaskCompletionSource tcs = new TaskCompletionSource();
            element.Dispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(_ => 
            {
                tcs.SetResult();
                return null;
            }), null);
            return tcs.Task;
        }
    }
}
