using UnityEngine;
using JalveVia;

namespace TelbeLia
{
    /// <summary>
    /// The player's HP in the touch game. Every rated move changes it: YEAH and PERFECT add 2,
    /// GOOD adds 1, OK nothing and MISS takes 10, scaled by the HpAdd and HpReduce multipliers of
    /// ScoringParams; the maximum is MaxHpValue × MaxHpMultiply. HP boosters see each new value
    /// through an HpInfo. At 0 HP the game pauses and a revive booster (RebornInfo) revives at
    /// once; without one the GameOver panel offers a paid revive or ends the game.
    /// </summary>
    public class HpBar : MonoBehaviour
    {
        [SerializeField]
        private ProgressBarWithText m_progressBar;
        [SerializeField]
        private GameObject m_gameOverPrefab;

        /// <summary>
        /// HP change per rating, indexed by Scores.ScoreResult from YEAH to MISS.
        /// </summary>
        private float[] hpChange = { 2, 2, 1, 0, -10 };

        private float m_hp = 100f;
        private float m_maxHp = 100f;
        /// <summary>
        /// Set from reaching 0 HP until the revive; ratings that arrive meanwhile change nothing.
        /// </summary>
        private bool m_gameOver;
        private Scores m_scores;

        public float HpValue
        {
            get { return m_hp; }
        }

        public float MaxHpValue
        {
            get { return m_maxHp; }
        }

        void Start()
        {
            // NotesManager.Awake has already applied the GameStart boosters to the params.
            ScoringParams p = NotesManager.getInstance().Params;
            m_maxHp = p.MaxHpValue * p.MaxHpMultiply;
            m_hp = m_maxHp;
            UpdateBar();
            m_scores = Scores.getInstance();
            m_scores.OnScoreToResult += OnScoreToResult;
        }

        void OnDestroy()
        {
            if (m_scores != null)
            {
                m_scores.OnScoreToResult -= OnScoreToResult;
            }
        }

        private void OnScoreToResult(Scores.ScoreResult res, float totalscore, int combo, Scores.ScoreResult rawRes)
        {
            int index = (int)res;
            if (m_gameOver || index < 0 || index >= hpChange.Length)
            {
                return;
            }
            ScoringParams p = NotesManager.getInstance().Params;
            float change = hpChange[index];
            change *= change > 0 ? p.HpAddMultiply : p.HpReduceMultiply;
            HpInfo info = new HpInfo(Mathf.Clamp(m_hp + change, 0f, m_maxHp), m_maxHp);
            BoosterManager.GetInstance().TriggerEvent(BuffTriggerEvent.HpChange, info);
            m_hp = Mathf.Max(info.hp, 0f);
            UpdateBar();
            if (m_hp <= 0f)
            {
                OnHpEmpty();
            }
        }

        private void OnHpEmpty()
        {
            m_gameOver = true;
            PauseGame.GetInstance().Pasue_OnGameOver();
            RebornInfo info = new RebornInfo();
            BoosterManager.GetInstance().TriggerEvent(BuffTriggerEvent.Reborn, info);
            if (info.reborn)
            {
                DancerRoom2.getInstance().reBorn();
                return;
            }
            GameObject panel = Instantiate(m_gameOverPrefab);
            BasicFunc.SetParent(panel, DancerRoom2.getInstance().gameObject);
        }

        /// <summary>
        /// Refills HP; DancerRoom2.reBorn calls it when a revive is granted.
        /// </summary>
        public void reBorn()
        {
            m_hp = m_maxHp;
            m_gameOver = false;
            UpdateBar();
        }

        private void UpdateBar()
        {
            m_progressBar.setValue(m_hp / m_maxHp * 100f, 0.2f);
        }
    }
}
