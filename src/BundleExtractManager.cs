/*
 * Copies preinstalled bundles from streaming assets into the writable preinstall folder.
 * extractFiles selects every bundle in the preinstall hash list when the flag stored under the
 * list's combined hash is unset; otherwise it selects only the bundles whose extracted copy
 * AssetManager reports as invalid. It then starts one copy coroutine per bundle. The coroutines
 * share a counter that limits concurrent copies and a dictionary of pending bundles, and the
 * coroutine that empties the dictionary sets the flag and calls the callback. The callback
 * receives true when any copy failed, and false when every copy succeeded or nothing needed
 * copying.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Bundle管理器
/// </summary>
public class BundleExtractManager : Singleton<BundleExtractManager>
{

    /// <summary>
    /// Copies beyond this number wait, polling once per frame, until a running copy finishes.
    /// </summary>
    private const int MAX_FILE_NUMBER = 8;//最大文件数量

    public delegate void changeModeDelegate(bool success);

    changeModeDelegate callback_;

    float tick_;

    int curNumberOfFileHandle = 0;//当前文件数量，达到指定量开始顺序处理剩余资源

    bool hasError = false;
    public void extractFiles(changeModeDelegate callBack)
    {
        hasError = false;
        string path = Singleton<DownloadManager>.GetInstance().GetAbsolutePath("preinstall/");
        tick_ = Time.realtimeSinceStartup;
        callback_ = callBack;
        var manifest = Singleton<AssetBundleDownloadHelper>.GetInstance().GetPreinstallABHash();
        string totalKey = Singleton<AssetBundleDownloadHelper>.GetInstance().GetPreinstallHashValue(manifest);
        // The flag is set only when a pass finishes, so on a first run or after an interrupted
        // pass everything is copied.
        bool willExtrackAll = !LocalInfo.GetBool(totalKey);
        foreach (var key in manifest.Keys)
        {
            // Called for every bundle, even when all of them will be copied, so unreadable
            // extracted copies are deleted either way.
            var removeResult = Singleton<AssetManager>.GetInstance().checkAndRemoveExtractPreinstallBundleIfInvalid(key);

            if (willExtrackAll || removeResult)
            {
                m_currentExtracings[key] = manifest[key];
            }
        }

        if (m_currentExtracings.Count == 0)
        {
            // Here false means no error, not that anything was extracted.
            callback_(false);
            return; 
        }
        
        Debug.LogFormat("Copy {0} files from preinstall", m_currentExtracings.Count);
        
        // Each coroutine yields at least once before it removes its key, so the dictionary does
        // not change while this loop enumerates it.
        foreach (var key in m_currentExtracings.Keys)
        {
            var fileName = key;


            string url = DownloadManager.PreInstalledStreamingAssetsABRootPath + "/" + fileName;
            string file = Singleton<DownloadManager>.GetInstance().GetAbsolutePath("preinstall/" + fileName);
            GlobalBehaviour.GetInstance().StartCoroutine(Extracting(key, FilePathHelper.FormatPath(url), file));
        }
    }

    Dictionary<string, Hash128> m_currentExtracings = new Dictionary<string, Hash128>();

    IEnumerator Extracting(string key, string url, string targetPath)
    {
        while (curNumberOfFileHandle >= MAX_FILE_NUMBER)//达到最大文件数量就等待
        {
            yield return null;
        }
        curNumberOfFileHandle++;
        int _tryCount = 0;
        // Up to three attempts. A failed request or a failed write moves on to the next attempt,
        // and a successful write breaks out with the count still below 3.
        for (; _tryCount < 3; _tryCount++)
        {
            WWW www = new WWW(url);
            yield return www;
            if (www.error != null)
            {
                Debug.LogWarning("extract error : " + www.error + " url = " + url);
                www.Dispose();
                yield return null;
            }
            else
            {
                try
                {
                    var file = targetPath;
                    FileManager.CreateFile(file);
                    File.WriteAllBytes(file, www.bytes);
                    www.Dispose();
                }
                catch (System.Exception e)
                {
                    Debug.Log("file copy error : " + e.ToString());
                    www.Dispose();
                    continue;
                }
                break;
            }
        }
        // The count reaches 3 only when all three attempts fail. The failure is recorded for the
        // whole pass, but the key is still removed so that the pass can finish.
        if(_tryCount == 3)
        {
            hasError = true;
        }
        curNumberOfFileHandle--;

        m_currentExtracings.Remove(key);

        if(m_currentExtracings.Count == 0)
        {
            Debug.Log(" file extracted, time consumed: " + (Time.realtimeSinceStartup - tick_));
            string totalKey = Singleton<AssetBundleDownloadHelper>.GetInstance().GetPreinstallHashValue(Singleton<AssetBundleDownloadHelper>.GetInstance().GetPreinstallABHash());
            // Once set, later extractFiles calls copy only the bundles whose extracted copy fails
            // the validity check.
            LocalInfo.SetBool(totalKey, true);
            
            callback_(hasError);

            yield break;
        }
    }

    /// <summary>
    /// True whenever extraction mode is on and a preinstall hash list exists; it does not check
    /// whether anything is still left to copy.
    /// </summary>
    public bool needExtractFileFromSteamingAssets()
    {
        var manifest = Singleton<AssetBundleDownloadHelper>.GetInstance().GetPreinstallABHash();

        if (DownloadManager.ExtractFileFromStreamFolder && manifest != null)
        {
            return true;
        }
        return false;
    }

}
