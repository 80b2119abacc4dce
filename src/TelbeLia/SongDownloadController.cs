/*
 * Drives the pre-game download panel. Start shows the start button at once if the song already
 * exists for touch mode, and otherwise shows the download button. That button passes the song ID
 * to TouchSongData and switches to the downloading state. UpdateProgress and DownloadFinish are
 * public, and the static getInstance exposes this controller.
 */
using UnityEngine;


namespace TelbeLia
{
	public class SongDownloadController : MonoBehaviour 
	{
		[SerializeField] ProgressBarWithText m_progressbar;
		[SerializeField] ChooseItemList m_chooseItem;

		[SerializeField] GameObject m_downloadBtn;					//	download button
		[SerializeField] GameObject m_downloading;					//	status downloading
		[SerializeField] GameObject m_startBtn;						//	start button

		static SongDownloadController instance;

		void Awake()
		{
			NavigationController.GetInstance().OnGameRegistered += OnGameRegistered;

			BasicFunc.AddButtonClickEvent(m_startBtn.GetComponent<UnityEngine.UI.Button>(),
			                              ()=>{
				// Sends the button's world position with CurrencyAddStart, then passes the button
				// itself to StartGame.
				Singleton<EventManager>.GetInstance().SendEvent(EventSignal.CurrencyAddStart,
				                                                new SimpleObject<Vector3>(m_startBtn.gameObject.transform.position));
				m_chooseItem.StartGame(m_startBtn.GetComponent<UnityEngine.UI.Button>());
			});

			BasicFunc.AddButtonClickEvent(m_downloadBtn.GetComponent<UnityEngine.UI.Button>(),
			                              ()=>{

				TouchSongData.GetInstance().getReadyForSongData(NavigationController.GetInstance().SongID);

				m_downloadBtn.SetActive(false);
				m_downloading.SetActive(true);
			});

			instance = this;
		}

		void OnDestroy()
		{
			// Unsubscribes so the navigation controller does not keep calling a destroyed handler.
			NavigationController.GetInstance().OnGameRegistered -= OnGameRegistered;
		}

		public static SongDownloadController getInstance(){
			return instance;
		}


		void Start () 
		{
			// All three states start hidden, so exactly one is chosen below.
			m_downloadBtn.SetActive(false);
			m_downloading.SetActive(false);
			m_startBtn.SetActive(false);

			UpdateProgress(0);

			if (VideoDownloadHelper.GetInstance().DoesSongExist(NavigationController.GetInstance().SongID, GameType.TOUCH))
			{
				DownloadFinish();
			}else{
				m_downloadBtn.SetActive(true);
			}
		}

		public void UpdateProgress(float value)
		{
			m_progressbar.setValue(value);
		}

		public void DownloadFinish()
		{
			m_downloadBtn.SetActive(false);
			m_downloading.SetActive(false);
			m_startBtn.SetActive(true);
			// Progress is set to full (100) before the bar is hidden.
			UpdateProgress(100.0f);
			m_progressbar.gameObject.SetActive(false);
		}

		void OnGameRegistered(bool result)
		{
			// A false registration result re-enables the start Button component; a true one
			// changes nothing here.
			if(!result)
			{
				m_startBtn.GetComponent<UnityEngine.UI.Button>().enabled = true;
			}
		}
	}
}
