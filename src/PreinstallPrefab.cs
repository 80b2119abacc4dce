/*
 * Loads a prefab from asset bundles shipped with the install and instantiates it as a stretched
 * child of this object, either on Awake or the first time the instance property is read. The asset
 * path from m_linkProp is split into a bundle name and an asset name. The bundle manifest is
 * loaded once, every dependency bundle is loaded before the target, and loaded bundles are cached
 * in a static dictionary keyed by file path so all components share them. UnloadAll releases that
 * cache and the manifest, and EnsureUnloadFonts then unloads fonts captured by it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PreinstallPrefab : MonoBehaviourUICheckable
{
    /// <summary>
    /// Shown in a notification with an OK button when the manifest bundle, or the manifest inside
    /// it, cannot be loaded.
    /// </summary>
    public const string ERROR_FAILED_INITIALIZE = "基本资源加载失败，可能是磁盘空间不足或者安装文件已损坏，请清理空间后再次尝试，或者重新安装";

    [SerializeField]
    private AssetBundleLinkProperty m_linkProp;//The  prefab relative path
    [SerializeField]
    private bool instancialOnAwake;

    private GameObject m_prefab;
    public GameObject prefab
    {
        get { return m_prefab; }
    }

    private GameObject m_instance;
    /// <summary>
    /// Reading this property creates the instance if needed, so it may trigger bundle loading.
    /// </summary>
    public GameObject instance
    {
        get
        {
            InstanceMeIntoMyParent();
            return m_instance;
        }
    }

    public T GetInstanceComponent<T>() where T : Component
    {
        if (instance == null)
        {
            return null;
        }
        return instance.GetComponent<T>();
    }

    public string relativePath
    {
        get
        {
            if (m_linkProp != null)
            {
                return m_linkProp.relativePath;
            }
            return null;
        }
    }

    /// <summary>
    /// Shared by all components and keyed by full bundle path; a path whose load returned null is
    /// still stored, so it is not retried until UnloadAll clears it.
    /// </summary>
    static private Dictionary<string, AssetBundle> m_loadedPreinstallAssetBundles = new Dictionary<string, AssetBundle>();

    //release	bundle 
    static private Font[] fonts = null;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_prefab != null)
        {
            Debug.Log("Destory Preinstall Prefab " + m_prefab.name);
        }

        if (m_instance != null)
        {
            Debug.Log("Destory Preinstall Prefab " + m_instance.name);
        }

        // m_instance is non-null here, so the instance property returns it without loading
        // anything.
        if (m_instance != null)
        {
            UnityEngine.Object.Destroy(instance);
            m_instance = null;
        }

        if (m_prefab != null)
        {
            //throw away the reference of the prefab to let unused preinstall resources unload
            m_prefab = null;
        }
    }

    void Awake()
    {
        if (instancialOnAwake)
        {
            InstanceMeIntoMyParent();
        }
    }

    /// <summary>
    /// Does nothing once an instance exists; if loading fails, m_instance stays null and later
    /// calls try to load again.
    /// </summary>
    void InstanceMeIntoMyParent()
    {
        if (m_instance != null)
        {
            return;
        }

        if (m_prefab == null)
        {
            loadPrefab();
        }

        if (m_prefab != null)
        {
            m_instance = UnityEngine.Object.Instantiate(m_prefab);
            m_instance.GetComponent<Transform>().SetParent(GetComponent<Transform>());

            {
                // A UI root is stretched to fill this object: anchors at the corners with zero
                // offsets, a centred pivot and unit scale.
                RectTransform trans = m_instance.GetComponent<RectTransform>();
                if (trans != null)
                {
                    trans.anchorMax = new Vector2(1.0f, 1.0f);
                    trans.anchorMin = new Vector2(0.0f, 0.0f);
                    trans.offsetMin = new Vector2(0.0f, 0.0f);
                    trans.offsetMax = new Vector2(0.0f, 0.0f);
                    trans.localPosition = new Vector3();
                    trans.pivot = new Vector2(0.5f, 0.5f);
                    trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
            }
        }
    }

    private void loadPrefab()
    {
        // Without a link property nothing loads and m_prefab stays null.
        if (m_linkProp == null)
        {
            return;
        }
        string name = AssetBundleHelper.GetAssetFileNameByAssetPath(m_linkProp.relativePath);

        string bundleName = AssetBundleHelper.GetBundleNameByAssetPath(m_linkProp.relativePath);

        AssetBundle bundle = loadAssetBundle(bundleName);
        if (bundle != null)
        {
            m_prefab = bundle.LoadAsset<GameObject>(name);
            if (m_prefab == null)
            {
                Debug.LogErrorFormat("Cannot find {0} in bundle {1}", name, bundleName);
            }
        }
        else
        {
            Debug.LogErrorFormat("Cannot find {0} in preinstall path", m_linkProp.relativePath);
        }
    }

    static AssetBundleManifest m_manifest;

    private AssetBundle loadAssetBundle(string bundleName)
    {
        // The manifest is loaded once and kept in a static field, shared by every component until
        // UnloadAll clears it.
        if (m_manifest == null)
        {
            string manifestPath = AssetBundleDownloadHelper.GetPreManifestPath();

            Debug.Log("AssetBundleManifest  =  " + manifestPath);
            AssetBundle manifestAB = _loadABUrl(manifestPath);
            if (manifestAB == null)
            {
                NotifyPanel.SendNotify(ERROR_FAILED_INITIALIZE).AddOKButton();
                return null;
            }

            m_manifest = manifestAB.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            if (m_manifest == null)
            {
                NotifyPanel.SendNotify(ERROR_FAILED_INITIALIZE).AddOKButton();
                return null;
            }
            Debug.Log("AssetBundleManifest loaded = " + (m_manifest != null));
        }

        // Dependencies are loaded before the requested bundle so that its assets can resolve
        // references into them.
        foreach (string depName in m_manifest.GetAllDependencies(bundleName))
        {
            _loadAssetBundle(depName);
        }

        return _loadAssetBundle(bundleName);
    }

    //load asset bundle files
    private AssetBundle _loadABUrl(string abURL)
    {
        Debug.Log("Preinstall " + abURL);
        AssetBundle result = null;
        // Cached results are reused; otherwise the file is loaded only if it exists, and a missing
        // file leaves result null and uncached.
        if (m_loadedPreinstallAssetBundles.ContainsKey(abURL))
        {
            result = m_loadedPreinstallAssetBundles[abURL];
        }
        else if (FileManager.FileExist(abURL))
        {
            result = FileManager.LoadFromFile(abURL);
            m_loadedPreinstallAssetBundles[abURL] = result;
        }

        if (result == null)
        {
            Debug.LogError("Preinstall " + abURL + " failed");
        }
        else
        {
            Debug.Log("Preinstall " + abURL + " done");
        }

        return result;
    }

    private AssetBundle _loadAssetBundle(string bundleName)
    {
        string abURL = string.Empty;

        // When the flag is set, bundles are read from the extracted copy under the persistent data
        // path, and abURL stays empty if that copy is missing; otherwise they are read directly
        // from the streaming assets root.
        if (DownloadManager.ExtractFileFromStreamFolder)
        {
            //When vivo device streming assets folder不可读 、无法在其中读取AB  
            //assetbundle已经解压缩到安装目录的persistentdatapath/preinstall目录下
            String temp = DownloadManager.PreInstalledStreamingAssetsABRootPath + "/" + bundleName;
            if (FileManager.FileExist(temp))
            {
                abURL = Singleton<DownloadManager>.GetInstance().GetAbsolutePath("preinstall/" + bundleName);
            }
        }
        else
        {
            //硬盘安装assetbundle不会转移到可写目录 因此可以直接读取
            abURL = DownloadManager.PreInstalledStreamingAssetsABRootPath + "/" + bundleName;
        }

        return _loadABUrl(abURL);
    }

    static public void UnloadAll()
    {
        // Fonts are captured before the bundles are unloaded with Unload(false), which leaves
        // already-loaded objects alive; EnsureUnloadFonts has to be called after this to release
        // them.
        fonts = Resources.FindObjectsOfTypeAll<Font>();
        foreach (var entry in m_loadedPreinstallAssetBundles)
        {
            if (entry.Value != null) entry.Value.Unload(false);
        }
        m_loadedPreinstallAssetBundles.Clear();
        m_manifest = null;
    }

    static public void EnsureUnloadFonts()
    {
        if (fonts == null)
        {
            return;
        }

        foreach (Font font in fonts)
        {
            // Only fonts whose names carry this prefix are unloaded; other fonts in the snapshot
            // are left alone.
            if (font.name.StartsWith("JDC_"))
            {
                Resources.UnloadAsset(font);
            }
        }

        fonts = null;
    }
}
