/*
 * Base class for game managers that tie a room and one game's lifecycle to GlobalBehaviour updates
 * and the event bus. The constructor registers for scene-change and mode-confirm signals, and each
 * of these calls the subclass's CheckCurrentManager. GameReady stores a game as current.
 * FixedUpdate starts it once the time manager's clock reaches its start time and accumulates local
 * game time while it is started. GameEnd or CancelGame then moves it to latestGame. Room and score
 * changes are announced as queued EventManager signals.
 */
using UnityEngine;

public abstract class GameManagerBase : ComponentObject
{
    /// <summary>
    /// Static and shared by all subclasses. Nothing in this class assigns it, so GetCurrentManager
    /// returns whatever a subclass's CheckCurrentManager stores here.
    /// </summary>
    protected static GameManagerBase currentManager;
    protected abstract void CheckCurrentManager();
    /// <summary>
    /// CASUAL plays in a multi room, BASIC (and a room with no mode) in a party room.
    /// </summary>
    protected RoomBase CreateRoom()
    {
        switch (currentMode)
        {
            case GameMode.CASUAL:
                return new TelsaNor.MultiModeRoom();
            case GameMode.BASIC:
                return new TelsaNor.PartyModeRoom();
            default:
                Debug.LogWarning("no game mode for the room, party room is used");
                return new TelsaNor.PartyModeRoom();
        }
    }
    protected RoomBase room;
    protected RoomBase latestRoom;

    protected GameBase currentGame;
    protected GameBase latestGame;
    protected bool gamePause;

    /// <summary>
    /// Elapsed game time in milliseconds, kept as a float so small frame steps add up; GameTimeMs
    /// truncates it.
    /// </summary>
    protected float gameTimeFMs;
    protected long totalGameTimeMs;
    protected long GameTimeMs { get { return (long)gameTimeFMs; } }
    protected GameMode currentMode;

    public GameManagerBase()
    {
        EventManager.RegisterEvent(this, EventSignal.SceneChanged, OnSceneChanged);
        EventManager.RegisterEvent(this, EventSignal.AppModeConfirm, OnAppModeConfirm);
        GlobalBehaviour.RegisterUpdateFunc(this, Update);
        GlobalBehaviour.RegisterFixedUpdateFunc(this, FixedUpdate);
        // This virtual call runs the subclass override before the subclass constructor body has
        // executed.
        CheckCurrentManager();
    }
    public GameMode GetGameMode()
    {
        return currentMode;
    }

    public virtual void SetGameMode(GameMode mode)
    {
        currentMode = mode;
    }
    void OnAppModeConfirm(BaseObject obj)
    {
        CheckCurrentManager();
    }

    void OnSceneChanged(BaseObject obj)
    {
        CheckCurrentManager();
    }

    public static GameManagerBase GetCurrentManager()
    {
        return currentManager;
    }

    protected virtual void FixedUpdate()
    {
        if (GetCurrentGame() == null)
        {
            return;
        }
        switch (currentGame.State)
        {
            case GameState.READY:
                // A READY game starts on the first update where the time manager's current time
                // has reached its StartTimeMs.
                if (Singleton<TimeManager>.GetInstance().GetCurrentTime() >= currentGame.StartTimeMs)
                {
                    GameStart();
                }
                break;
            case GameState.START:
                // Seconds are converted to milliseconds, so a deltaTime of 0.02 adds 20.
                gameTimeFMs += UnityEngine.Time.deltaTime * 1000;
                break;
        }
    }

    protected virtual void Update(float deltaTime)
    {

    }

    void GameStart()
    {
        // Local game time is reset before the game starts, and the total duration is taken from
        // the game afterwards.
        gameTimeFMs = 0;
        Debug.Log("Game start time : " + Singleton<TimeManager>.GetInstance().GetCurrentTime());
        currentGame.Start();

        this.totalGameTimeMs = currentGame.gameDuration;
    }

