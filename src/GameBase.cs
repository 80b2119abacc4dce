/*
 * Tracks one game round: its song, state, timing, the players with their scores, and a short
 * ranked list of the top scorers. Players live in a dictionary keyed by id, and every score change
 * through AddPlayer, AddScore, SetScore or RefreshScore also reorders topPlayersRank through
 * ChangeRankInfo. After SetLeaderBoard, the score and rank queries read the supplied leaderboard
 * list instead, until RefreshScore switches back to live player scores. Final scores and rewards
 * are passed on to a GameShowResultData that callers read with GetGameResult.
 */
using System.Collections.Generic;
using System;

public class LeaderBoardPlayerInfo
{
    public string playerID;
    public int totalScore;

    public LeaderBoardPlayerInfo()
    {

    }

    public LeaderBoardPlayerInfo(string playerID, int totalScore)
    {
        this.playerID = playerID;
        this.totalScore = totalScore;
    }
}

// 主要封装游戏过程中，玩家的状态。成绩等module.
public abstract class GameBase
{
    /// <summary>
    /// Length limit of topPlayersRank; ChangeRankInfo trims any entries past this count.
    /// </summary>
    private const int TOP_COUNT = 4;

    public GameMode mode;

    /// <summary>
    /// When true, GetScore, GetMaxScore and GetMaxScorePlayer answer from leaderBoardInfo instead
    /// of the live players; SetLeaderBoard sets it and RefreshScore clears it.
    /// </summary>
    protected bool onlyHaveLeaderBoardPlayerInfo = false;

    // track the physical game duration
    public long gameDuration = 0;
    protected long gameStartTimeMs = 0;
    protected long gameStartTimeMsNoAdjust = 0;
    protected long gameCostTimeMs = 0;
    protected GameState state = GameState.READY;
    protected String songID = String.Empty;

    protected Dictionary<string, PlayerGameInfoBase> playerGameInfos =
        new Dictionary<string, PlayerGameInfoBase>();
    protected GameShowResultData gameShowResultData = new GameShowResultData();

    // 只用来计算前4名，用list是防止存在多人分数一样的情况。
    protected List<string> topPlayersRank = new List<string>();

    public long StartTimeMs { get { return gameStartTimeMs; } }
    public long StartTimeMsNoAdjust { get { return gameStartTimeMsNoAdjust; } }
    /// <summary>
    /// Before End has set state to END this logs a warning and returns 0, which looks the same as a
    /// zero-length game.
    /// </summary>
    public long CostTimeMs
    {
        get
        {
            if (state != GameState.END)
            {
                UnityEngine.Debug.LogWarning("this game havn't end");
                return 0;
            }

            return gameCostTimeMs;
        }
    }
    public GameState State { get { return state; } }
    public String SongID { get { return songID; } }
    public GameBase() { }

    public GameBase(String songID)
    {
        this.songID = songID;
        this.state = GameState.READY;
    }

    public void Start()
    {
        this.state = GameState.START;
    }

    /// <summary>
    /// Moves the start time earlier by offset and returns the new value, e.g. 10000 with offset 200
    /// gives 9800; a negative offset moves it later. gameStartTimeMsNoAdjust is left as it is.
    /// </summary>
    public long AdjustGameStartTime(long offset)
    {
        gameStartTimeMs = gameStartTimeMs - offset;
        return gameStartTimeMs;
    }

    public void End(long costTime)
    {
        state = GameState.END;
        gameCostTimeMs = costTime;
    }

    public abstract PlayerGameInfoBase GetSelf();

    // result
    public GameShowResultData GetGameResult()
    {
        return gameShowResultData;
    }

    public void AddResult(string playerID, int score)
    {
        gameShowResultData.SetPlayer(playerID, score);
    }

    public void AddRewardResult(string playerID, ItemType type,
                                    int amount, CurrencyType currencyType
                                    = CurrencyType.NULL)
    {
        gameShowResultData.AddReward(playerID, type, amount, currencyType);
    }

