/*
 * Shows the monitor's link ID as text and as a QR code, requesting a new ID when none is
 * available. RoomClosed marks the ID unavailable, and Update then starts a new request whenever
 * none is pending. Back logs the user out. The LinkSuccess panel here shows the signed-in player's
 * name whenever it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using SolnoNor;

public class LinkIDShow : MonoBehaviourPanel
{
	[SerializeField]
	private Button backButton;
	
	[SerializeField]
	private Text textLinkID;

    [SerializeField]
    private RawImage qrCodeImage;
	
	/// <summary>
	/// True while a link ID request is pending; it stops Update from sending a second one.
	/// </summary>
	private bool isGettingLinkID = false;

	void Awake()
	{
		BasicFunc.AddButtonClickEvent(backButton, Back);
        RegisterEvent(EventSignal.RoomClosed, OnRoomClosed);
    }
	
	void OnEnable()
	{
		GameManager.GetInstance().SetGameMode(GameMode.NULL);

		if (Singleton<LinkManager>.GetInstance().IsLinkIDAvaliable())
			SetLinkInfo();
		else
			GetNewLinkID();
	}
	
	void OnDisable()
	{
		
	}
		
    void OnRoomClosed(BaseObject obj)
    {
        Singleton<LinkManager>.GetInstance().SetLinkIDUnavaliable();
    }

	void Update()
	{
		if(!isGettingLinkID && !Singleton<LinkManager>.GetInstance().IsLinkIDAvaliable())
			GetNewLinkID();
	}

	void GetNewLinkID()
	{ 
		isGettingLinkID = true;
        SetDefaultInfo();

		string json = MessageHelper.GetInstance().createFindLinkIDObject();
		// On success, stores the ID and its ttl, shows them and clears the pending flag. On
		// failure, it shows an error notice and leaves the flag set, so Update makes no further
		// request.
		Singleton<ThreadHelperBase>.GetInstance().RequestResponse(json, (bool success, JsonData dat, JsonData send) => {
            bool ret = false;
            if (success)
			{
				int linkID = BasicFunc.readAsInt (dat, "connectionID", 0);
				long ttl = BasicFunc.readAsLong (dat, "ttl", 0);
				
				Singleton<LinkManager>.GetInstance().SetLinkInfo(linkID, ttl);
				
				SetLinkInfo();
				isGettingLinkID = false;
                ret = true;
            }
			else
			{
                ret = true;
				NotifyPanel.SendNotify("房间号过期，请退出房间重新创建房间!", -1.0f, null).AddOKButton();
			}

            return ret;
        });
	}

    void SetDefaultInfo()
    {
        textLinkID.text = "waiting...";
        qrCodeImage.gameObject.SetActive(false);
    }

    void SetLinkInfo()
    {
        int linkID = Singleton<LinkManager>.GetInstance().linkID;
        textLinkID.text = linkID.ToString();
        qrCodeImage.gameObject.SetActive(true);
        // The QR image encodes a code built from the ID's decimal text.
        qrCodeImage.texture = QRCodeHelper.Encode(LinkIDScanHelper.GetQRCodeByLinkID(linkID.ToString()));
    }

	protected override void Back()
	{
		GlobalBehaviour.LoginManager.logout("null");
	}
}

namespace SolnoNor
{
    public class LinkSuccess : MonoBehaviourPanel
    {
        [SerializeField]
        private Text nameText;

        void Awake()
        {
            
        }

        void Start()
        {

        }

        void OnEnable()
        {
            nameText.text = Singleton<UserManager>.GetInstance().GetPlayerInfo().playerName;
        }

        void Update()
        {

        }
    }
}
