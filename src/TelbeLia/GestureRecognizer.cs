using System.Collections.Generic;
using PDollarGestureRecognizer;
using UnityEngine;

namespace TelbeLia
{
    /// <summary>
    /// Scores one gesture prompt. The stroke drawn since the last press is matched against the
    /// move's template from GestureSamples with the $P point-cloud distance, seen the way the hint
    /// shows it (turned and flipped by the hint's angles), and its timing is compared with the
    /// prompt: the press against the prompt's start, the drawing time against its duration. Shape
    /// and time each give Base + score × Multiply, clamped to 0..1, and are summed with
    /// GestureWeight and GestureTimeWeight. A stroke of fewer than MinPoints points is undecided
    /// (below 0) until the miss time, when it scores 0.
    /// </summary>
    public class GestureRecognizer
    {
        private const int MinPoints = 5;

        public int StartTime;

        public int EndTime;

        public int MaxTime;

        /// <summary>
        /// Screen positions with y negated, as Recognizer passes them.
        /// </summary>
        private List<Vector3> m_points = new List<Vector3>();

        private float m_drawSeconds;

        private bool m_missTime;

        public GestureRecognizer()
        {
        }

        public void addPoint(Vector3 pos, float dt)
        {
            m_points.Add(pos);
            m_drawSeconds += dt;
        }

        public void clearPoints()
        {
            m_points.Clear();
            m_drawSeconds = 0f;
        }

        public bool isMissTime(int time)
        {
            m_missTime = time > MaxTime;
            return m_missTime;
        }

        public float recognize(MoveHintInfo info)
        {
            if (m_points.Count < MinPoints)
            {
                return m_missTime ? 0f : -1f;
            }
            ScoringParams p = NotesManager.getInstance().Params;
            float shape = 0f;
            Gesture template = GestureSamples.GetInstance().getGestureSample(info.name);
            if (template != null)
            {
                Gesture drawn = new Gesture(ToHintSpace(info), info.name);
                // $P distances run from 0 (same cloud) up; 2 and more count as no likeness.
                float distance = PointCloudRecognizer.GreedyCloudMatch(drawn.Points, template.Points);
                shape = Mathf.Clamp01(1f - distance / 2f);
            }
            float duration = Mathf.Max(info.duration, 1);
            float timeError = Mathf.Abs(StartTime - info.start) + Mathf.Abs(m_drawSeconds * 1000f - info.duration);
            float time = Mathf.Clamp01(1f - timeError / duration);
            float score = p.GestureWeight * Mathf.Clamp01(p.GestureBase + shape * p.GestureMultiply)
                + p.GestureTimeWeight * Mathf.Clamp01(p.GestureTimeBase + time * p.GestureTimeMultiply);
            return Mathf.Clamp01(score);
        }

        /// <summary>
        /// Turns the stroke back into the template's space: y up again, then the hint's angles
        /// (vertical, horizontal, rotation, as MoveHint sets them) undone.
        /// </summary>
        private Point[] ToHintSpace(MoveHintInfo info)
        {
            Quaternion undo = Quaternion.Inverse(Quaternion.Euler(info.vertical, info.horizontal, info.rotation));
            Point[] points = new Point[m_points.Count];
            for (int i = 0; i < m_points.Count; i++)
            {
                Vector3 local = undo * new Vector3(m_points[i].x, -m_points[i].y, 0f);
                points[i] = new Point(local.x, local.y, 0);
            }
            return points;
        }
    }
}
