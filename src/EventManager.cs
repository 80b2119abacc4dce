/*
 * Delivers signals to callbacks, either immediately or through a locked queue that Update drains;
 * the constructor registers Update with GlobalBehaviour. Listeners are stored in static tables
 * keyed first by signal and then by the hash code of the registering object. An object therefore
 * holds at most one callback per signal, and registering again replaces the earlier one. Weak
 * listeners are reached through a WeakReference: they are called only while their delegate is
 * still alive, and dead entries are pruned during dispatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : Singleton<EventManager>
{
    public delegate void EventFunc(BaseObject arg);

    private Queue<IXNOLIO.EventObject> eventQueue = new Queue<IXNOLIO.EventObject>();

    EventManager()
    {
        GlobalBehaviour.RegisterUpdateFunc(this, Update);
    }

    public void Update(float deltaTime)
    {
        // The lock stays held while listeners run. Monitor locks are reentrant on the same thread,
        // so a listener that queues an event during the drain has it handled by this same loop.
        // Other threads calling SendEvent wait until the drain finishes.
        lock (eventQueue)
        {
            while(eventQueue.Count > 0)
            {
                var eventObj = eventQueue.Dequeue();
                RealSendEvent(eventObj.signal, eventObj.arg);
            }
        }
    }

    /// <summary>
    /// These tables are static, so they are shared by every instance.
    /// </summary>
    private static Dictionary<EventSignal, Dictionary<int, EventFunc>> listeners
        = new Dictionary<EventSignal, Dictionary<int, EventFunc>>();

    private static Dictionary<EventSignal, Dictionary<int, WeakReference>> weakListeners
        = new Dictionary<EventSignal, Dictionary<int, WeakReference>>();

    private static Dictionary<int, EventFunc> GetEventListeners(EventSignal signal)
    {
        if (!listeners.ContainsKey(signal))
        {
            listeners[signal] = new Dictionary<int, EventFunc>();
        }
        return listeners[signal];
    }
    private static Dictionary<int, WeakReference> GetWeakEventListeners(EventSignal signal)
    {
        if (!weakListeners.ContainsKey(signal))
        {
            weakListeners[signal] = new Dictionary<int, WeakReference>();
        }
        return weakListeners[signal];
    }

    public static void RegisterEvent(object obj, EventSignal signal, EventFunc func)
    {
        // Objects that are neither ISingleton nor MonoBehaviourExtend only trigger a reminder to
        // unregister; they are still registered.
        if (!(obj is ISingleton) && !(obj is MonoBehaviourExtend))
        { // global/mono can't unregister
            Debug.LogWarning("don't forget unregister event [" + obj + "]");
        }
        var eventListeners = GetEventListeners(signal);
        eventListeners[GetObjectHashID(obj)] = func;
    }
    /// <summary>
    /// The weak entry replaces any earlier weak entry for the same object and signal. The same
    /// delegate is returned, and it stays callable only while something else still references it.
    /// </summary>
    public static EventFunc RegisterWeakEvent(object obj, EventSignal signal, EventFunc func)
    {
        var eventListeners = GetWeakEventListeners(signal);
        eventListeners[GetObjectHashID(obj)] = new WeakReference(func);
        return func;
    }

    /// <summary>
    /// Only strong listeners are removed, across every signal; weak entries stay until their
    /// delegate dies.
    /// </summary>
    public void UnregisterEvent(object obj)
    {
        var id = GetObjectHashID(obj);
        foreach (var listenerPair in listeners)
        {
            var eventFuncs = listenerPair.Value;
            eventFuncs.Remove(id);
        }
    }
    public void UnregisterEvent(object obj, EventSignal signal)
    {
        var id = GetObjectHashID(obj);
        if (listeners.ContainsKey(signal))
        {
            var eventFuncs = listeners[signal];
            eventFuncs.Remove(id);
        }
    }

    public void SendEvent(EventSignal signal, BaseObject arg = null, bool rightNow = false)
    {
        if (rightNow)
        {
            RealSendEvent(signal, arg);
        }
        else
        {
            lock (eventQueue)
            {
                eventQueue.Enqueue(new IXNOLIO.EventObject(signal, arg));
            }
        }
    }

    void RealSendEvent(EventSignal signal, BaseObject arg)
    {
        JDCDebug.LogTest("[Send Event] " + signal);
        var eventListeners = GetEventListeners(signal);
        // Listeners are copied into a list first, so a callback that registers or unregisters does
        // not disturb enumeration of the dictionary. The weak table is copied for the same reason.
        var listenerList = new List<EventFunc>();
        foreach (var listener in eventListeners)
        {
            listenerList.Add(listener.Value);
        }
        for (int i = 0; i < listenerList.Count; i++)
        {
            listenerList[i](arg);
        }

        var weakEventListeners = GetWeakEventListeners(signal);
        var enumer = new List<KeyValuePair<int, WeakReference>>(weakEventListeners).GetEnumerator();
        // At most 10 dead weak entries are removed per dispatch; any others are found and removed
        // on later sends of this signal.
        int[] removeArr = new int[10];
        int removeCount = 0;
        while (enumer.MoveNext())
        {
            KeyValuePair<int, WeakReference> weakPair = enumer.Current;
            WeakReference weak = enumer.Current.Value;
            if (weak.IsAlive)
            {
                (weak.Target as EventFunc)(arg);
            }
            else
            {
                if (removeCount < 10)
                    removeArr[removeCount++] = weakPair.Key;
            }
        }
        for (int i = 0; i < removeCount; i++)
        {
            weakEventListeners.Remove(removeArr[i]);
        }
    }

    private static int GetObjectHashID(object obj)
    {
        return obj.GetHashCode();
    }
}
