/*
 * Thread whose body comes from a function that receives the thread and returns an IEnumerator; Do
 * returns that enumerator unchanged.
 */
using System.Collections;

namespace UnityThreading
{
    public sealed class EnumeratableActionThread : ThreadBase 
    {
        private System.Func<ThreadBase, IEnumerator> enumeratableAction;

        public EnumeratableActionThread(System.Func<ThreadBase, IEnumerator> enumeratableAction)
            : this(enumeratableAction, autoStartThread: true)
        {
            
        }

        public EnumeratableActionThread(System.Func<ThreadBase, IEnumerator> enumeratableAction, bool autoStartThread)
            : base("EnumeratableActionThread", Dispatcher.Current)
        {
            // Assigned before Start so the thread sees it. With autoStartThread false, the caller
            // must call Start.
            this.enumeratableAction = enumeratableAction;

            if (autoStartThread)
                this.Start();
        }

        protected override IEnumerator Do()
        {
            return this.enumeratableAction(this);
        }
    }
}
