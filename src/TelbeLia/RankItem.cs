/*
 * One leaderboard row. Init writes the same name, rank and score into every text in each array and
 * loads the avatar into every image, so a value can appear in several places.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia
{
    public class RankItem : MonoBehaviour
    {
        [SerializeField]
        private Text[] m_playernames;
        [SerializeField]
        private Image[] m_playerAvatars;
        [SerializeField]
        private Text[] m_playerRank;
        [SerializeField]
        private Text[] m_scores;
        [SerializeField]
        private GameObject m_normal;
        [SerializeField]
        private GameObject m_highlight;

        public void Init(string playerName, string playerID, string avatarPath, int rank, int score)
        {
            // Only the current user's row switches to the highlight look; for other rows, the
            // normal and highlight objects are left untouched.
            if (playerID == UserManager.GetInstance().GetID())
            {
                m_normal.SetActive(false);
                m_highlight.SetActive(true);
            }

            for (int i = 0; i < m_playernames.Length; ++i)
            {
                m_playernames[i].text = playerName;
            }

            for (int i = 0; i < m_playerRank.Length; ++i)
            {
                m_playerRank[i].text = rank.ToString();
            }

            for (int i = 0; i < m_scores.Length; ++i)
            {
                m_scores[i].text = score.ToString();
            }

            for (int i = 0; i < m_playerAvatars.Length; ++i)
            {
                BasicFunc.LoadImage(m_playerAvatars[i], avatarPath, false);
            }
        }
    } // class RankItem
} // namespace
