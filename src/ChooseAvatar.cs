/*
 * Panel shown inside a room. It displays the local player's avatar and, only for the room
 * controller, the song-choice panel and the top bar. Room-owner change events only set a dirty
 * flag, and Update performs the refresh on the next frame. This keeps the UI changes out of the
 * event callback. Back presses go to RoomBackHelper.BackConfirm.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChooseAvatar : MonoBehaviourPanel
{
	[SerializeField]
	private Button backButton;

	[SerializeField]
	private Button backButtonInChooseSongPage;

	[SerializeField]
	private GameObject avatarModel;

	[SerializeField]
	private ChooseSong chooseSongPanel;

	private bool roomOwnerDirty;

	private PlayerAvatarModel avatarInfo;

	private PlayerInfoBase playerInfo;

	private void Awake()
	{
		BasicFunc.AddButtonClickEvent(this.backButton, new BasicFunc.ButtonClickFunc(this.Back), null);
		BasicFunc.AddButtonClickEvent(this.backButtonInChooseSongPage, new BasicFunc.ButtonClickFunc(this.Back), null);
		base.RegisterEvent(EventSignal.RoomOwnerChanged, new EventManager.EventFunc(this.OnRoomControllerChanged));
		base.RegisterEvent(EventSignal.SongSelected, new EventManager.EventFunc(this.OnSongSelected));
		this.avatarInfo = this.avatarModel.GetComponent<PlayerAvatarModel>();
		// The song panel starts closed here. Start then opens it through RefreshRoomOwner if the
		// local user controls the room.
		this.chooseSongPanel.PureClose();
	}

	private void Start()
	{
		RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
		this.playerInfo = Singleton<UserManager>.GetInstance().GetPlayerInfo();
		// Uses avatarInfo, which Awake read from avatarModel before Start runs. The avatarModel
		// object must therefore carry a PlayerAvatarModel.
		this.avatarInfo.setAvatarInfo(this.playerInfo);
		this.RefreshRoomOwner();
	}

	private void Update()
	{
		// Several owner-change events arriving between frames collapse into a single refresh.
		if (this.roomOwnerDirty)
		{
			this.roomOwnerDirty = false;
			this.RefreshRoomOwner();
		}
	}

	private void OnRoomControllerChanged(BaseObject obj)
	{
		this.roomOwnerDirty = true;
	}

	private void OnSongSelected(BaseObject obj)
	{
		string val = (obj as SimpleObject<string>).val;
	}

	private void RefreshRoomOwner()
	{
		RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
		bool flag = false;
		if (room != null)
		{
			flag = (room.GetControllerID() == Singleton<UserManager>.GetInstance().GetID());
		}
		if (flag)
		{
			this.chooseSongPanel.Open();
			DanceCommonUIPanel.GetInstance().ShowTopBar(true);
		}
		else
		{
			this.chooseSongPanel.Close();
			DanceCommonUIPanel.GetInstance().ShowTopBar(false);
		}
		// The same controller check drives the avatar model's owner label.
		this.avatarInfo.SetRoomMaster(flag);
	}

	public void NotifyChooseSong()
	{
		// This goes through notifyLinkDevice, whereas RoomBackHelper sends the same event name
		// through notifyOtherDevices.
		string msg = AlleRio.MessageHelper.GetInstance().notifyLinkDevice("event", "GotoChooseSongPage");
		ConnectionManager.GetInstance().SendMsg(msg);
	}

	public override void AskBack()
	{
		this.Back();
	}

	protected override void Back()
	{
		AlleRio.RoomBackHelper.BackConfirm();
	}
}
