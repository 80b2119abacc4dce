// Stand-in for the $P point-cloud gesture recognizer library (namespace PDollarGestureRecognizer):
// the $P matcher as the paper describes it. Two normalised clouds are matched greedily from several
// starting points (step n^(1-e), e = 0.5), in both directions, each match weighted by how early it
// was made; the smallest sum is the distance, and Classify picks the template with the smallest one.
using System;

namespace PDollarGestureRecognizer
{
    public static class PointCloudRecognizer
    {
        /// <summary>Name of the nearest template, or empty when there are none.</summary>
        public static string Classify(Gesture candidate, Gesture[] trainingSet)
        {
            float minDistance = float.MaxValue;
            string gestureClass = string.Empty;
            foreach (Gesture template in trainingSet)
            {
                float dist = GreedyCloudMatch(candidate.Points, template.Points);
                if (dist < minDistance)
                {
                    minDistance = dist;
                    gestureClass = template.Name;
                }
            }
            return gestureClass;
        }

        /// <summary>Distance between two clouds of the same size (0 for identical clouds).</summary>
        public static float GreedyCloudMatch(Point[] points1, Point[] points2)
        {
            int n = points1.Length;
            if (n == 0 || points2.Length != n)
            {
                throw new ArgumentException("point clouds must have the same, non-zero size");
            }
            const float eps = 0.5f;
            int step = Math.Max(1, (int)Math.Floor(Math.Pow(n, 1.0f - eps)));
            float minDistance = float.MaxValue;
            for (int i = 0; i < n; i += step)
            {
                float dist1 = CloudDistance(points1, points2, i);
                float dist2 = CloudDistance(points2, points1, i);
                minDistance = Math.Min(minDistance, Math.Min(dist1, dist2));
            }
            return minDistance;
        }

        /// <summary>Matches each point of points1, from startIndex on, to its nearest free point of points2.</summary>
        public static float CloudDistance(Point[] points1, Point[] points2, int startIndex)
        {
            int n = points1.Length;
            bool[] matched = new bool[n];
            float sum = 0;
            int i = startIndex;
            do
            {
                int index = -1;
                float minDistance = float.MaxValue;
                for (int j = 0; j < n; j++)
                {
                    if (!matched[j])
                    {
                        float dist = Geometry.EuclideanDistance(points1[i], points2[j]);
                        if (dist < minDistance)
                        {
                            minDistance = dist;
                            index = j;
                        }
                    }
                }
                matched[index] = true;
                float weight = 1.0f - ((i - startIndex + n) % n) / (float)n;
                sum += weight * minDistance;
                i = (i + 1) % n;
            } while (i != startIndex);
            return sum;
        }
    }
}