    /// <summary>
    /// A duplicate id only logs, and the new object still replaces the old one. The player is then
    /// ranked with the score argument 0, not its own score field, so it goes after every listed
    /// player whose stored score is 0 or more.
    /// </summary>
    public virtual void AddPlayer(
                        PlayerGameInfoBase player)
    {
        if (playerGameInfos.ContainsKey(player.id))
        {
            UnityEngine.Debug.Log("player was in this game");
        }

        playerGameInfos[player.id] = player;

        ChangeRankInfo(player.id, 0);
    }

    /// <summary>
    /// Returns the new total, or 0 with a warning for an unknown id; a negative addScore lowers the
    /// total and can move the player down the ranking.
    /// </summary>
    public int AddScore(string playerID, int addScore)
    {
        PlayerGameInfoBase player = GetPlayer(playerID);
        if (player == null)
        {
            UnityEngine.Debug.LogWarning("no player [" + playerID + "]");
            return 0;
        }

        player.score += addScore;
        ChangeRankInfo(playerID, player.score);
        return player.score;
    }

    public void SetScore(string playerID, int totalScore)
    {
        PlayerGameInfoBase player = GetPlayer(playerID);
        if (player == null)
        {
            UnityEngine.Debug.LogWarning("no player [" + playerID + "]");
            return;
        }

        player.score = totalScore;
        ChangeRankInfo(playerID, player.score);
    }

    /// <summary>
    /// Clears the ranking, then applies each listed score in list order, so players left out of the
    /// list keep their score but drop out of topPlayersRank.
    /// </summary>
    public void RefreshScore(List<SimpleObject<string, int>> scoreList)
    {
        ClearRankInfo();
        for (int i = 0; i < scoreList.Count; ++i)
        {
            string playerID = scoreList[i].val0;
            int score = scoreList[i].val1;
            SetScore(playerID, score);
            // SetScore has already re-ranked this player, and this repeats it with the same score.
            // Ids with no player are not ranked here.
            if (GetPlayer(playerID) != null)
            {
                ChangeRankInfo(playerID, score);
            }
        }
        onlyHaveLeaderBoardPlayerInfo = false;
    }

    public PlayerGameInfoBase GetPlayer(string id)
    {
        if (playerGameInfos.ContainsKey(id))
        {
            return playerGameInfos[id];
        }

        return null;
    }

    /// <summary>
    /// Returns the live dictionary rather than a copy; changes made through it skip the ranking.
    /// </summary>
    public Dictionary<string, PlayerGameInfoBase> GetPlayers()
    {
        return playerGameInfos;
    }

    /// <summary>
    /// Also takes the id out of topPlayersRank, so the ranking does not point at a player that
    /// GetPlayer can no longer find.
    /// </summary>
    public void RemovePlayer(string id)
    {
        if (!playerGameInfos.ContainsKey(id))
        {
            UnityEngine.Debug.LogWarning("Player [" + id + "] is not in this game");
            return;
        }

        playerGameInfos.Remove(id);
        RemoveRankInfo(id);
    }

    /// <summary>
    /// rank is 1-based, 1 being the top score. In leaderboard mode it indexes leaderBoardInfo in
    /// its given order, otherwise topPlayersRank, so in live mode any rank above 4 returns -1, as
    /// does any rank out of range.
    /// </summary>
    public int GetMaxScore(int rank = 1)
    {
        if (onlyHaveLeaderBoardPlayerInfo)
        {
            if (rank >= 1 && rank <= leaderBoardInfo.Count)
            {
                return leaderBoardInfo[rank - 1].totalScore;
            }

            return -1;
        }

        if (rank >= 1 && rank <= topPlayersRank.Count)
        {
            return GetPlayer(topPlayersRank[rank - 1]).score;
        }

        return -1;
    }

