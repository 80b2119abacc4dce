/*
 * Runs the scoring for one dance session. init reads the song's move list, hands each move's
 * classifier and timing to the scoring manager, then turns sampling on. Each ForceFixedUpdate call
 * passes one accelerometer reading to the scorer. When a move gets scored, updateScore turns the
 * scorer's running total into a per-move gain and reports any skipped moves as misses. It then
 * sends the score to the server, or buffers it while a reconnect is pending, and raises
 * ScoreCalculated. DanceEnd stops sampling and fixes the final score.
 */
using AlleRio;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
internal class AlleRioManager : ComponentObject
{
	/// <summary>
	/// JSON array of moves. Each entry is read for name, time and duration, plus an optional
	/// goldMove key.
	/// </summary>
	private JsonData songMoveInfo;
	private int m_lastTotalScore;
	private bool startPlayFlag;
	private bool danceEnd;
	private int finalScore;
	private List<MoveInfo> m_notsentMoves = new List<MoveInfo>();
	private int lastMoveIndex;
	private BasicDelegateV<int> danceEndFunc;
	private DanceGameStatistic danceGameStatistic;
	/// <summary>
	/// Score taken out of moves reported as zero (all-miss mode or a pending reconnect). It is
	/// subtracted from later totals so the per-move gains stay in step.
	/// </summary>
	private int forceSkippedScore;

	public AlleRioManager()
	{
		this.danceEnd = false;
	}

	public void init(string songId, int coachNumber)
	{
		this.danceGameStatistic = new DanceGameStatistic();
		this.lastMoveIndex = 0;
		Debug.Log("Init Dance Manager!");
		GALVONEXScoringManager.GetInstance().createNewScoreWrapper();
		// On a parse failure the method returns before startPlay, so ForceFixedUpdate never
		// samples.
		if (!this.parseSongMoveInfo(songId, coachNumber))
		{
			Debug.LogError("FAILED TO LOAD MOVE INFO");
			return;
		}
		Debug.Log("Move count : " + this.songMoveInfo.Count);
		for (int i = 0; i < this.songMoveInfo.Count; i++)
		{
			string moveName = (string)this.songMoveInfo[i]["name"];
			GALVONEXScoringManager.GetInstance().loadClassifier(songId, moveName);
		}
		// This is a second pass, so the classifiers for every move are loaded before any move
		// timing is.
		for (int j = 0; j < this.songMoveInfo.Count; j++)
		{
			string moveName2 = (string)this.songMoveInfo[j]["name"];
			int start = (int)this.songMoveInfo[j]["time"];
			int duration = (int)this.songMoveInfo[j]["duration"];
			bool isLastOne = j == this.songMoveInfo.Count - 1;
			bool isGold = false;
			// Only the presence of the key matters; its value is never read.
			if (((IDictionary)this.songMoveInfo[j]).Contains("goldMove"))
			{
				isGold = true;
			}
			GALVONEXScoringManager.GetInstance().loadMove(moveName2, start, duration, isGold, isLastOne);
		}
		this.handleHotJoin();
		this.startPlay();
	}

	public void ForceFixedUpdate()
	{
		if (this.startPlayFlag)
		{
			this.updateAccData();
		}
	}

	private void updateAccData()
	{
		if (GameManager.GetInstance().IsGamePause())
		{
			return;
		}
		float x = Input.acceleration.x;
		float y = Input.acceleration.y;
		float z = Input.acceleration.z;
		// Game time comes in milliseconds, so 12500 becomes 12.5 seconds.
		float gameTime = GameManager.GetInstance().GetCurrentGameTime() / 1000f;
		bool scored = GALVONEXScoringManager.GetInstance().addAccSample(gameTime, x, y, z);
		if (scored)
		{
			this.updateScore(GALVONEXScoringManager.GetInstance().LastScore);
		}
	}

