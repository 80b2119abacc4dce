/*
 * Drives the fever gauge UI through its phases. While energy is collected it shows a white bar and
 * clock. While waiting for the player to start fever it shows a yellow bar and clock with the
 * fever text. During fever or rebirth the yellow bar runs for a given duration. EnergyBar calls
 * the Switch methods when its state changes.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TelbeLia
{
	public class CollectingBar : MonoBehaviour {
        public GameObject m_FeverTimeText;

        [SerializeField]
        private ProgressBarWithText m_progressBarWhite;
        [SerializeField]
        private ProgressBarWithText m_progressBarYellow;
        [SerializeField]
        private GameObject m_clockWhite;
        [SerializeField]
        private GameObject m_clockYellow;
        

		private float m_scoreMultiplyLastTime;

		public void SetCollectingProgress(float percent)
		{
            m_progressBarWhite.setValue(percent, 1);
		}

		/// <summary>
		/// Only caches the current score multiplier; the animator argument is not read.
		/// </summary>
		public void UpdateScoreMultiplyText(Animator _TouchAreaAnimator = null)
		{
			m_scoreMultiplyLastTime = Scores.getInstance().ScoreMultiply;
		}

		public void SwitchToWaiting()
		{
			AnimationManager.RemoveAllAnimations(m_progressBarWhite.gameObject);
			m_progressBarWhite.gameObject.SetActive(false);
			m_progressBarWhite.setValue(0, 0);

			AnimationManager.RemoveAllAnimations(m_progressBarYellow.gameObject);
			m_progressBarYellow.setValue(100f, 0f);
			m_progressBarYellow.gameObject.SetActive(true);

			m_clockWhite.SetActive(false);
			m_clockYellow.SetActive(true);
            m_FeverTimeText.SetActive(true);
		}

		public void SwitchToBonus(float duration)
		{
            m_FeverTimeText.SetActive(false);
            m_progressBarYellow.setValue(0f, duration);
		}
		
		public void SwitchToCollecting(float startValue)
		{
            m_progressBarWhite.setValue(startValue, 0);
			m_progressBarWhite.gameObject.SetActive (true);
			m_progressBarYellow.gameObject.SetActive (false);

			m_clockWhite.SetActive(true);
			m_clockYellow.SetActive(false);
		}

        /// <summary>
        /// Resets to the waiting look first and then starts the bonus countdown, so the fever text
        /// ends up hidden.
        /// </summary>
        public void SwitchToReborning(float duration)
        {
            SwitchToWaiting();
            SwitchToBonus(duration);
        }
    }
}
