/*
 * Adds player avatars to the monitor top bar while the room holds no more than
 * GameRule.MAX_VISIBLE_AVATAR players. Avatar objects are pooled in avatarObjects: hidden ones are
 * reused before new ones are instantiated, and shown ones are kept at the front in display order.
 * Joins and leaves first let the base class update the count and the few-or-many state. They then
 * add or remove one avatar, or rebuild them all when a leave brings the room back down to the
 * limit.
 */
using System.Collections.Generic;
using UnityEngine;


namespace SolnoNor
{
	public class MonitorModeTopBar : MonitorModeTopBarPlayingPage
	{

		[SerializeField]
		GameObject avatarPrefab;
		[SerializeField]
		GameObject avatarContainer;

		[SerializeField]
		GameObject avatarCountContainer;

        [SerializeField]
        bool showAvatar = true;

        List<PlayerRoomAvatar> avatarObjects = new List<PlayerRoomAvatar>();

		protected override void Awake()
		{
            base.Awake();
		}
    

		protected override void SetPlayersInfo()
		{
			base.SetPlayersInfo();

			RoomBase room = GameManager.GetInstance().GetRoom();

			if (room == null)
				return;

			Dictionary<string, PlayerRoomInfoBase> playerList = room.GetPlayers();

			int pNum = playerList.Count;

			// Above the limit the avatars are left as they are. The base call has already hidden
			// their container through the overridden SetFewPeopleState.
			if (pNum <= GameRule.MAX_VISIBLE_AVATAR)
			{
				ClearAvatar();
				int i = 0;
				foreach (var pinfo in playerList)
				{
					CreateAvatar(pinfo.Key);
					i++;
				}
			}
		}

		private void ClearAvatar()
		{
            for (int i = 0; i < avatarObjects.Count; ++i)
            {
                avatarObjects[i].Hide();
            }
		}

		protected override void SetFewPeopleState(bool val)
		{
			base.SetFewPeopleState(val);
			avatarContainer.SetActive(val);
		}

        private void CreateAvatar(string id)
        {
            if (!showAvatar)
                return;

            // Takes the first slot that is hidden or already shows this ID. A repeated ID found
            // before any hidden slot reuses its own slot with a warning instead of adding a second
            // avatar.
            int index = -1;
            // search space
            for(int i = 0; i < avatarObjects.Count; ++i)
            {
                if (avatarObjects[i].IsShow())
                {
                    PlayerRoomAvatar av = avatarObjects[i];

                    if(av.PlayerID() == id)
                    {
                        Debug.LogWarning("player id [" + id + "]'s avatar is already shown");
                        index = i;
                        break;
                    }

                }
                else
                {
                    index = i;
                    break;
                }
            }

            // no space
            if(index == -1)
            {
                index = avatarObjects.Count;
                GameObject go = (GameObject)Instantiate(avatarPrefab);
                PlayerRoomAvatar avatar = go.GetComponent<PlayerRoomAvatar>();
                avatarObjects.Add(avatar);
                BasicFunc.SetParent(go, avatarContainer);
            }


            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
                return;

            PlayerRoomAvatar av2 = avatarObjects[index];
            av2.SetInfo(id);
            av2.InitColorByIndex(room.GetColorIndex(id));

            // Moving the object to its list position keeps the on-screen order the same as
            // avatarObjects.
            avatarObjects[index].gameObject.transform.SetSiblingIndex(index);
        }

        private void RemoveAvatar(string id)
        {
            if (!showAvatar)
                return;

            bool lastIsShown = false;
            // Hides the matching avatar, then swaps each later shown avatar one place back, so the
            // shown avatars stay together at the front. With A, B and C shown and A removed, the
            // list becomes B, C, A, and B and C get sibling indices 0 and 1.
            for (int i = 0; i < avatarObjects.Count; ++i)
            {
                GameObject go = avatarObjects[i].gameObject;
                if (go.activeSelf)
                {
                    PlayerRoomAvatar av = go.GetComponent<PlayerRoomAvatar>();
                    if (av.PlayerID() == id)
                    {
                        avatarObjects[i].Hide();
                        lastIsShown = true;
                    }
                    else if (lastIsShown)
                    {
                        PlayerRoomAvatar t = avatarObjects[i];
                        avatarObjects[i] = avatarObjects[i - 1];
                        avatarObjects[i - 1] = t;
                        avatarObjects[i - 1].transform.SetSiblingIndex(i - 1);
                    }
                }
            }
        }

		private void AddPlayer(string id)
		{
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
                return;

            int playerNum = room.GetPlayerCount();
            if(playerNum <= GameRule.MAX_VISIBLE_AVATAR)
            {
                CreateAvatar(id);
            }
		}

		private void RemovePlayer(string id)
		{
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
                return;

            int playerNum = room.GetPlayerCount();

            // At exactly the limit the room has just dropped from above it, when no avatars were
            // kept, so all of them are rebuilt. Below the limit only the leaver's avatar goes, and
            // above it nothing changes.
            if(playerNum == GameRule.MAX_VISIBLE_AVATAR)
            {
                SetPlayersInfo();
            }
            else if(playerNum < GameRule.MAX_VISIBLE_AVATAR)
            {
                RemoveAvatar(id);
            }
		}

		protected override void OnPlayerJoined(BaseObject obj)
		{
			base.OnPlayerJoined(obj);

			string id = (obj as SimpleObject<string>).val;

			AddPlayer(id);
		}


		protected override void OnPlayerLeft(BaseObject obj)
		{
			base.OnPlayerLeft(obj);
			string id = (obj as SimpleObject<string>).val;

			RemovePlayer(id);
		}
	}
}
