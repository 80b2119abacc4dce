/*
 * Runs the in-game dance screen. It waits for a synchronised start time, then starts the video and
 * camera capture, and on every frame feeds the elapsed game time to the video, the avatars, the
 * beat controller, the score-jump controller and the auto-dance recorder. Handlers registered in
 * Awake react to players joining or leaving, to added scores and to leaderboard changes. They
 * switch between a few-player layout, with one bar and one avatar per player, and a many-player
 * layout, with a single leader bar and head icon, at GameRule.MAX_VISIBLE_AVATAR. Updates to the
 * leader display only set a dirty flag, and Update performs the real refresh at most once per
 * frame. Star widgets along the main bar are created lazily by slot index and animated on beats
 * and as the top score crosses star thresholds.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using JalveVia;

namespace SolnoNor { 
public class PlayingPage : MonoBehaviourPanel
{
	/// <summary>
	/// Number of star slots along the main bar; OnSongBeat and SetBarScore loop over slots 0 to 4.
	/// </summary>
	private const int STAR_COUNT = 5;
	private const float GOLDENMOVE_EFFECT_TIME = 1.0f;
	
	private const long TRANSITION_LEAVE_BEFORE_PLAYING_TIME = 0;

	/// <summary>
	/// When the leader's lead over second place is below this, the leader avatar is flagged as in
	/// danger; e.g. 950 against 880 is a gap of 70, which counts as dangerous.
	/// </summary>
	private const int DAGEROUS_SCORE_DIFF = 100;
	/// <summary>
	/// Left padding given to the avatar container's LayoutGroup when it holds exactly one avatar;
	/// any other count resets it to 0.
	/// </summary>
	private const int AVATAR_CONTAINER_LEFT_PADDING_ONE_PLAYER = -170;
	
	[SerializeField]
	private GameObject starPrefab = null;
	[SerializeField]
	private GameObject starContainer = null;
	[SerializeField]
	private GameObject barPrefab = null;
	[SerializeField]
	private GameObject barPanel = null;
	[SerializeField]
	private ProgressBar bigBar = null;
	[SerializeField]
	private GameObject avatarPrefab = null;
	[SerializeField]
	private GameObject avatarContainer = null;
	[SerializeField]
	private GameObject goldenMoveEffect = null;
	[SerializeField]
	private GameObject infoShowPanel = null;
	[SerializeField]
	private GameVideoController videoController = null;
	[SerializeField]
	private CamCapture camCapture = null;
	[SerializeField]
	private AutoDance autoDance = null;
	[SerializeField]
	private GameObject maxScoreBarPanel = null;
	[SerializeField]
	private TelsaNor.ScoreBar maxScorePlayerBar = null;
	[SerializeField]
	private Image maxScorePlayerAvatar = null;

	/// <summary>
	/// Becomes true once RefreshMaxScoreBarInfo(string) gets a non-empty ID; the leader head icon
	/// shows only when this and isManyPlayersMode are both true.
	/// </summary>
	private bool hasMaxScorePlayer = false;

	/// <summary>
	/// Indexed by star slot; entries can be null placeholders until CreateStar fills them.
	/// </summary>
	private List<ScoreBarStar> stars = new List<ScoreBarStar>();

	/// <summary>
	/// Lets Play run once; Update branches on it between waiting to start and driving playback.
	/// </summary>
	private bool gameHasBeenStarted = false;
	/// <summary>
	/// Makes sure Update stops the video and calls OnPlayFinish only once after the duration is
	/// exceeded.
	/// </summary>
	private bool gameHasBeenEnded = false;
	/// <summary>
	/// Last score passed to SetBarScore, kept as the previous value for the next call.
	/// </summary>
	private int barScore = 0;

	private bool isManyPlayersMode = false;

	private string maxScorePlayerID = string.Empty;						// 最高分玩家的ID
	private string currentShowMaxScorePlayerID = string.Empty;			// 当前逻辑显示的最高分玩家(高亮时), 系统会自动取最高分玩家ID, 除非主动设置
	private string realShowMaxScorePlayerID = string.Empty;				// 当前TIMER更新值,用来显示的玩家
	private bool maxScorePlayerInfoDirty = true;						// 改玩家是否需要更新
	private int realShowMaxScorePlayerScore = 0;						// 当前逻辑显示的最高分玩家得分

	/// <summary>
	/// Keyed by player ID and filled only in the few-player layout; the avatar dictionary below
	/// follows the same rule.
	/// </summary>
	private Dictionary<string, TelsaNor.ScoreBar> scoreBar = new Dictionary<string, TelsaNor.ScoreBar>();
	private Dictionary<string, PlayerGameAvatar> playerAvatar = new Dictionary<string, PlayerGameAvatar>();

	private ScoreJumpController scoreJumpController;
	private SongBeatController songBeatController;



	/// <summary>
	/// A negative value means no start time is known yet, and Update does nothing until Init or a
	/// time sync sets it.
	/// </summary>
	private long startPlayingTime = -1;

	private void Awake()
	{
		// Handlers are registered before Init, which builds the page for the current game and can
		// trigger the few-player rebuild.
		RegisterEvent(EventSignal.PlayerJoined, OnPlayerJoined);
		RegisterEvent(EventSignal.PlayerLeft, OnPlayerLeft);
		RegisterEvent(EventSignal.ScoreAdded, OnScoreAdded);
		RegisterEvent(EventSignal.LeaderBoardChanged, OnLeaderBoardChanged);
        RegisterEvent(EventSignal.GameStartTimeSync, OnGameStartTimeSync);
        Init();
	}

	void Start()
	{
	}

	/// <summary>
	/// Reached from Update once the game duration passes and from the video controller's finish
	/// delegate; it does nothing once the room is gone, otherwise it ends the game and moves to the
	/// result page.
	/// </summary>
	private void OnPlayFinish()
	{
        if (GameManager.GetCurrentRoom() == null)
        {
            return;
        }
        
        GameManager.GetInstance().GameEnd();
        Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.MONITOR_PLAYER_RESULT, null);
	}

	void OnEnable()  
	{  
		Singleton<MonitorSongPreviewController>.GetInstance().StopPreview();
	}  

	void OnDisable()  
	{  
	} 

    void OnGameStartTimeSync(BaseObject obj)
    {
        // The payload must be a SimpleObject<long>; with any other type the as-cast yields null
        // and reading val throws.
        long time = (obj as SimpleObject<long>).val;
        // Replacing the start time shifts the whole timeline, because every frame's progress is
        // measured from this value.
        startPlayingTime = time; 
    }




	void Update()
	{
		if (startPlayingTime < 0)
		{
			return;
		}
        // The deferred leader refresh runs here, at most once per frame and only after a start
        // time is known.
        if (this.maxScorePlayerInfoDirty)
        {
            this.RealRefreshShowMaxScorePlayerInfo();
            this.maxScorePlayerInfoDirty = false;
        }


        // Elapsed time is measured on the server clock and clamped to 0 before the start; e.g. a
        // start of 10000 and a server time of 9500 gives -500, which becomes 0 so the controllers
        // see the start of the song during the countdown.
        long gameProgressTime = Singleton<TimeManager>.GetInstance().GetServerTime() - startPlayingTime;
		
		if (gameProgressTime < 0) 
        {
            gameProgressTime = 0;
		}
		
        long currentTimestamp = Singleton<TimeManager>.GetInstance().GetCurrentTime();
        // This check uses GetCurrentTime rather than the server time used for progress, and
        // PanelIsReady is called on every frame once it is past the start.
        if (currentTimestamp > startPlayingTime)
		{
            // 游戏实际开始
            PanelIsReady();
        }

		if (!this.gameHasBeenStarted)
		{
			// The first frame that reaches the start calls Play and returns early, so the
			// controllers first get progress on the next frame.
			if (currentTimestamp >= startPlayingTime)
			{
                Debug.Log(this.startPlayingTime + " Server StartPlaying time");
                Debug.Log(Singleton<TimeManager>.GetInstance().GetServerTime() + " StartPlaying time");
                this.Play();
                return;
			}
		}
		else
		{
			// Past gameDuration the video is stopped and the result page requested once; until
			// then the video is forced to the elapsed time each frame so it follows the clock.
			if (gameProgressTime > GameManager.GetInstance().GetLatestGame().gameDuration)
			{
				if (!this.gameHasBeenEnded)
				{
					this.gameHasBeenEnded = true;
					this.videoController.Stop();
					OnPlayFinish();
				}
			}
			else
			{
				this.videoController.ForceUpdate(gameProgressTime);
			}
		
			// Avatars get the elapsed time on every frame after the start, including after the
			// game has ended.
			foreach (KeyValuePair<string, PlayerGameAvatar> pair in this.playerAvatar)
			{
				PlayerGameAvatar avatar = pair.Value;
				avatar.ForceUpdate(gameProgressTime);
			}
		}

		// These controllers stay null if the song JSON is missing or the mode is neither CASUAL
		// nor BASIC, and before the start they receive a progress of 0.
		if (this.songBeatController != null)
		{
			this.songBeatController.ForceUpdate(gameProgressTime);
		}

		if (this.scoreJumpController != null)
		{
			this.scoreJumpController.ForceUpdate(gameProgressTime);
		}
		if (autoDance != null)
		{

			float performScore = 0;
			// needRecord returns an index and a perform score for this moment, both passed
			// straight to camCapture; their meaning is defined by those two components.
			int index = autoDance.needRecord(gameProgressTime, out performScore);
			camCapture.setCapture(index, performScore);
		}
	}


	/// <summary>
	/// Starts the video, hides the pre-game info panel, marks the game as started and begins camera
	/// capture.
	/// </summary>
	private void Play()
	{
		this.videoController.Play();
		this.infoShowPanel.SetActive(false);
		this.gameHasBeenStarted = true;
		camCapture.startCapture();
	}

    override protected bool NeedReady()
    {
        return true;
    }

	/// <summary>
	/// 初始化游玩页面，包括排行榜和头像移动控制。
	/// 已包括调用方法：
	/// [InitEffect] 金吉星移动过场动画的初始化
	/// [InitAutoDance] AutoDance功能的初始化
	/// </summary>
	public void Init()
	{
		// The cast assumes the current game is a TelsaNor.Game; any other type gives null and the
		// call to GetPlayers below throws.
		TelsaNor.Game game = GameManager.GetInstance().GetCurrentGame() as TelsaNor.Game;

		// This list is handed to InitController as created here, with no IDs added to it.
		List<string> ids = new List<string>();
		Dictionary<string, PlayerGameInfoBase> players = game.GetPlayers();

		string songID = game.SongID;

		// The finish delegate is set before the video is initialised.
		videoController.onFinishDelegate = OnPlayFinish;
		videoController.Init(songID);

		gameHasBeenStarted = false;
		// Resets the timeline to the game's start time so Update waits for it again.
		startPlayingTime = game.StartTimeMs;

		InitController(songID, ids);

		infoShowPanel.SetActive(true);

		InitSongBeat(songID);
		InitAutoDance(songID);

		InitEffect();

		// More players than MAX_VISIBLE_AVATAR selects the many-player layout; otherwise the
		// switch rebuilds one bar and one avatar for every current player.
		SwitchToManyPlayerMode(players.Count > GameRule.MAX_VISIBLE_AVATAR);

		barScore = 0;
		this.bigBar.SetPercent(0, false);

		// Stars left from an earlier round are destroyed, then slot 0 is recreated as a grey star.
		for (int i = 0; i < this.stars.Count; ++i)
		{
			if (this.stars[i].gameObject != null)
			{
				UnityEngine.Object.Destroy(this.stars[i].gameObject);
			}
		}
		this.stars.Clear();
		PlayBarStarGreyAppearEffect(0);
		// Clearing the leader ID makes CheckMaxScorePlayer treat the current leader as a change
		// and refresh the display.
		this.maxScorePlayerID = string.Empty;
		this.CheckMaxScorePlayer();
	}

	private void InitController(string songID, List<string> ids)
	{
		// Any other mode leaves scoreJumpController as it was, which may be null.
		switch (GameManager.GetInstance().GetGameMode())
		{
		case GameMode.CASUAL:
		{
			CasualScoreJumpController controller = new CasualScoreJumpController();
                // CASUAL mode expects the room to be a TelsaNor.MultiModeRoom and passes its
                // forced coach value to the controller.
                int forceCoach = (GameManager.GetInstance().GetRoom() as TelsaNor.MultiModeRoom).GetForceCoach();
			controller.songJumpDelegate += this.ShowPlayerRating;
                controller.Init(songID, forceCoach, ids);
				scoreJumpController = controller;
			break;
		}
		case GameMode.BASIC:
		{
			PartyScoreJumpController controller = new PartyScoreJumpController();
			controller.songJumpDelegate += this.ShowPlayerRating;
			controller.Init(songID, ids);
			scoreJumpController = controller;
			break;
		}
		}
	}

	/// <summary>
	/// If the song has no main JSON this logs an error and leaves songBeatController unchanged, so
	/// Update skips it while it is null.
	/// </summary>
	private void InitSongBeat(string songID)
	{
		JsonData data = Singleton<SongData>.GetInstance().GetSongDataJson(songID);
		if (data == null)
		{
			Debug.LogError("song [" + songID + "] has no main json file");
			return;
		}

		this.songBeatController = new SongBeatController();
		this.songBeatController.Init(data["beats"], this.OnSongBeat);
	}

	private void OnSongBeat(int index)
	{
		// Slot mapping: beat%4 of 1, 2 or 3 plays that star, and 0 plays stars 0 and 4. Because 8
		// and 20 are multiples of 4, light reduces to index%8==1 and lightMove to index%20==1.
		// Beat 9 light-jumps star 1 and lights the others; beat 21 jumps star 1 and move-lights
		// every star.
		int barIndex = index % 4;
		bool light = index % 8 == 1 && barIndex == 1;
		bool lightMove = index % 20 == 1 && barIndex == 1;
		for (int i = 0; i < STAR_COUNT; ++i)
		{
			bool playStar = false;
			if (barIndex == i || barIndex == 0 && i == 4)
			{
				playStar = true;
			}

			if (playStar && light != false)
			{
                PlayBarStarLightJumpEffect(i);
			}
			else if (playStar)
			{
                PlayBarStarJumpEffect(i);
			}
			else if (light)
			{
                PlayBarStarLightEffect(i);
			}

            if (lightMove)
            {
                PlayBarStarMoveLightEffect(i);
            }
		}

        // The score bars move their light every 9th beat, but only when the latest game has
        // exactly one player.
        if (index % 9 == 0 && this.GetPlayerNumber() == 1)
        {
            PlayBarMoveLightEffect();
        }

		// On odd beats every avatar lights its star; on even beats they move their light only when
		// BasicFunc.Random(10) returns 0.
		if (index % 2 == 1)
		{
			foreach (KeyValuePair<string, PlayerGameAvatar> pair in this.playerAvatar)
			{
				pair.Value.StarLight();
			}
		}
		else
		{
			if (BasicFunc.Random(10) == 0)
			{
				foreach (KeyValuePair<string, PlayerGameAvatar> pair in this.playerAvatar)
				{
					pair.Value.StarMoveLight();
				}
			}
		}
	}

	
	/// <summary>
	/// Counts the players in the latest game, returning 0 when that game is not a TelsaNor.Game.
	/// </summary>
	private int GetPlayerNumber()
	{
		TelsaNor.Game model = GameManager.GetInstance().GetLatestGame() as TelsaNor.Game;
		if (model == null)
		{
			return 0;
		}

		return model.GetPlayers().Count;
	}


	/// <summary>
	/// Destroys every existing avatar and rebuilds them in the order of ids; AddPlayerAvatar skips
	/// IDs it cannot resolve.
	/// </summary>
	private void InitPlayerAvatar(List<string> ids)
	{
		foreach (KeyValuePair<string, PlayerGameAvatar> pair in this.playerAvatar)
		{
			UnityEngine.Object.Destroy(pair.Value.gameObject);
		}

		this.playerAvatar.Clear();

		for (int i = 0; i < ids.Count; ++i)
		{
			AddPlayerAvatar(ids[i]);
		}
	}

	/// <summary>
	/// Same destroy-and-rebuild pattern for the per-player score bars.
	/// </summary>
	private void InitScoreBar(List<string> ids)
	{
		foreach (KeyValuePair<string, TelsaNor.ScoreBar> pair in this.scoreBar)
		{
			UnityEngine.Object.Destroy(pair.Value.gameObject);
		}

		scoreBar.Clear();

		for (int i = 0; i < ids.Count; ++i)
		{
			AddPlayerBar(ids[i]);
		}
	}


	private PlayerGameAvatar GetAvatar(string playerID)
	{
		if(playerAvatar.ContainsKey(playerID)){
			return playerAvatar[playerID];
		}
		return null;
	}

	

	/// <summary>
	/// 在玩家头像上显示动作评价，YEAH评价时播放金吉星特效。
	/// </summary>
	/// <param name="playerID">玩家的ID</param>
	/// <param name="rating">评价的种类</param>
	/// <param name="moveNumber">动作序号</param>
    private void ShowPlayerRating(string playerID, DanceRatingType rating, int moveNumber)
	{
        PlayerGameAvatar avatar = GetAvatar(playerID);
        // A NULL rating returns before anything is shown; a YEAH plays the golden move effect only
        // for players CanShowEffect accepts.
        if (rating == DanceRatingType.NULL)
        {
            return;
        }
		if(avatar != null){
			avatar.ShowRating(rating, moveNumber);
		}

        if (CanShowEffect(playerID))
        {
            if (rating == DanceRatingType.YEAH)
            {
                PlayGoldenMoveEffect();
            }
        }
	}

	// 播发金吉星特效都只需要自己玩家触发，所以所有非自己的玩家都不会通知到。
	// 因此这里的判断代码意义只对BASIC和CASUAL两种模式有用，尤其是CASUAL模式。
	private bool CanShowEffect(string playerID)
	{
		// BASIC shows the effect for every rating event, CASUAL only for the local user's ID, and
		// any other mode never shows it.
		GameMode mode = GameManager.GetInstance().GetGameMode();
		switch (mode)
		{
		case GameMode.BASIC:
			return true;
		case GameMode.CASUAL:
			return playerID == Singleton<UserManager>.GetInstance().GetID();
		}

		return false;
	}

    public bool IsManyPlayersMode()
    {
        return this.isManyPlayersMode;
    }

    /// <summary>
    /// 在角色过多时候控制是否使用第二种（需要把人物头像放到底部）的方式来显示排行榜
    /// </summary>
    /// <param name="val">[true]代表需要切换，[false]代表按照默认方式排列玩家</param>
    /// 
    private void SwitchToManyPlayerMode(bool val)
	{
        // true hides the avatar container and the per-player bar panel and shows the leader bar;
        // false also clears any forced shown player and rebuilds bars and avatars from the game's
        // players.
        this.isManyPlayersMode = val;
        this.ShowMaxScorePlayerBar(val);
		avatarContainer.SetActive(!val);
        this.maxScorePlayerAvatar.gameObject.SetActive(this.hasMaxScorePlayer && this.isManyPlayersMode);
        if (val)
        {
            return;
        }
        this.SetCurrentShowPlayer(string.Empty);
        this.RefreshFewPlayerView();
	}

	/// <summary>
	/// 玩家加入时的方法加载，程序会按照玩家的站位加载人物头像及分数显示。
	/// </summary>
    /// <param name="info">玩家大概信息，获得ID</param>
    void OnPlayerJoined(BaseObject info)
    {
        string id = (info as SimpleObject<string>).val;
        RoomBase room = GameManager.GetInstance().GetRoom();
        if (room == null)
        {
            Debug.LogWarning("no room!");
            return;
        }

        // The room count already includes the new player. With N as MAX_VISIBLE_AVATAR, a count of
        // N+1 means this join pushed the room over N and switches layout. Counts up to N add this
        // player's avatar and bar, and larger counts change nothing on screen.
        if (room.GetPlayerCount() > (GameRule.MAX_VISIBLE_AVATAR + 1))
        {
            // 屏幕还是维持多玩家模式
        }
        else if (room.GetPlayerCount() == (GameRule.MAX_VISIBLE_AVATAR + 1))
        {
            // 从少数玩家模式切换到多玩家模式
            SwitchToManyPlayerMode(true);
        }
        else if (room.GetPlayerCount() < (GameRule.MAX_VISIBLE_AVATAR + 1))
        {
            // 屏幕还是维持少数玩家模式
            AddPlayerAvatar(id);
            AddPlayerBar(id);
        }

        CheckMaxScorePlayer();
    }

	/// <summary>
	/// 玩家退出时的方法加载，程序会按照玩家的站位及顺序移除人物头像及分数显示。
    /// </summary>
    /// <param name="info">玩家大概信息，获得ID</param>
    void OnPlayerLeft(BaseObject info)
    {
        string id = (info as SimpleObject<string>).val;
        RoomBase room = GameManager.GetInstance().GetRoom();
        if (room == null)
        {
            Debug.LogWarning("no room!");
            return;
        }

        // The count here is after the departure, so exactly N means the room just dropped back
        // from N+1 and the few-player view is rebuilt; below N only this player's avatar and bar
        // are removed.
        if (room.GetPlayerCount() > GameRule.MAX_VISIBLE_AVATAR)
        {
            // 屏幕还是维持多玩家模式
        }
        else if (room.GetPlayerCount() == GameRule.MAX_VISIBLE_AVATAR)
        {
            // 从多玩家模式切换到少数玩家模式
            SwitchToManyPlayerMode(false);
        }
        else if (room.GetPlayerCount() < GameRule.MAX_VISIBLE_AVATAR)
        {
            // 屏幕还是维持少数玩家模式
            RemovePlayerAvatar(id);
            RemovePlayerBar(id);
        }

        // The player is removed from the score-jump controller whatever the layout.
        this.scoreJumpController.RemovePlayer(id);

        // The leader is rechecked only once the game has started.
        if (!GameManager.GetInstance().IsGameStart())
        {
            return;
        }

        CheckMaxScorePlayer();
    }


    private void ShowMaxScorePlayerBar(bool showMaxScorePlayerBar)
    {
		barPanel.SetActive(!showMaxScorePlayerBar);
        maxScoreBarPanel.SetActive(showMaxScorePlayerBar);
	}

	private void AddPlayerAvatar(string id)
	{
		RoomBase room = GameManager.GetInstance().GetRoom();
		if (room == null)
		{
			Debug.LogWarning("no room!");
			return;
		}

		// A duplicate join is ignored, so each ID has at most one avatar.
		if (playerAvatar.ContainsKey(id)) 
		{
			return;
		}

		GameBase game = GameManager.GetInstance().GetCurrentGame();
		if (game == null)
		{
			Debug.LogWarning("no game!");
			return;
		}

        TelsaNor.PlayerGameInfo player = game.GetPlayer(id) as TelsaNor.PlayerGameInfo;
		if (player == null)
		{
			Debug.LogWarning("no player!");
			return;
		}

		GameObject tAvatar = UnityEngine.Object.Instantiate(avatarPrefab) as GameObject;

        this.playerAvatar[id] = tAvatar.GetComponent<PlayerGameAvatar>();
        this.playerAvatar[id].SetInfo(id);
        // Avatar colour follows the room's colour index for the ID, which the score bar also uses,
        // so both match.
        this.playerAvatar[id].InitColorByIndex(room.GetColorIndex(id));

        this.playerAvatar[id].InitSongInfo(game.SongID, player.coach);

		BasicFunc.SetParent(tAvatar, avatarContainer);

        // Runs after parenting so the padding reflects the new avatar count.
        this.OnAvatarCountInContainerChanged();
	}

    private void OnAvatarCountInContainerChanged()
    {
        LayoutGroup group = this.avatarContainer.GetComponent<LayoutGroup>();
        if (group != null)
        {
            var count = this.playerAvatar.Count;
            // e.g. 1 avatar gets a left padding of -170, and 2 or more get 0.
            group.padding.left = (count == 1) ? AVATAR_CONTAINER_LEFT_PADDING_ONE_PLAYER : 0;
        }
    }


	private void AddPlayerBar(string id)
	{
		GameBase game = GameManager.GetInstance().GetCurrentGame();
		if (game == null)
		{
			Debug.LogWarning("no game !");
			return;
		}

		RoomBase room = GameManager.GetInstance().GetRoom();
		if (room == null)
		{
			Debug.LogWarning("no room !");
			return;
		}

		if (scoreBar.ContainsKey(id))
		{
			return;
		}

		GameObject tBar = UnityEngine.Object.Instantiate(barPrefab) as GameObject;

		// Each bar is sized to the current height of the bar panel.
		float fixedHeight = barPanel.GetComponent<RectTransform>().rect.height;
        this.scoreBar[id] = tBar.GetComponent<TelsaNor.ScoreBar>();
        this.scoreBar[id].Init(room.GetColorIndex(id), fixedHeight);

		BasicFunc.SetParent(tBar, barPanel);

		// The bar is already stored and parented at this point, so a missing player leaves it in
		// place with its default fill.
		PlayerGameInfoBase player = game.GetPlayer(id);
		if (player == null)
		{
			Debug.LogWarning("no player [" + id + "]");
			return;
		}

		// Initial fill is score over maximum; e.g. 250 out of a maximum of 1000 gives 0.25.
		tBar.GetComponentInChildren<ProgressBar>().SetPercent((float)player.score / GameRule.GetMaxScore(), false);
	}

	private void RemovePlayerAvatar(string id)
	{
		RoomBase room = GameManager.GetInstance().GetRoom();
		if (room == null)
		{
			Debug.LogWarning("no room!");
			return;
		}

		if (!playerAvatar.ContainsKey(id)) 
		{
			return;
		}

        UnityEngine.Object.Destroy(this.playerAvatar[id].gameObject);

		playerAvatar.Remove(id);

        OnAvatarCountInContainerChanged();
	}

	private void RemovePlayerBar(string id)
	{
		RoomBase room = GameManager.GetInstance().GetRoom();
		if (room == null)
		{
			Debug.LogWarning("no room!");
			return;
		}

		// Uses the same post-departure thresholds as OnPlayerLeft: above N nothing changes, at N
		// only the panels swap, and below N this player's bar is destroyed.
		if (room.GetPlayerCount() > GameRule.MAX_VISIBLE_AVATAR)
		{
			// 维持多玩家模式
			return;
		}
		else if (room.GetPlayerCount() == GameRule.MAX_VISIBLE_AVATAR)
		{
            this.ShowMaxScorePlayerBar(false);
			return;
		}
		else if (room.GetPlayerCount() < GameRule.MAX_VISIBLE_AVATAR)
		{
			// 屏幕还是维持少数玩家模式
			if (!scoreBar.ContainsKey(id))
			{
				return;
			}

			UnityEngine.Object.Destroy(this.scoreBar[id].gameObject);
			scoreBar.Remove(id);
			return;
		}
	}
    

    private void RefreshFewPlayerView()
    {
        TelsaNor.Game game = GameManager.GetInstance().GetCurrentGame() as TelsaNor.Game;
        if (game == null)
        {
            return;
        }

        List<string> ids = new List<string>();
        Dictionary<string, PlayerGameInfoBase> players = game.GetPlayers();

        KeyValuePair<string, PlayerGameInfoBase> pair;
        // Gathers IDs in the dictionary's enumeration order, casting each entry to
        // TelsaNor.PlayerGameInfo, then rebuilds bars and then avatars in that order.
        using (Dictionary<string, PlayerGameInfoBase>.Enumerator enumerator = players.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                pair = enumerator.Current;
                TelsaNor.PlayerGameInfo player = pair.Value as TelsaNor.PlayerGameInfo;
                ids.Add(player.id);
            }
        }

        this.InitScoreBar(ids);
        this.InitPlayerAvatar(ids);
    }

    public void OnScoreAdded(BaseObject arg)
    {
        // In the many-player layout score events are ignored here, and OnLeaderBoardChanged drives
        // the display instead.
        if (this.IsManyPlayersMode())
        {
            return;
        }

        if (GameManager.GetInstance().GetCurrentGame() == null)
        {
            return;
        }

        ScoreAddedData data = arg as ScoreAddedData;
        int oldMaxScore = data.totalScore - data.addScore;
        int newMaxScore = data.totalScore;
        if (scoreBar.ContainsKey(data.playerID))
        {
            TelsaNor.ScoreBar tBar = scoreBar[data.playerID];
            // The player's bar shows the total score, not the increment.
            tBar.SetPercent((float)newMaxScore / GameRule.GetMaxScore());
        }

        CheckMaxScorePlayer();
        CheckMainBarScore();
        CheckAvatarScore(data.playerID, newMaxScore);
        scoreJumpController.AddScore(data.playerID, data);
    }

    void OnLeaderBoardChanged(BaseObject arg)
    {
        // Leaderboard changes matter only in the many-player layout, where they recheck the leader
        // and mark the display dirty.
        if (!this.IsManyPlayersMode())
        {
            return;
        }
        CheckMaxScorePlayer();
        this.RefreshShowMaxScorePlayerInfo();
    }

    private void CheckAvatarScore(string playerID, int score)
    {
        if (this.playerAvatar.ContainsKey(playerID))
        {
            this.playerAvatar[playerID].SetScore(score);
        }
    }



    private void CheckMainBarScore()
    {
        int playerBarScore = 0;
        TelsaNor.Game game = GameManager.GetInstance().GetCurrentGame() as TelsaNor.Game;
        if (game != null)
        {
            // The main bar follows the top-ranked score, or 0 when the current game is not a
            // TelsaNor.Game.
            playerBarScore = game.GetMaxScore(1);
        }

        this.SetBarScore(playerBarScore);
    }

    private void SetBarScore(int score)
    {
        int oldStar = GameRule.GetStarByScore(this.barScore);
        int newStar = GameRule.GetStarByScore(score);
        this.barScore = score;

        // Slots below the new star count appear, the next slot shows grey, and the rest are
        // hidden; e.g. 2 stars shows slots 0 and 1, greys slot 2 and hides 3 and 4, while 5 stars
        // shows all five with no grey slot.
        for (int i = 0; i < newStar; ++i)
        {
            PlayBarStarAppearEffect(i);
        }

        for (int i = newStar; i < (newStar + 1) && i < STAR_COUNT; ++i)
        {
            PlayBarStarGreyAppearEffect(i);
        }

        for (int i = newStar + 1; i < STAR_COUNT; ++i)
        {
            HideBarStar(i);
        }

        this.bigBar.SetPercent((float)score / GameRule.GetMaxScore(), false);
    }

    private void SetMaxScorePlayer(string playerID)
    {
        this.maxScorePlayerID = playerID;
        RefreshShowMaxScorePlayerInfo();
    }

    /// <summary>
    /// Forces which player the leader display shows; an empty ID goes back to the automatic top
    /// scorer.
    /// </summary>
    public void SetCurrentShowPlayer( string playerID  )
    {
        this.currentShowMaxScorePlayerID = playerID;
        this.RefreshShowMaxScorePlayerInfo();
    }

    private string GetCurrentShowPlayerID()
    {
        if ( this.currentShowMaxScorePlayerID == string.Empty )
        {
            return this.maxScorePlayerID;
        }
        return this.currentShowMaxScorePlayerID;
    }

    private void RefreshShowMaxScorePlayerInfo()
    {
        this.maxScorePlayerInfoDirty = true;
    }

    /// <summary> 
    /// 真实刷新的方法,在每帧内只被调用了一次 
    /// 其他方法调用此方法需要将maxScorePlayerInfoDirty设置为true才会被真实调用 
    /// </summary> 
    private void RealRefreshShowMaxScorePlayerInfo()
    {
        var oldPlayerID = realShowMaxScorePlayerID;
        var playerID = GetCurrentShowPlayerID();
        realShowMaxScorePlayerID = playerID;

        var oldScore = realShowMaxScorePlayerScore;
        var score = 0;
        try
        {
            // A score of -1 keeps the last shown score, and an empty ID shows 0.
            score = ( playerID != String.Empty ) ? GameManager.GetInstance().GetCurrentGame().GetScore(playerID) : 0;
            if ( score == -1 )
            {
                score = oldScore;
            }
        }
        catch ( NullReferenceException ex )
        {
            Debug.LogException(ex);
            return;
        }

        realShowMaxScorePlayerScore = score;

        // A new ID redraws both the head icon and the bar; the same ID redraws only when its score
        // changed.
        if ( oldPlayerID != playerID )
        {
            this.RefreshMaxScoreBarInfo(playerID);
            this.RefreshMaxScoreBarInfo(score);
        }
        else if ( score != oldScore )
        {
            this.RefreshMaxScoreBarInfo(score);
        }
    }


    private void CheckMaxScorePlayer()
    {
        GameBase game = GameManager.GetInstance().GetCurrentGame();
        if (game == null)
        {
            return;
        }

        // Rank 1 is the top scorer, and a change of ID updates maxScorePlayerID and marks the
        // display dirty.
        string playerID = game.GetMaxScorePlayer(1);
        int maxScore = game.GetMaxScore(1);

        if (playerID != this.maxScorePlayerID)
        {
            SetMaxScorePlayer(playerID);
        }

        if (!this.IsManyPlayersMode())
        {
            foreach (KeyValuePair<string, PlayerGameAvatar> pair in this.playerAvatar)
            {
                PlayerGameAvatar avatar = pair.Value;
                var pID = pair.Key;
                // Each avatar is told whether it is the leader, along with the top score.
                avatar.SetMaxScorePlayer(pID == playerID, maxScore);
            }

            int secondMaxScore = game.GetMaxScore(2);
            // A second-place score of -1 means there is no rival, so the leader is never flagged.
            var bDangerous = secondMaxScore != -1 && FirstPlayerIsDangerous(maxScore, secondMaxScore);
            PlayerGameAvatar maxAvatar = GetPlayerGameAvatar(playerID);
            if (maxAvatar != null)
            {
                maxAvatar.InDangerous(bDangerous);
            }
        }

        RefreshShowMaxScorePlayerInfo();
    }

    private PlayerGameAvatar GetPlayerGameAvatar(string playerID)
    {
        if (playerAvatar.ContainsKey(playerID))
        {
            return playerAvatar[playerID];
        }
        return null;
    }

	private bool FirstPlayerIsDangerous(int maxScore, int secondMaxScore)
	{
		return maxScore - secondMaxScore < DAGEROUS_SCORE_DIFF;
	}
    
    private void RefreshMaxScoreBarInfo(string playerID)
    {
		// Also overwrites maxScorePlayerID with the shown ID, which can be a forced one, so the
		// next CheckMaxScorePlayer compares the ranking leader against it.
		this.maxScorePlayerID = playerID;

		if (this.maxScorePlayerID == string.Empty)
		{
            this.maxScorePlayerAvatar.gameObject.SetActive(false);
			return;
		}

        // 显示最高分人物的头像
        Singleton<PlayersCache>.GetInstance().GetPlayerInfo(playerID, 
                                                delegate(PlayerInfoBase info) {
                                                    BasicFunc.LoadImage(this.maxScorePlayerAvatar, AvatarHelper.GetAvatarHeadIcon(info), false);
                                                }
                                                );
        this.hasMaxScorePlayer = true;
        this.maxScorePlayerAvatar.gameObject.SetActive(this.hasMaxScorePlayer && this.isManyPlayersMode);
	}

    private void RefreshMaxScoreBarInfo(int score)
    {
        // Also brings the main bar and its stars up to date before setting the leader bar's fill.
        this.CheckMainBarScore();
        this.maxScorePlayerBar.SetPercent((float)score / GameRule.GetMaxScore());
    }

	private void InitAutoDance(string songID)
	{
		JsonData data = Singleton<SongData>.GetInstance().GetSongDataJson(songID);
		if (data == null)
		{
			Debug.LogError("song [" + songID + "] has no main json file");
			return;
		}


		autoDance.ClearList();
		int number = 0;

		// Debug mode adds 4 records every 16000 starting at 4000 (4000, 20000, 36000, 52000), each
		// lasting 16000.
		if (JDCDebug.IsEasyAutodanceDebug())
		{
			long GAP = 16000;	// 用于调试完整autodance跳舞功能, 因为一个extream片长6000+, 所以需要很长时间才能录制齐7张照片
			number = 4;
			for (int j = 0, n=number; j < n; ++j)
			{
				long cameraTime = GAP*j + 4000;
				autoDance.AddRecord(cameraTime, GAP);
			}
		}
		else if (data.Keys.Contains("autodances"))
		{
			JsonData list = data["autodances"];
			number = list.Count;
			for (int j = 0, n=list.Count; j < n; ++j)
			{
				// Each autodances entry needs numeric time and duration fields; long.Parse throws
				// on anything else.
				long cameraTime = long.Parse(list[j]["time"].ToString());
				long duration = long.Parse(list[j]["duration"].ToString());
				autoDance.AddRecord(cameraTime, duration);
			}
		}

		// The capture is sized to the number of records, or 0 when there is neither debug mode nor
		// an autodances list.
		camCapture.InitCapture(number);
	}

	private void InitEffect()
	{
		this.goldenMoveEffect.SetActive(false);
	}

	private void PlayGoldenMoveEffect()
	{
		SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetGoldMoveAudio());
		this.goldenMoveEffect.SetActive(true);

		// Removing earlier animations restarts the hide timer when another YEAH arrives during the
		// effect.
		AnimationManager.RemoveAllAnimations(this.goldenMoveEffect);
        AnimationManager.AddAnimation<JDAnimationDelay>(this.goldenMoveEffect, GOLDENMOVE_EFFECT_TIME, 
			delegate(BaseAnimation ba)
			{
				this.goldenMoveEffect.SetActive(false);
			});
	}

    /// <summary>
    /// Plays the bar move light effect.
    /// 控制左方玩家竖排分数条的白光光带左右循环移动
    /// </summary>
    private void PlayBarMoveLightEffect()
    {
        foreach (KeyValuePair<string, TelsaNor.ScoreBar> pair in this.scoreBar)
        {
            string id = pair.Key;
            this.scoreBar[id].MoveLight();
        }
    }

    /// <summary>
    /// Plays the bar star move light effect.
    /// 控制当前跳舞段落(每2拍)站位奖牌的左右光感弹起运动
    /// </summary>
    /// <param name="index">Index.</param>
    private void PlayBarStarMoveLightEffect(int index)
    {
		this.CreateStar(index);
		this.stars[index].GetComponent<ScoreBarStar>().MoveLight();
	}




	private void HideBarStar(int index)
	{
		this.CreateStar(index);
        this.stars[index].GetComponent<ScoreBarStar>().Hide();
    }

    /// <summary>
    /// Plays the bar star appear effect.
    /// 当玩家获得站位时，奖牌出现且播放金色背景光荧光动效
    /// </summary>
    /// <param name="index">Index.</param>
    private void PlayBarStarAppearEffect(int index)
    {
		this.CreateStar(index);
		bool play = this.stars[index].GetComponent<ScoreBarStar>().Appear();
		// Sound plays only when Appear reports that it ran and the page is in the many-player
		// layout, using the audio for star number index+1.
		if (!play) 
		{
			return;
		}

		if (this.IsManyPlayersMode()) 
		{
			SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetStarAudio(index+1));
		}
	}

	private void CreateStar(int index)
    {
        // Pads the list with nulls so any index can be stored, and creates a star only once per
        // slot.
        while (this.stars.Count <= index)
        {
            this.stars.Add(null);
        }
        if (this.stars[index] != null)
        {
            return;
        }

        float fixedHeight = BasicFunc.GetHeight(barPanel);

        GameObject tStar = UnityEngine.Object.Instantiate(starPrefab) as GameObject;
        BasicFunc.SetParent(tStar, starContainer);
        // Height is proportional to the star's score threshold; e.g. a 600-high panel with a
        // threshold of 200 out of 1000 gives 120.
        BasicFunc.SetY(tStar, fixedHeight * GameRule.GetScoreByStar(index + 1) / GameRule.GetMaxScore());

        ScoreBarStar script = tStar.GetComponent<ScoreBarStar>();
        script.Init();
        this.stars[index] = script;
    }
	
    /// <summary>
    /// Plays the bar star grey appear effect.
    /// 显示暗灰色的星星，当玩家已经达到当前星星值的占位点击，或下一星星达到（1个暗灰色星星值）时
    /// </summary>
    /// <param name="index">Index.</param>
    private void PlayBarStarGreyAppearEffect(int index)
    {
		this.CreateStar(index);
        this.stars[index].GetComponent<ScoreBarStar>().GreyAppear();
    }

    /// <summary>
    /// Plays the bar star jump effect.
    /// 播放4拍点赞特效，显示明亮色的星星
    /// </summary>
    /// <param name="index">Index.</param>
    private void PlayBarStarJumpEffect(int index)
    {
        this.CreateStar(index);
        this.stars[index].GetComponent<ScoreBarStar>().Jump();
    }

    /// <summary>
    /// Plays the bar star light effect.
    /// 播放星星(明亮色)的光效
    /// </summary>
    /// <param name="index">Index.</param>
    private void PlayBarStarLightEffect(int index)
    {
        this.CreateStar(index);
        this.stars[index].GetComponent<ScoreBarStar>().Light();
    }

    /// <summary>
    /// Plays the bar star light jump effect.
    /// 播放星星的光感弹起特效(明亮色)
    /// </summary>
    /// <param name="index">Index.</param>
    private void PlayBarStarLightJumpEffect(int index)
    {
        this.CreateStar(index);
        this.stars[index].GetComponent<ScoreBarStar>().LightJump();
    }

    private void OnApplicationPause(bool val)
    {
        // Only a pause (val true) on an iPad-type device cancels the game; resuming does nothing.
        if ( val && Singleton<DeviceManager>.GetInstance().GetDeviceSimpleType() == DeviceManager.DeviceSimpleType.IPad )
        {
            this.CancelGame();
        }
    }

    private void CancelGame()
    {
        //  向手机发送取消游戏的消息
        var strMsg = MessageHelper.GetInstance().createCancelDanceObject();
        ConnectionManager.GetInstance().SendMsg( strMsg );
    }
}
}
