/*
 * A button showing one room player's avatar, name and owner and VIP marks. SetInfo stores the
 * player ID and sets the owner mark from the current room owner. It then deactivates the object
 * until PlayersCache delivers the player's info, reactivates it, and fills the avatar and every
 * name text. Owner changes arrive through the RoomOwnerChanged event. Both marks feed RefreshBG,
 * which picks the high or low background.
 */
using UnityEngine;
using UnityEngine.UI;

using JalveVia;

[RequireComponent(typeof(Button))]
public class PlayerRoomAvatar : MonoBehaviourExtend {
	[SerializeField]
	protected Image imageAvatar;

	[SerializeField]
	protected Image[] nameBarColorImages;
    
	[SerializeField]
	protected GameObject[] mosaicImages;

	[SerializeField]  
	protected Sprite[] nameBarColor;

	[SerializeField]
	protected Text[] textNames;

	[SerializeField]
	protected GameObject conMark;

	[SerializeField]
	protected GameObject vipMark;

	[SerializeField]
	protected GameObject highBG;

	[SerializeField]
	protected GameObject lowBG;

	protected string playerID = string.Empty;
	bool isOwner = false;
	bool isVip = false;

	/// <summary>
	/// Receives the stored player ID on click; when it is null a click does nothing.
	/// </summary>
	public BasicDelegateV<string> ClickDelegate;

	void Awake () {
		BasicFunc.AddButtonClickEvent(gameObject.GetComponent<Button>(), 
		                      () => {
								if (ClickDelegate != null)
								{
									ClickDelegate(playerID);
								}
							}
		);
		RegisterEvent(EventSignal.RoomOwnerChanged, OnRoomOwnerChanged);
	}
	
	void Update () {
	}

	/// <summary>
	/// Tracks Hide separately from the active state, because SetInfo deactivates the object while
	/// loading yet IsShow must still report true.
	/// </summary>
	bool hide = false;
	public void Hide()
	{
		hide = true;
		gameObject.SetActive (false);
	}

	void OnRoomOwnerChanged(BaseObject obj)
	{
		// The event payload must be a SimpleObject<string> holding the new owner's ID.
		string controllerID = (obj as SimpleObject<string>).val;
		SetController (playerID == controllerID);
	}

	public bool IsShow()
	{
		return hide == false;
	}

	public string PlayerID()
	{
		return playerID;
	}

	public void SetInfo (string playerID) {
		this.playerID = playerID;
		// This local shadows the field; the field itself is updated inside SetController.
		bool isOwner = GameManagerBase.GetCurrentRoomOwnerID () == playerID;
		SetController (isOwner);

		bool vip = false;
		SetVip (vip);

		// Hidden until the lookup answers; the callback reactivates it even when the player is
		// null.
		gameObject.SetActive (false);
		PlayersCache.GetInstance ().GetPlayerInfo (playerID, delegate(PlayerInfoBase player) {
			gameObject.SetActive(true);
			if (player == null)
			{
				Debug.LogWarning ("invalid player id : [" + playerID + "]");
				return ;
			}

			// 加载头像
			string avatarIcon = JalveVia.AvatarHelper.GetAvatarHeadIcon(player);
			BasicFunc.LoadImage (imageAvatar, avatarIcon);

			// 加载玩家名字
			for (int i = 0; i < textNames.Length; ++i)
				{
					textNames[i].text = player.playerName;
				}
		});

		hide = false;
	}

	void RefreshBG()
	{
			// The high background is shown when the player is the owner, a VIP, or both.
			bool high = isOwner || isVip;
			highBG.SetActive(high);
			lowBG.SetActive(!high);
	}
	
	public void SetVip(bool val)
	{
		isVip = val;
		if (vipMark != null)
		{
			vipMark.SetActive(val);
		}

		RefreshBG();
	}

	public void SetController(bool val)
	{
		isOwner = val;
		if (conMark != null)
		{
			conMark.SetActive(val);
		}

		RefreshBG();
	}

	public void InitColorByIndex(int index)
	{
		// An empty sprite array is skipped, since % by zero would throw.
		if (nameBarColor.Length != 0)
		{
			// The index wraps around: 5 sprites and index 7 give sprite 2. Index must be
			// non-negative, because % keeps the sign.
			int idx = (index % nameBarColor.Length);
			for (int i = 0; i < nameBarColorImages.Length; ++i)
			{
				nameBarColorImages[i].sprite = nameBarColor[idx];
			}
		}
	}
}
