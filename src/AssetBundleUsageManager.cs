/*
 * Loads a JSON list of asset bundles grouped as common, first-screen and second-screen, and keeps
 * it on the singleton. On a missing resource it only logs an error, so UsageInfo stays null until
 * a load succeeds.
 */
using System;
using UnityEngine;

/// <summary>
/// JsonUtility needs this attribute, and the JSON keys must match the field names.
/// </summary>
[Serializable]
public class AssetBundleUsageInfo
{
    public string[] common;
    public string[] firstScreen;
    public string[] secondScreen;
}

public class AssetBundleUsageManager : Singleton<AssetBundleUsageManager>
{
    #region Function

    /// <summary>
    /// Load the usage information of the asset bundles.
    /// </summary>
    public void LoadAssetBundleUsage()
    {
        TextAsset resultText = ResourceManager.GetInstance().LoadResource<TextAsset>("AssetBundleUsage/AssetBundleUsage.json");
        if (resultText != null)
        {
            string loadedString = resultText.text;
            // Replaces any earlier UsageInfo with the newly parsed object.
            UsageInfo = JsonUtility.FromJson<AssetBundleUsageInfo>(loadedString);
        }
        else
        {
            Debug.LogError("failed to download AssetBundleUsage");
        }
    }
    #endregion

    #region Field
    public const string AssetBundleUsagePath = "Assets/ABTest/AssetBundleUsage/AssetBundleUsage.json";
    public const string AssetBundleUsageName = "AssetBundleUsage";

    private const string PreinstallRootPath = "zABPreinstallTools/";

    public AssetBundleUsageInfo UsageInfo;
    #endregion
}
