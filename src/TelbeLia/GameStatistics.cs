/*
 * Holds the record of one touch game run. Each scored move becomes a TouchMoveInfo in moves, and
 * its score gain is taken as the difference from the previous running total. Counts per rating,
 * the move count and the best combo are updated at the same time. Result fields such as hp,
 * finalScore and finalRating are plain public fields that other code fills in. ScoreInfo is a
 * small holder that pairs a rating with a score and a multiplier.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelbeLia
{
    /// <summary>
    /// 指の移動の結果
    /// </summary>
    public class TouchGameStatistic : DataObject
    {
        public int totalMoveCount = 0;
        public bool isTutorial = false;
        public int hp = 0;
        public int totalScore = 0;
        public int finalScore = 0;
        public int maxCombo = 0;
        public int moveCount = 0;
        public bool isDead = false;
        public int rewardCoin = 0;
        public int rewardDiamond = 0;
        public int fever = 0;

        // 評価のカウント
        private Dictionary<Scores.ScoreResult, int> ratingCount = new Dictionary<Scores.ScoreResult, int>();
        /// <summary>
        /// A rating that was never recorded reads as 0 instead of throwing.
        /// </summary>
        public int GetRatingCount(Scores.ScoreResult type)
        {
            if (ratingCount.ContainsKey(type))
                return ratingCount[type];
            return 0;
        }
        private void AddRating(Scores.ScoreResult rating)
        {
            if (!ratingCount.ContainsKey(rating))
                ratingCount.Add(rating, 0);
            ratingCount[rating]++;
        }
        // リザルト評価
        public string finalRating = "";

        // 動きのリスト
        public List<TouchMoveInfo> moves = new List<TouchMoveInfo>();

        /// <summary>
        /// Expects the new running total, not the gain. With a stored total of 700 and a call
        /// passing 1050, the move records addScore 350. moveNumber is the list count plus one, so
        /// numbering starts at 1.
        /// </summary>
        public void UpdateScore(Scores.ScoreResult rating, int totalScore, int combo, float multiply)
        {
            TouchMoveInfo move = new TouchMoveInfo();
            move.moveNumber = moves.Count + 1;
            move.rating = rating;
            move.addScore = totalScore - this.totalScore;
            move.multiply = multiply;
            moves.Add(move);
            this.totalScore = totalScore;
            AddRating(rating);
            ++moveCount;
            maxCombo = Mathf.Max(combo, maxCombo);
        }
        public void SetDead(bool val)
        {
            isDead = val;
        }

        public void OnFever()
        {
            fever++;
        }

        public void Init(int totalMoveCount)
        {
            this.totalMoveCount = totalMoveCount;
        }
    }

    public class ScoreInfo{

		public Scores.ScoreResult rating;
		public float score;
		public float multiply;
		public ScoreInfo(Scores.ScoreResult _rating, float _score, float _multiply)
		{
			rating = _rating;
			score = _score;
			multiply = _multiply;
		}
    }


}
