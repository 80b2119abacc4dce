/*
 * Runs one row of the touch song-management list. Init fills the song text and cover and sets the
 * download state, and SetState and SetPageState each redraw only when their value changes. The
 * redraw turns the download state and the current page into a display state, decides whether the
 * row is visible, and switches the icons, background, progress bar and delete controls to match.
 * The download and delete buttons report the song ID through their delegates only in the display
 * state that allows each action.
 */
using UnityEngine;
using UnityEngine.UI;
using TelbeLia;

namespace TelbeLia
{
    public class SongManageItemTouch : MonoBehaviour
    {
        /// <summary>
        /// This is the song's download state. Unknown is only the starting value and maps to no
        /// display state.
        /// </summary>
        public enum State
        {
            Unknown,
            Normal,
            ToDownload,
            Downloading,
            Waiting,
        }

        /// <summary>
        /// This is what the row shows. The redraw never assigns Normal or Unknown, and ToBeDeleted
        /// comes from the page, not from the download state.
        /// </summary>
        public enum UIState
        {
            Unknown,
            Normal,
            Downloaded,
            ToBeDeleted,
            ToDownload,
            Downloading,
            Waiting,
        }

        [SerializeField]
        private GameObject m_toDownloadBg;
        [SerializeField]
        private GameObject m_downloadedBg;
        [SerializeField]
        private GameObject m_downloadIcon;
        [SerializeField]
        private GameObject m_pauseIcon;
        [SerializeField]
        private GameObject m_waitIcon;
        [SerializeField]
        private Button m_downLoadBtn;
        [SerializeField]
        private ProgressBarWithText m_progressBar;
        [SerializeField]
        private Button m_deleteBtn;
        [SerializeField]
        private GameObject m_deleteBg;
        [SerializeField]
        private Image m_songIcon;
        [SerializeField]
        private Text m_songName;
        [SerializeField]
        private Text m_artist;
        [SerializeField]
        private Text m_duration;
        [SerializeField]
        private Text m_size;
        [SerializeField]
        private GameObject m_defaultVideoText;

        private State state = State.Unknown;
        private UIState uiState = UIState.Unknown;
        private SongManagePageTouch.Page page;

        /// <summary>
        /// These delegates are called with the song ID when a download or delete is accepted; if
        /// they are left unset, the clicks do nothing.
        /// </summary>
        public BasicDelegateV<string> onDownloadClick;
        public BasicDelegateV<string> onDeleteClick;

        private string m_songId;
        /// <summary>
        /// Default songs show the default-video text, are hidden on the local page, and are never
        /// switched to the delete display.
        /// </summary>
        private bool m_isDefault;

        public State ItemState {
            get { return state; }
        }

        public string SongId {
            get { return m_songId; }
        }

        public bool IsDefault
        {
            get { return m_isDefault; }
        }

        void Awake()
        {
            BasicFunc.AddButtonClickEvent(m_downLoadBtn, Download);
            BasicFunc.AddButtonClickEvent(m_deleteBtn, Delete);
        }

        //初始化一个单一   row view
        public void Init(TouchSongInfo info, State state, string songId, bool isDefault)
        {
            m_songId = songId;
            m_isDefault = isDefault;
            if (m_isDefault)
            {
                m_defaultVideoText.SetActive(true);
            }
            BasicFunc.LoadImage(m_songIcon, TouchSongData.GetInstance().getSongCoverDir(info.songId),false);
            m_songName.text = info.songName;
            m_artist.text = info.artist;
            m_duration.text = info.totalDuration;
            // A zero size is replaced by a fixed value in info before formatting, so the size
            // label never shows zero.
            if (info.size == 0)
            {
                info.size = 12648;
            }
            m_size.text = BasicFunc.GetFileSizeString(info.size);

            // An empty duration is shown as 00:00, which overrides the text set above.
            if (string.IsNullOrEmpty(info.totalDuration))
            {
                m_duration.text = "00:00";
            }

            // SetState skips the redraw when the state is unchanged, so calling Init on a row
            // already in that state does not refresh the icons.
            SetState(state);
        }

        public void SetPageState(SongManagePageTouch.Page page)
        {
            if (this.page == page)
            {
                return;
            }
            this.page = page;
            OnStateChanged();
        }

        public void SetState(State state)
        {
            if (this.state == state)
            {
                return;
            }
            this.state = state;
            OnStateChanged();
        }

