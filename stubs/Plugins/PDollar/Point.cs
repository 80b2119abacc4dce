// Stand-in for the $P point-cloud gesture recognizer library (namespace PDollarGestureRecognizer):
// a point of a gesture, with the stroke it belongs to.
namespace PDollarGestureRecognizer
{
    public class Point
    {
        public float X;
        public float Y;
        public int StrokeID;

        public Point(float x, float y, int strokeId)
        {
            X = x;
            Y = y;
            StrokeID = strokeId;
        }
    }
}
