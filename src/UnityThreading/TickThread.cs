/*
 * Thread that calls an action again and again, waiting up to the tick length between calls and
 * stopping once the inherited exit event is signaled.
 */
using System.Collections;
using System.Threading;

namespace UnityThreading
{
    public sealed class TickThread : ThreadBase 
    {
        private System.Action action;
        private int tickLengthInMilliseconds;
        private ManualResetEvent tickEvent = new ManualResetEvent(initialState: false);

        public TickThread(System.Action action, int tickLengthInMilliseconds)
            : this(action, tickLengthInMilliseconds, autoStartThread: true)
        {
            
        }

        public TickThread(System.Action action, int tickLengthInMilliseconds, bool autoStartThread)
            : base("TickThread", Dispatcher.CurrentNoThrow)
        {
            this.tickLengthInMilliseconds = tickLengthInMilliseconds;
            this.action = action;

            if (autoStartThread)
                this.Start();
        }

        protected override IEnumerator Do()
        {
            while (true)
            {
                // Polls the exit event without blocking, so an exit that is already signaled skips
                // the action.
                if (this.exitEvent.InterWaitOne(0))
                    break;

                this.action();

                // exitEvent is listed first, so when both handles are signaled WaitAny returns 0
                // and the loop ends. A timeout or tickEvent continues the loop; with a 100 ms
                // tick, calls are spaced by the action's run time plus up to 100 ms.
                int index = WaitHandle.WaitAny(new WaitHandle[] { this.exitEvent, this.tickEvent }, this.tickLengthInMilliseconds);

                if (index == 0)
                    break;
            }

            return null;
        }
    }
}
