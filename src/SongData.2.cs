/*
 * Singleton song catalog: Init parses song entries and catalog lists from JSON, links each song to
 * the catalogs that name it, and then builds the set of songs present in any catalog. Lookups by
 * song id go through the songDataInfos dictionary and catalogs are kept in first-seen order. The
 * remaining methods build resource paths for a song's covers, coaches, moves and sounds, or decide
 * which asset bundles each kind of device downloads.
 */
using System;
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using StorageTable;

public class SongData : Singleton<SongData>
{
    public enum CatalogType
    {
        FREE,
        VIP,
        NORMAL,
    }

    // 保存dance song和catalog、moves等信息目录路径
    public const string SongDataFolderPath = "Dance/SongData/";
    const string CatalogFileName = "SongCatalog.json";
    const string CatalogTempFileName = "SongCatalogTemp.json";

    NotifyView newSongDownloadingView;

    List<SongCatalogInfo> catalogInfos = new List<SongCatalogInfo>();

    Dictionary<string, SongDataInfo> songDataInfos = new Dictionary<string, SongDataInfo>();

    HashSet<string> newSongsSet = new HashSet<string>();

    HashSet<string> allAvailableSongs = new HashSet<string>();

    string kNewSongDownloadNotifyTag = "kNewSongDownloadNotifyTag";

    bool allSongDownloaded = false;

    // just for debug cheat
    public bool cheatUnlockAllSong = false;

    public string GetCatalogFileRelativePath()
    {
        return SongDataFolderPath + CatalogFileName;
    }

    /// <summary>
    /// Uses the first catalog that has songs: its second song when it has more than one, otherwise
    /// its only one. Example: [s1, s2, s3] gives s2 and [s1] gives s1. With no non-empty catalog it
    /// raises a notice and returns a result whose id and catalog are empty strings.
    /// </summary>
    public SimpleSongData GetDefaultSong()
    {
        SimpleSongData simpleSongData = null;
        for (int i = 0; i < catalogInfos.Count; ++i)
        {
            int songNum = catalogInfos[i].songIDs.Count;
            if (songNum == 0)
            {
                continue;
            }
            simpleSongData = new SimpleSongData();
            simpleSongData.catalog = catalogInfos[i].catalogName;
            simpleSongData.songID = songNum > 1 ? catalogInfos[i].songIDs[1] : catalogInfos[i].songIDs[0];
            break;
        }

        if (simpleSongData == null)
        {
            NotifyPanel.SendTestNotify("no catalog, please check getSettings response").AddOKButton();
            Debug.LogError("no catalog, please check getSettings response");
            simpleSongData = new SimpleSongData();
            simpleSongData.songID = simpleSongData.catalog = string.Empty;
        }

        return simpleSongData;
    }

    public bool IsAllSongDownloaded()
    {
        return allSongDownloaded;
    }

    /// <summary>
    /// Parsing has to come first, since calcAvailableSongs reads the catalogs it fills.
    /// </summary>
    public void Init(JsonData songJson, JsonData catalogJson)
    {
        allSongDownloaded = false;
        parseCatalogInfo(songJson, catalogJson);
        calcAvailableSongs();
    }

    bool CheckCatalogFile(string file)
    {
        UnityEngine.TextAsset textAsset = Singleton<ResourceManager>.GetInstance().LoadResource<UnityEngine.TextAsset>(file);
        // True only when the loaded text is longer than 10 characters.
        return textAsset.text.Length > 10;
    }

    int GetVersionByDownloadID(string id)
    {
        return 0;
    }

    /// <summary>
    /// False when the song or its unlock condition is missing.
    /// </summary>
    public bool IsFreeSong(string songID)
    {
        SongDataInfo songInfo = GetSong(songID);
        if (songInfo != null && songInfo.unlockCondition != null)
        {
            return songInfo.unlockCondition.payCondition == PayCondition.FREE;
        }

        return false;
    }

