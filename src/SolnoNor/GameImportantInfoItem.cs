/*
 * Fills one popup entry from a ShowInfo. It enables only the object group that matches the info
 * type and sets the message text. For per-player types it shows the avatar and name, which are
 * fetched asynchronously from the players cache.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolnoNor
{
public class GameImportantInfoItem : MonoBehaviourExtend {

	[SerializeField] private GameObject[] perfectObjs;
	[SerializeField] private GameObject[] starObjs;
	[SerializeField] private GameObject[] firstPlaceObjs;
	[SerializeField] private Image avatar;
	[SerializeField] private Text msgText;
	[SerializeField] private Text nameText;

	// Use this for initialization
	void Start () {
	}

	public void SetInfo(GameImportantInfoPopup.ShowInfo info)
	{
		// set type
		for (int i = 0; i < this.perfectObjs.Length; i++)
		{
			this.perfectObjs[i].SetActive(info.type == GameImportantInfoPopup.InfoType.PERFECT);
		}

		for (int i = 0; i < this.starObjs.Length; i++)
		{
			this.starObjs[i].SetActive(info.type == GameImportantInfoPopup.InfoType.STAR);
		}

		for (int i = 0; i < this.firstPlaceObjs.Length; i++)
		{
			this.firstPlaceObjs[i].SetActive(info.type == GameImportantInfoPopup.InfoType.FIRST_PLACE);
		}

		this.msgText.text = GetText(info);

		// set name and avatar
		bool isSingle = IsSinglePlayerInfo(info.type);
		this.avatar.gameObject.SetActive(isSingle);
		this.nameText.gameObject.SetActive(isSingle);

		if (isSingle)
		{
			// The callback may run later, so name and avatar fill in after the rest of the item is
			// shown.
			Singleton<PlayersCache>.GetInstance().GetPlayerInfo(info.playerID, (PlayerInfoBase playerInfo) => {
				BasicFunc.LoadImage(this.avatar, JalveVia.AvatarHelper.GetAvatarHeadIcon(playerInfo), false);
				this.nameText.text = playerInfo.playerName;
			});
		}
	}

	bool IsSinglePlayerInfo(GameImportantInfoPopup.InfoType type)
	{
		return !(type == GameImportantInfoPopup.InfoType.STAR);
	}

	string GetText(GameImportantInfoPopup.ShowInfo info)
	{
		GameImportantInfoPopup.InfoType type = info.type;
		string str = string.Empty;
		switch (type)
		{
		case GameImportantInfoPopup.InfoType.FIRST_PLACE:
			str = "当前获得第1名！"; break;
		case GameImportantInfoPopup.InfoType.PERFECT:
			str = "连续获得10个PERFECT！"; break;
		case GameImportantInfoPopup.InfoType.STAR:
			// The star count from the info is inserted into the message.
			str = "所有人获得了第" + info.star + "颗星！"; break;
		}
		return str;
	}
}
}
