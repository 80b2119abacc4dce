/*
 * Leaderboard popup with total and friends tabs. Start plays a sound and requests ranks 1 to 50,
 * and each response rebuilds its list area with one RankItem per player. The friends list is
 * requested only the first time its tab is switched on, and RefreshMyRank fetches the current
 * user's own rank and high score. Requests go through ThreadHelperBase, and each handler reports a
 * failure through NotifyPanel using the response's message field and returns true.
 */
using UnityEngine;
using JalveVia;
using LitJson;
using System.Collections.Generic;
using JalveVia.Track.JCSong;
using JalveVia.Mobile;
using UnityEngine.UI;
using System.Linq;

namespace TelbeLia
{
	public class RankList : MonoBehaviour
	{
		[SerializeField] private Button m_closeBtn;

		[SerializeField] private GameObject m_rankItemPrefab;
		[SerializeField] private GameObject m_rankListArea;
		[SerializeField] private GameObject m_FriendRankListArea;

		[SerializeField] private GameObject m_hasRankArea;
		[SerializeField] private GameObject m_noRankArea;
		[SerializeField] private GameObject m_rankTextArea;
		[SerializeField] private GameObject m_friendRankTextArea;

		[SerializeField] private GameObject m_noFriendRankArea;
		[SerializeField] private GameObject m_hasFirendRankArea;

		[SerializeField] private Text m_myRank;
		[SerializeField] private Text m_myFriendRank;

		[SerializeField] private GameObject m_totalRank;
		[SerializeField] private GameObject m_friendRank;

		[SerializeField] private ToggleButton m_totalRankButton;
		[SerializeField] private ToggleButton m_friendsRankButton;

		private List<MsgTouchGetLBRankRes._PlayerData> m_totalrankInfo;
		private List<MsgTouchGetLBRankRes._PlayerData> m_FriendRankInfo;

		/// <summary>
		/// Set after the first friends request, so switching tabs again reuses the list already
		/// built.
		/// </summary>
		bool m_getFriendRank;

		void Awake()
		{
			BasicFunc.AddButtonClickEvent(m_closeBtn, ()=>{
				SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs());
				gameObject.SetActive(false);
			});

			m_totalRankButton.onSetOn += OnClickTotalRank;
			m_friendsRankButton.onSetOn += OnClickFriendsRank;
		}