    public bool IsFreeSongTouch(string songID)
    {
        SongDataInfo songInfo = GetSong(songID);
        if (songInfo != null && songInfo.unlockConditionTouch != null)
        {
            return songInfo.unlockConditionTouch.payCondition == PayCondition.FREE;
        }

        return false;
    }

    public string GetSongName(string songID)
    {
        SongDataInfo songInfo = GetSong(songID);
        if (songInfo != null)
        {
            return songInfo.name;
        }

        return string.Empty;
    }

    /// <summary>
    /// Rebuilds both collections from scratch. A repeated songID in songJson keeps the later entry.
    /// Catalog entries naming an unknown song are skipped, and a song listed under several catalogs
    /// collects every catalog name.
    /// </summary>
    void parseCatalogInfo(JsonData songJson, JsonData catalogJson)
    {
        catalogInfos.Clear();
        songDataInfos.Clear();

        Debug.Log("Song data init. song count : " + songJson.Count + " catalog count : " + catalogJson.Count);

        // parse each song
        for (int i = 0; i < songJson.Count; ++i)
        {
            SongDataInfo info = new SongDataInfo(songJson[i]);

            songDataInfos[info.songID] = info;
        }

        // parse catalog data。
        for (int i = 0; i < catalogJson.Count; i++)
        {
            JsonData songIterJson = BasicFunc.readJson(catalogJson, i);

            string catalogName = BasicFunc.readAsString(songIterJson, "name", string.Empty);

            // add songs into catalog
            JsonData songArrayJson = BasicFunc.readJson(songIterJson, "songs");
            for (int j = 0; j < songArrayJson.Count; j++)
            {
                string songID = BasicFunc.readAsString(songArrayJson, j, string.Empty);

                SongDataInfo info = GetSong(songID);
                if (info == null) {
                    continue;
                }
                info.catalog.Add(catalogName);
                AddSongIntoCatalog(songID, catalogName);
            }
        }
    }

    /// <summary>
    /// The set is the union of every catalog's ids, so a song parsed from songJson but named by no
    /// catalog is not available.
    /// </summary>
    void calcAvailableSongs()
    {
        allAvailableSongs.Clear();
        foreach (var catalog in catalogInfos)
        {
            foreach (var item in catalog.songIDs)
            {
                allAvailableSongs.Add(item);
            }
        }
    }

