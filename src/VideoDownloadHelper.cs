/*
 * Finds, downloads, versions and deletes per-song videos for the DANCE and TOUCH game types. A
 * video may be bundled under StreamingAssets or downloaded under DownloadManager's path; existence
 * checks accept either, and playback prefers the downloaded copy. DownloadSong tracks at most one
 * download per song and keeps its ID in downloadIDs until an end, cancel or already-existed state;
 * on end it records the catalog version in LocalInfo. Copies out of StreamingAssets run as
 * coroutines on a MonoBehaviour.
 */
using UnityEngine;
using System.Collections.Generic;

//@ 内置视频的使用会让问题复杂化，需要一次 download过程
public class VideoDownloadHelper : Singleton<VideoDownloadHelper> 
{
    public const string VIDEO_DEFAULT_VERSION = "0";

    private const string DANCE_VIDEO_EXTENSION = "";
    private const string TOUCH_VIDEO_EXTENSION = ".mp4";

    public delegate void VideoDownloadDelegate(DownloadStateData data, string songID);
    public VideoDownloadDelegate onDownloadDelegate = null;

    /// <summary>
    /// Maps a song ID to a download ID for downloads in progress; while an entry exists,
    /// DownloadSong returns early for that song.
    /// </summary>
    Dictionary<string, long> downloadIDs = new Dictionary<string, long>();

    public string videoDownloadRootURL = string.Empty;


    public void CancelAllDownloads()
    {
        // The IDs are copied out first because, if CancelDownload reports Canceled at once, the
        // callback removes entries from downloadIDs, which would break a foreach over the live
        // dictionary.
        List<long> ids = new List<long>();
        foreach (KeyValuePair<string,long> pair in downloadIDs)
        {
            ids.Add(pair.Value);
        }

        for (int i = 0; i < ids.Count; i++)
        {
            DownloadManager.GetInstance().CancelDownload(ids[i]);
        }
    }

    public int GetDownloadingCount()
    {
        return downloadIDs.Count;
    }

    //* 没有判断本地存储空间是否足够
    public bool DoesSongExist(string songID, GameType type)
    {
        return IsVideoLocalExistInApp(songID, type) || IsVideoLocalExistInDownloadPath(songID, type);
    }

    /// <summary>
    /// DANCE reads SongData and returns an empty string for an unknown song; TOUCH reads
    /// TouchSongData; any other type returns an empty string.
    /// </summary>
    protected virtual string GetLatestVideoVersion(string songID, GameType type)
    {
        switch (type)
        {
            case GameType.DANCE:
                SongDataInfo songInfo = SongData.GetInstance().GetSong(songID);
                if (songInfo == null)
                {
                    Debug.Log("no song info [" + songID + "]");
                    return string.Empty;
                }

                return songInfo.videoVersion;
            case GameType.TOUCH:
                TelbeLia.TouchSongInfo songInfo1 = TelbeLia.TouchSongData.GetInstance().getSong(songID.ToString());

                return songInfo1.version;
        }

        return string.Empty;
    }

    protected virtual string GetCurrentVideoVersion(string songID, GameType type)
    {
        // A bundled video with no stored version is recorded as VIDEO_DEFAULT_VERSION before the
        // read, so the read returns "0".
        if (!LocalVideoVersionValid(songID, type) && IsVideoLocalExistInApp(songID, type))
        {
            SetDefaultVersion(songID, type);
        }
        return LocalInfo.GetString(GetSongVideoVersionKey(type), songID);
    }

    /// <summary>
    /// Each game type keeps its versions under its own key, and the song ID is passed to LocalInfo
    /// as the second argument.
    /// </summary>
    string GetSongVideoVersionKey(GameType type)
    {
        switch (type)
        {
            case GameType.DANCE:
                return "videoVersion";
            case GameType.TOUCH:
                return "touchVideoVersion";
        }

        return string.Empty;
    }

    /// <summary>
    /// A missing key and a stored empty string both count as no version.
    /// </summary>
    bool LocalVideoVersionValid(string songID, GameType type)
    {
        string keyType = GetSongVideoVersionKey(type);
        if (!LocalInfo.HasKey(keyType, songID))
        {
            return false;
        }

        if (LocalInfo.GetString(keyType,songID) == string.Empty)
        {
            return false;
        }

        return true;
    }

