/*
 * Shows up to five stars for an avatar's rank: a row of current stars and a row of maximum stars,
 * each switched on by count. SetStar stores both counts and redraws at once.
 */
namespace JalveVia
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    public class AvatarStarComponent : MonoBehaviourUICheckable
    {
        /// <summary>
        /// The Range attributes limit only Inspector editing; SetStar stores whatever it is given.
        /// </summary>
        [Range(1f, 5f)]
        [SerializeField]
        protected int m_currentStar;

        [SerializeField]
        [Range(1f, 5f)]
        protected int m_maxStar;

        [SerializeField]
        protected Image star1;
        [SerializeField]
        protected Image maxStar1;

        [SerializeField]
        protected Image star2;
        [SerializeField]
        protected Image maxStar2;

        [SerializeField]
        protected Image star3;
        [SerializeField]
        protected Image maxStar3;

        [SerializeField]
        protected Image star4;
        [SerializeField]
        protected Image maxStar4;
        
        [SerializeField]
        protected Image star5;
        [SerializeField]
        protected Image maxStar5;

        protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
        {
            // All ten images must be assigned, since onStarChange uses each one without a null
            // check.
            uiCheck.contains(star1, "MonoBehaviourName")
                .contains(star2, "MonoBehaviourName")
                .contains(star3, "MonoBehaviourName")
                .contains(star4, "MonoBehaviourName")
                .contains(star5, "MonoBehaviourName")
                .contains(maxStar1, "MonoBehaviourName")
                .contains(maxStar2, "MonoBehaviourName")
                .contains(maxStar3, "MonoBehaviourName")
                .contains(maxStar4, "MonoBehaviourName")
                .contains(maxStar5, "MonoBehaviourName");

            return uiCheck;
        }

        public void SetStar(int currentStar, int maxStar)
        {
            m_currentStar = currentStar;
            m_maxStar = maxStar;
            onStarChange();
        }

        /// <summary>
        /// Star n is shown when the count is at least n. For example, SetStar(3, 5) shows star1 to
        /// star3, hides star4 and star5, and shows all five maximum stars; counts of 0 or less hide
        /// a row and counts above 5 fill it.
        /// </summary>
        protected void onStarChange()
        {
            star1.gameObject.SetActive(1 <= m_currentStar);
            star2.gameObject.SetActive(2 <= m_currentStar);
            star3.gameObject.SetActive(3 <= m_currentStar);
            star4.gameObject.SetActive(4 <= m_currentStar);
            star5.gameObject.SetActive(5 <= m_currentStar);

            maxStar1.gameObject.SetActive(1 <= m_maxStar);
            maxStar2.gameObject.SetActive(2 <= m_maxStar);
            maxStar3.gameObject.SetActive(3 <= m_maxStar);
            maxStar4.gameObject.SetActive(4 <= m_maxStar);
            maxStar5.gameObject.SetActive(5 <= m_maxStar);
        }
    }
}
