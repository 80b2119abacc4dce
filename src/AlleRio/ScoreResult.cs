// ScoreResult: the result the native motion-scoring library ("jdScoring") returns from
// getLastScore for the move scored last: the running total score, the rating (a DanceRatingType
// value) and the 0-based move number. Blittable, field order and types as in the native struct
// (float, int, int).
using System.Runtime.InteropServices;

namespace AlleRio
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ScoreResult
    {
        public float totalScore;
        public int rating;
        public int moveNum;
    }
}
