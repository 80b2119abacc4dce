// LocalInfo: the game's local settings, kept in PlayerPrefs. A value is named by a key and an
// optional sub-key (e.g. one entry per song: key "…VideoVersion", sub-key the song id); the
// PlayerPrefs key is testID + key, then "_" + sub-key when there is one. SetTestID sets the
// prefix, so several test instances on one machine keep apart (LogManager names its folder after
// it too). Booleans are stored as the ints 1/0; a missing value reads as "", 0 or false. Each set
// is saved at once.
using UnityEngine;

public static class LocalInfo
{
    public static string testID { get; private set; } = string.Empty;

    public static void SetTestID(string id)
    {
        testID = id ?? string.Empty;
    }

    private static string FullKey(string key, string subKey)
    {
        string fullKey = testID + key;
        if (!string.IsNullOrEmpty(subKey))
        {
            fullKey += "_" + subKey;
        }
        return fullKey;
    }

    public static bool HasKey(string key, string subKey = "")
    {
        return PlayerPrefs.HasKey(FullKey(key, subKey));
    }

    public static void DeleteKey(string key, string subKey = "")
    {
        PlayerPrefs.DeleteKey(FullKey(key, subKey));
        PlayerPrefs.Save();
    }

    public static string GetString(string key, string subKey = "")
    {
        return PlayerPrefs.GetString(FullKey(key, subKey), string.Empty);
    }

    public static void SetString(string key, string value)
    {
        SetString(key, string.Empty, value);
    }

    public static void SetString(string key, string subKey, string value)
    {
        PlayerPrefs.SetString(FullKey(key, subKey), value);
        PlayerPrefs.Save();
    }

    public static int GetInt(string key, string subKey = "")
    {
        return PlayerPrefs.GetInt(FullKey(key, subKey), 0);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(FullKey(key, string.Empty), value);
        PlayerPrefs.Save();
    }

    public static bool GetBool(string key, string subKey = "")
    {
        return GetInt(key, subKey) != 0;
    }

    public static void SetBool(string key, bool value)
    {
        SetInt(key, value ? 1 : 0);
    }
}
