/*
 * Unity component that tracks whether the game is paused. It joins a soft pause, from the pause
 * button and popup menu, with a hard pause, from the app being backgrounded or the connection
 * being lost. Every change of pause state goes through setPasueStatus, which raises OnPauseGame.
 * Awake subscribes PauseAllJDAnimation to that event, so every BaseAnimation pauses with the game.
 * Awake also stores a static instance, and OnGameStart clears any pause once navigation starts the
 * game. Game-over and waiting-for-connection calls keep the game paused until
 * Resume_OnAnimatorFinish.
 */
namespace TelbeLia
{
	using System.Collections;
	using UnityEngine;

	public class PauseGame : MonoBehaviour
	{
		public GameObject m_popupmenu;

		private bool m_bPause;

		private bool m_gameStarted;

		private bool m_pause_application;

		private bool m_pause_lostconnect;

		/// <summary>
		/// Keeps checkHardPause from opening the menu while the game-over reborn flow is running.
		/// </summary>
		private bool m_gameOverWaitReborn;

		/// <summary>
		/// Once set, reconnect attempts are put off in handleLoginManagerReconnect until
		/// Resume_OnAnimatorFinish clears it.
		/// </summary>
		private bool m_shouldCheckConnection;

		private static PauseGame instance;

		/// <summary>
		/// Time.time of the last pause change, used to ignore pause clicks within 0.5 s of it.
		/// </summary>
		private float lastPauseStatusChanged;

		public event PauseGame.OnPauseGameEvent OnPauseGame;

		public bool hardPaused
		{
			get
			{
				return this.m_pause_application || this.m_pause_lostconnect;
			}
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			this.m_pause_application = pauseStatus;
			this.checkHardPause();
		}

		/// <summary>
		/// Returns false and resets the login manager's reconnect delay to 3 s while the connection
		/// is lost or a check is pending. Otherwise it returns true.
		/// </summary>
		public bool handleLoginManagerReconnect()
		{
			if (this.m_pause_lostconnect || this.m_shouldCheckConnection)
			{
				GlobalBehaviour.LoginManager.ResetReconnectDelayTime(3f);
				return false;
			}
			return true;
		}

		public void handleLoginManagerConnectionRestored()
		{
			this.m_pause_lostconnect = false;
			this.checkHardPause();
		}

		public void setShouldCheckConnection()
		{
			this.m_shouldCheckConnection = true;
			this.checkConnection();
		}

		/// <summary>
		/// Only acts when the login manager is waiting to reconnect: it marks the connection as
		/// lost, hard-pauses, then starts the reconnect.
		/// </summary>
		private void checkConnection()
		{
			if (GlobalBehaviour.LoginManager.isWaitingReconnect)
			{
				this.m_pause_lostconnect = true;
				this.checkHardPause();
				GlobalBehaviour.LoginManager.Reconnect();
			}
		}

		/// <summary>
		/// Entering a hard pause pauses without opening the menu. Leaving it, while still paused
		/// with the menu closed and no reborn pending, either unpauses, if the game has not
		/// started, or opens the menu so the player resumes from there.
		/// </summary>
		private void checkHardPause()
		{
			if (!this.m_bPause && this.hardPaused)
			{
				this.setPasueStatus(false, true);
				return;
			}
			if (this.m_bPause && !this.hardPaused && !this.m_popupmenu.activeInHierarchy && !this.m_gameOverWaitReborn)
			{
				if (!this.GameStarted)
				{
					this.setPasueStatus(false, false);
					return;
				}
				this.m_popupmenu.SetActive(true);
			}
		}

		public bool PauseState
		{
			get
			{
				return this.m_bPause;
			}
		}

		public bool GameStarted
		{
			get
			{
				return this.m_gameStarted;
			}
		}

		private void Awake()
		{
			PauseGame.instance = this;
			this.OnPauseGame += new PauseGame.OnPauseGameEvent(this.PauseAllJDAnimation);
			NavigationController.GetInstance().OnStart += new NavigationController.OnStartEvent(this.OnGameStart);
		}

		/// <summary>
		/// Starts any reconnect still waiting, then clears the static instance, so GetInstance
		/// returns null afterwards.
		/// </summary>
		private void OnDestroy()
		{
			if (GlobalBehaviour.LoginManager.isWaitingReconnect)
			{
				GlobalBehaviour.LoginManager.Reconnect();
			}
			PauseGame.instance = null;
		}

		public static PauseGame GetInstance()
		{
			return PauseGame.instance;
		}

		private void OnGameStart()
		{
			this.m_bPause = false;
			this.m_gameStarted = true;
		}

		/// <summary>
		/// The menu is shown or hidden only when togglePausePage is true. The timestamp and the
		/// event change only on a real change of state, so repeated calls with the same value do
		/// nothing else.
		/// </summary>
		private void setPasueStatus(bool togglePausePage, bool bPause)
		{
			if (togglePausePage)
			{
				this.m_popupmenu.SetActive(bPause);
			}
			if (this.m_bPause != bPause)
			{
				this.lastPauseStatusChanged = Time.time;
				this.m_bPause = bPause;
				this.OnPauseGame(bPause);
			}
		}

		public void OnPauseButtonClick()
		{
			if (this.m_bPause)
			{
				return;
			}
			// Example: a pause change at 10.0 s means a click at 10.4 s is ignored and a click at
			// 10.6 s pauses.
			if (Time.time - this.lastPauseStatusChanged <= 0.5f)
			{
				return;
			}
			this.setPasueStatus(true, true);
		}

		/// <summary>
		/// Coroutine delay that counts only frames spent unpaused. A 2 s wait with a 1 s pause in
		/// it takes about 3 s of real time.
		/// </summary>
		public IEnumerator WaitForSeconds(float t)
		{
			float passedTime = 0f;
			while (passedTime < t)
			{
				yield return 0;
				if (!this.m_bPause)
				{
					passedTime += Time.deltaTime;
				}
			}
		}

		private void PauseAllJDAnimation(bool pause)
		{
			// Finds the animations again on every pause change, so animations created later are
			// included.
			BaseAnimation[] array = GameObject.FindObjectsOfType<BaseAnimation>();
			for (int i = 0; i < array.Length; i++)
			{
				BaseAnimation baseAnimation = array[i];
				baseAnimation.PauseAllAnimations(pause);
			}
		}

		/// <summary>
		/// The reborn flag stops checkHardPause from opening the menu when a hard pause ends during
		/// game over.
		/// </summary>
		public void Pasue_OnGameOver()
		{
			this.setShouldCheckConnection();
			this.m_gameOverWaitReborn = true;
			this.setPasueStatus(false, true);
		}

		public void Pause_OnGameFinishButWaitingConnection()
		{
			this.setShouldCheckConnection();
			this.setPasueStatus(false, true);
		}

		public void RebornFlowFinish()
		{
			this.m_gameOverWaitReborn = false;
		}

		public void Resume_OnAnimatorFinish()
		{
			this.m_shouldCheckConnection = false;
			this.m_gameOverWaitReborn = false;
			this.setPasueStatus(true, false);
		}

		public delegate void OnPauseGameEvent(bool pause);
	}
}
