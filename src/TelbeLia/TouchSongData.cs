/*
 * Keeps the catalog of playable touch-mode songs and builds the paths and keys for their notes,
 * audio, gesture samples and videos. Awake registers the singleton, reads the song list asset and
 * then stores the server URL; a song counts only if some catalog lists it. getReadyForSongData
 * either completes at once when the video already exists or starts a download.
 * videoDownloadStateDelegate then forwards progress to SongDownloadController, records finished
 * downloads in LocalInfo and unsubscribes itself on end or error.
 */
namespace TelbeLia
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class TouchSongInfos
    {
        public TouchSongInfo[] songList;
        public TouchCatelogInfo[] catalogs;
    }

    [Serializable]
    public class TouchSongInfo
    {
        public string songId;
        public string version;
        public long size;
        public string songName;
        public string artist;
        public string totalDuration;
        public int easyLevel;
        public int normalLevel;
        public int hardLevel;
    }

    [Serializable]
    public class TouchCatelogInfo
    {
        public string id;
        public string[] songs;
    }

    public class TouchSongData : MonoBehaviour
    {
        public AssetBundleLinkProperty noteAsset;
        public AssetBundleLinkProperty audioAsset;
        public AssetBundleLinkProperty songListAsset;
        public AssetBundleLinkProperty songGestureSampleAsset;
        /// <summary>
        /// Catalogs are kept in the order the song list asset gives them, and GetSongCatalog relies
        /// on that order.
        /// </summary>
        private List<SongCatalogInfo> catalogInfos = new List<SongCatalogInfo>();
        /// <summary>
        /// Holds only songs listed by at least one catalog, keyed by song ID.
        /// </summary>
        private Dictionary<string, TouchSongInfo> songDataInfos = new Dictionary<string, TouchSongInfo>();
        private string m_serverUrl;
        private bool m_downloading;
        private const string m_VideoNameFormat = "{0}.mp4";
        private const string m_serverVideoPathFormat = "Touch/Videos/";
        private const string m_localVideoPathFormat = "Touch/Videos/";
        private const string m_videoLocalInfoFormat = "touch_videos_{0}";
        private static TouchSongData instance;

        private void Awake()
        {
            instance = this;
            this.readSongList();
            this.m_serverUrl = BasicFunc.GetServerRawDataURL();
        }

        public void CancelDownloadDelegate()
        {
            // Removing a newly created delegate works because delegate equality compares target
            // and method, so this drops the existing subscription; when none is present it does
            // nothing.
            Singleton<VideoDownloadHelper>.GetInstance().onDownloadDelegate -= new VideoDownloadHelper.VideoDownloadDelegate(this.videoDownloadStateDelegate);
        }

        /// <summary>
        /// The catalog comes from GetSongCatalog and is empty when that song appears in no catalog.
        /// </summary>
        public void getDefaultCatalog(out string songId, out string catalog)
        {
            songId = "StadiumFlow";
            catalog = this.GetSongCatalog(songId);
        }

        public List<SongCatalogInfo> getCatalogInfo()
        {
            return this.catalogInfos;
        }

        /// <summary>
        /// Subscribes the progress handler before checking for the file, so a started download
        /// reports to it. Each call replaces any earlier subscription; it is removed on end or error.
        /// </summary>
        public void getReadyForSongData(string songID)
        {
            Singleton<VideoDownloadHelper>.GetInstance().onDownloadDelegate -= new VideoDownloadHelper.VideoDownloadDelegate(this.videoDownloadStateDelegate);
            Singleton<VideoDownloadHelper>.GetInstance().onDownloadDelegate += new VideoDownloadHelper.VideoDownloadDelegate(this.videoDownloadStateDelegate);
            if (Singleton<VideoDownloadHelper>.GetInstance().DoesSongExist(songID, GameType.TOUCH))
            {
                SongDownloadController.getInstance().DownloadFinish();
            }
            else
            {
                Singleton<VideoDownloadHelper>.GetInstance().DownloadSong(songID, GameType.TOUCH);
            }
        }

        public TouchSongInfo getSong(string songID)
        {
            return (!this.songDataInfos.ContainsKey(songID) ? null : this.songDataInfos[songID]);
        }

        public Dictionary<string, TouchSongInfo> getAllSong()
        {
            return this.songDataInfos;
        }

        /// <summary>
        /// The ID must be one that readSongList kept; otherwise getSong gives null and reading size
        /// throws.
        /// </summary>
        public long getSongSize(string songId)
        {
            return this.getSong(songId).size;
        }

        /// <summary>
        /// The note path format receives the song ID as both {0} and {1} and the sub-field as {2}.
        /// </summary>
        public string getNotePath(string songId, string subField)
        {
            return string.Format(this.noteAsset.relativePath, songId, songId, subField);
        }

        public string getSongBundleName(string songId)
        {
            return string.Format("songdata/touch/song_{0}", songId);
        }

        public string getSongPath(string songId)
        {
            return string.Format(this.audioAsset.relativePath, songId);
        }

        public string getSongCoverDir(string songId)
        {
            return Singleton<SongData>.GetInstance().getSongThumbImage(songId);
        }

        public string getSongCoverBigDir(string songId)
        {
            return Singleton<SongData>.GetInstance().getSongCoverImage(songId);
        }

        /// <summary>
        /// Builds the relative path "Touch/Videos/&lt;id&gt;.mp4" and has DownloadManager turn it
        /// into an absolute one.
        /// </summary>
        public string getVideoLocalFullPath(string videoId)
        {
            return Singleton<DownloadManager>.GetInstance().GetAbsolutePath("Touch/Videos/" + string.Format("{0}.mp4", videoId));
        }

        public static TouchSongData GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The first catalog in list order that contains the song wins, and no match gives an empty
        /// string.
        /// </summary>
        public string GetSongCatalog(string songId)
        {
            for (int i = 0; i < this.catalogInfos.Count; i++)
            {
                SongCatalogInfo info = this.catalogInfos[i];
                if (info.songIDs.Contains(songId))
                {
                    return info.catalogName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Drops the first five characters of the move name, e.g. "move_ab" yields "ab", which
        /// fills {0} and {1} with "t" as {2}. Names shorter than five characters throw.
        /// </summary>
        public string getSongGestureSamplePath(string moveName)
        {
            return string.Format(this.songGestureSampleAsset.relativePath, moveName.Substring(5), moveName.Substring(5), "t");
        }

        private string getVideoRelativePath(string songId)
        {
            return ("Touch/Videos/" + string.Format("{0}.mp4", songId));
        }

        /// <summary>
        /// This is the key under which a finished download is flagged true in LocalInfo, e.g.
        /// "touch_videos_s1".
        /// </summary>
        private string getLocalInfoKey(string songId)
        {
            return string.Format("touch_videos_{0}", songId);
        }

        /// <summary>
        /// The server URL must already be set, which Awake does after reading the song list.
        /// </summary>
        private string getVideoUrl(string songId)
        {
            return (this.m_serverUrl + "Touch/Videos/" + string.Format("{0}.mp4", songId));
        }

        /// <summary>
        /// Both collections are cleared first, so calling this again rebuilds them from the asset.
        /// Song IDs from all catalogs are gathered and then used to filter songList, and a song
        /// listed twice keeps its last entry.
        /// </summary>
        public void readSongList()
        {
            this.catalogInfos.Clear();
            this.songDataInfos.Clear();
            TextAsset asset = Singleton<ResourceManager>.GetInstance().LoadResource<TextAsset>(this.songListAsset.relativePath);
            TouchSongInfos obj2 = JsonUtility.FromJson<TouchSongInfos>(asset.text);
            List<string> list = new List<string>();
            for (int i = 0; i < obj2.catalogs.Length; i++)
            {
                TouchCatelogInfo info = obj2.catalogs[i];
                string item = info.id;
                List<string> songIDs = new List<string>();
                for (int j = 0; j < info.songs.Length; j++)
                {
                    songIDs.Add(info.songs[j]);
                    list.Add(info.songs[j]);
                }
                this.catalogInfos.Add(new SongCatalogInfo(item, songIDs));
            }
            foreach (TouchSongInfo info3 in obj2.songList)
            {
                if (list.Contains(info3.songId))
                {
                    this.songDataInfos[info3.songId] = info3;
                }
            }
        }

        /// <summary>
        /// The download percent is multiplied by 100 before it reaches the controller, e.g. 0.42
        /// becomes 42. On Error the handler unsubscribes and shows the message. On End it clears
        /// the downloading flag, flags the song in LocalInfo, finishes the download and
        /// unsubscribes.
        /// </summary>
        private void videoDownloadStateDelegate(DownloadStateData data, string songID)
        {
            switch (data.state)
            {
                case DownloadState.Downloading:
                    SongDownloadController.getInstance().UpdateProgress(data.percent * 100f);
                    break;

                case DownloadState.Error:
                    Singleton<VideoDownloadHelper>.GetInstance().onDownloadDelegate -= new VideoDownloadHelper.VideoDownloadDelegate(this.videoDownloadStateDelegate);
                    NotifyPanel.SendNotify(data.errorMessage, 3f, null);
                    break;

                case DownloadState.End:
                    this.m_downloading = false;
                    LocalInfo.SetBool(this.getLocalInfoKey(songID), true);
                    SongDownloadController.getInstance().DownloadFinish();
                    this.CancelDownloadDelegate();
                    break;
            }
        }
    }
}
