/*
 * Holds the two records AssetManager keeps: a weakly referenced cached asset with its bundle name,
 * and an open bundle with a reference count that starts at one.
 */
using UnityEngine;
using com.ootii.Messages;
using System;

/// <summary>
/// 资源数据
/// </summary>
public class AssetData
{
    public string assetName;
    public WeakReference weakRef;
    public string assetBundleName;
    public BasicDelegateV callBack;
}

/// <summary>
///  Bundle的数据
/// </summary>
public class LoadedAssetBundle
{
    public AssetBundle assetbundle;
    public int referencedCount;

    public LoadedAssetBundle(AssetBundle ab)
    {
        assetbundle = ab;
        referencedCount = 1;
    }

    /// <summary>
    /// 清理
    /// </summary>
    public void Clear(bool unloadAllLoadedObjects)
    {
        if (assetbundle != null)
        {
            assetbundle.Unload(unloadAllLoadedObjects);
            // Nulled so that a second Clear does not unload again.
            assetbundle = null;
        }

        referencedCount = 0;
    }
}
