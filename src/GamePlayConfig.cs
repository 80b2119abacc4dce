// GamePlayConfig: the "gameplay" section of the server settings. The game reads the daily quest
// refresh time from it: "QuestRefreshTime", a UTC time of day as "HH:mm[:ss]" or as milliseconds.
using LitJson;
using System;
using System.Globalization;
using UnityEngine;

public class GamePlayConfig : Singleton<GamePlayConfig>
{
    private const string QUEST_REFRESH_TIME = "QuestRefreshTime";

    private bool hasQuestRefreshTime = false;
    private long questRefreshTimeMs = 0;

    private GamePlayConfig()
    {
    }

    public void Init(JsonData gameplay)
    {
        hasQuestRefreshTime = false;
        questRefreshTimeMs = 0;
        if (gameplay == null || !gameplay.IsObject || !gameplay.ContainsKey(QUEST_REFRESH_TIME))
        {
            return;
        }

        JsonData value = gameplay[QUEST_REFRESH_TIME];
        if (value.IsString)
        {
            TimeSpan time;
            if (TimeSpan.TryParse((string)value, CultureInfo.InvariantCulture, out time))
            {
                questRefreshTimeMs = (long)time.TotalMilliseconds;
                hasQuestRefreshTime = true;
            }
            else
            {
                Debug.LogWarning("bad quest refresh time [" + (string)value + "]");
            }
        }
        else
        {
            questRefreshTimeMs = BasicFunc.readAsLong(gameplay, QUEST_REFRESH_TIME, 0);
            hasQuestRefreshTime = true;
        }
    }

    /// <summary>
    /// Leaves ms unchanged when no refresh time is configured.
    /// </summary>
    public bool TryGetQuestRefreshTime(ref long ms)
    {
        if (!hasQuestRefreshTime)
        {
            return false;
        }
        ms = questRefreshTimeMs;
        return true;
    }
}