    void SetDefaultVersion(string songID, GameType type)
    {
        LocalInfo.SetString(GetSongVideoVersionKey(type), songID, VIDEO_DEFAULT_VERSION);
    }

    /// <summary>
    /// Stores the catalog version as it is at the moment of the call; DownloadSong calls this only
    /// on DownloadState.End.
    /// </summary>
    protected virtual void SetCurrentVideoVersion(string songID, GameType type)
    {
        LocalInfo.SetString(GetSongVideoVersionKey(type), songID, GetLatestVideoVersion(songID, type));
    }

    void SetDownloadID(string songID, long downloadID)
    {
        downloadIDs[songID] = downloadID;
    }

    void RemoveDownloadID(string songID)
    {
        if (downloadIDs.ContainsKey(songID))
        {
            downloadIDs.Remove(songID);
        }
    }


    public void DownloadSong(string songID, GameType type)
    {
        // A video present in either place is not downloaded again, even if its stored version is
        // older than the catalog's.
        if (DoesSongExist(songID, type))
        {
            return;
        }

        if (downloadIDs.ContainsKey(songID))
        {
            Debug.Log("song [" + songID + "] has already been downloading");
            return;
        }

        Debug.Log("Download song " + songID + " " + type);

        // Every state, End included, is passed to onDownloadDelegate after the bookkeeping; states
        // not listed here leave the song in downloadIDs.
        long id = this.DownloadVideo(songID, type, delegate(DownloadStateData dsd)
        {
            DownloadState downloadState = dsd.state;
            switch (downloadState)
            {
                case DownloadState.End:
                    this.RemoveDownloadID(songID);
                    this.SetCurrentVideoVersion(songID, type);
                    break;
                case DownloadState.Canceled:
                case DownloadState.AlreadyExisted:
                    this.RemoveDownloadID(songID);
                    break;
            }

            if (onDownloadDelegate != null)
            {
                onDownloadDelegate(dsd, songID);
            }
        });

        SetDownloadID(songID, id);
    }

    public void DeleteSong(string songID, GameType type)
    {
        DeleteVideo(songID, type);
    }

    /// <summary>
    /// Any type other than DANCE or TOUCH gives 0.
    /// </summary>
    public virtual long GetSongSize(string songID, GameType type)
    {
        long size = 0;
        switch (type)
        {
            case GameType.DANCE:
                size = SongData.GetInstance().GetSong(songID).size;
                break;
            case GameType.TOUCH:
                size = TelbeLia.TouchSongData.GetInstance().getSong(songID).size;
                break;
        }
        return size;
    }

    /// <summary>
    /// When a bundled copy exists nothing is deleted, not even a copy at the download path.
    /// </summary>
    void DeleteVideo(string songID, GameType type)
    {
        if (IsVideoLocalExistInApp(songID,type))
        {
            return;
        }

        FileManager.DeleteFile(GetVideoAbsoluteDownloadPath(songID, type));
    }

    public bool IsVideoLocalExistInDownloadPath(string songID, GameType type)
    {
        string abpath = GetVideoAbsoluteDownloadPath(songID, type);
        if (FileManager.FileExist(abpath))
        {
            return true;
        }
        return false;
    }

    public bool IsVideoLocalExistInApp(string songID, GameType type)
    {
        string abpath = GetVideoAbsoluteStreamingAssetsPath(songID, type);
        if (FileManager.FileExist(abpath))
        {
            return true;
        }
        return false;
    }

    private long DownloadVideo(string songID, GameType type, DownloadManager.DownloadStateDelegate func)
    {
        return DownloadManager.GetInstance().Download(GetVideoURL(songID, type), songID, GetVideoRelativePath(songID, type), func);
    }

    public string GetVideoAbsoluteDownloadPath(string songID, GameType type)
    {
        return DownloadManager.GetInstance().GetAbsolutePath(GetVideoRelativePath(songID, type));
    }

    public string GetVideoAbsoluteStreamingAssetsPath(string songID, GameType type)
    {
        return  Application.streamingAssetsPath + "/" + GetVideoRelativePath(songID, type);
    }

