/*
 * Keeps the run's TouchGameStatistic and derives its result fields. Scores calls OnUpdateScore for
 * each scored move, and the move is recorded with the current score multiplier. When the move
 * count reaches the note total, the all-combo check event is sent and the video fade-out starts.
 * GetStatistics fills in the HP percent, final score, final rating and rewards before returning
 * the shared object.
 */
using UnityEngine;

namespace TelbeLia
{
    /// <summary>
    /// タッチゲームの統計管理のクラス
    /// </summary>
    public class TouchGameStatisticManager : MonoBehaviourExtend
    {
        private TouchGameStatistic gameStatistics = new TouchGameStatistic();
        private static TouchGameStatisticManager instance;
        public HpBar hp;
        public int RewardCoin
        {
            set
            {
                m_rewardCoin = value;
            }
        }
        private int m_rewardCoin = 0;
        private int m_rewardDiamand = 0;
        // Use this for initialization 
        void Awake()
        {
            instance = this;
            // Each TouchFever event adds one to the statistic's fever count.
            RegisterEvent(EventSignal.TouchFever, OnTouchfever);
        }

        public static TouchGameStatisticManager GetInstance()
        {
            return instance;
        }

        void Start()
        {
            Init();
        }

        public void OnUpdateScore(Scores.ScoreResult res, float totalscore, int combo, Scores.ScoreResult rawRes)
        {
            gameStatistics.UpdateScore(res, (int)totalscore, combo, Scores.getInstance().ScoreMultiply);
            // moveCount rises by one per call, so this equality holds on a single call and the
            // fade-out starts only once.
            if (IsNotesEnd())
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.TouchAllComboCheck);

                DancerRoom2 dancer = DancerRoom2.getInstance();
                // The fade lasts the remaining game time plus 1.5 s, in milliseconds: 110 s played
                // of 120 gives 11500.
                float leftTime = dancer.GetGameTotalTime() - dancer.GetGameTime();
                leftTime += 1.5f;
                m_onvideo_effect.startFadeOut(0, (int)(leftTime * 1000));
            }
        }
        public GameObject m_allcombo_effect;
        public OnVideoEffect m_onvideo_effect;
        
        public TouchGameStatistic GetStatistics()
        {
            // The derived fields are recomputed on every call from the current HP and the recorded
            // moves.
            UpdateGameStatistic();
            return gameStatistics;
        }

        public bool IsNotesEnd()
        {
            return NotesManager.getInstance().m_totalNotes == gameStatistics.moveCount;
        }

        /// <summary>
        /// プレイヤーの死亡
        /// </summary>
        public void SetDead()
        {
            gameStatistics.SetDead(true);
        }

        /// <summary>
        /// ゲームの統計情報を最新化
        /// </summary>
        void UpdateGameStatistic()
        {
            // HP becomes a whole percentage, truncated: 45 of 60 gives 75.
            gameStatistics.hp = (int)((float)hp.HpValue / hp.MaxHpValue * 100);
            gameStatistics.finalScore = CalcFinalScore();
            gameStatistics.finalRating = CalcFinalRating();
            gameStatistics.rewardCoin = m_rewardCoin;
            gameStatistics.rewardDiamond = m_rewardDiamand;
        }

        /// <summary>
        /// プレイヤーの最終的なスコアの計算
        /// </summary>
        int CalcFinalScore()
        {
            float finalscore = 0.0f;
            // Each move's gain is weighted by its own multiplier plus up to 0.2 from the HP ratio.
            // A 500-point move at multiplier 1.5 with full HP adds 850.
            float hpmutiply = ((float)hp.HpValue / hp.MaxHpValue) * 0.2f;
            for (int i = 0; i < gameStatistics.moves.Count; ++i)
            {
                var move = gameStatistics.moves[i];
                finalscore += move.addScore * (move.multiply + hpmutiply);
            }

            return (int)finalscore;
        }
        /// <summary>
        /// プレイヤーの最終評価の計算
        /// </summary>
        string CalcFinalRating()
        {
            float finalRating = 0;
            for (int i = 0; i < gameStatistics.moves.Count; ++i)
            {
                var move = gameStatistics.moves[i];
                switch (move.rating)
                {
                    case Scores.ScoreResult.YEAH:
                        finalRating += 1.0f;
                        break;
                    case Scores.ScoreResult.PERFECT:
                        finalRating += 1.0f;
                        break;

                    case Scores.ScoreResult.GOOD:
                        finalRating += 0.7f;
                        break;
                    case Scores.ScoreResult.OK:
                        finalRating += 0.3f;
                        break;
                    case Scores.ScoreResult.MISS:
                        finalRating += 0.0f;
                        break;
                }
            }
            // The average weight per move decides the grade. For example, 9 PERFECT and 1 GOOD
            // give 9.7 / 10 = 0.97, which is ss. The small epsilon keeps a float sum, such as ten
            // 0.7 weights, from landing just under a threshold. With no moves the division gives
            // NaN, every comparison fails, and the grade is d unless the player died.
            float fScore = finalRating / gameStatistics.moves.Count;
            fScore += 0.000001f; // 誤差を対応する
			string rating = "";
			// Death overrides the average and gives f.
			if (gameStatistics.isDead)
            {
				rating = "f";
            }
            else if (fScore >= 1.0f)
            {
				rating = "sss";
            }
            else if (fScore >= 0.96f)
            {
                rating = "ss";
            }
            else if (fScore >= 0.93f)
            {
                rating = "s";
            }
            else if (fScore >= 0.90f)
            {
                rating = "a";
            }
            else if (fScore >= 0.80f)
            {
                rating = "b";
            }
            else if (fScore >= 0.70f)
            {
                rating = "c";
            }
            else
            {
                rating = "d";
            }

            return rating;
        }

        void OnTouchfever(BaseObject obj)
        {
            gameStatistics.OnFever();
        }

        void Init()
        {
            // Called from Start; sets the expected move total from the notes manager.
            gameStatistics.Init(NotesManager.getInstance().m_totalNotes);
        }
    }
}
