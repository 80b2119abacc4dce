// AssetBundleDownloadHelper: where asset bundles live and how new ones are fetched.
// - Preinstalled bundles sit in streamingAssets/preinstall/ (copied to DLC/preinstall/ when
//   DownloadManager.ExtractFileFromStreamFolder is on); downloaded ones in DLC/AssetBundles/.
// - As Unity's build names it, each folder's main manifest bundle carries the folder's name:
//   preinstall/preinstall, AssetBundles/AssetBundles, and on the server <url>/<last part of url>,
//   where url is the settings' assetBundleURL; a bundle X is fetched from <url>/X.
// - CheckNewAssetBundle downloads the server manifest, then every bundle of the asked catalogs
//   (bundle-name folders) and their dependencies whose hash differs from the copy on disk,
//   reporting through AssetBundleDownloadStateData as LoadingManager reads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AssetBundleDownloadHelper : Singleton<AssetBundleDownloadHelper>
{
    public delegate bool AssetBundleDownloadJudgeDelegate(string bundleName);

    public const string PREINSTALL_FOLDER = "preinstall";
    public const string DOWNLOAD_FOLDER = "AssetBundles";
    private const string MANIFEST_ASSET_NAME = "AssetBundleManifest";

    private string m_assetBundleAbsolutePath;

    private bool m_preinstallLoaded;
    private Dictionary<string, Hash128> m_preinstallHash;
    private AssetBundleManifest m_preinstallManifest;

    private bool m_mainManifestLoaded;
    private AssetBundleManifest m_mainManifest;

    private DownloadSession m_session;

    private AssetBundleDownloadHelper()
    {
        assetBundleAbsolutePath();
    }

    /// <summary>
    /// Recomputes the download folder of the bundles (DownloadManager calls it when its own
    /// folder changes) and returns it, ending with '/'.
    /// </summary>
    public string assetBundleAbsolutePath()
    {
        m_assetBundleAbsolutePath = Singleton<DownloadManager>.GetInstance().GetAbsolutePath(DOWNLOAD_FOLDER + "/");
        m_mainManifestLoaded = false;
        m_mainManifest = null;
        return m_assetBundleAbsolutePath;
    }

    public string GetAssetBundleFullPath(string bundleName)
    {
        return m_assetBundleAbsolutePath + bundleName;
    }

    public static string GetPreManifestPath()
    {
        return DownloadManager.PreInstalledStreamingAssetsABRootPath + "/" + PREINSTALL_FOLDER;
    }

    /// <summary>
    /// Bundle name to hash of every preinstalled bundle, read once from the preinstall manifest;
    /// null when there is none.
    /// </summary>
    public Dictionary<string, Hash128> GetPreinstallABHash()
    {
        if (!m_preinstallLoaded)
        {
            m_preinstallLoaded = true;
            m_preinstallManifest = LoadManifest(GetPreManifestPath());
            if (m_preinstallManifest != null)
            {
                m_preinstallHash = new Dictionary<string, Hash128>();
                foreach (string bundleName in m_preinstallManifest.GetAllAssetBundles())
                {
                    m_preinstallHash[bundleName] = m_preinstallManifest.GetAssetBundleHash(bundleName);
                }
            }
        }
        return m_preinstallHash;
    }

    /// <summary>
    /// A key naming this exact set of preinstalled bundles ("preinstall_" and an MD5 of the
    /// sorted names and hashes), under which the extraction is marked done.
    /// </summary>
    public string GetPreinstallHashValue(Dictionary<string, Hash128> hashes)
    {
        if (hashes == null)
        {
            return string.Empty;
        }
        List<string> names = new List<string>(hashes.Keys);
        names.Sort(StringComparer.Ordinal);
        StringBuilder sb = new StringBuilder();
        foreach (string name in names)
        {
            sb.Append(name).Append(':').Append(hashes[name].ToString()).Append(';');
        }
        using (MD5 md5 = MD5.Create())
        {
            byte[] digest = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));
            StringBuilder hex = new StringBuilder("preinstall_");
            foreach (byte b in digest)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }

    /// <summary>
    /// The downloaded main manifest, or the preinstalled one until a download has happened; null
    /// when there is neither.
    /// </summary>
    public AssetBundleManifest GetMainManifest()
    {
        if (!m_mainManifestLoaded)
        {
            m_mainManifestLoaded = true;
            m_mainManifest = LoadManifest(GetAssetBundleFullPath(DOWNLOAD_FOLDER));
            if (m_mainManifest == null)
            {
                GetPreinstallABHash();
                m_mainManifest = m_preinstallManifest;
            }
        }
        return m_mainManifest;
    }

    /// <summary>
    /// preinstall false: a downloaded copy exists; true: the bundle is preinstalled and its file
    /// is where AssetManager reads preinstalled bundles from.
    /// </summary>
    public bool IsBundleExist(string bundleName, bool preinstall)
    {
        if (!preinstall)
        {
            return FileManager.FileExist(GetAssetBundleFullPath(bundleName));
        }
        Dictionary<string, Hash128> hashes = GetPreinstallABHash();
        if (hashes == null || !hashes.ContainsKey(bundleName))
        {
            return false;
        }
        string streamPath = DownloadManager.PreInstalledStreamingAssetsABRootPath + "/" + bundleName;
        if (!FileManager.FileExist(streamPath))
        {
            return false;
        }
        if (DownloadManager.ExtractFileFromStreamFolder)
        {
            return FileManager.FileExist(Singleton<DownloadManager>.GetInstance().GetAbsolutePath(PREINSTALL_FOLDER + "/" + bundleName));
        }
        return true;
    }

    /// <summary>
    /// Brings the bundles of the catalogs up to date with the server. callback gets JUST_UPDATE
    /// for progress, ONE_BUNDLE_FINISH per finished bundle (all done when finishedCount reaches
    /// totalCount), ERROR per failed download (the caller retries statData.fileData through
    /// DownloadManager or calls CancelDownloadAfterError), and CANCEL when a download was
    /// cancelled. filter, when given, picks which catalog bundles to fetch.
    /// </summary>
    public void CheckNewAssetBundle(List<string> catalogs, Action<AssetBundleDownloadStateData> callback, AssetBundleDownloadJudgeDelegate filter = null)
    {
        if (m_session != null)
        {
            m_session.Stop();
        }
        m_session = new DownloadSession(this, catalogs, callback, filter);
        m_session.Start();
    }

    /// <summary>
    /// Stops the running check after repeated errors: its pending downloads are cancelled and it
    /// reports nothing more.
    /// </summary>
    public void CancelDownloadAfterError()
    {
        if (m_session != null)
        {
            m_session.Stop();
            m_session = null;
        }
    }

    private static AssetBundleManifest LoadManifest(string path)
    {
        if (!FileManager.FileExist(path))
        {
            return null;
        }
        AssetBundle bundle = FileManager.LoadFromFile(path);
        if (bundle == null)
        {
            Debug.LogError("manifest bundle [" + path + "] cannot be loaded");
            return null;
        }
        AssetBundleManifest manifest = bundle.LoadAsset<AssetBundleManifest>(MANIFEST_ASSET_NAME);
        bundle.Unload(false);
        if (manifest == null)
        {
            Debug.LogError("no manifest in [" + path + "]");
        }
        return manifest;
    }

    /// <summary>
    /// True when bundleName is a catalog or lies in one, its variant suffix ignored, e.g.
    /// "base/ui.small" is in catalog "base".
    /// </summary>
    private static bool IsInCatalogs(string bundleName, List<string> catalogs)
    {
        string name = bundleName;
        int dot = name.LastIndexOf('.');
        if (dot > name.LastIndexOf('/'))
        {
            name = name.Substring(0, dot);
        }
        foreach (string catalog in catalogs)
        {
            if (string.IsNullOrEmpty(catalog))
            {
                continue;
            }
            string c = AssetBundleHelper.GetBundleNameByBundlePath(catalog);
            if (name == c || name.StartsWith(c + "/"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One run of CheckNewAssetBundle: manifest first, then the bundles, all through
    /// DownloadManager so that its retry works for each of them.
    /// </summary>
    private class DownloadSession
    {
        private AssetBundleDownloadHelper helper;
        private List<string> catalogs;
        private Action<AssetBundleDownloadStateData> callback;
        private AssetBundleDownloadJudgeDelegate filter;

        private bool stopped;
        private string baseURL;
        private string manifestTempTarget;
        private AssetBundleManifest manifest;
        private Dictionary<string, string> pendingHashes = new Dictionary<string, string>();
        private HashSet<long> downloadIDs = new HashSet<long>();
        private int totalCount;
        private int finishedCount;
        private int finishDownloadCount;

        public DownloadSession(AssetBundleDownloadHelper helper, List<string> catalogs, Action<AssetBundleDownloadStateData> callback, AssetBundleDownloadJudgeDelegate filter)
        {
            this.helper = helper;
            this.catalogs = catalogs != null ? new List<string>(catalogs) : new List<string>();
            this.callback = callback;
            this.filter = filter;
        }

        public void Start()
        {
            baseURL = SettingManager.GetInstance().GetAssetBundleURL();
            if (string.IsNullOrEmpty(baseURL) || baseURL == "undefine")
            {
                Debug.LogWarning("no asset bundle URL, the bundles on disk are used");
                Finish();
                return;
            }
            baseURL = baseURL.TrimEnd('/');
            string manifestName = baseURL.Substring(baseURL.LastIndexOf('/') + 1);
            manifestTempTarget = DOWNLOAD_FOLDER + "/" + DOWNLOAD_FOLDER + ".download";
            long id = Singleton<DownloadManager>.GetInstance().Download(baseURL + "/" + manifestName, MANIFEST_ASSET_NAME, manifestTempTarget, OnManifestState, true);
            downloadIDs.Add(id);
        }

        public void Stop()
        {
            if (stopped)
            {
                return;
            }
            stopped = true;
            foreach (long id in new List<long>(downloadIDs))
            {
                Singleton<DownloadManager>.GetInstance().CancelDownload(id);
            }
            downloadIDs.Clear();
            Singleton<AssetBundleDownloadedHashManager>.GetInstance().SaveFile();
        }

        private void OnManifestState(DownloadStateData dat)
        {
            if (stopped || manifest != null)
            {
                return;
            }
            switch (dat.state)
            {
                case DownloadState.End:
                    manifest = LoadManifest(Singleton<DownloadManager>.GetInstance().GetAbsolutePath(manifestTempTarget));
                    if (manifest == null)
                    {
                        ReportError(dat, "asset bundle manifest cannot be read");
                        return;
                    }
                    downloadIDs.Remove(dat.DownloadID);
                    StartBundles();
                    break;
                case DownloadState.Error:
                    ReportError(dat, dat.errorMessage);
                    break;
                case DownloadState.Canceled:
                    ReportCancel(dat);
                    break;
            }
        }

        private void StartBundles()
        {
            AssetBundleDownloadedHashManager downloaded = Singleton<AssetBundleDownloadedHashManager>.GetInstance();
            Dictionary<string, Hash128> preinstall = helper.GetPreinstallABHash();

            HashSet<string> wanted = new HashSet<string>();
            foreach (string bundleName in manifest.GetAllAssetBundles())
            {
                if (IsInCatalogs(bundleName, catalogs) && (filter == null || filter(bundleName)))
                {
                    wanted.Add(bundleName);
                }
            }
            foreach (string bundleName in new List<string>(wanted))
            {
                foreach (string dep in manifest.GetAllDependencies(bundleName))
                {
                    wanted.Add(dep);
                }
            }
            if (wanted.Count == 0)
            {
                Debug.LogWarning("no bundle on the server for catalogs [" + string.Join(",", catalogs.ToArray()) + "]");
            }

            List<string> toDownload = new List<string>();
            foreach (string bundleName in wanted)
            {
                string hash = manifest.GetAssetBundleHash(bundleName).ToString();
                string fullPath = helper.GetAssetBundleFullPath(bundleName);
                bool downloadedUpToDate = FileManager.FileExist(fullPath) && downloaded.GetHash(bundleName) == hash;
                if (downloadedUpToDate)
                {
                    continue;
                }
                if (preinstall != null && preinstall.ContainsKey(bundleName) && preinstall[bundleName].ToString() == hash
                    && helper.IsBundleExist(bundleName, true))
                {
                    // The preinstalled copy is current; an older download would shadow it.
                    if (FileManager.FileExist(fullPath))
                    {
                        FileManager.DeleteFile(fullPath);
                    }
                    continue;
                }
                pendingHashes[bundleName] = hash;
                toDownload.Add(bundleName);
            }

            totalCount = toDownload.Count;
            if (totalCount == 0)
            {
                Finish();
                return;
            }
            Debug.LogFormat("download {0} asset bundles from {1}", totalCount, baseURL);
            Report(AssetBundleDownloadOverState.JUST_UPDATE, null, string.Empty);
            foreach (string bundleName in toDownload)
            {
                string name = bundleName;
                long id = Singleton<DownloadManager>.GetInstance().Download(baseURL + "/" + name, name, DOWNLOAD_FOLDER + "/" + name,
                    (DownloadStateData dat) => OnBundleState(name, dat));
                downloadIDs.Add(id);
            }
        }

        private void OnBundleState(string bundleName, DownloadStateData dat)
        {
            if (stopped || !pendingHashes.ContainsKey(bundleName))
            {
                return;
            }
            switch (dat.state)
            {
                case DownloadState.End:
                    finishDownloadCount++;
                    AssetBundleDownloadStateData downloadedData = MakeData(AssetBundleDownloadOverState.JUST_UPDATE, dat, string.Empty);
                    downloadedData.curFinishDownloadMark = dat.downloadMark;
                    Send(downloadedData);
                    if (stopped)
                    {
                        return;
                    }
                    finishDownloadCount--;
                    if (Singleton<AssetManager>.GetInstance().checkAndRemoveDownloadedBundleIfInvalid(bundleName))
                    {
                        Debug.LogError("asset bundle [" + dat.fileData.url + "] cannot be loaded");
                        ReportError(dat, "asset bundle [" + bundleName + "] cannot be loaded");
                        return;
                    }
                    Singleton<AssetBundleDownloadedHashManager>.GetInstance().SetHash(bundleName, pendingHashes[bundleName]);
                    pendingHashes.Remove(bundleName);
                    downloadIDs.Remove(dat.DownloadID);
                    finishedCount++;
                    if (finishedCount == totalCount)
                    {
                        Finish();
                    }
                    else
                    {
                        Report(AssetBundleDownloadOverState.ONE_BUNDLE_FINISH, dat, string.Empty);
                    }
                    break;
                case DownloadState.Error:
                    ReportError(dat, dat.errorMessage);
                    break;
                case DownloadState.Canceled:
                    ReportCancel(dat);
                    break;
            }
        }

        /// <summary>
        /// All bundles are current: the new manifest takes the place of the old one, then the
        /// last ONE_BUNDLE_FINISH (finishedCount == totalCount) goes out.
        /// </summary>
        private void Finish()
        {
            if (manifest != null)
            {
                DownloadManager downloadManager = Singleton<DownloadManager>.GetInstance();
                FileManager.MoveFile(downloadManager.GetAbsolutePath(manifestTempTarget), helper.GetAssetBundleFullPath(DOWNLOAD_FOLDER));
                helper.m_mainManifestLoaded = false;
                helper.m_mainManifest = null;
            }
            stopped = true;
            Singleton<AssetBundleDownloadedHashManager>.GetInstance().SaveFile();
            if (helper.m_session == this)
            {
                helper.m_session = null;
            }
            Send(MakeData(AssetBundleDownloadOverState.ONE_BUNDLE_FINISH, null, string.Empty));
        }

        private void ReportError(DownloadStateData dat, string message)
        {
            Report(AssetBundleDownloadOverState.ERROR, dat, message);
        }

        private void ReportCancel(DownloadStateData dat)
        {
            Report(AssetBundleDownloadOverState.CANCEL, dat, string.Empty);
            Stop();
            if (helper.m_session == this)
            {
                helper.m_session = null;
            }
        }

        private void Report(AssetBundleDownloadOverState state, DownloadStateData dat, string message)
        {
            Send(MakeData(state, dat, message));
        }

        private AssetBundleDownloadStateData MakeData(AssetBundleDownloadOverState state, DownloadStateData dat, string message)
        {
            AssetBundleDownloadStateData data = new AssetBundleDownloadStateData(dat);
            data.state = state;
            data.errorMsg = message ?? string.Empty;
            data.totalCount = totalCount;
            data.finishedCount = finishedCount;
            data.finishDownloadCount = finishDownloadCount;
            data.catalogs = catalogs;
            return data;
        }

        private void Send(AssetBundleDownloadStateData data)
        {
            if (callback != null)
            {
                callback(data);
            }
        }
    }
}
