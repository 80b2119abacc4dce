using UnityEngine;

namespace TelbeLia
{
    /// <summary>
    /// Scores one tap prompt by how close the tap came to the prompt's time point. The window ends
    /// at the max time; its half-width is max time minus time point, and a tap that far off or
    /// more, or no tap at all, scores 0.
    /// </summary>
    public class ClickRecognizer
    {
        private int m_maxTime;

        private int m_clickTime = -1;

        public ClickRecognizer()
        {
        }

        public void setMaxTime(int maxtime)
        {
            m_maxTime = maxtime;
        }

        public void setClickTime(int clicktime)
        {
            m_clickTime = clicktime;
        }

        public float calcScore(int timepoint)
        {
            if (m_clickTime < 0)
            {
                return 0f;
            }
            float halfWindow = m_maxTime - timepoint;
            if (halfWindow <= 0f)
            {
                return m_clickTime == timepoint ? 1f : 0f;
            }
            return Mathf.Clamp01(1f - Mathf.Abs(m_clickTime - timepoint) / halfWindow);
        }

        public bool isMissTime(int time)
        {
            return time > m_maxTime;
        }
    }
}
