/*
 * Keeps a scene-wide registry of transition panels and creates them from a prefab that is loaded
 * once through the resource manager. Panels add themselves with RegisterPage, leave the unentered
 * set when their idle animation starts, and leave both sets when destroyed. IsInTransition is true
 * while any panel is registered. When the last one unregisters, a TransitionOver event is sent.
 * The static instance is set in Awake, so that Awake must run before any panel registers.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageTransitionManager : MonoBehaviourExtend
{
    private static PageTransitionManager instance = null;

    [SerializeField]
    private AssetBundleLinkProperty pageTransitionLinkProperty;
    private GameObject pageTransitionPrefab;
    HashSet<PageTransitionPanel> pageSet = new HashSet<PageTransitionPanel>();
    HashSet<PageTransitionPanel> unenteredPageSet = new HashSet<PageTransitionPanel>();
    int transitionPanelCount = 0;

    public static PageTransitionManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        // If more than one manager exists, the last one to run Awake becomes the instance.
        instance = this;
    }

    void LoadPrefab()
    {
        // The prefab is cached after the first successful load, and a failed load is retried on
        // the next call.
        if (pageTransitionPrefab == null)
        {
            pageTransitionPrefab = Singleton<ResourceManager>.GetInstance().LoadResource<GameObject>(pageTransitionLinkProperty.relativePath);
        }
    }

    public PageTransitionPanel CreateTransitionPanel()
    {
        LoadPrefab();
        if (pageTransitionPrefab == null)
        {
            Debug.LogError("load transition page prefab failed.");
            return null;
        }
        GameObject obj = (GameObject)Instantiate(pageTransitionPrefab);
        PageTransitionPanel panel = (PageTransitionPanel)obj.GetComponent<PageTransitionPanel>();
        // Parenting under the manager keeps new panels inside its hierarchy.
        BasicFunc.SetParent(obj, gameObject);

        if (panel == null)
        {
            Debug.LogError("transition page prefab instantiate failed.");
            return null;
        }
        return panel;
    }

    public void RegisterPage(PageTransitionPanel ptp)
    {
        pageSet.Add(ptp);
        unenteredPageSet.Add(ptp);
    }

    public void PageEnterFinished(PageTransitionPanel ptp)
    {
        // Only the unentered set changes here, so the panel still counts toward IsInTransition
        // until it is destroyed.
        if (unenteredPageSet.Contains(ptp))
        {
            unenteredPageSet.Remove(ptp);
        }
    }

    public void UnregisterPage(PageTransitionPanel ptp)
    {
        if (pageSet.Contains(ptp))
        {
            pageSet.Remove(ptp);
        }

        if (unenteredPageSet.Contains(ptp))
        {
            unenteredPageSet.Remove(ptp);
        }

        // Unregistering a panel that was never registered still sends the event if the set is
        // empty.
        if (this.GetPageCount() == 0)
        {
            // make sure no transition effect;
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.TransitionOver, null, false);

        }
    }

    public bool IsInTransition()
    {
        return GetPageCount() > 0;
    }

    int GetPageCount()
    {
        return pageSet.Count;
    }

    public int GetUnenteredPageCount() {
        return unenteredPageSet.Count;
    }
}
