// Stand-in for the $P point-cloud gesture recognizer library (namespace PDollarGestureRecognizer):
// distances between points.
using System;

namespace PDollarGestureRecognizer
{
    public static class Geometry
    {
        public static float SqrEuclideanDistance(Point a, Point b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        public static float EuclideanDistance(Point a, Point b)
        {
            return (float)Math.Sqrt(SqrEuclideanDistance(a, b));
        }
    }
}
