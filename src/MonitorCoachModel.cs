/*
 * Displays one coach choice: its image, a beat reaction picked from the coach's parity, and which
 * players have picked it. SetCoachImage stores the song and coach index that UpdateCoachCount
 * later uses to ask the party room for that coach's players. When the whole room is over the
 * visible-avatar limit only a number is shown; otherwise avatar objects are kept in step with the
 * player list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

	public class MonitorCoachModel : MonoBehaviour
	{
		[SerializeField]
		Image coachImage;
		[SerializeField]
		GameObject selectListContainer;
		[SerializeField]
		GameObject selectTipsPrefab;
		[SerializeField]
		GameObject playerCountPanel;
		[SerializeField]
		Text txtCount;
		[SerializeField]
		GameObject light;
		[SerializeField]
		ui_BeatReceiver beatReceiver;

		[HideInInspector]
		public int coachIndex;
		[HideInInspector]
		public string songID;

		List<PlayerRoomAvatar> selectCoachList = new List<PlayerRoomAvatar>();

		// Use this for initialization
		void Awake()
		{
		}

		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
		}

		void ClearList()
		{
			for (int i = 0; i < selectCoachList.Count; ++i)
			{
				Destroy(selectCoachList[i].gameObject);
			}
			selectCoachList.Clear();
		}

		public void SetCoachImage(string songID, int coachIndex)
		{
			this.songID = songID;
			this.coachIndex = coachIndex;
			string str = Singleton<SongData>.GetInstance().getSongCoachImage(songID, coachIndex);         
			BasicFunc.LoadImage(coachImage, str);

			// Even indices react to kicks and odd ones to snares, so coaches 1, 2 and 3 get snare,
			// kick and snare.
			if(coachIndex % 2 == 0)
			{
				beatReceiver.ChangeState(BGMBeatManager.beatType.kick);
			}
			else
			{
				beatReceiver.ChangeState(BGMBeatManager.beatType.snare);
			}
		}

		public void UpdateCoachCount()
		{
			TelsaNor.PartyModeRoom md = GameManagerBase.GetCurrentManager().GetRoom() as TelsaNor.PartyModeRoom;

			if (md == null)
				return;
			
			List<TelsaNor.PartyModePlayerRoomInfo> list = md.GetPlayerListByCoach(coachIndex);
			int fullCount = md.GetPlayerCount();
			bool useSimpleList = fullCount > GameRule.MAX_VISIBLE_AVATAR;

			if(useSimpleList)
			{
				selectListContainer.SetActive(false);
			}
			else
			{
				selectListContainer.SetActive(true);
			
				HashSet<string> playerSet = new HashSet<string>();
				for (int i = 0; i < list.Count; ++i)
				{
					playerSet.Add(list[i].id);
				}

				// Walks backwards so RemoveAt does not shift entries not yet visited. IDs still
				// present are struck from playerSet, leaving only the players that need a new
				// avatar.
				for (int i = selectCoachList.Count - 1; i >= 0; --i)
				{
					string id = selectCoachList[i].PlayerID();
	
					if (playerSet.Contains(id))
					{
						playerSet.Remove(id);
					}
					else
					{
						Destroy(selectCoachList[i].gameObject);
						selectCoachList.RemoveAt(i);
					}
				}

				foreach (string s in playerSet)
				{
					GameObject newObj = GameObject.Instantiate(selectTipsPrefab);
					PlayerRoomAvatar avtarObj = newObj.GetComponent<PlayerRoomAvatar>();
					avtarObj.SetInfo(s);
					avtarObj.InitColorByIndex(md.GetColorIndex(s));
					BasicFunc.SetParent(newObj, selectListContainer);
					selectCoachList.Add(avtarObj);
				}
			}
			
			txtCount.text = list.Count.ToString ();

			playerCountPanel.SetActive(useSimpleList);
			selectListContainer.SetActive(!useSimpleList);

			// The light marks a coach that at least one player has chosen.
			light.SetActive(list.Count > 0);
		}
	}