    /// <summary>
    /// An unknown live player makes GetPlayer return null and the score access throw; that is
    /// caught and ends with the same warning and -1 as a leaderboard miss.
    /// </summary>
    public int GetScore(string playerID)
    {
        try
        {
            if(onlyHaveLeaderBoardPlayerInfo)
            {
                for (int i = 0; i < leaderBoardInfo.Count; ++i)
                {
                    if(leaderBoardInfo[i].playerID == playerID)
                    {
                        return leaderBoardInfo[i].totalScore;
                    }
                }
            }
            else
            {
                return GetPlayer(playerID).score;
            }            
        }
        catch (NullReferenceException)
        {
        }
        UnityEngine.Debug.LogWarning("no player score info [" + playerID + "]");
        return -1;
    }

    /// <summary>
    /// Same rank rules as GetMaxScore, but returns the id, or an empty string when the rank is out
    /// of range.
    /// </summary>
    public string GetMaxScorePlayer(int rank = 1)
    {
        if (onlyHaveLeaderBoardPlayerInfo)
        {
            if (rank >= 1 && rank <= leaderBoardInfo.Count)
            {
                return leaderBoardInfo[rank - 1].playerID;
            }

            return String.Empty;
        }

        if (rank >= 1 && rank <= topPlayersRank.Count)
        {
            return GetPlayer(topPlayersRank[rank - 1]).id;
        }

        return String.Empty;
    }

    public bool IsMaxScorePlayer(string playerID)
    {
        return playerID == GetMaxScorePlayer(1);
    }

    public virtual void PlayerDanceEnd(string playerID, BaseObject info)
    {
        GameEndScoreInfo inf = info as GameEndScoreInfo;

        PlayerGameInfoBase player = GetPlayer(playerID);
        if (player == null)
        {
            UnityEngine.Debug.LogWarning("Player [" + playerID + "] is not in this game");
            return;
        }

        player.GameEnd(info);
    }

    /// <summary>
    /// Keeps topPlayersRank sorted by score, highest first, with at most TOP_COUNT ids. The player
    /// is taken out, then inserted before the first entry with a strictly lower score, so ties stay
    /// behind earlier entries. Example: [A 90, B 70] with C at 80 becomes [A, C, B]; with C at 70
    /// it is appended after B if there is room.
    /// </summary>
    protected void ChangeRankInfo(string playerID, int score)
    {
        if (topPlayersRank.Contains(playerID))
        {
            topPlayersRank.Remove(playerID);
        }

        bool inserted = false;
        for (int i = 0; i < topPlayersRank.Count; ++i)
        {
            // Other entries are compared by their stored score, while this player uses the score
            // argument.
            int oldScore = GetPlayer(topPlayersRank[i]).score;
            if (score > oldScore)
            {
                topPlayersRank.Insert(i, playerID);
                inserted = true;
                break;
            }
        }

        // A full list with no lower score leaves this player unranked.
        if (!inserted && topPlayersRank.Count < TOP_COUNT)
        {
            topPlayersRank.Add(playerID);
        }

        if (topPlayersRank.Count > TOP_COUNT)
        {
            topPlayersRank.RemoveRange(TOP_COUNT, topPlayersRank.Count - TOP_COUNT);
        }
    }

    protected void RemoveRankInfo(string playerID)
    {
        if (topPlayersRank.Contains(playerID))
        {
            topPlayersRank.Remove(playerID);
        }
    }

    protected void ClearRankInfo()
    {
        topPlayersRank.Clear();
    }

    protected List<LeaderBoardPlayerInfo> leaderBoardInfo =
        new List<LeaderBoardPlayerInfo>();
    /// <summary>
    /// Keeps the caller's list itself, not a copy, and switches the score queries over to it.
    /// </summary>
    public void SetLeaderBoard(List<LeaderBoardPlayerInfo> list)
    {
        leaderBoardInfo = list;
        onlyHaveLeaderBoardPlayerInfo = true;
    }

    /// <param name="index">[0 - leaderBoardInfo.Count - 1]</param>
    public LeaderBoardPlayerInfo GetLeaderBoard(int index)
    {
        if (index >= 0 && index < leaderBoardInfo.Count)
            return leaderBoardInfo[index];
        else
            return null;
    }

    public List<LeaderBoardPlayerInfo> GetLeaderBoard()
    {
        return leaderBoardInfo;
    }
}
