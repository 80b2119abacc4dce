/*
 * Keeps the monitor top bar's room ID and player count current, switching the many-players
 * elements on when the count passes GameRule.MAX_VISIBLE_AVATAR. Enabling the object fills in the
 * room ID and calls the virtual SetPlayersInfo, while joins and leaves only recount. Subclasses
 * extend SetPlayersInfo, SetFewPeopleState and the join and leave handlers.
 */
using UnityEngine;

namespace SolnoNor
{
	public class MonitorModeTopBarPlayingPage : MonoBehaviourExtend
	{
		[SerializeField]
		UnityEngine.UI.Text linkID;
		[SerializeField]
		UnityEngine.UI.Text playerCountText;
		[SerializeField]
		GameObject playerCountInfo;
		[SerializeField]
		GameObject[] displayInPlayerManyMode;


		protected virtual void Awake()
		{
			RegisterEvent(EventSignal.PlayerJoined, OnPlayerJoined);
			RegisterEvent(EventSignal.PlayerLeft, OnPlayerLeft);
		}

		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
		}

		private void OnEnable()
		{
			Init();
		}

		private void Init()
		{
			RoomBase msi = GameManager.GetInstance().GetRoom();

			if (msi != null)
			{
				setMonitorInfo(msi.GetRoomID());
			}
			
			SetPlayersInfo();
		}

		private void OnPlayerCountChanged()
		{
			RoomBase room = GameManager.GetInstance().GetRoom();

            if (room == null)
                return;

            int playerNum = room.GetPlayerCount();
			setPlayerCount(playerNum);

			// A count equal to the limit still counts as few players.
			SetFewPeopleState(playerNum <= GameRule.MAX_VISIBLE_AVATAR);
		}

		protected virtual void SetFewPeopleState(bool val)
		{
			// val is true for few players, so these objects show only when there are many.
			// Unassigned entries are skipped.
			if(playerCountInfo != null)
				playerCountInfo.SetActive(!val);

			for(int i = 0; i < displayInPlayerManyMode.Length; ++i)
			{
				if(displayInPlayerManyMode[i] != null)
					displayInPlayerManyMode[i].SetActive(!val);
			}

		}

		protected virtual void SetPlayersInfo()
		{
			OnPlayerCountChanged();
		}

		public void setMonitorInfo(int roomID)
		{
			linkID.text = roomID.ToString();
		}

		public void setPlayerCount(int count)
		{
			if (playerCountText != null)
			{
				playerCountText.text = count.ToString();
			}
		}

		protected virtual void OnPlayerJoined(BaseObject obj)
		{
			OnPlayerCountChanged();
		}

		protected virtual void OnPlayerLeft(BaseObject obj)
		{
			OnPlayerCountChanged();
		}
	}
}
