/*
 * Keeps a map from bundle name to hash, saved as a JSON file under the persistent data path. The
 * file is read lazily on the first SetHash or GetHash call. SetHash only marks the map dirty, and
 * nothing reaches disk until SaveFile runs, either directly or from the finalizer, and finds
 * unsaved changes. A file that cannot be read or parsed is replaced by an empty map flagged dirty,
 * so the next save overwrites it.
 */
using UnityEngine;
using System;
using System.IO;
using LitJson;

public class AssetBundleDownloadedHashManager : Singleton<AssetBundleDownloadedHashManager>
{
    JsonData json = null;
    string path = Application.persistentDataPath + "/downloadedBundleHash";
    bool jsonDirty = false;

    public void SetHash(string bundleName, string hash)
    {
        LoadFile();
        
        json[bundleName] = hash;
        jsonDirty = true;
    }

    public string GetHash(string bundleName)
    {
        LoadFile();

        if (json.ContainsKey(bundleName))
        {
            return BasicFunc.readString(json, bundleName);
        }
        else
        {
            // An empty string means no hash has been recorded for that bundle.
            return string.Empty;
        }
    }

    void LoadFile()
    {
        if (json == null)
        {
            if (!FileManager.FileExist(path))
            {
                json = new JsonData();
            }
            else
            {
                try
                {
                    string jsonStr = File.ReadAllText(path);
                    json = JsonMapper.ToObject(jsonStr);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    json = new JsonData();
                    jsonDirty = true;
                }
                
            }
        }
    }

    public void SaveFile()
    {
        if (json == null)
        {
            return;
        }
        if (!jsonDirty)
        {
            return;
        }

        File.WriteAllText(path, json.ToJson());
        jsonDirty = false;
    }

    ~AssetBundleDownloadedHashManager()
    {
        SaveFile();
    }
}
