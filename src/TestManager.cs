/*
 * Applies a test ID to the download path and to LocalInfo.
 */
using UnityEngine;
using Assets.Scripts.Common.Util;

public class TestManager : Singleton<TestManager>
{

    public void SetTestID(string id)
    {
        DownloadManager.GetInstance().SetDownloadPath(id);
        LocalInfo.SetTestID(id);
    }
}
