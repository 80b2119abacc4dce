/*
 * Thread that runs one action a single time, passing the thread itself to the action.
 */
using System.Collections;

namespace UnityThreading
{
    public sealed class ActionThread : ThreadBase 
    {
        private System.Action<ActionThread> action;

        public ActionThread(System.Action<ActionThread> action)
            : this(action, autoStartThread: true)
        {
            
        }

        public ActionThread(System.Action<ActionThread> action, bool autoStartThread)
            : base("ActionThread", Dispatcher.Current)
        {
            // The action is stored before Start so the started thread sees it. With
            // autoStartThread false, the caller must call Start.
            this.action = action;

            if (autoStartThread)
                this.Start();
        }

        protected override IEnumerator Do()
        {
            this.action(this);
            return null;
        }
    }
}
