/*
 * Keeps the player's quest list, built fresh from quest config, and resets it when a daily refresh
 * boundary is crossed. InitUserInfo rebuilds the list, applies completed and rewarded IDs from the
 * saved JSON, and seeds progress of still-accepted quests from game statistics. It then sends
 * QuestInfoInit. Minute and server-time-sync events recheck expiry, and an expired list is rebuilt
 * and restamped with the current time.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class QuestManager : Singleton<QuestManager>
{
    List<QuestInfo> userQuest = new List<QuestInfo>();

    /// <summary>
    /// Milliseconds, compared with TimeManager's current time; it stays -1 until InitUserInfo or an
    /// expiry check sets it.
    /// </summary>
    long lastUpdateTime = -1;

    public QuestManager()
    {
        EventManager.RegisterEvent(this, EventSignal.Minute, OnMinute);
        EventManager.RegisterEvent(this, EventSignal.ServerTimeSync, OnServerTimeSync);
    }

    /// <summary>
    /// Counts whole days since the configured refresh time for both the last update and now; if the
    /// two differ, a boundary was crossed. Example: with refresh at 04:00, a last update at 03:00
    /// the next day is day 0 (23 h), and now at 05:00 is day 1 (25 h), so the data has expired.
    /// Without a configured refresh time nothing expires.
    /// </summary>
    private bool DataExpired()
    {
        long refreshTime = 0;
        if (!Singleton<GamePlayConfig>.GetInstance().TryGetQuestRefreshTime(ref refreshTime))
            return false;

        long lastdays = (lastUpdateTime - refreshTime) / 1000 / 3600 / 24;
        long nowdays = (Singleton<TimeManager>.GetInstance().GetCurrentTime() - refreshTime) / 1000 / 3600 / 24;
        if (lastdays != nowdays)
        {
            Debug.Log("[QUEST] expired");
            Debug.Log("[QUEST] last update time " + lastUpdateTime);
            Debug.Log("[QUEST] quest refresh time " + refreshTime);
            Debug.Log("[QUEST] current time " + Singleton<TimeManager>.GetInstance().GetCurrentTime());
            return true;
        }

        return false;
    }

    private void OnServerTimeSync(BaseObject obj)
    {
        CheckDataExpired();
    }

    private void OnMinute(BaseObject obj)
    {
        CheckDataExpired();
    }

    void CheckDataExpired()
    {
        if (DataExpired())
        {
            // Reset gives every quest ACCEPTED state and zero progress.
            Reset();
            lastUpdateTime = Singleton<TimeManager>.GetInstance().GetCurrentTime();
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.QuestInfoInit);
        }
    }

    void Reset()
    {
        ClearUserInfo();
        InitUserInfoByConfig();
    }

    private void ClearUserInfo()
    {
        userQuest.Clear();
    }

    /// <summary>
    /// Returns the live list, which Reset clears and refills.
    /// </summary>
    public List<QuestInfo> GetAllQuestInfo()
    {
        return this.userQuest;
    }

    public void InitUserInfo(JsonData data)
    {
        // Reset comes first, so every path, including null data, ends with a fresh config-based
        // list.
        Reset();

        if (data == null)
        {
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.QuestInfoInit);
            return;
        }
        // Data without its date counts as written now.
        string lastUpdate = BasicFunc.readString(data, "LastUpdate", string.Empty);
        lastUpdateTime = string.IsNullOrEmpty(lastUpdate) ? Singleton<TimeManager>.GetInstance().GetCurrentTime()
            : TimeManager.GetMSByDate(System.DateTime.Parse(lastUpdate, System.Globalization.CultureInfo.InvariantCulture));
        // Expiry is only judged against a server-synced clock; expired saved data is discarded and
        // the fresh list is kept.
        if (Singleton<TimeManager>.GetInstance().IsSyncWithServer())
        {
            if (DataExpired())
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.QuestInfoInit);
                return;
            }
        }

        GameStatisticPackage gameStatisticPackage = new GameStatisticPackage();
        gameStatisticPackage.InitByJson(data);

        // Completed IDs are applied before rewarded ones, so an ID in both lists ends as
        // REWARD_RECEIVED; unknown IDs are logged and skipped.
        JsonData complete = BasicFunc.readJson(data, "Complete");
        for (int i = 0; i < complete.Count; ++i)
        {
            string questID = BasicFunc.readString(complete, i, string.Empty);
            InitState(questID, QuestState.FINISHED);
        }

        JsonData reward = BasicFunc.readJson(data, "Reward");
        for (int i = 0; i < reward.Count; ++i)
        {
            string questID = BasicFunc.readString(reward, i, string.Empty);
            InitState(questID, QuestState.REWARD_RECEIVED);
        }

        // Runs after the states are set, so only quests still ACCEPTED take progress from
        // statistics.
        InitProcessByGameStatistic(gameStatisticPackage);
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.QuestInfoInit);
    }

    private void InitProcessByGameStatistic(GameStatisticPackage gameStatisticPackage)
    {
        for (int i = 0; i < userQuest.Count; i++)
        {
            if (userQuest[i].State != QuestState.ACCPETED)
                continue;
            userQuest[i].InitProcessByGameStatistic(gameStatisticPackage);
        }
    }

    private void InitUserInfoByConfig()
    {
        Dictionary<string, QuestConfigInfo> questConfig = Singleton<QuestConfig>.GetInstance().GetAllQuestConfig();
        foreach (KeyValuePair<string, QuestConfigInfo> kv in questConfig)
        {
            // 因为这些类可能会注册一些事件 因此创建时应基于具体类型
            QuestInfo questInfo = Singleton<QuestInfoCreator>.GetInstance().CreateQuestInfo(kv.Value.requirement);
            questInfo.Init(kv.Value);
            userQuest.Add(questInfo);
        }
    }

    /// <summary>
    /// Sets the state without sending events or dropping subscriptions, unlike ChangeState.
    /// </summary>
    private void InitState(string questID, QuestState state)
    {
        QuestInfo info = GetQuestInfo(questID);
        if (info == null)
        {
            Debug.LogWarning("No quest [" + questID + "]");
            return;
        }
        info.InitState(state);
    }

    public void ChangeState(string questID, QuestState state)
    {
        QuestInfo info = GetQuestInfo(questID);
        if (info == null)
        {
            Debug.LogWarning("No quest [" + questID + "]");
            return;
        }
        info.SetState(state);
    }

    /// <summary>
    /// Linear search that returns the first match, or null if there is none.
    /// </summary>
    public QuestInfo GetQuestInfo(string questID)
    {
        for (int i = 0; i < userQuest.Count; ++i)
        {
            if (userQuest[i].configInfo.questID == questID)
                return userQuest[i];
        }
        return null;
    }
}
