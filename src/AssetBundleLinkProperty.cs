/*
 * Serializable link that stores an asset's GUID and resolves it on demand to a relative path
 * through the ResConfigGenerator singleton.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetBundleLinkProperty
{
    public int type;
    public string referenceGuid;
    public bool format;

    public string relativePath
    {
        get
        {
            if (string.IsNullOrEmpty(referenceGuid))
            {
                return string.Empty;
            }
            else
            {
                // An unknown GUID is logged and yields an empty string, the same result as an
                // unset GUID, so callers never receive null.
                var path = Singleton<ResConfigGenerator>.GetInstance().GetPathByGuid(referenceGuid);
                if (path == null)
                {
                    Debug.LogError("guid [" + referenceGuid + "] has no relative path");
                    path = string.Empty;
                }
                return path;
            }
        }
    }
}
