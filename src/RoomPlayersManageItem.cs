/*
 * Renders one row of the room-members panel for a player ID. The row shows a placeholder avatar
 * and name until PlayersCache delivers the player's info. Whenever the room owner changes, the
 * owner mark is toggled and the give-control and kick buttons are hidden for the owner's own row.
 * Those buttons build a change-owner or kick message through MessageHelper and send it on
 * ConnectionManager.
 */
using UnityEngine;
using UnityEngine.UI;
using JalveVia;

public class RoomPlayersManageItem : MonoBehaviourExtend
{
    public delegate void OnSelectDelegate(RoomPlayersManageItem item);

    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text playerNameText;
    [SerializeField]
    private GameObject ownerMark;
    [SerializeField]
    private GameObject vipMark;
    [SerializeField]
    private Button giveControlButton;
    [SerializeField]
    private Button kickButton;

    private string playerID = string.Empty;
    public OnSelectDelegate onSelectDelegate;

    void Awake()
    {
        giveControlButton.AddButtonClickEvent(OnGiveControlButtonClick, null);
        kickButton.AddButtonClickEvent(OnKickButtonClick, null);
        // The row is registered for owner changes from Awake, so it reacts even before Init sets
        // playerID. An empty ID never matches, so until then both buttons show.
        RegisterEvent(EventSignal.RoomOwnerChanged, new EventManager.EventFunc(OnRoomControllerChange));

        vipMark.SetActive(false);
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init(string playerID)
    {
        this.playerID = playerID;
        RoomBase room = SolnoNor.GameManager.GetInstance().GetRoom();
        if (room != null)
        {
            string controllerID = room.GetControllerID();
            // Reuses the event handler with a wrapped controller ID, so the initial state and
            // later changes share one code path.
            OnRoomControllerChange(new SimpleObject<string>(controllerID));
        }

        playerNameText.PlayerNameWait();
        icon.PlayerAvatarWait();

        // If no info is returned, the row stays in its waiting state with placeholders, and only a
        // warning is logged.
        Singleton<PlayersCache>.GetInstance().GetPlayerInfo(playerID, (PlayerInfoBase info) => 
        {
            if(info == null)
            {
                Debug.LogWarning("no player [" + playerID + "]");
                return;
            }
            icon.PlayerAvatarWaitOver();
            icon.LoadImage(AvatarHelper.GetAvatarHeadIcon(info), false);
            playerNameText.text = info.playerName;
        });
    }

    private void OnRoomControllerChange(BaseObject obj)
    {
        string ctrlPlayerID = (obj as SimpleObject<string>).val;
        bool isCtrl = ctrlPlayerID == playerID;
        // The owner cannot be handed control or kicked, so both actions are hidden on the owner's
        // own row.
        giveControlButton.gameObject.SetActive(!isCtrl);
        kickButton.gameObject.SetActive(!isCtrl);
        ownerMark.SetActive(isCtrl);
    }
    
    public void OnGiveControlButtonClick()
    {
        // Clicks before Init has set an ID send nothing.
        if (playerID == string.Empty)
        {
            return;
        }
        string jsonString = SolnoNor.MessageHelper.GetInstance().createChangeRoomOwnerObject(playerID);
        ConnectionManager.GetInstance().SendMsg(jsonString);
    }
    public void OnKickButtonClick()
    {
        if (playerID == string.Empty)
        {
            return;
        }
        string jsonString = SolnoNor.MessageHelper.GetInstance().createKickPlayerObject(playerID);
        ConnectionManager.GetInstance().SendMsg(jsonString);
    }
}
