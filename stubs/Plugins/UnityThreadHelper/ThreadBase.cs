// Stand-in for the UnityThreadHelper library's ThreadBase (namespace UnityThreading): a real
// background thread that runs the enumerator returned by Do, stepping through nested enumerators,
// until it ends or exitEvent is set. .NET cannot abort a thread, so Abort sets exitEvent and waits a
// little for the thread to notice.
using System;
using System.Collections;
using System.Threading;

namespace UnityThreading
{
    public abstract class ThreadBase : IDisposable
    {
        private const int ABORT_WAIT_MS = 1000;

        protected Dispatcher targetDispatcher;
        protected Thread thread;
        protected ManualResetEvent exitEvent = new ManualResetEvent(false);

        private readonly string threadName;
        private volatile bool hasStopped;

        public ThreadBase(string threadName, Dispatcher targetDispatcher)
        {
            this.threadName = threadName;
            this.targetDispatcher = targetDispatcher;
        }

        public bool ShouldStop
        {
            get { return exitEvent.WaitOne(0); }
        }

        public bool HasStopped
        {
            get { return hasStopped; }
        }

        public void Start()
        {
            if (thread != null)
            {
                Abort();
            }
            exitEvent.Reset();
            hasStopped = false;
            thread = new Thread(DoInternal);
            thread.Name = threadName;
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Asks the thread to stop without waiting.</summary>
        public void Exit()
        {
            exitEvent.Set();
        }

        public void Abort()
        {
            exitEvent.Set();
            Thread t = thread;
            if (t != null && t != Thread.CurrentThread)
            {
                t.Join(ABORT_WAIT_MS);
            }
            thread = null;
        }

        public void Dispose()
        {
            Abort();
        }

        protected abstract IEnumerator Do();

        private void DoInternal()
        {
            try
            {
                IEnumerator enumerator = Do();
                if (enumerator != null)
                {
                    Run(enumerator);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            finally
            {
                hasStopped = true;
            }
        }

        private void Run(IEnumerator enumerator)
        {
            while (!ShouldStop && enumerator.MoveNext())
            {
                IEnumerator nested = enumerator.Current as IEnumerator;
                if (nested != null)
                {
                    Run(nested);
                }
            }
        }
    }
}
