/*
 * Shows the selected song's name, artist and thumbnail, and makes sure its dance video is on the
 * device while showing download progress. A song change, from the SongSelected event or setSongID,
 * checks whether the video exists and starts a download if not. Download reports for other songs
 * are ignored. When the video is present or finishes downloading, downloadSuccess is set and
 * downloadedCallback gets the song ID. The subscription to the download helper is added in Awake
 * and removed in OnDestroy.
 */
using UnityEngine;

	public class MonitorSongInfo : MonoBehaviourPanel
	{
		[SerializeField]
		UnityEngine.UI.Image songImage;
		[SerializeField]
		UnityEngine.UI.Text songName;
		[SerializeField]
		UnityEngine.UI.Text songDesc;
		[SerializeField]
		UnityEngine.UI.Text downLoadText;
		[SerializeField]
		UnityEngine.UI.Text tipText;
        [SerializeField]
		ProgressBar downloadBar;

        bool downloadSuccess = false;
        int fontDefaultSize;

        public BasicDelegateV<string> downloadedCallback;

        string curSongID = string.Empty;


        void Awake()
        {
            RegisterEvent(EventSignal.SongSelected, OnSongChanged);
            Singleton<VideoDownloadHelper>.GetInstance().onDownloadDelegate += OnDownloadStateGot;
            fontDefaultSize = songName.fontSize;
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

		private void OnEnable()
		{
			// Each time the panel is enabled, the text is cleared and the bar is reset to zero
			// until the next state arrives.
			SetDownloadInfo(string.Empty);
		}

        private void StartDownload()
        {
            Singleton<VideoDownloadHelper>.GetInstance().DownloadSong(curSongID, GameType.DANCE);
        }

        public bool IsVideoDownloaded()
        {
            return downloadSuccess;
        }

        public void setSongID(string songID)
        {
            // Setting the same song again keeps the current state. curSongID starts empty, so the
            // first non-empty ID always goes through.
            if (curSongID == songID)
                return;

            curSongID = songID;
            
            SongDataInfo info = Singleton<SongData>.GetInstance().GetSong(songID);
            if (BasicFunc.IsChinese(info.name))
            {
                // Names that BasicFunc.IsChinese accepts are drawn five points smaller than the
                // size the text had in Awake.
                songName.fontSize = fontDefaultSize - 5;
            }
            else
            {
                songName.fontSize = fontDefaultSize;
            }
            songName.text = info.name;
            songDesc.text = info.artist;

            BasicFunc.LoadImage(songImage, Singleton<SongData>.GetInstance().getSongThumbImage(songID),false);
            CheckVideoDownloaded();
        }

        public void SetTips(string value)
        {
            tipText.text = value;
        }

 
        public void ShowTips(bool val)
        {
            tipText.gameObject.SetActive(val);
        }

        public void HideRightEffect()
        {
            tipText.gameObject.SetActive ( false );
            transform.Find("songeffect").gameObject.SetActive(false);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Singleton<VideoDownloadHelper>.GetInstance().onDownloadDelegate -= OnDownloadStateGot;
        }

        private void OnSongChanged(BaseObject obj)
        {
            string id = (obj as SimpleObject<string>).val;

            setSongID(id);
        }
 
        private void SetDownloadInfo(string info, int percent = 0)
        {
            float p = 0;
            // "Percent" shows the number and a bar of percent/100, and "OK" shows a full bar with
            // no text. Any other word, such as "ERROR" or "Canceled", shows an empty bar.
            if (info == "Percent")
            {
                downLoadText.text = percent.ToString() + "%";
                p = percent / 100.0f;
            }
            else if (info == "OK")
            {
                downLoadText.text = string.Empty;
                p = 1.0f;
            }
            else
            {
                downLoadText.text = string.Empty;
                p = 0.0f;
            }

            if (downloadBar != null)
            {
                downloadBar.SetPercent(p);
            }
        }

        void CheckVideoDownloaded()
        {
            var id = curSongID;
            if (Singleton<VideoDownloadHelper>.GetInstance().DoesSongExist(id, GameType.DANCE))
            {
                SetDownloadInfo("OK");
                OnVideoDownloaded(id);
            }
            else
            {
				// Clearing the flag keeps the room screen's start button from starting while the
				// download runs, since that button checks IsVideoDownloaded.
				downloadSuccess = false;
                StartDownload();
                SetDownloadInfo("Percent");
            }
        }

        void OnDownloadStateGot(DownloadStateData dat, string songID)
        {
            if (songID != curSongID)
                return;

	            switch (dat.state)
	            {
	                case DownloadState.Error:
	                    // The notice reads "This video is not on the server", followed by the
	                    // video URL.
	                    NotifyPanel.SendNotify("服务器上没有这个视频\n" + Singleton<VideoDownloadHelper>.GetInstance().GetVideoURL(songID, GameType.DANCE)).AddOKButton ();
	                    SetDownloadInfo("ERROR");
	                    break;
	                case DownloadState.Downloading:
	                    // The fraction is scaled and truncated: 0.437 becomes 43, shown as "43%"
	                    // with the bar at 0.43.
	                    SetDownloadInfo("Percent", (int)(dat.percent * 100.0f));
	                    break;
	                case DownloadState.Canceled:
	                    SetDownloadInfo("Canceled");
	                    break;
	                case DownloadState.End:
	                    OnVideoDownloaded(dat.downloadMark);
	                    SetDownloadInfo("OK");
	                    break;
	            }
        }

        void OnVideoDownloaded(string songID)
        {
        	downloadSuccess = true;
            if (downloadedCallback != null)
            {
                downloadedCallback(songID);
            }
        }
    }