	private void updateScore(ScoreResult result)
	{
		MoveInfo moveInfo = new MoveInfo();
		// The scorer reports a running total, so the gain is the change in it. Example: a total of
		// 250, with m_lastTotalScore at 0 and forceSkippedScore at 100 from an earlier zeroed
		// move, gives 150.
		moveInfo.addScore = (int)(result.totalScore - this.m_lastTotalScore - this.forceSkippedScore);
		moveInfo.rating = (DanceRatingType)result.rating;
		this.UpdateStatistic(result);
		moveInfo.moveNumber = result.moveNum + 1;
		// moveNumber is 1-based. With lastMoveIndex 2 and moveNum 4, moves 3 and 4 go out as
		// misses. Nothing is sent when no move was skipped.
		this.SendMissMove(this.lastMoveIndex + 1, moveInfo.moveNumber - 1);
		this.lastMoveIndex = moveInfo.moveNumber;

        if (Config.Data.allIsMiss)
        {
            forceSkippedScore += moveInfo.addScore;
            moveInfo.addScore = 0;
            moveInfo.rating = DanceRatingType.MISS;
        }
        if (!GlobalBehaviour.LoginManager.isWaitingReconnect)
        {
            // Moves buffered during the reconnect are sent first, so the server gets moves in
            // order.
            if (this.m_notsentMoves.Count > 0)
            {
                string data = MessageHelper.GetInstance().createPlayerScoreObject(this.m_notsentMoves);
                ConnectionManager.GetInstance().SendMsg(data);
                this.m_notsentMoves.Clear();
            }
            string content = MessageHelper.GetInstance().createPlayerScoreObject(moveInfo);
            ConnectionManager.GetInstance().SendMsg(content);
        }
        else
        {
            this.forceSkippedScore += moveInfo.addScore;
            moveInfo.addScore = 0;
            moveInfo.rating = DanceRatingType.MISS;
            this.m_notsentMoves.Add(moveInfo);
        }
        // Zeroed moves add nothing here, so m_lastTotalScore plus forceSkippedScore keeps pace
        // with the scorer's total.
        this.m_lastTotalScore += moveInfo.addScore;
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.ScoreCalculated, new SimpleObject<DanceRatingType>(moveInfo.rating), false);
	}

	public int GetMovesCount()
	{
		return this.songMoveInfo.Count;
	}

	private void UpdateStatistic(ScoreResult result)
	{
		this.danceGameStatistic.score = (int)result.totalScore - this.forceSkippedScore;
		this.danceGameStatistic.AddRating(result.rating);
	}

	private void SendMissMove(int startNumber, int endNumber)
	{
		List<MoveInfo> list = new List<MoveInfo>();
		if (startNumber <= endNumber)
		{
			Debug.Log("send miss move : " + startNumber + " ~ " + endNumber);
		}
		for (int i = startNumber; i <= endNumber; i++)
		{
			MoveInfo moveInfo = new MoveInfo();
			moveInfo.addScore = 0;
			moveInfo.rating = DanceRatingType.MISS;
			moveInfo.moveNumber = i;
			list.Add(moveInfo);
		}
		if (list.Count > 0)
		{
			string data = MessageHelper.GetInstance().createPlayerScoreObject(list);
			ConnectionManager.GetInstance().SendMsg(data);
		}
	}

	private void handleHotJoin()
	{
	}

	public void startPlay()
	{
		this.startPlayFlag = true;
	}

	public void stopPlay()
	{
		this.startPlayFlag = false;
		GALVONEXScoringManager.GetInstance().close();
	}

	private bool parseSongMoveInfo(string songId, int coachNumber)
	{
		bool result;
		try
		{
			this.songMoveInfo = Singleton<SongData>.GetInstance().GetSongMoveJson(songId, coachNumber);
			result = true;
		}
		catch (Exception ex)
		{
			Debug.Log("parse song move info error : " + ex.ToString());
			result = false;
		}
		return result;
	}

	public DanceGameStatistic DanceEnd()
	{
		this.stopPlay();
		// The total is the sum of the reported gains, so it leaves out zeroed moves.
		int totalScore = this.m_lastTotalScore;
		if (this.danceEndFunc != null)
		{
			this.danceEndFunc(totalScore);
		}
		this.finalScore = totalScore;
		this.danceEnd = true;
		return this.danceGameStatistic;
	}

	public void SetDanceEndFunc(BasicDelegateV<int> func)
	{
		this.danceEndFunc = func;
	}

	public bool IsEnd()
	{
		return this.danceEnd;
	}

	public int GetFinalScore()
	{
		if (!this.IsEnd())
		{
			Debug.LogWarning("dance isn't over");
			// Before DanceEnd, the running total is returned instead.
			return this.m_lastTotalScore;
		}
		return this.finalScore;
	}
}
