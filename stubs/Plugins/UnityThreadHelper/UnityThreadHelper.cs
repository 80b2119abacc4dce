// Stand-in for the UnityThreadHelper library's UnityThreadHelper: a scene-surviving
// MonoBehaviour that owns the main thread's Dispatcher (processed every Update) and the threads
// made by CreateThread (stopped when it is destroyed). First use must be on the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityThreading;

public class UnityThreadHelper : MonoBehaviour
{
    private static UnityThreadHelper instance;
    private static readonly object syncRoot = new object();

    private UnityThreading.Dispatcher dispatcher;
    private readonly List<ThreadBase> registeredThreads = new List<ThreadBase>();

    public static void EnsureHelper()
    {
        lock (syncRoot)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[UnityThreadHelper]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UnityThreadHelper>();
                instance.EnsureDispatcher();
            }
        }
    }

    private static UnityThreadHelper Instance
    {
        get
        {
            EnsureHelper();
            return instance;
        }
    }

    /// <summary>The main thread's dispatcher: actions posted to it run in a later frame on the main thread.</summary>
    public static UnityThreading.Dispatcher Dispatcher
    {
        get { return Instance.dispatcher; }
    }

    /// <summary>Runs the action on a new background thread, started at once.</summary>
    public static ThreadBase CreateThread(Action action)
    {
        UnityThreadHelper helper = Instance;
        ThreadBase thread = new ActionThreadImpl(action, helper.dispatcher);
        lock (helper.registeredThreads)
        {
            helper.registeredThreads.Add(thread);
        }
        thread.Start();
        return thread;
    }

    private void EnsureDispatcher()
    {
        if (dispatcher == null)
        {
            dispatcher = UnityThreading.Dispatcher.CurrentNoThrow ?? new UnityThreading.Dispatcher();
        }
    }

    private void Awake()
    {
        EnsureDispatcher();
    }

    private void Update()
    {
        if (dispatcher != null)
        {
            dispatcher.ProcessTasks();
        }
        lock (registeredThreads)
        {
            registeredThreads.RemoveAll(t => t.HasStopped);
        }
    }

    private void OnDestroy()
    {
        List<ThreadBase> threads;
        lock (registeredThreads)
        {
            threads = new List<ThreadBase>(registeredThreads);
            registeredThreads.Clear();
        }
        foreach (ThreadBase t in threads)
        {
            t.Abort();
        }
        if (dispatcher != null)
        {
            dispatcher.Dispose();
            dispatcher = null;
        }
        if (instance == this)
        {
            instance = null;
        }
    }

    private sealed class ActionThreadImpl : ThreadBase
    {
        private readonly Action action;

        public ActionThreadImpl(Action action, UnityThreading.Dispatcher target)
            : base("ActionThread", target)
        {
            this.action = action;
        }

        protected override IEnumerator Do()
        {
            action();
            return null;
        }
    }
}
