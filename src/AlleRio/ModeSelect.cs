/*
 * Two pieces of room navigation UI live here. ModeSelect resets the game mode to NULL each time it
 * is enabled. Its party-mode button sets BASIC and moves to the link-ID input page, and the other
 * two mode buttons show a locked notice. RoomBackHelper turns a back request into one of three
 * confirmation dialogs. It picks the dialog from whether the local user controls the room and
 * which page is current. Each OK handler sends its message through ConnectionManager, and every
 * dialog is set to be destroyed when the page changes.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace AlleRio
{
	public class ModeSelect : MonoBehaviourPanel
	{
		[SerializeField]
		private Button backButton;

		private void Awake()
		{
			BasicFunc.AddButtonClickEvent(this.backButton, new BasicFunc.ButtonClickFunc(this.Back), null);
		}

		private void OnEnable()
		{
			// Clearing the mode on every enable means no mode chosen earlier stays selected while
			// this panel is showing.
			GameManager.GetInstance().SetGameMode(GameMode.NULL);
		}

		public void OnOnlineModeButtonClick()
		{
			NotifyPanel.SendNotify("LOCKED", -1f, null).AddOKButton(null);
		}

		public void OnPartyModeModeButtonClick()
		{
			GameManager.GetInstance().SetGameMode(GameMode.BASIC);
			Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.LINK_ID_INPUT, null);
		}

		public void OnAllPeopleModeButtonClick()
		{
			NotifyPanel.SendNotify("LOCKED", -1f, null).AddOKButton(null);
		}
	}
	public static class RoomBackHelper
	{
		private const string leaveRoomAsk = "您确定要离开房间？";

		private const string backChooseSongPageAsk = "您确定要返回选歌界面？";

		private const string cancelDanceAsk = "您确定要结束娱乐？";

		public static void BackConfirm()
		{
			// flag is true only when a room exists and its controller ID equals the local user's
			// ID. With no room it stays false, and the leave prompt is shown.
			bool flag = false;
			RoomBase room = GameManager.GetInstance().GetRoom();
			if (room != null)
			{
				flag = (room.GetControllerID() == Singleton<UserManager>.GetInstance().GetID());
			}
			PageEnum currentPage = Singleton<PageController>.GetInstance().GetCurrentPage();
			if (flag)
			{
				PageEnum pageEnum = currentPage;
				// For the controller, CHOOSE_AVATAR falls through to the leave prompt, PLAYING
				// uses the end-dance prompt, and any other page uses the back-to-song-selection
				// prompt. Non-controllers always get the leave prompt.
				if (pageEnum != PageEnum.CHOOSE_AVATAR)
				{
					if (pageEnum != PageEnum.PLAYING)
					{
						RoomBackHelper.BackChooseSongPageAsk();
						return;
					}
					RoomBackHelper.CancelDanceAsk();
					return;
				}
			}
			RoomBackHelper.LeaveRoomAsk();
		}

		private static void LeaveRoomAsk()
		{
			NotifyPanel.SendNotify("您确定要离开房间？", -1f, null).AddCancelButton(null).AddOKButton(delegate
			{
				string msg = MessageHelper.GetInstance().createLeaveRoomObject();
				ConnectionManager.GetInstance().SendMsg(msg);
			}).DestroyWhenPageChange();
		}

		private static void BackChooseSongPageAsk()
		{
			NotifyPanel.SendNotify("您确定要返回选歌界面？", -1f, null).AddCancelButton(null).AddOKButton(delegate
			{
				// On OK this sends an empty song selection, tells the other devices to go to the
				// song page, and only then returns locally to CHOOSE_AVATAR.
				string msg = MessageHelper.GetInstance().createSelectSongObject(string.Empty);
				ConnectionManager.GetInstance().SendMsg(msg);
				string msg2 = MessageHelper.GetInstance().notifyOtherDevices("event", "GotoChooseSongPage");
				ConnectionManager.GetInstance().SendMsg(msg2);
				Singleton<PageController>.GetInstance().backToPage(PageEnum.CHOOSE_AVATAR, false, null);
			}).DestroyWhenPageChange();
		}

		private static void CancelDanceAsk()
		{
			GameBase currentGame = GameManager.GetInstance().GetCurrentGame();
			// When there is no current game, or the game is already in END state, no dialog is
			// shown and no cancel message is sent.
			if (currentGame == null || currentGame.State == GameState.END)
			{
				Debug.Log("Game is already over, it will transfer to result page after video finished");
				return;
			}
			NotifyPanel.SendNotify("您确定要结束娱乐？", -1f, null).AddCancelButton(null).AddOKButton(delegate
			{
				string msg = MessageHelper.GetInstance().createCancelDanceObject();
				ConnectionManager.GetInstance().SendMsg(msg);
			}).DestroyWhenPageChange();
		}
	}
}
