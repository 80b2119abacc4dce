/*
 * Base component that registers event handlers with itself as owner and drops all of them on
 * destroy, so overrides of OnDestroy should call the base.
 */
using UnityEngine;

public abstract class MonoBehaviourExtend : MonoBehaviour
{
    protected MonoBehaviourExtend()
    {

    }

    public void RegisterEvent(EventSignal signal, EventManager.EventFunc func)
    {
        EventManager.RegisterEvent(this, signal, func);
    }

    protected virtual void OnDestroy()
    {
        Singleton<EventManager>.GetInstance().UnregisterEvent(this);
    }
}
