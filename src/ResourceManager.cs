/*
 * Loads assets by relative path, trying the asset-bundle system first and then Unity's Resources
 * folder. Paths are normalised by BasicFunc.FormatPath first. The Resources fallback drops the
 * suffix because Resources paths carry no file extension. The async variant chooses its source up
 * front, based on whether the asset's bundle exists, and hands the object to a callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceManager : Singleton<ResourceManager> 
{
    public T LoadResource<T>(string relativePath) where T : Object
    {
        relativePath = BasicFunc.FormatPath(relativePath);
        T result = null;
        if (result == null)
        {
            result = AssetManager.GetInstance().LoadAsset<T>(relativePath);
        }

        if (result == null)
        {
            // Reached only when AssetManager returned null; a miss here as well returns null.
            result = Resources.Load<T>(BasicFunc.RemoveSuffix(relativePath));
        }

        return result;
    }

    public void LoadResourceAsync<T>(string relativePath, BasicDelegateV<Object> callback) where T : Object
    {
        relativePath = BasicFunc.FormatPath(relativePath);
        string bundleName = AssetBundleHelper.GetBundleNameByAssetPath((string)relativePath);
        // A bundle found by either IsBundleExist variant counts as present; otherwise the asset is
        // loaded from Resources instead.
        if (AssetBundleDownloadHelper.GetInstance().IsBundleExist(bundleName, false) || AssetBundleDownloadHelper.GetInstance().IsBundleExist(bundleName, true))
        {
            AssetManager.GetInstance().startLoadAssetAsync<T>(relativePath, delegate (Object data)
            {
                callback(data);
            });
        }
        else
        {
            // StartCoroutine is called on the GlobalBehaviour instance to drive the Resources
            // load.
            GlobalBehaviour.GetInstance().StartCoroutine(LoadResourceInResourcesFolderAsync<T>(BasicFunc.RemoveSuffix(relativePath), callback));
        }
    }

    IEnumerator LoadResourceInResourcesFolderAsync<T>(string relativePath, BasicDelegateV<Object> callback) where T : Object
    {
        var request = Resources.LoadAsync<T>(relativePath);
        yield return request;

        if (callback != null)
        {
            // request.asset is null when nothing exists at the path, and the callback receives
            // that null.
            callback(request.asset);
        }
    }
}