    /// <summary>
    /// Returns the first catalog the song was listed under while parsing, or an empty string when
    /// there is none.
    /// </summary>
    public string GetOneCatalogOfSong(string songID)
    {
        SongDataInfo songInfo = GetSong(songID);
        if (songInfo != null && songInfo.catalog.Count > 0)
        {
            return songInfo.catalog[0];
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets or creates the catalog and adds the id once even if a catalog lists it twice; inCatalog
    /// records that the song belongs to some catalog.
    /// </summary>
    void AddSongIntoCatalog(string songID, string catalog)
    {
        SongCatalogInfo catalogInfo = CreateCatalog(catalog);
        if (catalogInfo.songIDs.IndexOf(songID) == -1)
        {
            SongDataInfo song = GetSong(songID);
            if (song != null)
            {
                song.inCatalog = true;
            }
            catalogInfo.songIDs.Add(songID);
        }
    }

    /// <summary>
    /// Created on first use and reused after that.
    /// </summary>
    NotifyView GetSongDownloadInfoUI()
    {
        if (newSongDownloadingView == null)
        {
            newSongDownloadingView = NotifyPanel.SendNotify(string.Empty);
        }
        return newSongDownloadingView;
    }

    /// <summary>
    /// For songs with exactly three coaches, defaults 1 and 2 are swapped by 3 - defaultCoachID: 1
    /// gives 2, 2 gives 1, and 3 stays. Other songs return the default unchanged; an unknown song
    /// logs an error and returns 1.
    /// </summary>
    public int GetCoachByDefaultValue(string songID, int defaultCoachID)
    {
        SongDataInfo dataInfo = GetSong(songID);
        if (dataInfo == null)
        {
            Debug.LogError("invalid song ID " + songID);
            return 1;
        }

        int targetCoachID = defaultCoachID;
        if (dataInfo.coachCount == 3 && defaultCoachID <= 2)
        {
            targetCoachID = 3 - defaultCoachID;
        }

        return targetCoachID;
    }

    void CloseSongDownloadInfoUI()
    {
        if (newSongDownloadingView != null)
        {
            newSongDownloadingView.Close();
        }
    }

    public List<SongCatalogInfo> GetCatalogInfo()
    {
        return catalogInfos;
    }

    /// <summary>
    /// False when the catalog name is unknown or the song is not listed in it.
    /// </summary>
    public bool CheckSongValid(string songID, string catalog)
    {
        SongCatalogInfo info = GetCatalog(catalog);
        if (info == null)
        {
            return false;
        }
        return info.songIDs.Contains(songID);
    }

    SongCatalogInfo GetCatalog(string catalog)
    {
        for (int i = 0; i < this.catalogInfos.Count; i++)
        {
            if (this.catalogInfos[i].catalogName == catalog)
            {
                return this.catalogInfos[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the catalog with this name if present; otherwise appends a new empty one, so
    /// catalogs keep the order in which they were first named.
    /// </summary>
    SongCatalogInfo CreateCatalog(string catalog)
    {
        int index = -1;
        int i = 0;
        for (; i < catalogInfos.Count; ++i)
        {
            if (catalogInfos[i].catalogName == catalog)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            return catalogInfos[index];
        }

        SongCatalogInfo newCatalog = new SongCatalogInfo();
        newCatalog.catalogName = catalog;
        catalogInfos.Add(newCatalog);
        return newCatalog;
    }

    /// <summary>
    /// False only for a song-data bundle whose name ends in secondscreen; every other bundle
    /// passes.
    /// </summary>
    public bool MobileDownloadJudge(string bundleName)
    {
        // 如果是song data的两个个包，则移动端不需要播放界面两个data
        return !SongDataBundleHelper.IsSongDataBundleByBundleName(bundleName)
            || !bundleName.EndsWith("secondscreen");
    }

    /// <summary>
    /// Same rule as MobileDownloadJudge, but it rejects the song-data bundle ending in firstscreen.
    /// </summary>
    public bool MonitorDownloadJudge(string bundleName)
    {
        // 如果是song data的两个个包，则镜面端不需要播放界面两个data
        return !SongDataBundleHelper.IsSongDataBundleByBundleName(bundleName)
            || !bundleName.EndsWith("firstscreen");
    }

    public bool EntryDownloadJudge(string bundleName)
    {
        // 入口机需要的song只用到了cover图片，所以下载的包中不能包含其他song的内容
        return !bundleName.EndsWith("assets/img")
            && !bundleName.EndsWith("assets/web")
            && !bundleName.Contains("seriespictures");
    }

    public Dictionary<string, SongDataInfo> GetAllSongs()
    {
        return songDataInfos;
    }

    public HashSet<string> GetAllAvailableSongs()
    {
        return allAvailableSongs;
    }

    public List<string> GetAllAvailableSongsBundle()
    {
        List<string> bundle = new List<string>();
        foreach (string songId in allAvailableSongs)
        {
            bundle.Add(AssetBundleHelper.getDanceSongCatalog(songId));
        }
        return bundle;
    }

    /// <summary>
    /// Each id came from a catalog, and parseCatalogInfo adds only ids that have a song entry, so
    /// GetSong finds one. Only songs whose available list contains touch get a notes bundle.
    /// </summary>
    public List<string> GetAllAvailableTouchSongsBundle()
    {
        var bundleList = new List<string>();
        foreach (string songId in allAvailableSongs)
        {
            if (GetSong(songId).available.Contains("touch"))
            {
                bundleList.Add(AssetBundleHelper.getTouchSongNotesCatalog(songId));
            }
        }
        return bundleList;
    }

    public SongDataInfo GetSong(string songID)
    {
        if (songDataInfos.ContainsKey(songID))
        {
            return songDataInfos[songID];
        }
        return null;
    }

    /// <summary>
    /// Drops everything up to and including the last '/', plus one more character. Example:
    /// "dance/dsong1" gives "song1". With no '/', only the first character is removed.
    /// </summary>
    public string GetSongIDByBundleName(string bundleName)
    {
        return bundleName.Remove(0, bundleName.LastIndexOf('/') + 2);
    }

    /// <summary>
    /// Dance, Touch and Monitor all get the same cover path, and other modes get an empty string.
    /// The folder uses songID as given and the file name its lower-case form.
    /// </summary>
    public string getSongCoverImage(string songID)
    {
        string path = string.Empty;
        switch (Singleton<AppModeManager>.GetInstance().GetAppMode())
        {
            case AppMode.Dance:
            case AppMode.Touch:
                path = string.Format("SongData/Dance/dancesong_{0}/assets/app/{1}_cover_2x.jpg", songID, songID.ToLower());
                break;
            case AppMode.Monitor:
                path = string.Format("SongData/Dance/dancesong_{0}/assets/app/{1}_cover_2x.jpg", songID, songID.ToLower());
                break;
        }
        
        return path;
    }

    /// <summary>
    /// Dance and Touch use the _1s_ thumbnail, Monitor the _2s_ one; other modes get an empty
    /// string.
    /// </summary>
    public string getSongThumbImage(string songID)
    {
        string path = string.Empty;
        switch (Singleton<AppModeManager>.GetInstance().GetAppMode())
        {
            case AppMode.Dance:
            case AppMode.Touch:
            path = string.Format("SongData/Dance/dancesong_{0}/assets/app/{1}_1s_cover.jpg", songID, songID.ToLower());
            break;
            case AppMode.Monitor:
                path = string.Format("SongData/Dance/dancesong_{0}/assets/app/{1}_2s_cover.jpg", songID, songID.ToLower());
                break;
        }
        
        return path;
    }

    /// <summary>
    /// Only Dance and Monitor get a path; Touch and other modes get an empty string.
    /// </summary>
    public string getSongCoachImage(string songID, int coachIndex)
    {
        string path = string.Empty;
        switch (Singleton<AppModeManager>.GetInstance().GetAppMode())
        {
            case AppMode.Dance:
                path = string.Format("SongData/Dance/dancesong_{0}/assets/common/coaches/{1}_coach_{2}.png", songID, songID.ToLower(), coachIndex);
                break;
            case AppMode.Monitor:
                path = string.Format("SongData/Dance/dancesong_{0}/assets/common/coaches/{1}_coach_{2}.png", songID, songID.ToLower(), coachIndex);
                break;
        }
        
        return path;
    }

    /// <summary>
    /// coachNumber is 1-based while the file index is 0-based: coach 1 reads the moves0 file.
    /// </summary>
    public JsonData GetSongMoveJson(string songID, int coachNumber)
    {
        string path = string.Format("SongData/Dance/dancesong_{0}/data/moves/{1}_moves{2}.json", songID, songID, coachNumber - 1);
        return BasicFunc.ReadLocalJson(path);
    }

    public string GetSongClassfierSource(string songID, string moveName)
    {
        return string.Format("SongData/Dance/dancesong_{0}/data/classifiers/{1}.bytes", songID, moveName);
    }

    /// <summary>
    /// The doubled braces leave a literal {0} in the returned path, so it can itself be used as a
    /// format string.
    /// </summary>
    public string GetSongPictoImage(string songID)
    {
        return string.Format("SongData/Dance/dancesong_{0}/assets/img/{{0}}.png", songID);
    }

    public JsonData GetSongDataJson(string songID)
    {
        string path = string.Format("SongData/Dance/dancesong_{0}/main/{1}.json", songID, songID);
        return BasicFunc.ReadLocalJson(path);
    }

    public string GetSongPreviewSoundEffect(string songID)
    {
        return string.Format("SongData/Dance/dancesong_{0}/assets/web/{1}.mp3", songID, songID);
    }
}
