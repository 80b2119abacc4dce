// Stand-in for the $P point-cloud gesture recognizer library (namespace PDollarGestureRecognizer):
// a gesture keeps the points as given (RawPoints) and its normalised cloud (Points), made as the $P
// paper (Vatavu, Anthony, Wobbrock 2012) describes: resample to n points along the strokes, scale
// uniformly to the unit box, translate the centroid to the origin.
using System;
using System.Collections.Generic;

namespace PDollarGestureRecognizer
{
    public class Gesture
    {
        /// <summary>Points of the normalised cloud.</summary>
        public const int SAMPLING_RESOLUTION = 32;

        public Point[] Points;
        public Point[] RawPoints;
        public string Name = string.Empty;

        public Gesture(Point[] points, string gestureName = "")
        {
            Name = gestureName;
            RawPoints = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                RawPoints[i] = new Point(points[i].X, points[i].Y, points[i].StrokeID);
            }
            Points = TranslateToOrigin(Scale(Resample(RawPoints, SAMPLING_RESOLUTION)));
        }

        /// <summary>n points evenly spaced along the path; the gaps between strokes do not count.</summary>
        private static Point[] Resample(Point[] points, int n)
        {
            Point[] result = new Point[n];
            if (points.Length == 0)
            {
                for (int i = 0; i < n; i++)
                {
                    result[i] = new Point(0, 0, 0);
                }
                return result;
            }
            float interval = PathLength(points) / (n - 1);
            List<Point> src = new List<Point>(points);
            List<Point> dst = new List<Point>(n);
            dst.Add(src[0]);
            if (interval > 0)
            {
                float dist = 0;
                for (int i = 1; i < src.Count && dst.Count < n; i++)
                {
                    if (src[i].StrokeID != src[i - 1].StrokeID)
                    {
                        continue;
                    }
                    float d = Geometry.EuclideanDistance(src[i - 1], src[i]);
                    if (dist + d >= interval && d > 0)
                    {
                        float t = (interval - dist) / d;
                        Point q = new Point(
                            src[i - 1].X + t * (src[i].X - src[i - 1].X),
                            src[i - 1].Y + t * (src[i].Y - src[i - 1].Y),
                            src[i].StrokeID);
                        dst.Add(q);
                        // q starts the next segment
                        src.Insert(i, q);
                        dist = 0;
                    }
                    else
                    {
                        dist += d;
                    }
                }
            }
            // rounding can leave the last point out
            while (dst.Count < n)
            {
                Point last = src[src.Count - 1];
                dst.Add(new Point(last.X, last.Y, last.StrokeID));
            }
            return dst.ToArray();
        }

        private static float PathLength(Point[] points)
        {
            float length = 0;
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].StrokeID == points[i - 1].StrokeID)
                {
                    length += Geometry.EuclideanDistance(points[i - 1], points[i]);
                }
            }
            return length;
        }

        /// <summary>Uniform scale by the larger side of the bounding box, keeping the aspect ratio.</summary>
        private static Point[] Scale(Point[] points)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Point p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            float scale = Math.Max(maxX - minX, maxY - minY);
            if (scale <= 0)
            {
                scale = 1;
            }
            Point[] result = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = new Point((points[i].X - minX) / scale, (points[i].Y - minY) / scale, points[i].StrokeID);
            }
            return result;
        }

        private static Point[] TranslateToOrigin(Point[] points)
        {
            float cx = 0, cy = 0;
            foreach (Point p in points)
            {
                cx += p.X;
                cy += p.Y;
            }
            cx /= points.Length;
            cy /= points.Length;
            Point[] result = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = new Point(points[i].X - cx, points[i].Y - cy, points[i].StrokeID);
            }
            return result;
        }
    }
}
