/*
 * Loads assets from asset bundles, either synchronously or through a coroutine, and keeps
 * reference counts on the bundles they come from. A request's path is split into a bundle name and
 * an asset name, the bundle name is remapped to the best active variant, and a cache of weak
 * references is checked first. On a miss, loadBundleInternal opens the bundle and every dependency
 * listed in the main manifest, preferring the downloaded copy and falling back to the preinstalled
 * one. UnLoadAssetBundle undoes one such load by decrementing the same counts. The
 * check-and-remove methods open bundle files on disk and delete the ones that cannot be read.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using com.ootii.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// AssetManager
/// </summary>
public class AssetManager : Singleton<AssetManager>
{

    public const string rootPathInProject = "Assets/ABTest";

    public delegate void AssetLoadDelegate(UnityEngine.Object data);

    private const string kSimulateAssetBundles = "SimulateAssetBundles";

    /// <summary>
    /// Cache keyed by GetAssetKey that holds only weak references, so an entry whose asset has been
    /// collected yields null and the asset is loaded again from its bundle.
    /// </summary>
    private Dictionary<string, AssetData> weakDicAsset = new Dictionary<string, AssetData>();

    /// <summary>
    /// bundle
    /// </summary>
    private Dictionary<string, LoadedAssetBundle> dicAssetBundle = new Dictionary<string, LoadedAssetBundle>();
    
    private HashSet<string> dependencedBundles = new HashSet<string>();
    /// <summary>
    /// Bundles that UnloadUnloadingAllowedBundles force-unloads; after an asset load, a bundle is
    /// added only if it is already in dependencedBundles.
    /// </summary>
    private HashSet<string> unloadingAllowedBundles = new HashSet<string>();


    /// <summary>
    /// Returns null both for an unknown key and for an entry whose target has been collected; the
    /// stale entry stays in the dictionary until a later successful load overwrites it.
    /// </summary>
    private UnityEngine.Object GetAsset(string assetName)
    {
        AssetData assdata = null;
        UnityEngine.Object obj = null;
        if (weakDicAsset.TryGetValue(assetName, out assdata))
        {
            if (assdata.weakRef.IsAlive)
            {
                obj = assdata.weakRef.Target as UnityEngine.Object;
            }
        }

        return obj;
    }
    
    /// <summary>
    /// Force-unloads each allowed bundle but keeps assets already loaded from it; UnLoadAssetBundle
    /// never touches this set, so enumerating it here is not disturbed, and the set is not cleared
    /// afterwards.
    /// </summary>
    public void UnloadUnloadingAllowedBundles()
    {
        var eor = unloadingAllowedBundles.GetEnumerator();
        while (eor.MoveNext())
        {
            var bundleName = eor.Current;
            UnLoadAssetBundle(bundleName, false, true);
        }
    }

    /// <summary>
    /// Variant preference order for RemapVariantName, where earlier entries win: with the default
    /// list, no variant beats small, and small beats big.
    /// </summary>
    string[] m_ActiveVariants = new string[] { string.Empty, "small", "big" };

    public void SetActiveVariants(string[] variants)
    {
        m_ActiveVariants = variants;
    }

    // 清理
    public void UnLoadAssetBundle(string bundleName, bool unloadAllLoadedObjects = false, bool force = false)
    {
        // Dependencies are released first, each losing one reference per call. The bundle itself
        // is unloaded when its count reaches zero or force is set; for example, a count of 2 drops
        // to 1 and the bundle stays loaded unless force is true.
        LoadedAssetBundle bundle = getLoadedAssetBundle(bundleName);
        if (bundle != null)
        {
            releaseDependencies(bundleName, unloadAllLoadedObjects);
            if ((--bundle.referencedCount) == 0 || force)
            {
                bundle.Clear(unloadAllLoadedObjects);
                bundle = null;
            }
        }

        // Only a bundle that is still referenced returns here; an unknown name or a cleared bundle
        // falls through to Remove, which does nothing for an absent key.
        if (bundle != null)
        {
            return;
        }

        dicAssetBundle.Remove(bundleName);
    }

    /// <summary>
    /// Reverses the increments that loadBundleInternal makes for each entry of the manifest's full
    /// dependency list; with no manifest, nothing is released.
    /// </summary>
    private void releaseDependencies(string bundleName, bool unloadAllLoadedObjects)
    {
        AssetBundleManifest manifest = Singleton<AssetBundleDownloadHelper>.GetInstance().GetMainManifest();
        if (manifest == null)
        {
            return;
        }
        foreach (var d in manifest.GetAllDependencies(bundleName))
        {
            var dep = getLoadedAssetBundle(d);
            if (dep != null && (--dep.referencedCount) == 0)
            {
                dep.Clear(unloadAllLoadedObjects);
                dicAssetBundle.Remove(d);
            }
        }
    }

    /// <summary>
    /// A plain file name is scoped by its bundle, while a name containing a slash is used as it is.
    /// For example, bundle "ui" and asset "icon" give "ui/icon" before FormatPath normalises it.
    /// </summary>
    string GetAssetKey(string bundleName, string assetName)
    {
        string key = string.Empty;
        int index = assetName.LastIndexOf('/');
        if (index == -1)
        {
            key = bundleName + "/" + assetName;
        }
        else
        {
            key = assetName;
        }
        key = BasicFunc.FormatPath(key);

        return key;
    }

    /// <summary>
    /// The synchronous twin of LoadingAssetAsync: null when the asset's bundle or the asset is
    /// missing (ResourceManager then falls back to Resources, so no error is logged).
    /// </summary>
    public T LoadAsset<T>(string relativePath) where T : UnityEngine.Object
    {
        var assetName = AssetBundleHelper.GetAssetFileNameByAssetPath(relativePath);
        var bundleName = RemapVariantName(AssetBundleHelper.GetBundleNameByAssetPath(relativePath));
        var key = GetAssetKey(bundleName, assetName);

        T ret = GetAsset(key) as T;
        if (ret != null)
        {
            return ret;
        }

        // When a bundle is returned, the bundle and each of its dependencies have gained one
        // reference, even if the asset turns out to be missing, so a matching UnLoadAssetBundle is
        // needed to release them.
        LoadedAssetBundle bundle = loadBundleInternal(bundleName);
        if (bundle == null)
        {
            return null;
        }
        ret = bundle.assetbundle.LoadAsset<T>(assetName);

        if (dependencedBundles.Contains(bundleName))
        {
            unloadingAllowedBundles.Add(bundleName);
        }
        // Only successful loads are cached; a null result leaves no entry, so the next request
        // goes back to the bundle.
        if (ret != null)
        {
            addAssetDataToDic(key, assetName, bundleName, ret);
        }
        return ret;
    }

    public void startLoadAssetAsync<T>(string relativePath, AssetLoadDelegate func) where T : UnityEngine.Object
    {
        // On a cache hit, func runs before this call returns, because a coroutine executes up to
        // its first yield immediately; otherwise func runs on a later frame.
        GlobalBehaviour.GetInstance().StartCoroutine(LoadingAssetAsync<T>(relativePath, func));
    }

    protected IEnumerator LoadingAssetAsync<T>(string relativePath, AssetLoadDelegate func) where T : UnityEngine.Object
    {
        var assetName = AssetBundleHelper.GetAssetFileNameByAssetPath(relativePath);
        var bundleName = AssetBundleHelper.GetBundleNameByAssetPath(relativePath);

        bundleName = RemapVariantName(bundleName);

        var key = GetAssetKey(bundleName, assetName);
        
        T ret = GetAsset(key) as T;
        if (ret != null)
        {
            if (func != null)
            {
                func(ret);
            }
            yield break;
        }

        LoadedAssetBundle bundle = loadBundleInternal(bundleName);
        if (bundle == null)
        {
            // A missing bundle ends the coroutine without calling func, whereas a missing asset
            // calls func with null.
            Debug.LogError("no bundle [" + bundleName + "]");
            yield break;
        }
        AssetBundle assetBundle = bundle.assetbundle;

        AssetBundleRequest request = assetBundle.LoadAssetAsync<T>(assetName);
        yield return request;
        ret = request.asset as T;

        if (dependencedBundles.Contains(bundleName))
        {
            unloadingAllowedBundles.Add(bundleName);
        }

        if (ret != null)
        {
            addAssetDataToDic(key, assetName, bundleName, ret);
        }

        if (func != null)
        {
            func(ret);
        }

        yield break;

    }

    /// <summary>
    /// Returns null when the downloaded file is absent or cannot be loaded; an unloadable file is
    /// deleted. When abURLObject is given, it receives the path that was tried.
    /// </summary>
    UnityEngine.AssetBundle _loadAssetBundleFromDownloadPath(string bundleName, SimpleObject<string> abURLObject = null)
    {
        string path = Singleton<AssetBundleDownloadHelper>.GetInstance().GetAssetBundleFullPath(bundleName);
        if (abURLObject != null)
        {
            abURLObject.val = path;
        }

        AssetBundle ab = null;
        if (FileManager.FileExist(path))
        {
            ab = FileManager.LoadFromFile(path);
            
            if (ab == null && FileManager.FileExist(path))
            {
                FileManager.DeleteFile(path);
            }
        }

        return ab;
    }

    /// <summary>
    /// In extraction mode, the copy in the preinstall folder is loaded only if the streaming-assets
    /// source also exists, and a copy that cannot be loaded is deleted. Otherwise the bundle is
    /// read directly from streaming assets and nothing is deleted.
    /// </summary>
    UnityEngine.AssetBundle _loadAssetBundleFromPreinstall(string bundleName, SimpleObject<string> abURLObject = null)
    {
        AssetBundle ab = null;
        //释放前不使用preinstall
        if (DownloadManager.ExtractFileFromStreamFolder)
        {
            var streamPath = DownloadManager.PreInstalledStreamingAssetsABRootPath + "/" + bundleName;
            var tempPath = Singleton<DownloadManager>.GetInstance().GetAbsolutePath("preinstall/" + bundleName);
            if (abURLObject != null)
            {
                abURLObject.val = tempPath;
            }
            if (FileManager.FileExist(streamPath) && FileManager.FileExist(tempPath))
            {
                ab = FileManager.LoadFromFile(tempPath);

                if (ab == null && FileManager.FileExist(tempPath))
                {
                    FileManager.DeleteFile(tempPath);
                }
            }

        }
        else
        {
            var path = DownloadManager.PreInstalledStreamingAssetsABRootPath + "/" + bundleName;
            if (abURLObject != null)
            {
                abURLObject.val = path;
            }
            if (FileManager.FileExist(path))
            {
                ab = FileManager.LoadFromFile(path);
            }
        }
        return ab;
    }

    LoadedAssetBundle loadAssetBundleFromDownloadAndPreinstallPath(string bundleName)
    {
        AssetBundle ab = null;

        ab = _loadAssetBundleFromDownloadPath(bundleName, null);
        if (ab == null)
        {
            ab = _loadAssetBundleFromPreinstall(bundleName, null);
        }

        LoadedAssetBundle assetBundle = null;
        if (ab != null)
        {
            assetBundle = new LoadedAssetBundle(ab);
            // Registered with the count of one set by the LoadedAssetBundle constructor, which
            // stands for the load that triggered it. Add throws on an existing name, so callers
            // check getLoadedAssetBundle first.
            dicAssetBundle.Add(bundleName, assetBundle);
        }

        return assetBundle;
    }

    /// <summary>
    /// Returns true when the bundle is not loaded and no downloaded copy could be opened, whether
    /// the file was missing or unreadable; a leftover file is deleted. A readable bundle is opened
    /// only for the test and then unloaded together with its objects.
    /// </summary>
    public bool checkAndRemoveDownloadedBundleIfInvalid(string bundleName)
    {
        if (getLoadedAssetBundle(bundleName) != null)
        {
            return false;
        }
        SimpleObject<string> abURLObject = new SimpleObject<string>(null);
        AssetBundle ab = _loadAssetBundleFromDownloadPath(bundleName, abURLObject);
        if (ab == null)
        {
            if (abURLObject.val != null && FileManager.FileExist(abURLObject.val))
            {
                FileManager.DeleteFile(abURLObject.val);
            }
            return true;
        }

        ab.Unload(true);

        return false;
    }

    /// <summary>
    /// Runs the same test on the extracted preinstall copy; outside extraction mode there is no
    /// such copy, so it returns false.
    /// </summary>
    public bool checkAndRemoveExtractPreinstallBundleIfInvalid(string bundleName)
    {
        if (getLoadedAssetBundle(bundleName) != null)
        {
            return false;
        }

        if (!DownloadManager.ExtractFileFromStreamFolder)
        {
            return false;
        }

        SimpleObject<string> abURLObject = new SimpleObject<string>(null);

        AssetBundle ab = _loadAssetBundleFromPreinstall(bundleName, abURLObject);
        if (ab == null)
        {
            if (abURLObject.val != null && FileManager.FileExist(abURLObject.val))
            {
                FileManager.DeleteFile(abURLObject.val);
            }
            return true;
        }

        ab.Unload(true);

        return false;
    }

    /// <summary>
    /// Adds one reference to the bundle and to each dependency, loading any that are not open yet;
    /// a dependency that cannot be found is skipped without error. Returns null when there is no
    /// manifest or when the bundle itself cannot be found.
    /// </summary>
    LoadedAssetBundle loadBundleInternal(string bundleName)
    {
        string path = Singleton<AssetBundleDownloadHelper>.GetInstance().GetAssetBundleFullPath(bundleName);

        AssetBundleManifest manifest = Singleton<AssetBundleDownloadHelper>.GetInstance().GetMainManifest();
        if (manifest == null)
        {
            return null;
        }
        //缓存下载的ab包和依赖资源ab包
        string[] deps = manifest.GetAllDependencies(bundleName);
        // For example, if A depends on B and C and B is already loaded with a count of 1, B goes
        // to 2, C is loaded with a count of 1, and A is then loaded or incremented in the same
        // way.
        foreach (var d in deps)
        {
            var ab = getLoadedAssetBundle(d);
            if (ab == null)
            {
                loadAssetBundleFromDownloadAndPreinstallPath(d);
            }
            else
            {
                ab.referencedCount++;
            }

        }

        var bundle = getLoadedAssetBundle(bundleName);
        if (bundle == null)
        {
            bundle = loadAssetBundleFromDownloadAndPreinstallPath(bundleName);
        }
        else
        {
            bundle.referencedCount++;
        }

        return bundle;

    }

    /// <summary>
    /// Overwrites any earlier entry for the key, so a reloaded asset replaces one that was
    /// collected.
    /// </summary>
    AssetData addAssetDataToDic(string key, string assetName, string bundleName, UnityEngine.Object asset, BasicDelegateV func = null)
    {
        AssetData assData = new AssetData();
        assData.assetName = assetName;
        assData.weakRef = new WeakReference(asset);
        assData.assetBundleName = bundleName;
        assData.callBack = func;

        weakDicAsset[key] = assData;

        return assData;
    }

    LoadedAssetBundle getLoadedAssetBundle(string bundleName)
    {
        if (dicAssetBundle.ContainsKey(bundleName))
        {
            return dicAssetBundle[bundleName];
        }
        return null;
    }

    /// <summary>
    /// Among manifest bundles whose name matches the part before the first dot, picks the one whose
    /// variant comes earliest in m_ActiveVariants. When no bundle matches, the name is returned
    /// unchanged.
    /// </summary>
    protected string RemapVariantName(string assetBundleName)
    {
        if (Singleton<AssetBundleDownloadHelper>.GetInstance().GetMainManifest() == null)
        {
            return assetBundleName;
        }
        string[] bundlesWithVariant = Singleton<AssetBundleDownloadHelper>.GetInstance().GetMainManifest().GetAllAssetBundlesWithVariant();

        string[] split = assetBundleName.Split('.');

        int bestFit = int.MaxValue;
        int bestFitIndex = -1;
        // Loop all the assetBundles with variant to find the best fit variant assetBundle.
        for (int i = 0; i < bundlesWithVariant.Length; i++)
        {
            string[] curSplit = bundlesWithVariant[i].Split('.');
            if (curSplit[0] != split[0])
            {
                continue;
            }

            // For example, with the candidates "ui.big" and "ui.small" and the default list, the
            // indices are 2 and 1, so "ui.small" is returned.
            int found = System.Array.IndexOf<string>(m_ActiveVariants, curSplit[1]);

            // If there is no active variant found. We still want to use the first
            if (found == -1)
            {
                // Kept below the starting value of int.MaxValue, so a variant missing from the
                // list is still chosen when nothing better turns up; the first such candidate
                // wins, because a later one needs a strictly smaller rank.
                found = int.MaxValue - 1;
            }

            if (found < bestFit)
            {
                bestFit = found;
                bestFitIndex = i;
            }
        }

        if (bestFitIndex != -1)
        {
            return bundlesWithVariant[bestFitIndex];
        }
        else
        {
            return assetBundleName;
        }
    }

    void RecordLoadedBundle(string bundleName)
    {

    }

    HashSet<string> recordedBundles = new HashSet<string>();

    public void SaveRecordedBundles()
    {

    }

}