    /// <summary>
    /// The downloaded copy is chosen over the bundled one; with neither present, the result is an
    /// empty string.
    /// </summary>
    public string GetVideoAbsolutePlayPath(string songID, GameType type)
    {
        if (IsVideoLocalExistInDownloadPath(songID, type))
        {
            return GetVideoAbsoluteDownloadPath(songID, type);
        }
        else if (IsVideoLocalExistInApp(songID, type))
        {
            return GetVideoAbsoluteStreamingAssetsPath(songID, type);
        } 
        else
        {
            return string.Empty;
        }
    }

    public bool IsVideoOnlyInStreamingAssets(string songID, GameType type)
    {
        return !IsVideoLocalExistInDownloadPath(songID, type) && IsVideoLocalExistInApp(songID,type);
    }

    /// <summary>
    /// Both paths are normalised with FilePathHelper, and finishCallBack is handed on to
    /// GlobalBehaviour.CopyFileCoroutine.
    /// </summary>
    public void CopyVideoToDownloadPath(string songID, GameType type, BasicDelegateV finishCallBack = null, MonoBehaviour mono =null)
    {
        string src = FilePathHelper.FormatPath(GetVideoAbsoluteStreamingAssetsPath(songID, type), false);
        string des = FilePathHelper.FormatPath(GetVideoAbsoluteDownloadPath(songID, type), false);
        CopyVideoToDownloadPath(src, des, finishCallBack,mono);
    }

    public void CopyVideoToDownloadPath(string src, string des, BasicDelegateV finishCallBack = null, MonoBehaviour mono = null)
    {
        // Without a MonoBehaviour from the caller, the coroutine runs on GlobalBehaviour's
        // instance and stops if that object is deactivated or destroyed.
        if (mono == null )
        {
            mono = GlobalBehaviour.GetInstance();
        }
        mono.StartCoroutine(GlobalBehaviour.CopyFileCoroutine(src, des, finishCallBack));
    }

    /// <summary>
    /// The same relative path is joined to StreamingAssets, to the download root and to the
    /// download request, so both locations use one layout.
    /// </summary>
    protected virtual string GetVideoRelativePath(string songID, GameType type)
    {
        switch (type)
        {
            case GameType.DANCE:
                return "Monitor/VideoHD/" + songID + DANCE_VIDEO_EXTENSION;
            case GameType.TOUCH:
                return "Touch/Videos/" + songID + TOUCH_VIDEO_EXTENSION;
        }

        return string.Empty;
    }

    /// <summary>
    /// Both types look the song up in SongData and append its tvVideo or touchVideo file to
    /// SettingManager's stream URL; an unknown song or an empty file name gives an empty URL.
    /// </summary>
    public virtual string GetVideoURL(string songID, GameType type)
    {
        SongDataInfo song = SongData.GetInstance().GetSong(songID);
        if (song == null)
        {
            Debug.LogError("song [" + songID + "] doesn't exist");
            return string.Empty;
        }

        string url = SettingManager.GetInstance().GetSongStreamURL();

        switch (type)
        {
            //@ the mv video.
            case GameType.DANCE:
                if (song.tvVideo == string.Empty)
                {
                    return string.Empty;
                }
                return url + song.tvVideo;
            case GameType.TOUCH:
                if (song.touchVideo == string.Empty)
                {
                    return string.Empty;
                }
                return url + song.touchVideo;
        }

        return string.Empty;            
    }

    /// <summary>
    /// Off Android, the StreamingAssets path goes straight to the callback. On Android,
    /// StreamingAssets sits inside the APK, so the video is played from a copy under
    /// persistentDataPath. If that copy is missing, it is made first, and the callback gets its
    /// path from the copy's finish delegate.
    /// </summary>
    public void ReadyToPlayVideoInStreamingAssets(string relativePath, BasicDelegateV<string> callback, MonoBehaviour mono = null)
    {
        string src = FilePathHelper.FormatPath(Application.streamingAssetsPath + "/" + relativePath, false);
        string des = FilePathHelper.FormatPath(Application.persistentDataPath + "/" + relativePath, false);
        if (Application.platform != RuntimePlatform.Android)
        {
            if (callback != null)
            {
                callback(src);
            }
        }
        else
        {
            if ( FileManager.FileExist(des))
            {
                if (callback != null)
                {
                    callback(des);
                }
            } 
            else
            {
                Singleton<VideoDownloadHelper>.GetInstance().CopyVideoToDownloadPath(
                    src, des, 
                    delegate ()
                    {
                        if (callback != null)
                        {
                            callback(des);
                        }
                    }, mono);
            } 
        }
    }
}
