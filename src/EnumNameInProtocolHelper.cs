// EnumNameInProtocolHelper: the names the game server uses for the client's enums, both ways.
// Game modes: BASIC (party) is "JDP", CASUAL (multiplayer battle) "JDM". Game types and ratings
// are their lower-case names ("dance", "touch"; "miss", "perfect", "yeah" …), currencies and
// items their enum names ("Coin", "Diamond", "Energy" …, as in the server's changedData keys).
// A name the client does not know reads as NULL.
using System;

public static class EnumNameInProtocolHelper
{
    private const string GAME_MODE_BASIC = "JDP";
    private const string GAME_MODE_CASUAL = "JDM";

    public static string ToServerName(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.BASIC:
                return GAME_MODE_BASIC;
            case GameMode.CASUAL:
                return GAME_MODE_CASUAL;
            default:
                return string.Empty;
        }
    }

    public static GameMode ToGameMode(string serverName)
    {
        switch (serverName)
        {
            case GAME_MODE_BASIC:
                return GameMode.BASIC;
            case GAME_MODE_CASUAL:
                return GameMode.CASUAL;
            default:
                return GameMode.NULL;
        }
    }

    public static string ToServerName(GameType type)
    {
        return type.ToString().ToLowerInvariant();
    }

    public static string ToServerName(CurrencyType type)
    {
        return type == CurrencyType.NULL ? string.Empty : type.ToString();
    }

    public static CurrencyType ToCurrencyType(string serverName)
    {
        CurrencyType type;
        if (IsName(serverName) && Enum.TryParse(serverName, false, out type) && Enum.IsDefined(typeof(CurrencyType), type))
        {
            return type;
        }
        return CurrencyType.NULL;
    }

    public static string ToServerName(ItemType type)
    {
        return type.ToString();
    }

    public static string ToServerName(DanceRatingType rating)
    {
        return rating == DanceRatingType.NULL ? string.Empty : rating.ToString().ToLowerInvariant();
    }

    public static DanceRatingType ToDanceRatingType(string serverName)
    {
        DanceRatingType rating;
        if (IsName(serverName) && Enum.TryParse(serverName, true, out rating) && Enum.IsDefined(typeof(DanceRatingType), rating))
        {
            return rating;
        }
        return DanceRatingType.NULL;
    }

    public static string ToServerName(TelbeLia.Scores.ScoreResult rating)
    {
        return rating.ToString().ToLowerInvariant();
    }

    // Enum.TryParse also takes numbers; the server sends names only.
    private static bool IsName(string serverName)
    {
        return !string.IsNullOrEmpty(serverName) && char.IsLetter(serverName[0]);
    }
}
