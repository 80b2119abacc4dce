/*
 * Keeps one persisted LocalInfo flag for the streaming-assets asset bundles: Init sets it on the
 * first run and returns early on every later run.
 */
using UnityEngine;

public class AssetBundleStreamingAssetsManager : Singleton<AssetBundleStreamingAssetsManager>
{
    #region Function

    /// <summary>
    /// Initilize the streamingsassets assetbundle
    /// </summary>
    public void Init()
    {
        if (LocalInfo.GetBool("assetBundleMoveFromStreamingAssets", string.Empty))
        {
            // Once the flag is stored, later calls skip the first-run step.
            return;
        }

        LocalInfo.SetBool("assetBundleMoveFromStreamingAssets", true);
    }
    #endregion

    #region Field

    private const string galvonexManifestFileInStreamingAsset = "xxxx/yyy/.jdcmanifest"; 
    private const string assetBundleRootPathInStreamingAsset = "xxxx/yyy/";
    #endregion
}