    public bool IsGamePause()
    {
        // Any state other than started counts as paused.
        if (!IsGameStart())
            return true;

        return gamePause;
    }
    void RemovePlayer(string id)
    {
        if (room != null)
            room.RemovePlayer(id);
        var game = GetLatestGame();
        if (game != null)
            game.RemovePlayer(id);
    }
    public void SelectSong(string songID)
    {
        if (IsGameStart())
        {
            // Only a warning; the song is still set and the event still sent.
            Debug.LogWarning("can't select song after game start");
        }
        if (room != null)
        {
            room.SetSongID(songID);
        }
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.SongSelected, new SimpleObject<string>(songID), false);
    }

    public void PlayerAfk(string playerID, bool val)
    {
        if (room != null)
        {
            room.PlayerAfk(playerID, val);
        }
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.SomeOneAfk, new SimpleObject<string, bool>(playerID, val), false);
    }

    /// <summary>
    /// A kick is handled like leaving: the player is removed and PlayerLeft is sent.
    /// </summary>
    public void PlayerKicked(LitJson.JsonData data)
    {
        var playerID = data["playerID"].ToString();
        var reason = data["reason"].ToString();
        this.RemovePlayer(playerID);
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerLeft, new SimpleObject<string>(playerID), false);
    }

    public void PlayerLeft(string playerID)
    {
        this.RemovePlayer(playerID);
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerLeft, new SimpleObject<string>(playerID), false);
    }

    public virtual RoomBase OpenRoom(int roomID)
    {

        if (room != null)
        {
            Debug.LogWarning("room already open");
            // The old room is dropped without CloseRoom, so it does not become latestRoom and no
            // RoomClosed signal is sent.
            room = null;
        }

        // A room uses a keep-alive interval of 180, while CloseRoom sets 900.
        ConnectionManager.GetInstance().SetKeepAliveInterval(180);
        room = CreateRoom();
        room.Init(roomID);

        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.EnterRoom);
        return room;
    }
    public virtual void CloseRoom()
    {
        if (GetCurrentGame() != null)
        {
            // A running game is ended before the room is released.
            GameEnd();
        }
        ConnectionManager.GetInstance().SetKeepAliveInterval(900);
        latestRoom = room;
        room = null;
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.RoomClosed);
    }

    public virtual void GameReady(GameBase gameBase)
    {
        Debug.Log("Game Ready!");
        if (currentGame != null)
        {
            // A replaced game is not ended and does not become latestGame.
            currentGame = null;
        }
        currentGame = gameBase;
        gamePause = false;
    }

    /// <summary>
    /// Player game end, if all players ended, then game end
    /// </summary>
    public void PlayerGameEnd(string id, BaseObject info)
    {
        // GetLatestGame is used, so end reports still reach a game that GameOver has already moved
        // to latestGame.
        var game = GetLatestGame();
        game.PlayerDanceEnd(id, info);
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerGameEnd, game.GetPlayer(id));
    }

    public virtual bool GameEnd()
    {
        // Returns false when there is no current game.
        if (!GameOver())
        {
            return false;
        }
        Debug.Log("Game End!");
        return true;
    }
    public virtual void CancelGame()
    {
        Debug.Log("Game Cancel!");
        GameOver();
    }

    protected virtual bool GameOver()
    {
        if (GetCurrentGame() == null)
        {
            return false;
        }

        // The end time is read while currentGame is still set; once it is cleared,
        // GetCurrentGameTime would return -1.
        currentGame.End(GetCurrentGameTime());

        latestGame = currentGame;
        currentGame = null;
        return true;
    }

    public RoomBase GetRoom()
    {
        return room;
    }
    public RoomBase GetLatestRoom()
    {
        return room ?? latestRoom;
    }
    public void GamePause()
    {
        if (gamePause)
        {
            return;
        }
        gamePause = true;
    }

    public void GameResume()
    {
        if (!gamePause)
        {
            return;
        }

        gamePause = false;
    }

    public bool IsGameStart()
    {
        return currentGame != null && currentGame.State == GameState.START;
    }

    public GameBase GetCurrentGame()
    {
        return currentGame;
    }

    public GameBase GetLatestGame()
    {
        return currentGame ?? latestGame;
    }

    /// <summary>
    /// 返回当前游戏时间，如果游还没开始，返回-1.
    /// </summary>
    /// <returns></returns>
    public long GetCurrentGameTime()
    {
        if (currentGame == null)
        {
            return -1; //没有game，刚刚进入房间
        }
        var ret = -1L;
        switch (currentGame.State)
        {
            case GameState.READY:
                ret = -1; //等待开始
                break;
            case GameState.START:
                SyncGameTime();
                ret = GameTimeMs;
                break;
            case GameState.END:
                // For an ended game, the time is the CostTimeMs recorded on it.
                ret = GetLatestGame().CostTimeMs;
                break;
        }
        return ret;
    }

    void SyncGameTime()
    { //同步游戏时间和服务器的时间
        if (currentGame == null)
        {
            return;
        }
        var serverGameTime = Singleton<TimeManager>.GetInstance().GetCurrentTime() - currentGame.StartTimeMs;
        // Local time is snapped to the server-derived time only when they differ by more than 500
        // ms. For example, a server value of 10700 against a local 10100 differs by 600 and
        // replaces it; a difference of 300 is kept.
        if (Mathf.Abs(serverGameTime - GameTimeMs) > 500)
        {
            gameTimeFMs = serverGameTime;
        }
    }

    public void AdjustGameStartTime(long offset)
    {
        if (currentGame == null)
            return;

        var result = currentGame.AdjustGameStartTime(offset);
        // The signal carries the value returned by the game's adjustment.
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.GameStartTimeSync, new SimpleObject<long>(result));
    }

    public static RoomBase GetCurrentRoom()
    {
        var manager = GetCurrentManager();
        if (manager == null)
        {
            return null;
        }
        return manager.GetRoom();
    }
    public static string GetCurrentRoomOwnerID()
    {
        var ownerId = string.Empty;
        var room = GetCurrentRoom();
        if (room == null)
        {
            // With no current manager or no room, the result is an empty string.
            return ownerId;
        }
        return room.GetControllerID();
    }

    /// <summary>
    /// The server's running total is taken when it sends one; otherwise the move's score is
    /// added to the player's score.
    /// </summary>
    public void AddScore(string playerID, MoveInfo moveInfo)
    {
        GameBase game = GetLatestGame();
        if (game == null)
        {
            Debug.LogWarning("score of [" + playerID + "] without a game");
            return;
        }
        int totalScore = moveInfo.totalScore;
        // A total of 0 or less falls back to adding. For example, with totalScore 0 and addScore
        // 50, the game adds 50 and the returned new total goes into the event.
        if (totalScore > 0)
        {
            game.SetScore(playerID, totalScore);
        }
        else
        {
            totalScore = game.AddScore(playerID, moveInfo.addScore);
        }
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.ScoreAdded,
            new ScoreAddedData(playerID, moveInfo.addScore, totalScore, moveInfo.rating, moveInfo.moveNumber));
    }
}
