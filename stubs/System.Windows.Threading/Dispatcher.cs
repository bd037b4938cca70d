// Stands in for Silverlight's System.Windows.Threading.Dispatcher: actions queued from any thread run on the game's thread, in order.
using System.Collections.Generic;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        readonly object sync = new object();
        Queue<Action> queued = new Queue<Action>();

        public void BeginInvoke(Action action)
        {
            lock (sync)
            {
                queued.Enqueue(action);
            }
        }

        /// <summary>
        /// Runs the actions queued so far, oldest first; the game's loop calls this once a frame.
        /// Actions queued while these run wait for the next call.
        /// </summary>
        public void RunPending()
        {
            Queue<Action> toRun;
            lock (sync)
            {
                toRun = queued;
                queued = new Queue<Action>();
            }
            while (toRun.Count > 0)
            {
                toRun.Dequeue()();
            }
        }
    }
}
