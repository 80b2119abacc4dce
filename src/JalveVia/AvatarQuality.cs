/*
 * Shows one sprite for a quality value, picked from m_qualitySprites whenever SetQuality stores a
 * new value.
 */
using JalveVia;
namespace JalveVia
{
    using UnityEngine.UI;
    using UnityEngine;

    public class AvatarQuality : MonoBehaviourUICheckable
    {
        [SerializeField]
        [Range(1f,6f)]
        protected QualityEnum m_currentQuality;

        [SerializeField]
        protected Image qualityImage;

        [SerializeField]
        protected Sprite[] m_qualitySprites;

        protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
        {
            uiCheck.containsOrSelf("QualityImage", qualityImage)
                .and(m_qualitySprites != null && m_qualitySprites.Length >= 6, "QualitySprites Needs 6 more sprites");

            return uiCheck;
        }

        public void SetQuality(QualityEnum q)
        {
            m_currentQuality = q;
            onStarChange();
        }

        protected void onStarChange()
        {
            // Quality maps to index quality - 1, clamped to the array: quality 3 picks element 2,
            // quality 1 or below picks element 0, and values past the end pick the last sprite.
            var index = (int)m_currentQuality-1;
            if (index <=0)
            {
                index = 0;
            }

            if (index >= m_qualitySprites.Length-1)
            {
                index = m_qualitySprites.Length - 1;
            }

            qualityImage.sprite = m_qualitySprites[index];
        }
    }
}
