// Stand-in for the UnityThreadHelper library's Dispatcher (namespace UnityThreading): a queue of
// actions that worker threads post and the owning thread runs in ProcessTasks. The main thread's
// dispatcher belongs to UnityThreadHelper, which processes it every frame.
using System;
using System.Collections.Generic;

namespace UnityThreading
{
    public class Dispatcher : IDisposable
    {
        [ThreadStatic]
        private static Dispatcher currentDispatcher;

        private readonly Queue<Action> taskList = new Queue<Action>();
        private bool disposed;

        public Dispatcher() : this(true)
        {
        }

        /// <summary>With setThreadDefaults the new dispatcher becomes Current for the creating thread.</summary>
        public Dispatcher(bool setThreadDefaults)
        {
            if (setThreadDefaults)
            {
                if (currentDispatcher != null)
                {
                    throw new InvalidOperationException("Only one Dispatcher instance allowed per thread.");
                }
                currentDispatcher = this;
            }
        }

        /// <summary>The calling thread's dispatcher; throws when the thread has none.</summary>
        public static Dispatcher Current
        {
            get
            {
                if (currentDispatcher == null)
                {
                    throw new InvalidOperationException("No Dispatcher found for the current thread, please create a new Dispatcher instance before calling this property.");
                }
                return currentDispatcher;
            }
        }

        /// <summary>The calling thread's dispatcher, or null.</summary>
        public static Dispatcher CurrentNoThrow
        {
            get { return currentDispatcher; }
        }

        /// <summary>Queues the action; it runs on the dispatcher's thread at its next ProcessTasks.</summary>
        public void Dispatch(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            lock (taskList)
            {
                if (disposed)
                {
                    return;
                }
                taskList.Enqueue(action);
            }
        }

        /// <summary>Runs the queued actions in order, including those queued while it runs.</summary>
        public void ProcessTasks()
        {
            while (true)
            {
                Action action;
                lock (taskList)
                {
                    if (taskList.Count == 0)
                    {
                        return;
                    }
                    action = taskList.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        public void Dispose()
        {
            lock (taskList)
            {
                disposed = true;
                taskList.Clear();
            }
            if (currentDispatcher == this)
            {
                currentDispatcher = null;
            }
        }
    }
}
