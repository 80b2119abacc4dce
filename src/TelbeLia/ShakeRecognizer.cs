/*
 * Turns accelerometer samples into a pass or fail shake score. addSample keeps the largest
 * single-axis jump between consecutive samples, and calcScore returns 1 once that peak reaches the
 * threshold.
 */
using System.Linq;
using UnityEngine;

namespace TelbeLia
{
	public class ShakeRecognizer
	{
		/// <summary>
		/// These start at 0, so the first sample is measured from zero; x 0.2, y -1, z 0.1 gives a
		/// delta of 1.0.
		/// </summary>
		private float oldX;

		private float oldY;

		private float oldZ;

		private float maxDelta;

		private float standard = 1.3f;

		public ShakeRecognizer()
		{
		}

		public void addSample(float newX, float newY, float newZ)
		{
			float deltaX = Mathf.Abs(newX - this.oldX);
			float deltaY = Mathf.Abs(newY - this.oldY);
			float deltaZ = Mathf.Abs(newZ - this.oldZ);
			float delta = Mathf.Max(Mathf.Max(deltaX, deltaY), deltaZ);
			if (this.maxDelta < delta)
			{
				this.maxDelta = delta;
			}
			this.oldX = newX;
			this.oldY = newY;
			this.oldZ = newZ;
			// maxDelta never decreases, so once the threshold is crossed the device vibrates on
			// every later sample.
			if (this.maxDelta >= this.standard)
			{
				Handheld.Vibrate();
			}
		}

		public float getMaxDelta()
		{
			return this.maxDelta;
		}

		public float calcScore()
		{
			NavigationController.GetInstance().Write2Recordfile("[SHAKE]maxDelta[" + this.maxDelta + "].");
			if (this.maxDelta >= this.standard)
			{
				Handheld.Vibrate();
                // Return full score if the shake reached the threshold.
				return 1f;
			}
            // Return zero if the shake did not reach the threshold.
			return 0f;
		}
	}
}
