/*
 * Runs the in-game dance panel: it publishes itself as a static instance and forwards video calls
 * to the player. On the navigation controller's start event it shows the pause button and timer,
 * and in tutorial games it hides pause, home and restart. The gameStartTouchArea animator plays
 * the avatar entrance and the resume countdown, and its speed drops to zero while paused.
 */
using UnityEngine;
using TelbeLia;
using UnityEngine.UI;
using LitJson;


namespace TelbeLia
{
	public class DancerRoom2 : MonoBehaviourPanel
	{
		[SerializeField] GameObject videocontrol;
		[SerializeField] BinkWrapper binkMT;
		[SerializeField] HpBar hpBar;
		[SerializeField] GameObject allComboEffect;
		[SerializeField] MovieSlider movieSlider;
		[SerializeField] JalveVia.AvatarBodyPanel bodyPanel;

		[SerializeField] Animator gameStartTouchArea;

		[SerializeField] GameObject pauseButton;
		[SerializeField] GameObject gameTime;

		[SerializeField] GameObject restartButton;
		[SerializeField] GameObject homeButton;
		
		[HideInInspector] public bool RebornFlag = false;

		/// <summary>
		/// Set in Awake; getInstance returns null until an instance has woken.
		/// </summary>
		static DancerRoom2 instance;

		public static DancerRoom2 getInstance()
		{
			return instance;
		}

		protected override UICheck checkUIValidation(UICheck uiCheck)
		{
			return base.checkUIValidation(uiCheck)
				.contains(videocontrol, "videocontrol")
				.contains(binkMT, "binkMT")
				.contains(hpBar, "hpBar")
				.contains(allComboEffect, "allComboEffect")
				.contains(movieSlider, "movieSlider")
				.contains(bodyPanel, "bodyPanel");
		}

		void Awake()
		{
			instance = this;

			// Both stay hidden until OnGameStart runs.
			pauseButton.SetActive(false);
			gameTime.SetActive(false);

			NavigationController.GetInstance().OnStart += OnGameStart;
		}

		void OnApplicationPause(bool bPause)
		{
			if(PauseGame.GetInstance().GameStarted)
			{
				// Speed is only zeroed here; showCountDown sets it back.
				if(bPause)
				{
					gameStartTouchArea.speed = 0;
				}
			}
		}

		void Start()
		{
			((RectTransform)videocontrol.GetComponent<RectTransform>()).localScale = new Vector3(0,0,0);

			bodyPanel.SetCurrentSkin(Singleton<UserManager>.GetInstance().CurrentUserPlayer.CurrentAvatar.CurrentSkin);

			// Two seconds after Start, the touch area animator plays the avatar entrance.
			AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, 2f, (BaseAnimation ba) => {
				gameStartTouchArea.SetTrigger("AvatarAppear");
				});
		}

		bool _isStart = false;

		void OnEnable()
		{
			// Frame rate is 45 while the panel is enabled and 30 after it is disabled.
			Application.targetFrameRate = 45;
			_isStart = false;
		}

		void OnDisable()
		{
			Application.targetFrameRate = 30;
		}

		override protected void OnDestroy ()
		{
			base.OnDestroy();
			NavigationController.GetInstance().OnStart -= OnGameStart;
		}

		public void playVideo(string path)
		{
			binkMT.play(path, true);
		}
		
		public void continuePlay()
		{
			binkMT.continuePlay();
		}

		public void endPlay()
		{
			binkMT.endPlay();
		}

		public void reBorn()
		{
			hpBar.reBorn ();
			showCountDown();
			PauseGame.GetInstance().RebornFlowFinish();
			RebornFlag = true;
		}

		public void Resume()
		{
			showCountDown ();
		}

		void showCountDown()
		{
			// A hard pause keeps the animator frozen, so the CountDownStart trigger waits until
			// the speed is restored.
			if(PauseGame.GetInstance().hardPaused)
			{
				gameStartTouchArea.speed =0;
			}else{
				gameStartTouchArea.speed = 1.0f;
			}

			// Before the game has started no countdown is triggered, and only the speed is
			// updated.
			if(PauseGame.GetInstance().GameStarted)
			{
				gameStartTouchArea.SetTrigger("CountDownStart");
			}
		}

		public float GetGameTime()
		{
			return movieSlider.getMovieTime ();
		}

		public float GetGameTotalTime()
		{
			return movieSlider.GameTotalTime;
		}

		void OnGameStart()
		{
			pauseButton.SetActive(true);
			gameTime.SetActive(true);

			if (NavigationController.GetInstance().TutorialGameFlag)
			{
				pauseButton.SetActive(false);
				homeButton.SetActive(false);
				restartButton.SetActive(false);
			}

			_isStart = true;
		}

		public override void AskBack()
		{
			// Back presses do nothing before OnGameStart has run since the last enable, or in
			// tutorial games.
			if (!_isStart || NavigationController.GetInstance().TutorialGameFlag)
			{
				return;
			}

			PauseGame.GetInstance().OnPauseButtonClick();
		}
	}
}
