/*
 * Holds the current user's best ratings and scores per song and difficulty level. GetInstance
 * returns the logged-in player's history, or a shared fallback object when no player is set.
 * Rating data arrives either from a server push through OnNotifyTouchRating or from
 * RequestLatestRatingInfo, and both replace a song's whole level map. High scores are kept only
 * locally through SetHighScore, and lookups return null, false or 0 when nothing is stored.
 */
namespace TelbeLia
{
    using JalveVia;
    using JalveVia.Mobile;
    using LitJson;
    using System.Collections.Generic;

    public class PlayingHistory
    {
        /// <summary>
        /// The outer key is the song ID and the inner key is the level ID written as a decimal
        /// string, e.g. level 2 is stored under "2".
        /// </summary>
        private Dictionary<string, Dictionary<string, MsgTouchGetRatingRes._RatingData>> m_ratingInfos = new Dictionary<string, Dictionary<string, MsgTouchGetRatingRes._RatingData>>();
        /// <summary>
        /// Keyed by song ID and level joined with an underscore, e.g. song "s1" at level 2 gives
        /// "s1_2".
        /// </summary>
        private Dictionary<string, int> m_scoreInfos = new Dictionary<string, int>();
        private static PlayingHistory m_dummy;

        public bool GetAllCombo(string songID, int songLevelID)
        {
            MsgTouchGetRatingRes._RatingData ratingData = this.GetRatingData(songID, songLevelID);
            return ((ratingData != null) && ratingData.allCombo);
        }

        public bool GetAllPerfect(string songID, int songLevelID)
        {
            MsgTouchGetRatingRes._RatingData ratingData = this.GetRatingData(songID, songLevelID);
            return ((ratingData != null) && ratingData.allPerfect);
        }

        public static PlayingHistory GetInstance()
        {
            // The fallback is created on first need and reused, so anything stored while no player
            // is set stays in it and is not seen through a player's history.
            UserPlayer currentUserPlayer = Singleton<UserManager>.GetInstance().CurrentUserPlayer;
            if (currentUserPlayer != null)
            {
                return currentUserPlayer.PlayingHsitory;
            }
            if (m_dummy == null)
            {
                m_dummy = new PlayingHistory();
            }
            return m_dummy;
        }

        public string GetHighRating(string songID, int songLevelID)
        {
            MsgTouchGetRatingRes._RatingData ratingData = this.GetRatingData(songID, songLevelID);
            return ((ratingData != null) ? ratingData.rating : null);
        }

        public int GetHighScore(string songID, int songLevelID)
        {
            string highScoreKey = this.GetHighScoreKey(songID, songLevelID);
            return (!this.m_scoreInfos.ContainsKey(highScoreKey) ? 0 : this.m_scoreInfos[highScoreKey]);
        }

        private string GetHighScoreKey(string songID, int songLevelID)
        {
            return (songID + "_" + songLevelID);
        }

        /// <summary>
        /// Both levels of the nested map are checked, so a missing song or a missing level gives
        /// null rather than an exception.
        /// </summary>
        private MsgTouchGetRatingRes._RatingData GetRatingData(string songID, int songLevelID)
        {
            if (!this.m_ratingInfos.ContainsKey(songID))
            {
                return null;
            }
            if (!this.m_ratingInfos[songID].ContainsKey(songLevelID.ToString()))
            {
                return null;
            }
            return this.m_ratingInfos[songID][songLevelID.ToString()];
        }

        public void OnNotifyTouchRating(JsonData data)
        {
            MsgNotifyTouchRating rating = MessageManager.GetInstance().Deserialize<MsgNotifyTouchRating>(data.ToJson());
            this.m_ratingInfos[rating.songID] = rating.songLevels;
        }

        /// <summary>
        /// Any cached entry for the song counts as current, so the callback runs at once without a
        /// request. Otherwise the callback runs after the response whether or not it succeeded, and
        /// only a success stores data, under the song ID the response names.
        /// </summary>
        public void RequestLatestRatingInfo(string songID, BasicDelegateV callBack)
        {
            if (this.m_ratingInfos.ContainsKey(songID))
            {
                if (callBack != null)
                {
                    callBack();
                }
            }
            else
            {
                MsgTouchGetRatingReq req = MessageManager.GetInstance().Create<MsgTouchGetRatingReq>();
                req.songID = songID;
                ThreadHelperBase.ResponseRequestFunc func = (success, data, send) => {
                    if (success)
                    {
                        MsgTouchGetRatingRes res = MessageManager.GetInstance().Deserialize<MsgTouchGetRatingRes>(data.ToJson());
                        this.m_ratingInfos[res.songID] = res.songLevels;
                    }
                    if (callBack != null)
                    {
                        callBack();
                    }
                    return true;
                };
                Singleton<ThreadHelperBase>.GetInstance().RequestResponse(req.ToJson(), func, null);
            }
        }

        public void Reset()
        {
            this.m_ratingInfos.Clear();
            this.m_scoreInfos.Clear();
        }

        /// <summary>
        /// Only a strictly higher score is kept; a missing entry reads as 0, so a score of 0 or
        /// less is never stored.
        /// </summary>
        public void SetHighScore(string songID, int songLevelID, int newScore)
        {
            string highScoreKey = this.GetHighScoreKey(songID, songLevelID);
            if (newScore > this.GetHighScore(songID, songLevelID))
            {
                this.m_scoreInfos[highScoreKey] = newScore;
            }
        }
    }
}
