/// <summary>
/// Carries one score update for the ScoreAdded signal: the player, the points just added, the
/// resulting total, the rating and the move number.
/// </summary>
public class ScoreAddedData : DataObject
{
    public string playerID;
    public int moveNumber;
    public DanceRatingType rating;
    public int addScore;
    public int totalScore;

    public ScoreAddedData()
    {
    }

    public ScoreAddedData(string playerID, int addScore, int totalScore, DanceRatingType rating, int moveNumber)
    {
        this.playerID = playerID;
        this.addScore = addScore;
        this.totalScore = totalScore;
        this.rating = rating;
        this.moveNumber = moveNumber;
    }
}