        private void OnStateChanged()
        {
            // First step: the download state picks the display state, and Unknown leaves the
            // previous display state in place.
            switch (state)
            {
                case State.Normal:
                    uiState = UIState.Downloaded;
                    break;
                case State.ToDownload:
                    uiState = UIState.ToDownload;
                    break;
                case State.Downloading:
                    uiState = UIState.Downloading;
                    break;
                case State.Waiting:
                    uiState = UIState.Waiting;
                    break;
            }

            // Second step: the page decides visibility. All Songs shows every row, the local page
            // shows only downloaded non-default rows, and the delete page shows downloaded
            // non-default rows with delete controls. A default row on the delete page keeps its
            // current visibility.
            switch (page)
            {
                case SongManagePageTouch.Page.AllSong:
                    gameObject.SetActive(true);
                    break;
                case SongManagePageTouch.Page.LocalSong:
                    gameObject.SetActive(IsDownloaded() && !m_isDefault);
                    break;
                case SongManagePageTouch.Page.ToDelete:
                    if (!m_isDefault)
                    {
                        gameObject.SetActive(IsDownloaded());
                        uiState = UIState.ToBeDeleted;
                    }
                    break;
            }

            // Third step: the widgets follow the display state. Waiting and ToBeDeleted change
            // only a few widgets, so the others keep whatever the previous display state left.
            switch (uiState)
            {
                case UIState.Normal:
                case UIState.ToDownload:
                    m_waitIcon.SetActive(false);
                    m_toDownloadBg.SetActive(true);
                    m_downloadedBg.SetActive(false);
                    m_downloadIcon.SetActive(true);
                    m_progressBar.gameObject.SetActive(false);
                    m_pauseIcon.SetActive(false);
                    m_size.gameObject.SetActive(true);
                    m_size.gameObject.SetActive(true);
                    ToggleDeleteEffect(false);
                    break;
                case UIState.Downloaded:
                    m_toDownloadBg.SetActive(false);
                    m_downloadedBg.SetActive(true);
                    m_downloadIcon.SetActive(false);
                    m_pauseIcon.SetActive(false);
                    m_progressBar.gameObject.SetActive(false);
                    m_size.gameObject.SetActive(false);
                    ToggleDeleteEffect(false);
                    break;
                case UIState.Downloading:
                    m_downloadIcon.SetActive(false);
                    m_pauseIcon.SetActive(true);
                    m_progressBar.gameObject.SetActive(true);
                    m_waitIcon.SetActive(false);
                    m_size.gameObject.SetActive(false);
                    m_size.gameObject.SetActive(false);
                    ToggleDeleteEffect(false);
                    break;
                case UIState.Waiting:
                    m_waitIcon.SetActive(true);
                    m_size.gameObject.SetActive(true);
                    ToggleDeleteEffect(false);
                    break;
                case UIState.ToBeDeleted:
                    ToggleDeleteEffect(true);
                    break;
            }
        }

        private void ToggleDeleteEffect(bool isOn)
        {
            m_deleteBtn.gameObject.SetActive(isOn);
            m_deleteBg.SetActive(isOn);
        }

        public bool IsDownloaded()
        {
            // Only Normal counts as downloaded; Unknown also gives false.
            bool isDownloaded = false;
            switch (state)
            {
                case State.Normal:
                    isDownloaded = true;
                    break;
                case State.ToDownload:
                case State.Downloading:
                case State.Waiting:
                    isDownloaded = false;
                    break;
            }
            return isDownloaded;
        }

        public void Download()
        {
            if (string.IsNullOrEmpty(m_songId))
            {
                Debug.LogWarning("set info first");
                return;
            }

            // Clicks are ignored unless the row shows the to-download display, so downloading,
            // waiting and downloaded rows do not report.
            if (uiState == UIState.ToDownload)
            {

                Debug.Log("song manage item " + m_songId);
                if (onDownloadClick != null)
                {
                    onDownloadClick(m_songId);
                }
            }
        }

        public void Delete()
        {
            if (string.IsNullOrEmpty(m_songId))
            {
                Debug.LogWarning("set info first");
                return;
            }
            // A deletion is reported only from the delete-page display, which default rows never
            // reach.
            if (uiState == UIState.ToBeDeleted && onDeleteClick != null)
            {
                onDeleteClick(m_songId);
            }
        }

        public void SetDownloadPercent(float percent)
        {
            // percent is a 0 to 1 fraction scaled by 100 for the bar; for example, 0.42 becomes
            // 42.
            m_progressBar.setValue(percent * 100);
        }
    }
}