		void Start()
		{
			SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopOutOs());
			RefreshTotalRank(1, 50);
		}

		/// <summary>
		/// Each toggle shows its own list and swaps which rank text area is visible.
		/// </summary>
		void OnClickTotalRank(bool isOn)
		{
			SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
			m_totalRank.SetActive(isOn);
			m_rankTextArea.SetActive(isOn);
			m_friendRankTextArea.SetActive(!isOn);
		}

		void OnClickFriendsRank(bool isOn)
		{
			SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
			m_friendRank.SetActive(isOn);
			m_rankTextArea.SetActive(!isOn);
			m_friendRankTextArea.SetActive(isOn);

			if(!m_getFriendRank)
			{
				RefreshFriendRank();
				m_getFriendRank = true;
			}
		}

		public void RefreshMyRank()
		{
			var r = MessageManager.GetInstance().Create<MsgTouchGetLBRankReq>();
			r.songID = NavigationController.GetInstance().SongID;
			r.songLevel = NavigationController.GetInstance().SongLevelID;
			r.playerIDs = new List<string>();
			r.playerIDs.Add(Singleton<UserManager>.GetInstance().GetID());
			
			Singleton<ThreadHelperBase>.GetInstance().RequestResponse(r.ToJson(), OnGetMyRank);
		}

		/// <summary>
		/// Uses only the first returned player: a positive score shows that rank, while zero or
		/// less shows the no-rank area. The score is stored as the high score in both cases.
		/// </summary>
		bool OnGetMyRank(bool success, JsonData data, JsonData send)
		{
			if(success)
			{
				var resp = MessageManager.GetInstance().Deserialize<MsgTouchGetLBRankRes>(data.ToJson());
				List<MsgTouchGetLBRankRes._PlayerData> plList = resp.players;

				// An empty player list leaves both areas and the stored high score unchanged.
				if(plList.Count > 0)
				{
					int rank = plList[0].rank;
					int score = plList[0].score;

					if(score <= 0)
					{
						m_hasRankArea.SetActive(false);
						m_noRankArea.SetActive(true);
					}else{
						m_hasRankArea.SetActive(true);
						m_noRankArea.SetActive(false);
						
						m_myRank.text = rank.ToString();
					}

					PlayingHistory.GetInstance().SetHighScore(NavigationController.GetInstance().SongID, NavigationController.GetInstance().SongLevelID, score);
		
				}
			}else{
				NotifyPanel.SendNotify(data.readAsString("message", string.Empty));
			}
			return true;
		}

		void RefreshTotalRank(int from, int to)
		{
			var r = MessageManager.GetInstance().Create<MsgTouchGetLBRangeReq>();
			r.songID = NavigationController.GetInstance().SongID;
			// The level here is derived from SongSubField, whereas the rank requests use
			// SongLevelID directly.
			r.songLevel = NavigationController.GetInstance().GetSongLevelId(NavigationController.GetInstance().SongSubField);
			r.from = from;
			r.to = to;
			
			Singleton<ThreadHelperBase>.GetInstance().RequestResponse(r.ToJson(), OnGetTotalRank);
		}

		bool OnGetTotalRank(bool success, JsonData data, JsonData send)
		{
			if(success)
			{
				var resp = MessageManager.GetInstance().Deserialize<MsgTouchGetLBRangeRes>(data.ToJson());
				m_totalrankInfo = resp.players;
				// An empty result keeps the rows already in the list.
				if(m_totalrankInfo.Count > 0)
				{
					BasicFunc.ClearChildren(m_rankListArea);
					
					for(int i = 0; i < m_totalrankInfo.Count; i++)
					{
						CreateRankListItem(m_rankListArea, m_totalrankInfo[i]);
					}
				}
			}else{
				NotifyPanel.SendNotify(data.readAsString("message", string.Empty));
			}
			return true;
		}

		void RefreshFriendRank()
		{
			var r = MessageManager.GetInstance().Create<MsgTouchGetLBRankReq>();
			r.songID = NavigationController.GetInstance().SongID;
			r.songLevel = NavigationController.GetInstance().SongLevelID;
			r.playerIDs = new List<string>();
			r.playerIDs.Add(Singleton<UserManager>.GetInstance().GetID());
			Singleton<ThreadHelperBase>.GetInstance().RequestResponse(r.ToJson(), OnGetFriendsRank);
		}

		bool OnGetFriendsRank(bool success, JsonData data, JsonData send)
		{
			if(success)
			{
				var resp = MessageManager.GetInstance().Deserialize<MsgTouchGetLBRankRes>(data.ToJson());
				m_FriendRankInfo = resp.players;
				if(m_FriendRankInfo.Count > 0)
				{	
					
					bool clearCheck = false;

					// Sorting by server rank and then renumbering only scored players compacts the
					// ranks. For example, ranks 3, 5 and 9 with scores 120, 0 and 80 become 1,
					// skipped and 2.
					m_FriendRankInfo =m_FriendRankInfo.OrderBy(info => info.rank).ToList();
					int startRank = 0;
					for(int i = 0 ; i < m_FriendRankInfo.Count; i ++)
					{
						MsgTouchGetLBRankRes._PlayerData rankInfo = m_FriendRankInfo[i];

						if(rankInfo.score <= 0)
							continue;

						rankInfo.rank = ++startRank;

						// The current user's own row also fills the friend-rank text and switches
						// to the has-rank area.
						if(rankInfo.id == Singleton<UserManager>.GetInstance().GetID())
						{
							m_noFriendRankArea.SetActive(false);
							m_hasFirendRankArea.SetActive(true);
							m_myFriendRank.text = rankInfo.rank.ToString();
						}

						// The old rows are cleared only when the first scored player is reached,
						// so a response where every score is zero or less keeps the previous list.
						if(!clearCheck)
						{
							BasicFunc.ClearChildren(m_FriendRankListArea);
							clearCheck = true;
						}
			
						CreateRankListItem(m_FriendRankListArea, rankInfo);
					}
				}
			}else{
				NotifyPanel.SendNotify(data.readAsString("message", string.Empty));
			}
			return true;
		}


		/// <summary>
		/// Builds a row hidden, with blank name and avatar, and later fills in the player's name
		/// and avatar and shows it when PlayersCache returns the info. Rows therefore stay
		/// invisible until their callback runs.
		/// </summary>
		void CreateRankListItem(GameObject parent, MsgTouchGetLBRankRes._PlayerData rankInfo)
		{
			GameObject go = GameObject.Instantiate(m_rankItemPrefab) as GameObject;
			BasicFunc.SetParent(go, parent);
			go.GetComponent<RankItem>().Init(string.Empty, rankInfo.id, string.Empty, rankInfo.rank, rankInfo.score);
			go.SetActive(false);

			Singleton<PlayersCache>.GetInstance().GetPlayerInfo(rankInfo.id, (PlayerInfoBase info)=>{
				go.GetComponent<RankItem>().Init(info.playerName, rankInfo.id,
										  info.AvatarHeadPath, rankInfo.rank, rankInfo.score);
				go.SetActive(true);
		   	});	
		}
	}
}
