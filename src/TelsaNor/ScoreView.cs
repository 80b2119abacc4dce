/*
 * One row of a results list. Init shows waiting placeholders for the name and avatar and requests
 * the player's info, which fills them when it arrives. Meanwhile it sets the score text: the
 * number, or, when data.unknown is set, a status word taken from the player's state in the current
 * room.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaNor{
	public class ScoreView : MonoBehaviour {
		public Image avatar;
		public Text playerName;
		public Text score;
		public GameObject selfMark;

		public void Init(PlayerGameResultData data)
		{
			BasicFunc.PlayerNameWait (playerName);
			BasicFunc.PlayerAvatarWait (avatar);
			PlayersCache.GetInstance ().GetPlayerInfo (data.playerID, delegate(PlayerInfoBase player) {
				
				string avatarIcon = JalveVia.AvatarHelper.GetAvatarHeadIcon(player);
				
				BasicFunc.PlayerAvatarWaitOver (avatar);
				BasicFunc.LoadImage (avatar, avatarIcon);
				
				playerName.text = player.playerName;
				
			});
			
			// Cleared on every Init; SetSelfMark turns it on afterwards.
			selfMark.SetActive (false);

			if (data.unknown)
			{
				RoomBase room = GameManagerBase.GetCurrentManager().GetRoom();
				// Defaults to NOT_IN_ROOM, so a missing room or player shows "Leave".
				PlayerRoomState state = PlayerRoomState.NOT_IN_ROOM;
				if (room != null)
				{
					PlayerRoomInfoBase player = room.GetPlayer (data.playerID);
					if (player != null)
					{
						state = player.state;
					}
				}
				
				string scoreTxt = string.Empty;
				switch(state)
				{
				case PlayerRoomState.IN_ROOM:
				case PlayerRoomState.IN_BUT_AFK:
					// An AFK player still in the room counts the same as one present.
					scoreTxt = "Dancing";
					break;
				case PlayerRoomState.NOT_IN_ROOM:
					scoreTxt = "Leave";
					break;
				case PlayerRoomState.OFFLINE:
					scoreTxt = "Offline";
					break;
				default:
					// Any other state shows "Unknown".
					scoreTxt = "Unknown";
					break;
				}
				
				score.text = scoreTxt;
			}
			else{
				score.text = data.score.ToString();
			}
		}

		public void SetSelfMark(bool val)
		{
			selfMark.SetActive (val);
		}

	}

}
