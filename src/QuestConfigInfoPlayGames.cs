// QuestConfigInfoPlayGames: a PLAY_GAMES quest: which game result counts (gameResult), what is
// counted per game (settlement, with settlementValue as its threshold where one applies) and
// whether progress must be reached within a single game (calcType SINGLE) or adds up over games.
public class QuestConfigInfoPlayGames : QuestConfigInfo
{
    public enum GameResult
    {
        NONE,
        WIN,
        LOSE,
    }

    public enum Settlement
    {
        NONE,
        PERFECT,
        SCORE,
        STAR,
        COMBO,
        FEVER,
    }

    public enum CalcType
    {
        SINGLE,
        TOTAL,
    }

    public GameResult gameResult = GameResult.NONE;
    public Settlement settlement = Settlement.NONE;
    public CalcType calcType = CalcType.TOTAL;
    public int settlementValue;
}
