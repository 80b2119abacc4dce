// GlobalBehaviour: the global object "GlobalManager" that Main creates and that lives across
// scenes. It carries the global managers as components, drives the per-frame functions that
// plain (non-MonoBehaviour) singletons register, copies files, and holds the common panel (a
// stand-in "fake" one from the start scene until the real one is loaded from the bundles).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BrivoRix.Unity3d;

public class GlobalBehaviour : GlobalBase
{
    private static GlobalBehaviour instance;

    /// <summary>
    /// A demo build skips the player's data on some pages; this build is not one.
    /// </summary>
    public static bool IsDemo = false;

    private static List<KeyValuePair<object, BasicDelegateV<float>>> updateFuncs = new List<KeyValuePair<object, BasicDelegateV<float>>>();
    private static List<KeyValuePair<object, BasicDelegateV>> fixedUpdateFuncs = new List<KeyValuePair<object, BasicDelegateV>>();
    private static List<KeyValuePair<object, BasicDelegateV>> quitFuncs = new List<KeyValuePair<object, BasicDelegateV>>();

    private JalveVia.LoginManager m_loginManager;
    private LoadingManager m_loadingManager;
    private OrderManager m_orderManager;
    private JalveVia.AvatarManager m_avatarManager;
    private JalveVia.ShopManager m_shopManager;
    private ZenvaLorSDKManager m_zenvaLorSDKManager;
    private EplayManager m_eplayManager;

    private GameObject m_commonPanelFake;
    private GameObject m_commonPanel;
    private AssetBundleLinkProperty m_commonPanelLink;

    public static GlobalBehaviour GetInstance()
    {
        return instance;
    }

    public static JalveVia.LoginManager LoginManager
    {
        get { return instance != null ? instance.m_loginManager : null; }
    }

    public static LoadingManager LoadingManager
    {
        get { return instance != null ? instance.m_loadingManager : null; }
    }

    public static OrderManager OrderManager
    {
        get { return instance != null ? instance.m_orderManager : null; }
    }

    public static JalveVia.AvatarManager AvatarManager
    {
        get { return instance != null ? instance.m_avatarManager : null; }
    }

    public static JalveVia.ShopManager ShopManager
    {
        get { return instance != null ? instance.m_shopManager : null; }
    }

    public static ZenvaLorSDKManager ZenvaLorSDKManager
    {
        get { return instance != null ? instance.m_zenvaLorSDKManager : null; }
    }

    public static EplayManager EplayManager
    {
        get { return instance != null ? instance.m_eplayManager : null; }
    }

    /// <summary>
    /// func(deltaTime) runs every frame; registering again for the same owner replaces it.
    /// </summary>
    public static void RegisterUpdateFunc(object owner, BasicDelegateV<float> func)
    {
        Register(updateFuncs, owner, func);
    }

    public static void RegisterFixedUpdateFunc(object owner, BasicDelegateV func)
    {
        Register(fixedUpdateFuncs, owner, func);
    }

    public static void RegisterOnApplicationQuitFunc(object owner, BasicDelegateV func)
    {
        Register(quitFuncs, owner, func);
    }

    private static void Register<T>(List<KeyValuePair<object, T>> list, object owner, T func)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (ReferenceEquals(list[i].Key, owner))
            {
                list[i] = new KeyValuePair<object, T>(owner, func);
                return;
            }
        }
        list.Add(new KeyValuePair<object, T>(owner, func));
    }

    /// <summary>
    /// Copies a file, then calls finishCallBack whether or not the copy worked.
    /// </summary>
    public static void CopyFileFunc(string src, string dst, BasicDelegateV finishCallBack)
    {
        instance.StartCoroutine(CopyFileCoroutine(src, dst, finishCallBack));
    }

    /// <summary>
    /// A URL (such as Android's jar: streaming assets) is read through WWW, a plain path with
    /// File.Copy. The target folder is created; finishCallBack runs in every case.
    /// </summary>
    public static IEnumerator CopyFileCoroutine(string src, string dst, BasicDelegateV finishCallBack)
    {
        if (src.Contains("://"))
        {
            WWW www = new WWW(src);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    CreateFolderOf(dst);
                    File.WriteAllBytes(dst, www.bytes);
                }
                catch (Exception e)
                {
                    Debug.LogError("copy [" + src + "] to [" + dst + "] failed : " + e.Message);
                }
            }
            else
            {
                Debug.LogError("copy [" + src + "] failed : " + www.error);
            }
            www.Dispose();
        }
        else
        {
            try
            {
                CreateFolderOf(dst);
                File.Copy(src, dst, true);
            }
            catch (Exception e)
            {
                Debug.LogError("copy [" + src + "] to [" + dst + "] failed : " + e.Message);
            }
        }

        if (finishCallBack != null)
        {
            finishCallBack();
        }
    }

    private static void CreateFolderOf(string path)
    {
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }
    }

    protected override void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        base.Awake();

        addComponent<ConnectionManager>();
        m_loginManager = addComponent<JalveVia.LoginManager>();
        m_loadingManager = addComponent<LoadingManager>();
        m_orderManager = addComponent<OrderManager>();
        m_avatarManager = addComponent<JalveVia.AvatarManager>();
        m_shopManager = addComponent<JalveVia.ShopManager>();
        m_zenvaLorSDKManager = addComponent<ZenvaLorSDKManager>();
        m_eplayManager = addComponent<EplayManager>();

        // Init names this object as the SDK's callback module, so the SDK's replies need the
        // callback receiver here too (as LogoShow does for its own object).
        addComponent<SdkU3dCallbackMessage>();
        m_zenvaLorSDKManager.Init();
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        foreach (var pair in updateFuncs.ToArray())
        {
            try
            {
                pair.Value(deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    void FixedUpdate()
    {
        RunAll(fixedUpdateFuncs);
    }

    void OnApplicationQuit()
    {
        DownloadManager.appIsQuit = true;
        RunAll(quitFuncs);
    }

    private static void RunAll(List<KeyValuePair<object, BasicDelegateV>> list)
    {
        foreach (var pair in list.ToArray())
        {
            try
            {
                pair.Value();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// Puts up the start scene's stand-in common panel (notices, sounds) until the real one is
    /// loaded; nothing happens once either exists.
    /// </summary>
    public void InstancialCommonPanelFake(GameObject prefab)
    {
        if (prefab == null || m_commonPanelFake != null || m_commonPanel != null)
        {
            return;
        }
        m_commonPanelFake = Instantiate(prefab);
        DontDestroyOnLoad(m_commonPanelFake);
    }

    public void setCommonPanelPrefab(AssetBundleLinkProperty prefabLink)
    {
        m_commonPanelLink = prefabLink;
    }

    /// <summary>
    /// Loads the real common panel from the bundles and replaces the stand-in with it, once.
    /// </summary>
    public void InstancialCommonPanel()
    {
        if (m_commonPanel != null)
        {
            return;
        }
        if (m_commonPanelLink == null)
        {
            Debug.LogError("no common panel prefab set");
            return;
        }
        string path = m_commonPanelLink.relativePath;
        GameObject prefab = ResourceManager.GetInstance().LoadResource<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogError("common panel [" + path + "] not found");
            return;
        }
        if (m_commonPanelFake != null)
        {
            Destroy(m_commonPanelFake);
            m_commonPanelFake = null;
        }
        m_commonPanel = Instantiate(prefab);
        DontDestroyOnLoad(m_commonPanel);
    }

    public bool IsCommonPanelValid()
    {
        return m_commonPanel != null;
    }
}
