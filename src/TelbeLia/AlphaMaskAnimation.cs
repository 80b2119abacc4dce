/*
 * Runs a timed mask reveal on this Image's material. startAlphaAnim sets the mask texture and the
 * starting threshold, and shows the first child with the given sprite. Each Update then lerps the
 * shader's _Threshold toward the target until the duration passes, when it sets the final value
 * and hides the child.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia{
	public class AlphaMaskAnimation : MonoBehaviour
	{
        private float m_startTime;
        private float m_currentTime;
        private float m_duration;
        private float m_alphaFrom;
        private float m_alphaTo;
        private bool m_running;

        private Material mat;

        void Update()
        {
            if (m_running)
            {
                m_currentTime = Time.time;
                // Elapsed seconds since the start. For example, duration 1 gives m_duration 0.95,
                // so at 0.475 s the threshold is halfway between from and to.
                float m_t = m_currentTime - m_startTime;
                if (m_t > m_duration)
                {
                    m_running = false;
                    setAlphaThreshold(m_alphaTo);
                    transform.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    float m_alpha = Mathf.Lerp(m_alphaFrom, m_alphaTo, m_t / m_duration);
                    setAlphaThreshold(m_alpha);
                }
            }
        }

        public void startAlphaAnim(float duration, float alphaFrom, float alphaTo, Texture2D tex,Sprite light)
        {
            // The material is fetched once and reused by later calls.
            if (mat == null)
            {
                mat = GetComponent<Image>().material;
            }
            m_startTime = Time.time;
            m_duration = duration - 0.05f;//最后一帧不显示效果
            m_alphaFrom = alphaFrom;
            m_alphaTo = alphaTo;

            setAlphaThreshold(alphaFrom);
            setMaskTexture(tex);

            Image m = transform.gameObject.transform.GetChild(0).GetComponent<Image>();
            m.sprite = light;
            m.gameObject.SetActive(true);
            m_running = true;
        }

        void setAlphaThreshold(float value)
        {
            mat.SetFloat("_Threshold", value);
        }

        void setMaskTexture(Texture2D tex)
        {
            mat.SetTexture("_AlphaMask", tex);
        }
	}
}
