// VersionManager: the client version (the player's Application.version), the asset bundle version
// (taken from the settings' asset bundle URL) and the build kind shown after the version.
using UnityEngine;

public class VersionManager : Singleton<VersionManager>
{
    private string assetBundleVersion = string.Empty;

    private VersionManager()
    {
    }

    public string GetVersion()
    {
        return Application.version;
    }

    /// <summary>
    /// Appended straight after the version, so it carries its own separator; empty for a release
    /// build.
    /// </summary>
    public string GetReleaseMode()
    {
        return Debug.isDebugBuild ? " (debug)" : string.Empty;
    }

    public string GetAssetBundleVersion()
    {
        return assetBundleVersion;
    }

    /// <summary>
    /// The bundle URL ends in its version folder, e.g. "http://host/bundles/1.0.3/" gives
    /// "1.0.3". Query and fragment are ignored.
    /// </summary>
    public void SetAssetBundleVersionByURL(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            assetBundleVersion = string.Empty;
            return;
        }
        string path = url.Split('?', '#')[0].TrimEnd('/');
        int slash = path.LastIndexOf('/');
        assetBundleVersion = slash >= 0 ? path.Substring(slash + 1) : path;
    }

    /// <summary>
    /// A redirect to another server: the old server's bundle version no longer applies until new
    /// settings arrive.
    /// </summary>
    public void setServerChanged()
    {
        assetBundleVersion = string.Empty;
    }
}
