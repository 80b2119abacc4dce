/*
 * Static game rules shared across screens: display limits, score and star conversions, and display
 * labels for game modes.
 */
using UnityEngine;

public static class GameRule
{
    public static int MAX_VISIBLE_AVATAR = 4;
    public static int MAX_USERNAME_LENGTH = 12;

    public static int GetMaxScore()
    {
        return Config.Data.MaxScore;
    }

    public static int GetStarByScore(int score)
    {
        // Integer division gives one star per full 2000 points, clamped to 0..5; e.g. 7500 gives
        // 3, 12000 gives 6 which clamps to 5, and negative scores give 0.
        return BasicFunc.Clamp(score / 2000, 0, 5);
    }

    public static int GetScoreByStar(int star)
    {
        // The inverse of GetStarByScore only for 0..5 stars; for example, 3 stars gives 6000.
        return star * 2000;
    }

    public static int GetMaxStar()
    {
        return 5;
    }

    public static string TranslateGameModeToString(GameMode mode)
    {
        // Any mode other than BASIC and CASUAL falls through and returns an empty string.
        string result = string.Empty;
        switch (mode)
        {
            case GameMode.BASIC:
                result = "派对模式";
                break;
            case GameMode.CASUAL:
                result = "多人对战";
                break;
        }
        return result;
    }

    
}
