/*
 * Shows short-lived notification views spawned from a prefab under a container, with the live
 * panel reachable through a static instance. Static SendNotify calls go to Show on that instance,
 * which plays a sound, creates the view, hooks its close delegate and records it. The close
 * callback removes the view from the view set and from the tag maps. Optional string tags let
 * callers find or close a particular view later. When no panel exists, the calls return a
 * placeholder view instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class NotifyPanel : MonoBehaviourPanel
{
    /// <summary>
    /// The close-all button shows at this many open views or more: with four views it stays hidden,
    /// and the fifth view reveals it.
    /// </summary>
    const int MAX_COUNT_TO_SHOW_CLOSE_ALL_BUTTON = 5;
    [SerializeField]
    private GameObject closeAll;
    [SerializeField]
    private GameObject viewContainer;

    private static NotifyPanel instance;

    public GameObject notifyViewPrefab;

    private Dictionary<GameObject, string> obj2Tag = new Dictionary<GameObject, string>();
    private Dictionary<string, GameObject> tag2Obj = new Dictionary<string, GameObject>();

    private static GameObject dummyObject;
    /// <summary>
    /// Placeholder returned while no panel exists; only the tagged SendNotify overload creates it.
    /// </summary>
    private static NotifyView dummy;

    private HashSet<NotifyView> views = new HashSet<NotifyView>();
    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
        return base.checkUIValidation(uiCheck)
            .contains("closeAll", closeAll)
            .contains("viewContanier", viewContainer)
            .and(MonoBehaviourUICheckable.checkUI(notifyViewPrefab)
                .hasComponent<NotifyView>()
            );
    }
    void Awake()
    {
        // The last panel to wake becomes the static instance. OnDestroy clears the instance only
        // if this panel still holds it, so an older panel cannot unregister a newer one.
        instance = this;
        if (closeAll != null)
            closeAll.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (instance == this)
            instance = null;
    }
    public static NotifyPanel GetInstance()
    {
        return instance;
    }

    // Use this for initialization
    void Start()
    {
        OnViewCountChange();
    }

    /// <summary>
    /// Creates a copy of obj under viewContainer. Hooks OnNotifyViewDestroyed to the view's close
    /// delegate before Init, then adds the view to views so that ViewCount and the close-all button
    /// include it.
    /// </summary>
    protected NotifyView Show(string msg, float t, GameObject obj)
    {
		if (instance == null) {
            return null;
		}
		SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopOutOs());
		Debug.Log("[NOTIFY] " + msg);
        GameObject viewObj = Instantiate(obj);
        BasicFunc.SetParent(viewObj, viewContainer);
        
        NotifyView view = viewObj.GetComponent<NotifyView>();

        view.viewCloseDelegate += OnNotifyViewDestroyed;
        view.Init(msg, t);
        views.Add(view);

        OnViewCountChange();

        return view;
    }
    public int ViewCount { get { return views.Count; } }

    public static NotifyView SendTestNotify(string msg, float t = 3f, NotifyView.NotifyViewCloseDelegate funcOnClose = null)
    {
        return SendNotify(msg, t, null);
    }
    /// <summary>
    /// With no panel, returns whatever dummy holds, which stays null until the tagged overload has
    /// run once. Otherwise funcOnClose is added after OnNotifyViewDestroyed on the new view's
    /// delegate.
    /// </summary>
    public static NotifyView SendNotify(string msg, float t = 3f, NotifyView.NotifyViewCloseDelegate funcOnClose = null)
    {
        if (instance == null)
            return dummy;

        NotifyView o = instance.Show(msg, t, instance.notifyViewPrefab);
        o.viewCloseDelegate += funcOnClose;
        
        return o;
    }

    /// <summary>
    /// Tags the view and records it in both maps; a tag already in use is moved to the new view,
    /// with a warning.
    /// </summary>
    public static NotifyView SendNotify(string msg, string tag, float t = 3f)
    {
        if (instance == null)
        {
            if (dummy == null)
            {
                dummyObject = new GameObject("dummy");
                dummy = dummyObject.AddComponent<NotifyView>();
            }
            return dummy;
        }
        NotifyView view = SendNotify(msg, t, null);
        view.SetTag(tag);
        instance.AddTagView(view.gameObject, tag);

        return view;
    }
    /// <summary>
    /// Finds the tag on the live instance and closes that view; an unknown tag logs a warning in
    /// GetNotifyView and nothing else happens.
    /// </summary>
    public static void DestroyNotify(string tag)
    {
        GameObject viewObj = instance.GetNotifyView(tag);
        if (viewObj == null)
            return;
        NotifyView view = viewObj.GetComponent<NotifyView>();
        if (view == null)
            return;

        view.Close();
    }

    private void OnViewCountChange()
    {
        int viewCount = views.Count;

        closeAll.SetActive(viewCount >= MAX_COUNT_TO_SHOW_CLOSE_ALL_BUTTON);
    }

    public void CloseAllView()
    {
        // Copies the set first, so closing a view, which may run OnNotifyViewDestroyed and remove
        // it from views, does not change the set during enumeration.
        List<NotifyView> notifyViews = new List<NotifyView>();
        foreach(NotifyView view in views)
        {
            notifyViews.Add(view);
        }

        for (int i = 0; i < notifyViews.Count; ++i)
        {
            notifyViews[i].Close();
        }
    }

    void OnNotifyViewDestroyed(NotifyView view)
    {
        string tag = view.GetNotifyTag();
        // An empty tag marks an untagged view, which has no map entries to drop.
        if (tag != string.Empty)
        {
            RemoveTag(tag);
        }
        views.Remove(view);
        OnViewCountChange();
    }

    public GameObject GetNotifyView(string tag)
    {
        if (!tag2Obj.ContainsKey(tag))
        {
            Debug.LogWarning("have no notify view with tag [" + tag + "]");
            return null;
        }
        return tag2Obj[tag];
    }

    private void AddTagView(GameObject obj, string tag)
    {
        if (tag2Obj.ContainsKey(tag))
        {
            Debug.LogWarning("[NotifyPanel]Duplicate tag : " + tag);
        }
        // On a duplicate tag the earlier object keeps its obj2Tag entry, while tag2Obj now points
        // to the new object.
        obj2Tag[obj] = tag;
        tag2Obj[tag] = obj;
    }

    private void RemoveTag(string tag)
    {
        if (!tag2Obj.ContainsKey(tag))
            return;

        GameObject obj = tag2Obj[tag];
        obj2Tag.Remove(obj);
        tag2Obj.Remove(tag);
    }
}
