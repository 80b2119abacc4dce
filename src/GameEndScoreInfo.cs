/// <summary>
/// Carries a total score and a final score; the parameterless constructor leaves both at zero.
/// </summary>
public class GameEndScoreInfo : DataObject
{
    public int totalScore;
    public int finalScore;
    
    public GameEndScoreInfo()
    {
    }

    public GameEndScoreInfo(int totalScore, int finalScore)
    {
        this.totalScore = totalScore;
        this.finalScore = finalScore;
    }
}
