/*
 * Panel shown after an auto dance, with save, upload and continue buttons. Save tells the linked
 * device to open its save option and shows a "Video Saved!" notice. Continue is visible only to
 * the room's controller; it tells the other devices to quit the auto dance and returns a party
 * room to the lobby. NavigateEvent messages show or hide the continue button.
 */
using UnityEngine;
using UnityEngine.UI;
using JalveVia;
using AlleRio;

using Application = UnityEngine.Application;

public class MobileAutoDance : MonoBehaviourPanel {
	
	[SerializeField]
	private Button saveButton;
	
	[SerializeField]
	private Button uploadButton;
	
	[SerializeField]
	private Button continueButton;
	
	[SerializeField]
	private Text textComposing;
	
	[SerializeField]
	private AvatarBodyPanel avatarBodyPanel;

    private Transform _container;

	private void Awake()
	{
		// The NavigateEvent handler also receives navigation names other than the two it acts on,
		// and ignores them.
		RegisterEvent(EventSignal.NavigateEvent, OnSyncButtonState);
		RegisterEvent(EventSignal.AutoDanceOpenSave, OnSave);
		BasicFunc.AddButtonClickEvent(saveButton, () => {
			string req = AlleRio.MessageHelper.GetInstance().notifyLinkDevice("event", "OpenSaveOption");
			ConnectionManager.GetInstance().SendMsg(req);
			SavingInform();
		});
		BasicFunc.AddButtonClickEvent(uploadButton, () => {
		});
		
		RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
		
		if(room!=null)
		{
			// Only the player whose ID matches the room's controller sees the continue button;
			// without a room its state is left as it is.
			continueButton.gameObject.SetActive( room.GetControllerID() == Singleton<UserManager>.GetInstance().GetID() );
		}
		BasicFunc.AddButtonClickEvent(continueButton, () => {
			Continue();
		});
		
	}

    private void Start()
    {
        RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
        SongDataInfo songData = Singleton<SongData>.GetInstance().GetSong(room.GetSongID());
        _container = transform.Find("container");
    }

    private void Update()
    {
       
    }

    private void OnSave(BaseObject obj)
    {
        SavingInform(); 
    }

    private void OnSyncButtonState(BaseObject obj)
    {
    	string info = (obj as SimpleObject<string>).val;
    	if(info == "AutoDanceSyncShowButton")
    	{
    		// Showing the button also clears the composing text and shows the avatar panel in the
    		// current avatar's skin, if that panel is assigned.
    		continueButton.gameObject.SetActive(true);
    		textComposing.text = string.Empty;
    		if(avatarBodyPanel != null)
    		{
        		avatarBodyPanel.SetCurrentSkin(Singleton<UserManager>.GetInstance().CurrentUserPlayer.CurrentAvatar.CurrentSkin);
        		avatarBodyPanel.gameObject.SetActive(true);
    		}
    	}
    	else if(info == "AutoDanceSyncHideButton")
    	{
    		continueButton.gameObject.SetActive(false);
    	}
    }

	public void SavingInform()
	{
		//notification
		NotifyView nf = NotifyPanel.SendNotify("Video Saved!", 2).AddButton("OK");
        BasicFunc.SetZ(nf.gameObject, -2f);
	}
	
	public void Continue()
	{
		// Sends QuitAutoDance to the other devices; the receiving handler for that event likewise
		// returns a party room to the lobby.
		string req = AlleRio.MessageHelper.GetInstance().notifyOtherDevices("event", "QuitAutoDance");
		ConnectionManager.GetInstance().SendMsg(req);
        RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
        if (room is TelsaNor.PartyModeRoom)
        {
            room.AdvanceStatusTo(RoomStatus.LOBBY);
        }
	}
}
