/*
 * Builds one row per song from TouchSongData, keyed by song id, and keeps row states, action
 * buttons and count and size labels in step with downloads. Button handlers and row callbacks
 * change row states and call VideoDownloadHelper. OnDownload receives that helper's progress,
 * completion and error events. SwitchToPage stores curPage, passes it to every row, counts rows by
 * state and toggles buttons. RefreshSongDownloadedInfo recomputes the labels and can fall back to
 * the local page. Start must build the rows before the first page switch, because every other
 * method only walks m_songItems.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelbeLia
{
    public class SongManagePageTouch : MonoBehaviourPanel
    {
        [SerializeField]
        private Button m_backButton;
        [SerializeField]
        private GameObject m_songListArea;
        [SerializeField]
        private GameObject m_songItemPrefab;
        [SerializeField]
        private Button m_localButton;
        [SerializeField]
        private Button m_allButton;
        [SerializeField]
        private Button m_editButton;
        [SerializeField]
        private Button m_cancelEditButton;
        [SerializeField]
        private Button m_deleteAllButton;
        [SerializeField]
        private Button m_downloadAllButton;
        [SerializeField]
        private Button m_cancelDownloadAllButton;
        [SerializeField]
        private Text m_downloadedCount;
        [SerializeField]
        private Text m_downloadedSize;
        [SerializeField]
        private Text m_unDownloadedSize;

        /// <summary>
        /// Passed to every row through SetPageState; ToDelete is the edit mode entered from the
        /// local page.
        /// </summary>
        public enum Page
        {
            Unknown = 0,
            LocalSong = 1,
            AllSong = 2,
            ToDelete = 3,
        }
        /// <summary>
        /// Stays Unknown until Start switches to the local page; OnDisable reapplies whichever page
        /// was last shown.
        /// </summary>
        private Page curPage = Page.Unknown;

        /// <summary>
        /// Keyed by song id; every handler looks rows up here and ignores ids it does not contain.
        /// </summary>
        private Dictionary<string, SongManageItemTouch> m_songItems = new Dictionary<string, SongManageItemTouch>();

        private static BasicFunc.ButtonClickFunc backButtonOnClick;
        private static NotifyButtonFunc downloadAllButtonOnClick;

        void Awake()
        {
            dontDestroyWhenLeave = true;
            InitButtonEvent();
            // Subscribed for the page's whole lifetime and removed only in OnDestroy, so download
            // events still reach OnDownload while the page is disabled.
            Singleton<VideoDownloadHelper>.GetInstance().onDownloadDelegate += OnDownload;
        }

        void Start()
        {
            // Rows must exist before the first page switch and refresh, since both only iterate
            // m_songItems.
            InitSongManageItems();
            SwitchToLocalSongPage();
            RefreshSongDownloadedInfo();
        }

        void OnEnable()
        {
            SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopOutOs());
        }

        void OnDisable()
        {
            SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs());
            m_cancelDownloadAllButton.onClick.Invoke();
            SwitchToPage(curPage);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();  
            Singleton<VideoDownloadHelper>.GetInstance().onDownloadDelegate -= OnDownload;
        }

        void InitButtonEvent()
        {
            BasicFunc.AddButtonClickEvent(m_backButton, delegate ()
            {
                // Asks for confirmation only while downloads are running; OK goes back, cancel
                // keeps the page open.
                if (Singleton<VideoDownloadHelper>.GetInstance().GetDownloadingCount() > 0)
                {
                    NotifyPanel.SendNotify("您确定放弃所有未完成的下载吗?", -1f, null).AddOKButton(delegate ()
                    {
                        Singleton<PageController>.GetInstance().back();
                    }).AddCancelButton();
                }
                else
                {
                    Singleton<PageController>.GetInstance().back();
                }
            });

            BasicFunc.AddButtonClickEvent(m_localButton, delegate ()
            {
                SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
                SwitchToLocalSongPage();
            });
            BasicFunc.AddButtonClickEvent(m_allButton, delegate ()
            {
                SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
                SwitchToAllSongPage();
            });

            BasicFunc.AddButtonClickEvent(m_editButton, delegate ()
            {
                SwitchToPage(Page.ToDelete);
            });
            BasicFunc.AddButtonClickEvent(m_cancelEditButton, delegate ()
            {
                // Leaving edit mode always returns to the local page.
                SwitchToPage(Page.LocalSong);
            });

            BasicFunc.AddButtonClickEvent(m_deleteAllButton, delegate ()
            {
                NotifyView nView = NotifyPanel.SendNotify("确认删除所有歌曲？", -1f, null);

                nView.AddOKButton(delegate ()
                {
                    Singleton<VideoDownloadHelper>.GetInstance().CancelAllDownloads();
                    foreach (var songItem in m_songItems)
                    {
                        SongManageItemTouch item = songItem.Value;
                        if (item.ItemState == SongManageItemTouch.State.Normal)
                        {
                            item.Delete();
                        }
                        else if (item.ItemState == SongManageItemTouch.State.Downloading || item.ItemState == SongManageItemTouch.State.Waiting)
                        {
                            item.SetState(SongManageItemTouch.State.ToDownload);
                        }
                    }
                });
                nView.AddCancelButton();
            });

            BasicFunc.AddButtonClickEvent(m_downloadAllButton, delegate ()
            {
                foreach (var songItem in m_songItems)
                {
                    SongManageItemTouch item = songItem.Value;
                    if (item.ItemState == SongManageItemTouch.State.ToDownload)
                    {
                        item.Download();
                    }
                }
                m_downloadAllButton.gameObject.SetActive(false);
                m_cancelDownloadAllButton.gameObject.SetActive(true);
            });
            BasicFunc.AddButtonClickEvent(m_cancelDownloadAllButton, delegate ()
            {
                Singleton<VideoDownloadHelper>.GetInstance().CancelAllDownloads();
                foreach (var songItem in m_songItems)
                {
                    SongManageItemTouch item = songItem.Value;
                    if (item.ItemState == SongManageItemTouch.State.Downloading || item.ItemState == SongManageItemTouch.State.Waiting)
                    {
                        item.SetState(SongManageItemTouch.State.ToDownload);
                    }
                }
                m_downloadAllButton.gameObject.SetActive(true);
                m_cancelDownloadAllButton.gameObject.SetActive(false);
            });
        }

        void InitSongManageItems()
        {
            // Removes previously instantiated rows before one row per song is created from the
            // prefab.
            BasicFunc.ClearChildren(m_songListArea);
            Hashtable ht = new Hashtable();
            var songDic = TouchSongData.GetInstance().getAllSong();
            foreach (var songKeyword in songDic)
            {
                string songId = songKeyword.Key;
                bool exist = Singleton<VideoDownloadHelper>.GetInstance().DoesSongExist(songId, GameType.TOUCH);
                ht.Add(songId, exist);
                TouchSongInfo info = TouchSongData.GetInstance().getSong(songId.ToString());
                GameObject instance = GameObject.Instantiate(m_songItemPrefab);
                instance.SetParent(m_songListArea);
                SongManageItemTouch item = instance.GetComponent<SongManageItemTouch>();
                // Row clicks are routed back to this page, which updates the row state and calls
                // VideoDownloadHelper.
                item.onDownloadClick = OnSongDownloadClick;
                item.onDeleteClick = OnSongDeleteClick;
                m_songItems.Add(songId, item);
                if(exist)
                item.Init(info, SongManageItemTouch.State.Normal,songId, Singleton<VideoDownloadHelper>.GetInstance().IsVideoLocalExistInApp(songId, GameType.TOUCH));
                else
                item.Init(info, SongManageItemTouch.State.ToDownload, songId, Singleton<VideoDownloadHelper>.GetInstance().IsVideoLocalExistInApp(songId, GameType.TOUCH));
            }
        }

        public void SwitchToPage(Page pageState)
        {
            curPage = pageState;
            int normalCount = 0;
            int toDownloadCount = 0;
            int downloadCount = 0;

            // Counts cover every row whatever page is shown. normalCount skips default rows, so a
            // list whose only downloaded songs are defaults counts zero.
            foreach (var songItem in m_songItems)
            {
                SongManageItemTouch item = songItem.Value;

                item.SetPageState(curPage);

                if (item.ItemState == SongManageItemTouch.State.Normal && item.IsDefault == false)
                {
                    ++normalCount;
                }
                else if (item.ItemState == SongManageItemTouch.State.ToDownload)
                {
                    ++toDownloadCount;
                }
                else if (item.ItemState == SongManageItemTouch.State.Downloading || item.ItemState == SongManageItemTouch.State.Waiting)
                {
                    ++downloadCount;
                }
            }
            
            // Each case first sets the full button layout for the page, then hides buttons that
            // have nothing to act on.
            switch (pageState)
            {
                case Page.AllSong:
                    m_editButton.gameObject.SetActive(false);
                    m_cancelEditButton.gameObject.SetActive(false);
                    m_deleteAllButton.gameObject.SetActive(false);
                    m_downloadAllButton.gameObject.SetActive(true);
                    m_cancelDownloadAllButton.gameObject.SetActive(false);
                    m_downloadedCount.gameObject.SetActive(true);
                    if (toDownloadCount == 0)
                    {
                        m_downloadAllButton.gameObject.SetActive(false);
                    }
                    if (downloadCount > 0 && toDownloadCount == 0) //有正在下载的歌曲，且没有未下载的歌曲
                    {
                        m_cancelDownloadAllButton.gameObject.SetActive(true);
                    }
                    break;
                case Page.LocalSong:
                    m_editButton.gameObject.SetActive(true);
                    m_cancelEditButton.gameObject.SetActive(false);
                    m_deleteAllButton.gameObject.SetActive(false);
                    m_downloadAllButton.gameObject.SetActive(false);
                    m_cancelDownloadAllButton.gameObject.SetActive(false);
                    m_downloadedCount.gameObject.SetActive(false);
                    if (normalCount == 0)
                    {
                        m_editButton.gameObject.SetActive(false);
                    }
                    break;
                case Page.ToDelete:
                    m_editButton.gameObject.SetActive(false);
                    m_cancelEditButton.gameObject.SetActive(true);
                    m_deleteAllButton.gameObject.SetActive(true);
                    m_downloadAllButton.gameObject.SetActive(false);
                    m_cancelDownloadAllButton.gameObject.SetActive(false);
                    m_downloadedCount.gameObject.SetActive(false);
                    // With no deletable downloaded songs, the edit controls are hidden here too.
                    if (normalCount == 0)
                    {
                        m_cancelEditButton.gameObject.SetActive(false);
                        m_deleteAllButton.gameObject.SetActive(false);
                    }
                    break;
                
                default:
                    break;
            }

            // Passing false stops RefreshSongDownloadedInfo from calling SwitchToLocalSongPage,
            // which would call back into this method. The refresh runs after the layout is set, so
            // it can still hide both download buttons when every counted song is downloaded.
            RefreshSongDownloadedInfo(false);
        }

        public void SwitchToAllSongPage()
        {
            SwitchToPage(Page.AllSong);
        }

        public void SwitchToLocalSongPage()
        {
            SwitchToPage(Page.LocalSong);
        }

        void OnSongDownloadClick(string songId)
        {
            if (!m_songItems.ContainsKey(songId))
            {
                Debug.LogWarning("[" + songId + "] is not in manage list");
                return;
            }

            SongManageItemTouch item = m_songItems[songId];
            // Marked Waiting before the request, so counts and buttons treat the row as in
            // progress until OnDownload reports Downloading, End or Error.
            item.SetState(SongManageItemTouch.State.Waiting);

            Debug.Log("On song download Click " + songId);
            Singleton<VideoDownloadHelper>.GetInstance().DownloadSong(songId.ToString(), GameType.TOUCH);
        }

        void OnSongDeleteClick(string songId)
        {
            if (!m_songItems.ContainsKey(songId))
            {
                Debug.LogWarning("[" + songId + "] is not in manage list");
                return;
            }

            SongManageItemTouch item = m_songItems[songId];
            // The totals are refreshed with page checking, so removing the last downloaded song
            // falls back to the local page.
            item.SetState(SongManageItemTouch.State.ToDownload);
            Singleton<VideoDownloadHelper>.GetInstance().DeleteSong(songId.ToString(), GameType.TOUCH);
            RefreshSongDownloadedInfo(true);
        }

        void OnDownload(DownloadStateData data, string songID)
        {
            // Events for songs not in the list are logged and ignored.
            if (!m_songItems.ContainsKey(songID))
            {
                Debug.LogWarning("[" + songID + "] is not in manage list");
                return;
            }

            SongManageItemTouch item = m_songItems[songID];

            switch (data.state)
            {
                case DownloadState.Downloading:
                    // Progress events keep the row in Downloading and update its percentage; page
                    // buttons are not recounted here.
                    item.SetState(SongManageItemTouch.State.Downloading);
                    item.SetDownloadPercent(data.percent);
                    break;
                case DownloadState.End:
                    // Completion refreshes the labels first, which may switch to the local page,
                    // then reapplies the current page so the buttons match the new counts.
                    item.SetState(SongManageItemTouch.State.Normal);
                    RefreshSongDownloadedInfo(true);
                    SwitchToPage(curPage);
                    break;
                case DownloadState.Error:
                    NotifyPanel.SendNotify(data.errorMessage, -1f, null).AddOKButton();
                    item.SetState(SongManageItemTouch.State.ToDownload);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Totals skip default rows entirely. Downloaded rows add to songSize and songCount. Every
        /// other state, including downloading and waiting, adds to the not-downloaded size. Both
        /// kinds add to songSum. Example: 5 non-default songs with 2 downloaded gives the label
        /// 已缓存2/5.
        /// </summary>
        private void RefreshSongDownloadedInfo(bool checkPageState = true)
        {
            int songCount = 0;
            long songSize = 0;
            long songSizeWithoutDownloaded = 0;
            int songSum = 0;
            foreach (var songItem in m_songItems)
            {
                SongManageItemTouch item = songItem.Value;

                if (item.ItemState == SongManageItemTouch.State.Normal && item.IsDefault == false)
                {
                    songCount++;
                    songSize += TouchSongData.GetInstance().getSongSize(item.SongId);
                    songSum++;
                }
                else if (item.IsDefault == false)
                {
                    songSizeWithoutDownloaded += TouchSongData.GetInstance().getSongSize(item.SongId);
                    songSum++;
                }
            }
            m_downloadedSize.text = BasicFunc.GetFileSizeString(songSize);
            m_unDownloadedSize.text = "全部缓存(" + BasicFunc.GetFileSizeString(songSizeWithoutDownloaded) + ")";
            m_downloadedCount.text = "已缓存" + songCount + "/" + songSum;
            // With nothing downloaded and checkPageState true, the view falls back to the local
            // page.
            if (songCount == 0)
            {
                if (checkPageState)
                {
                    SwitchToLocalSongPage();
                }
            }

            // When every counted song is downloaded, including when there are zero counted songs,
            // both download buttons are hidden on any page.
            if (songCount == songSum)
            {
                m_downloadAllButton.gameObject.SetActive(false);
                m_cancelDownloadAllButton.gameObject.SetActive(false);
            }
        }
    }
}
