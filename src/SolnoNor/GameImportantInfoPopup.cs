/*
 * Shows important game events as popups, one at a time. Event handlers build a ShowInfo, and
 * UpdateShowInfo keeps it as the pending entry only if its level is at least that of the entry
 * already waiting. The dirty flag makes Update call TryShowInfo on the next frame. TryShowInfo
 * shows the item in the container and hides it after SHOW_TIME seconds through a delay animation;
 * Hide sets dirty again so a waiting entry gets its turn. Popups are dropped while the room has no
 * more than GameRule.MAX_VISIBLE_AVATAR players.
 */
using UnityEngine;

namespace SolnoNor
{
public class GameImportantInfoPopup : MonoBehaviourExtend {
	/// <summary>
	/// Seconds each popup stays on screen.
	/// </summary>
	const float SHOW_TIME = 8;

	public class ShowInfo : DataObject
	{
		/// <summary>
		/// Priority from GetLevel; a pending entry is replaced only by one of equal or higher
		/// level.
		/// </summary>
		public int level;
		public InfoType type;
		public string playerID;
		public int star;
	}

	public enum InfoType
	{
		FIRST_PLACE = 0,
		STAR,
		PERFECT
	}

	[SerializeField] private GameObject popupContainer;
	[SerializeField] private GameObject popupPrefab;
	[SerializeField] private PlayingPage playingPage;

	ShowInfo readyShowInfo = null;
	bool dirty = false;
	bool isShowing = false;
	/// <summary>
	/// Player last announced as leader, so a leaderboard change produces a popup only when the
	/// leader changes; it is reset on game start.
	/// </summary>
	string lastFirstPlayerID = string.Empty;

	// Use this for initialization
	void Awake () {
		this.RegisterEvent(EventSignal.DanceGameStart, this.OnDanceGameStart);
		this.RegisterEvent(EventSignal.LeaderBoardChanged, this.OnLeaderBoardChanged);
		this.RegisterEvent(EventSignal.PlayerGetPerfects, OnPlayerGetPerfects);
		this.RegisterEvent(EventSignal.PlayerGetStar, OnPlayerGetStar);
		this.RegisterEvent(EventSignal.PlayerLeft, OnPlayerLeft);
	}

	// Update is called once per frame
	void Update () {
	
		if (this.dirty)
		{
			TryShowInfo();
			dirty = false;
		}
	}

	void OnDanceGameStart(BaseObject obj)
	{
		this.Init();
	}

	void Init()
	{
		this.lastFirstPlayerID = string.Empty;
	}

	/// <summary>
	/// 尝试显示,同一时间只显示一条。如果有新的信息达到显示条件，先更新要显示的信息，然后等待当前的信息
	/// 显示完成之后，检查要显示的信息，并显示
	/// </summary>
	void TryShowInfo()
	{
		if (this.isShowing)
			return;
		if (this.readyShowInfo == null)
			return;

		RoomBase room = GameManager.GetInstance().GetRoom();
		if (room == null)
		{
			Debug.LogWarning(" no room");
			return;
		}

		// With few players the pending entry is discarded rather than kept for later.
		if (room.GetPlayerCount() <= GameRule.MAX_VISIBLE_AVATAR)
		{
			readyShowInfo = null;
			return;
		}

		GameObject item = GameObject.Instantiate(this.popupPrefab);
		GameImportantInfoItem script = item.GetComponent<GameImportantInfoItem>();
		script.SetInfo(readyShowInfo);

		// A new leader popup also tells playingPage which player to show.
		if (readyShowInfo.type == InfoType.FIRST_PLACE)
		{
			playingPage.SetCurrentShowPlayer(readyShowInfo.playerID);
		}

		// The pending slot is emptied before showing, so events that arrive during display become
		// the next entry.
		readyShowInfo = null;
		Show(script);

		AnimationManager.AddAnimation<JDAnimationDelay>(this.popupContainer, SHOW_TIME, (BaseAnimation ba) => {
			Hide(script);
        });
	}

	void OnPlayerLeft(BaseObject obj)
	{
		RoomBase room = GameManager.GetInstance().GetRoom();
		if (room == null)
		{
			Debug.LogWarning(" no room");
			return;
		}

		if (room.GetPlayerCount() <= GameRule.MAX_VISIBLE_AVATAR)
		{
			Clear();
		}
	}

	void Clear()
	{
		this.readyShowInfo = null;
		AnimationManager.RemoveAllAnimations(this.popupContainer);
		BasicFunc.ClearChildren(this.popupContainer);
		// Resetting isShowing lets the next entry show once the room grows again.
		this.isShowing = false;
	}

	void Show(GameImportantInfoItem item)
	{
		BasicFunc.SetParent(item.gameObject, this.popupContainer);
		this.isShowing = true;
	}

	void Hide(GameImportantInfoItem item)
	{
		GameObject.Destroy(item.gameObject);
		this.isShowing = false;
		this.dirty = true;
	}

	////////////////////////////////////////////////
	///    Callback
	////////////////////////////////////////////////
	void OnLeaderBoardChanged(BaseObject obj)
	{
		GameManagerBase gmb = GameManagerBase.GetCurrentManager();
		if (gmb == null) return;

		GameBase gb = gmb.GetCurrentGame();
		if (gb == null) return;

		string pid = gb.GetMaxScorePlayer(1);
		// An empty ID means there is no leader yet, so nothing is announced.
		if (pid == string.Empty)
		{
			return;
		}
		if (pid == this.lastFirstPlayerID)
		{
			return;
		}
		lastFirstPlayerID = pid;

		ShowInfo info = new ShowInfo();
		info.type = InfoType.FIRST_PLACE;
		info.playerID = pid;
		UpdateShowInfo(info);
	}

	void OnPlayerGetPerfects(BaseObject obj)
	{
		string playerID = (obj as SimpleObject<string>).val;
		ShowInfo info = new ShowInfo();
		info.type = InfoType.PERFECT;
		info.playerID = playerID;
		UpdateShowInfo(info);
	}

	void OnPlayerGetStar(BaseObject obj)
	{
		int star = (obj as SimpleObject<int>).val;
		ShowInfo info = new ShowInfo();
		info.type = InfoType.STAR;
		info.star = star;
		UpdateShowInfo(info);
	}

	private void UpdateShowInfo(ShowInfo info)
	{
		info.level = GetLevel(info.type);

		// Using <= lets an equal level replace the pending entry, so of two PERFECT events the
		// newer wins, while a pending FIRST_PLACE (3) is not replaced by STAR (2).
		if (this.readyShowInfo == null || (this.readyShowInfo.level <= info.level))
		{
			this.readyShowInfo = info;
			this.dirty = true;
		}
	}

	private int GetLevel(InfoType type)
	{
		switch (type)
		{
		case InfoType.FIRST_PLACE:
			return 3;
		case InfoType.STAR:
			return 2;
		case InfoType.PERFECT:
			return 1;
		default:
			return 0;
		}
	}
}
}
