/*
 * Keeps one scene-wide instance that GetInstance returns. Awake initializes ThreadHelper and
 * subscribes to RoomClosed so that a closed room sends the player back to the home page. When the
 * application pauses or resumes, it sends an away-from-keyboard message, but only if the player is
 * logged in and not waiting on a reconnect. TransferPageWhenLeavingRoom does nothing in Touch
 * mode.
 */
using UnityEngine;
namespace AlleRio
{
	public class DanceGlobal : GlobalBase
	{
		private static DanceGlobal instance;
		public bool quickEndSong;

		protected override void Awake()
		{
			base.Awake();
			DanceGlobal.instance = this;
			Singleton<ThreadHelper>.GetInstance().Init();
			this.RegisterEvent(EventSignal.RoomClosed, new EventManager.EventFunc(this.OnRoomClosed));
		}

		public static DanceGlobal GetInstance()
		{
			return DanceGlobal.instance;
		}

		private void OnApplicationPause(bool pause)
		{
			if (GlobalBehaviour.LoginManager.isLoggedIn && !GlobalBehaviour.LoginManager.isWaitingReconnectOrResponse)
			{
				string data = MessageHelper.GetInstance().createAfkObject(pause);
				ConnectionManager.GetInstance().SendMsg(data);
			}
		}

		public void TransferPageWhenLeavingRoom()
		{
			if (Singleton<AppModeManager>.GetInstance().GetAppMode() == AppMode.Touch)
			{
				return;
			}
			Singleton<PageController>.GetInstance().backToPage(PageEnum.HOME, false, null);
		}

		private void OnRoomClosed(BaseObject obj)
		{
			Singleton<PageController>.GetInstance().backToPage(PageEnum.HOME, false, null);
		}
	}
}
