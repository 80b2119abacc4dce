/*
 * Emits per-player rating events ("jumps") on a timeline of beat times in game milliseconds.
 * ForceUpdate advances at most one beat per call once the game time reaches that beat. Each beat
 * then calls Jump, which subclasses override to pick the ratings passed to songJumpDelegate.
 * Scores arrive through AddScore and wait in per-player queues until a beat consumes them. The
 * casual variant builds beats from the song's move ends plus a display latency. It also jumps
 * early once every tracked player has scored the current move. The party variant uses the song's
 * raw beat list and shows only each player's newest queued score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolnoNor
{
    public abstract class ScoreJumpController : ComponentObject
    {
        public delegate void SongJumpDelegate(string playerID, DanceRatingType rating, int moveNumber);
        public SongJumpDelegate songJumpDelegate = null;

        /// <summary>
        /// Index of the next beat to fire. Move numbers elsewhere are 1-based, so the move for beat
        /// n is n + 1.
        /// </summary>
        private int currentBeat = 0;
        public int CurrentBeat
        { get { return currentBeat; } }

        /// <summary>
        /// Beat times in game milliseconds, in the order they fire.
        /// </summary>
        protected List<long> beats = new List<long>();
        protected Dictionary<string, PlayerScoreJumpInfo> players = new Dictionary<string, PlayerScoreJumpInfo>();
        /// <summary>
        /// IDs of the players expected to score. Subclass Init assigns the caller's list itself,
        /// not a copy, so later changes on either side are seen by both.
        /// </summary>
        protected List<string> ids = new List<string>();

        protected class PlayerScoreJumpInfo
        {
            public Queue<ScoreAddedData> scores = new Queue<ScoreAddedData>();
        }
        
        protected void Init()
        {
            currentBeat = 0;
        }

        /// <summary>
        /// Fires only one beat per call, so a large time jump takes several calls to catch up.
        /// </summary>
        public void ForceUpdate(long gameTimeMs)
        {
            if (currentBeat < beats.Count)
            {
                if (gameTimeMs >= beats[currentBeat])
                {
                    Jump(currentBeat);
                }
            }
        }

        protected virtual void Jump(int curBeat)
        {
            currentBeat++;
        }

        protected void PlayerJump(string playerID, DanceRatingType rating, int moveNumber)
        {
            Debug.Log(playerID + " " + rating);
            if (songJumpDelegate != null)
            {
                songJumpDelegate(playerID, rating, moveNumber);
            }
        }
        
        /// <summary>
        /// Creates the entry on first use, so AddScore works for players that were never
        /// registered.
        /// </summary>
        protected PlayerScoreJumpInfo GetPlayer(string playerID)
        {
            if (!players.ContainsKey(playerID))
            {
                players[playerID] = new PlayerScoreJumpInfo();
            }
            return players[playerID];
        }

        public virtual void AddScore(string playerID, ScoreAddedData data)
        {
            PlayerScoreJumpInfo info = GetPlayer(playerID);
            info.scores.Enqueue(data);
        }

        public virtual void RemovePlayer(string playerID)
        {
            // Removes only the first matching ID, then stops.
            for(int i = 0; i < ids.Count; i++)
            {
                if (ids[i] == playerID)
                {
                    ids.Remove(ids[i]);
                    break;
                }
            }
        }
    }

    public class CasualScoreJumpController : ScoreJumpController
    {
        public CasualScoreJumpController() { }

        public override void RemovePlayer(string playerID)
        {
            base.RemovePlayer(playerID);

            // Removing a player lowers ids.Count, so the current move may now have every score it
            // needs and can jump early.
            CheckIfGetAllScore();
        }

        // those move which hasn't get score because of latency, needn't wait.
        protected Dictionary<int, int> scoreCount = new Dictionary<int, int>();

        public void Init(string songID, int coachID, List<string> playerIDs)
        {
            Init();

            Singleton<ScoreLatencyRecord>.GetInstance().Init();

            ids = playerIDs;
            scoreCount.Clear();
            players.Clear();

            beats.Clear();
            LitJson.JsonData jsonData = Singleton<SongData>.GetInstance().GetSongMoveJson(songID, coachID);
            if(jsonData == null)
            {
                Debug.LogError("No move file of song [" + songID + "] coach number = " + coachID);
                return;
            }

            long latency = Config.Data.DanceModeScoreShowLatencyMs;
            int count = jsonData.Count;
            for (int i = 0; i < count; i++)
            {
                long time = long.Parse(jsonData[i]["time"].ToString());
                long duration = long.Parse(jsonData[i]["duration"].ToString());
                // Each beat is the move's end time plus the display latency. For example, time
                // 1000, duration 500 and latency 200 give a beat at 1700.
                beats.Add(time + duration + latency);
            }
        }

        protected override void Jump(int curBeat)
        {
            // The base call raises currentBeat first; curBeat keeps the index of the beat being
            // processed.
            base.Jump(curBeat);

            TelsaNor.Game game = GameManager.GetInstance().GetCurrentGame() as TelsaNor.Game;
            if(game == null)
            {
                return;
            }

            RoomBase room = GameManager.GetInstance().GetRoom();
            if(room == null)
            {
                return;
            }

            int thisMoveNumber = curBeat + 1;

            for (int i = 0; i < ids.Count; i++)
            {
                //get all player score
                string playerID = ids[i];
                TelsaNor.PlayerGameInfo pInfo = null;
                pInfo = game.GetPlayer(playerID) as TelsaNor.PlayerGameInfo;
                if(pInfo == null)
                {
                    Debug.Log("player [" + playerID + "] is not in game");
                    continue;	
                }
                DanceRatingType rating = DanceRatingType.NULL;
                // Players whose game has ended are skipped, as are those not found in the game.
                if (pInfo.gameEnd)
                {
                    continue;
                }

                // A player in the room is rated from their queued scores, and an AFK player gets
                // MISS. Any other state leaves the rating as NULL, so no jump is emitted.
                switch (room.GetPlayerState(playerID))
                {
                    case PlayerRoomState.IN_ROOM:
                        //get by score data.
                        rating = GetRating(playerID, thisMoveNumber);
                        break;
                    case PlayerRoomState.IN_BUT_AFK:
                        rating = DanceRatingType.MISS;
                        break;
                    default:
                        break;
                }
                
                if (rating != DanceRatingType.NULL)
                {
                    PlayerJump(pInfo.id, rating, thisMoveNumber);
                }
            }
        }

        public override void AddScore(string playerID, ScoreAddedData data)
        {
            base.AddScore(playerID, data);

            long latency = Config.Data.DanceModeScoreShowLatencyMs;
            // Measures how late the score came relative to the move's end, without the display
            // latency. With the beat at 1700 and latency 200, a score at game time 1600 gives 1600
            // - 1500 = 100. data.moveNumber must lie between 1 and beats.Count, or the index
            // throws.
            long latencyMs = GameManager.GetInstance().GetCurrentGameTime() - (beats[data.moveNumber - 1] - latency);
            Singleton<ScoreLatencyRecord>.GetInstance().Add(playerID, latencyMs);

            Debug.Log("move " + data.moveNumber + " latency " + latencyMs);

            int num = data.moveNumber;
            if (!scoreCount.ContainsKey(num))
            {
                scoreCount[num] = 0;
            }
            scoreCount[num]++;

            CheckIfGetAllScore();
        }

        private void CheckIfGetAllScore()
        {
            int curMoveNum = CurrentBeat + 1;
            // For example, with 3 tracked players and current move 4, the third score for move 4
            // fires the beat before its scheduled time.
            if (scoreCount.ContainsKey(curMoveNum) && scoreCount[curMoveNum] == ids.Count)
            {
                Jump(CurrentBeat);
            }
        }
        
        /// <summary>
        /// Discards scores for moves earlier than curMoveNumber and returns the rating for exactly
        /// that move. It returns NULL when that score has not arrived, leaving scores for later
        /// moves queued.
        /// </summary>
        private DanceRatingType GetRating(string playerID, int curMoveNumber)
        {
            PlayerScoreJumpInfo info = (players.ContainsKey(playerID) ? players[playerID] : null);
            Queue<ScoreAddedData> playerScore = (info != null ? info.scores : null);
            DanceRatingType resultRating = DanceRatingType.NULL;
            DanceRatingType beforeRating = DanceRatingType.NULL;
            if (playerScore != null)
            {
                while (playerScore.Count > 0)
                {
                    int moveNum = playerScore.Peek().moveNumber;

                    if (moveNum < curMoveNumber)
                    {
                        beforeRating = playerScore.Dequeue().rating;
                        continue;
                    }
                    else if (moveNum == curMoveNumber)
                    {
                        resultRating = playerScore.Dequeue().rating;
                        break;
                    }
                    else if (moveNum > curMoveNumber)
                    {
                        break;
                    }
                }
            }

            return resultRating;
        }
    }

    public class PartyScoreJumpController : ScoreJumpController
    {
        
        public PartyScoreJumpController() { }

        public void Init(string songID, List<string> playerIDs)
        {
            Init();

            ids = playerIDs;
            players.Clear();

            beats.Clear();
            LitJson.JsonData jsonData = Singleton<SongData>.GetInstance().GetSongDataJson(songID);
            if (jsonData == null)
            {
                Debug.LogError("song [" + songID + "] has no main json file");
                return;
            }
            // Beats come from the song's "beats" array, with no latency added.
            LitJson.JsonData beatJsonData = jsonData["beats"];
            int count = beatJsonData.Count;
            for (int i = 0; i < count; i++)
            {
                beats.Add(long.Parse(beatJsonData[i].ToString()));
            }
        }

        protected override void Jump(int curBeat)
        {
            base.Jump(curBeat);

            foreach (KeyValuePair<string, PlayerScoreJumpInfo> kvp in players)
            {
                string playerID = kvp.Key;
                PlayerScoreJumpInfo playerScore = kvp.Value;
                if (playerScore != null)
                {
                    Queue<ScoreAddedData> playerScoreQueue = playerScore.scores;
                    if (playerScoreQueue != null)
                    {
                        if (playerScoreQueue.Count > 0)
                        {
                            // do not show queue more than one
                            while (playerScoreQueue.Count > 1)
                            {
                                playerScoreQueue.Dequeue();
                            }

                            PlayerJump(playerID, playerScoreQueue.Peek().rating, playerScoreQueue.Peek().moveNumber);
                            playerScoreQueue.Dequeue();
                        }
                    }
                }
            }
        }
    }
}
