using System;
using UnityEngine;

namespace TelbeLia
{
    /// <summary>
    /// Scores one swipe prompt. Move type t asks for a swipe turned (t - 1) × 45° clockwise from
    /// up, the way NotesManager turns the arrow of move_01. A swipe within half of
    /// SwipeAngleRange of that direction scores by how close its start came to the time point,
    /// over the half-window that ends at MaxTime; anything else scores 0, which means no match
    /// yet.
    /// </summary>
    public class DirectionRecognizer
    {
        /// <summary>
        /// Shorter swipes, in the recognizer's local units, are taken as taps and never match.
        /// </summary>
        private const float MinSwipeLength = 20f;

        public int StartTime;

        public int MaxTime;

        public Vector2 StartPosition;

        public Vector2 EndPosition;

        public DirectionRecognizer()
        {
        }

        public float calcScore(int timepoint, int type)
        {
            if (StartTime == 0)
            {
                return 0f;
            }
            Vector2 swipe = EndPosition - StartPosition;
            float length = swipe.magnitude;
            if (length < MinSwipeLength)
            {
                return 0f;
            }
            double wanted = (type - 1) * 45.0 * Math.PI / 180.0;
            double halfRange = NotesManager.getInstance().Params.SwipeAngleRange * 0.5 * Math.PI / 180.0;
            // Cosine of the angle between the swipe and the wanted direction, (sin, cos) of the
            // clockwise angle from up.
            double cos = (swipe.x * Math.Sin(wanted) + swipe.y * Math.Cos(wanted)) / length;
            if (cos < Math.Cos(halfRange))
            {
                return 0f;
            }
            float halfWindow = MaxTime - timepoint;
            if (halfWindow <= 0f)
            {
                return 1f;
            }
            return Mathf.Clamp01(1f - Mathf.Abs(StartTime - timepoint) / halfWindow);
        }

        public bool isMissTime(int time)
        {
            return time > MaxTime;
        }
    }
}
