/*
 * Plain record of one touch move's number, score result, added score and multiplier.
 */
using static TelbeLia.Scores;

public class TouchMoveInfo : DataObject
{
    public int moveNumber;
    public TelbeLia.Scores.ScoreResult rating;
    public int addScore;
    public float multiply;
}
