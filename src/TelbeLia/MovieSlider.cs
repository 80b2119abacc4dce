/*
 * Drives the in-game progress slider and countdown from a Bink video, and ends the round when the
 * video finishes. The slider range comes from the video length once playback starts. Each frame
 * while playing, it updates the slider and remaining time and passes current and total
 * milliseconds to the notes manager. Dragging suspends these updates; release seeks both the video
 * and the notes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text;

namespace TelbeLia
{
	public class MovieSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public Slider slf;
		public GameObject m_binkMT;

		public Text time;
		public Text uiTime;

		public Text m_nextMoveText;
		
		public GameObject m_dancerroom;
		public GameObject m_homepage;
		private bool isDragging;
		
		private bool running;
		
		public BinkWrapper m_binkwrapper;
		
		private NotesManager m_notesManager;
		
		/// <summary>
		/// Video length in seconds, taken from the start callback; it also becomes the slider's
		/// maximum.
		/// </summary>
		private double totaltime;
		
		/// <summary>
		/// Seconds built up from frame deltas while playing, reset at game start and on seek; it
		/// serves as a second end check beside the slider position.
		/// </summary>
		private double passedTime;
		
		private bool videoEnd;
		
		private bool videoStart;

		public double RealTotalTime
		{
			get { return totaltime; }
		}

		public float GameTotalTime
		{
			get { return slf.maxValue; }
		}

		void Awake()
		{
			NavigationController.GetInstance().OnStart += this.onGameStart;
			m_notesManager = m_dancerroom.GetComponent<NotesManager>();
			m_binkwrapper = m_binkMT.GetComponent<BinkWrapper>();
			m_binkwrapper.OnStartPlayResult += this.onStartMovie;
			slf.minValue = 0;
			slf.maxValue = 0;
		}

		void Start()
		{
			PauseGame pauseGame = PauseGame.GetInstance();
			pauseGame.OnPauseGame += OnPauseGame;
		}

		void OnDestroy()
		{
			NavigationController.GetInstance().OnStart -= this.onGameStart;
		}

		public void onStartMovie(bool result)
		{
			float totalT = (float)(m_binkwrapper.TotalTime);
			slf.maxValue = totalT;
			totaltime = totalT;
			videoStart = true;
		}

		public void onGameStart()
		{
			passedTime = 0;
		}

		void Update()
		{
			if (isDragging == false && m_binkwrapper.IsRunning && !PauseGame.GetInstance().PauseState && this.videoStart)
			{
				if (this.m_binkwrapper.IsPlaying)
				{
					slf.value = getMovieTime();
					float time = getMovieTime();
					StringBuilder sb = new StringBuilder();
					// Remaining time shown as mm:ss; for example, 125.4 seconds left gives 2
					// minutes and 5 seconds, shown as 02:05.
					float retainTime = (float)totaltime - time;
					if (retainTime < 0)
						retainTime = 0;
					int minutes = (int)(retainTime / 60);
					int seconds = (int)(retainTime - minutes * 60);
					this.uiTime.text = sb.AppendFormat("{0:D2}:{1:D2}", minutes, seconds).ToString();
					
					m_notesManager.checkTime((int)(time * 1000), (int)(totaltime * 1000));
					passedTime += Time.deltaTime;
				}
				// The round ends when the slider is within 0.03 of its maximum or the accumulated
				// time passes the length. videoEnd makes the end run once. While the login manager
				// waits on a reconnect or response, the game pauses instead and videoEnd stays
				// false.
				if (slf.value >= slf.maxValue - 0.03 || passedTime > totaltime)
				{
					if (!this.videoEnd)
					{
						if (!GlobalBehaviour.LoginManager.isWaitingReconnectOrResponse)
						{
							this.videoEnd = true;
							AnimationManager.AddAnimation<JDAnimationDelay>(this.gameObject, 1.5f, delegate(BaseAnimation ba) {
								DancerRoom2.getInstance().endPlay();
								NavigationController.GetInstance().SendEndGameMsg();
							});
						}
						else
						{
							PauseGame.GetInstance().Pause_OnGameFinishButWaitingConnection();
						}
					}
				}
			}

		}

		#region IPointerDownHandler implementation

		public void OnPointerDown(PointerEventData eventData)
		{
			isDragging = true;
		}

		#endregion

		#region IPointerUpHandler implementation

		public void OnPointerUp(PointerEventData eventData)
		{
			Debug.Log("seek to : " + slf.value);
			// Because the slider maximum equals totaltime, this works out to the slider value in
			// milliseconds: a value of 42.5 gives 42500.
			seekTime((int)(slf.value * 1000 / slf.maxValue * totaltime));
			isDragging = false;
		}

		#endregion

		public void seekTime(int time)
		{
			m_binkwrapper.seekToTime(time);
			NotesManager.getInstance().seekTime(time);
			// Keeps the accumulated time in step with the seek, converted back to seconds.
			passedTime = time / 1000.0;
		}

		public void OnPauseGame(bool pause)
		{
			if (m_binkwrapper.IsRunning == false)
				return;

			if (pause)
			{
				m_binkwrapper.pause();
			}
			else
			{
				m_binkwrapper.continuePlay();
			}
		}

		public void backHome()
		{
			m_binkwrapper.endPlay();
			m_dancerroom.SetActive(false);
			m_homepage.SetActive(true);
		}

		public float getMovieTime()
		{
			return (float)m_binkwrapper.CurrentMovieTime;
		}

		public int getMovieTimeInt()
		{
			return (int)(getMovieTime() * 1000);
		}

	}
}
