/*
 * Shows one player's avatar slot: name, underline, owner label and avatar body. setAvatarInfo
 * fills it from a PlayerInfoBase and the current room's controller. SetEmpty clears it to a
 * placeholder with the arrow, and isEmpty reports which of the two was applied last.
 */
using JalveVia;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAvatarModel : MonoBehaviour
{
	[SerializeField]
	private GameObject avatarBody;

	[SerializeField]
	private Text avatarName;

	[SerializeField]
	private Text roomMaster;

	[SerializeField]
	private Image line;

	[SerializeField]
	private Image arrowImage;

	private PlayerInfoBase _playerInfo;

	private bool _isEmpty;

	public bool isEmpty
	{
		get
		{
			return this._isEmpty;
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
		// The owner label text is set once here; SetRoomMaster only toggles its visibility.
		this.roomMaster.text = "房主";
	}

	private void Update()
	{
	}

	public void SetEmpty()
	{
		this.avatarBody.gameObject.SetActive(false);
		this.line.gameObject.SetActive(false);
		// arrowImage is optional, so both SetEmpty and setAvatarInfo check it for null.
		if (this.arrowImage != null)
		{
			this.arrowImage.gameObject.SetActive(true);
		}
		this.avatarName.text = string.Empty;
		this.SetRoomMaster(false);
		this.avatarBody.gameObject.SetActive(false);
		this._isEmpty = true;
	}

	public void playAnimation(string subName, int priority = 2)
	{
		this.avatarBody.GetComponent<AvatarBodyPanel>().playAnimation(subName, 2);
	}

	public void setAvatarInfo(PlayerInfoBase playerInfo)
	{
		this._playerInfo = playerInfo;
		this.avatarName.text = playerInfo.playerName;
		RoomBase room = GameManagerBase.GetCurrentManager().GetRoom();
		// A current room is required here. The controller ID is compared with this player's ID to
		// decide the owner label.
		this.SetRoomMaster(room.GetControllerID() == this._playerInfo.id);
		this.line.gameObject.SetActive(true);
		// The underline width is set to the name text's preferred width, so it follows the name
		// length.
		BasicFunc.SetWidth(this.line.gameObject, (float)this.avatarName.preferredWidth);
		if (this.arrowImage != null)
		{
			this.arrowImage.gameObject.SetActive(false);
		}
		AvatarBodyPanel component = this.avatarBody.GetComponent<AvatarBodyPanel>();
		BasicFunc.SetScale(component.gameObject, 0.7f);
		// The body is shown again, then takes the avatar and skin of the playerInfo passed in.
		component.SetCurrentSkin(null);
		component.SetAnimPathForAvatarSkin(this._playerInfo.avatar, this._playerInfo.avatarSkin);
		this._isEmpty = false;
	}

	public void SetRoomMaster(bool isMaster)
	{
		this.roomMaster.gameObject.SetActive(isMaster);
		// The owner label and the avatar body are set as opposites: true shows the label and hides
		// the body.
		this.avatarBody.gameObject.SetActive(!isMaster);
	}
}
