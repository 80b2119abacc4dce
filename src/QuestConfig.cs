// QuestConfig: all quest configurations, read from the "quests" settings section:
// { "TriggerEvents": {name: n}, "GameResults": {name: n}, "GameSettlement": {name: n},
//   "ValueType": {name: n},
//   "Quests": { questID: { "Name", "Desc", "Icon", "Mode": ["dance", "touch"],
//     "Requirement": { "Event", "EventValue", "Result", "Settlement", "SettlementValue",
//                      "SettlementType" },
//     "Rewards": { "Coin": n, "Diamond": n } } } }
// The requirement numbers are looked up by name in the maps beside the quests (TriggerEvents gives
// the QuestRequirement, GameResults, GameSettlement and ValueType the PLAY_GAMES kinds); EventValue
// is the progress to reach.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class QuestConfig : Singleton<QuestConfig>
{
    private Dictionary<string, QuestConfigInfo> configInfos = new Dictionary<string, QuestConfigInfo>();

    private QuestConfig()
    {
    }

    public void InitConfigInfo(JsonData data)
    {
        configInfos.Clear();
        JsonData quests = data == null ? null : BasicFunc.readJson(data, "Quests");
        if (quests == null || !quests.IsObject)
        {
            return;
        }

        foreach (string questID in quests.Keys)
        {
            JsonData quest = quests[questID];
            JsonData requirementData = BasicFunc.readJson(quest, "Requirement");

            QuestRequirement requirement = ReadEnum(data, "TriggerEvents", requirementData, "Event", QuestRequirement.PLAY_GAMES);
            QuestConfigInfo info;
            if (requirement == QuestRequirement.PLAY_GAMES)
            {
                QuestConfigInfoPlayGames playGames = new QuestConfigInfoPlayGames();
                playGames.gameResult = ReadEnum(data, "GameResults", requirementData, "Result", QuestConfigInfoPlayGames.GameResult.NONE);
                playGames.settlement = ReadEnum(data, "GameSettlement", requirementData, "Settlement", QuestConfigInfoPlayGames.Settlement.NONE);
                playGames.calcType = ReadEnum(data, "ValueType", requirementData, "SettlementType", QuestConfigInfoPlayGames.CalcType.TOTAL);
                playGames.settlementValue = ReadInt(requirementData, "SettlementValue");
                info = playGames;
            }
            else
            {
                info = new QuestConfigInfo();
            }

            info.questID = questID;
            info.requirement = requirement;
            info.name = BasicFunc.readAsString(quest, "Name", questID);
            info.desc = BasicFunc.readAsString(quest, "Desc", string.Empty);
            info.iconIndex = BasicFunc.readAsInt(quest, "Icon", 0);
            info.totalProcess = ReadInt(requirementData, "EventValue");

            JsonData modes = BasicFunc.readJson(quest, "Mode");
            if (modes != null && modes.IsArray)
            {
                for (int i = 0; i < modes.Count; i++)
                {
                    GameType type;
                    if (Enum.TryParse(modes[i].ToString(), true, out type) && !info.gameType.Contains(type))
                    {
                        info.gameType.Add(type);
                    }
                }
            }

            JsonData rewards = BasicFunc.readJson(quest, "Rewards");
            if (rewards != null && rewards.IsObject)
            {
                foreach (string currency in rewards.Keys)
                {
                    CurrencyType type = EnumNameInProtocolHelper.ToCurrencyType(currency);
                    if (type == CurrencyType.NULL || rewards[currency] == null)
                    {
                        continue;
                    }
                    info.rewards.Add(new QuestReward(type, BasicFunc.readAsInt(rewards, currency, 0)));
                }
            }

            configInfos[questID] = info;
        }
    }

    private static int ReadInt(JsonData data, string key)
    {
        return data == null ? 0 : BasicFunc.readAsInt(data, key, 0);
    }

    /// <summary>
    /// The number under valueKey is turned into its name through the map, and the name into the
    /// enum member; with no map entry the number is taken as the member's value.
    /// </summary>
    private static T ReadEnum<T>(JsonData config, string mapKey, JsonData requirement, string valueKey, T def) where T : struct
    {
        if (requirement == null || !requirement.ContainsKey(valueKey))
        {
            return def;
        }
        int value = BasicFunc.readAsInt(requirement, valueKey, 0);
        JsonData map = BasicFunc.readJson(config, mapKey);
        if (map != null && map.IsObject)
        {
            foreach (string name in map.Keys)
            {
                if (BasicFunc.readAsInt(map, name, int.MinValue) != value)
                {
                    continue;
                }
                T result;
                if (Enum.TryParse(name, true, out result))
                {
                    return result;
                }
                Debug.LogWarning("unknown " + typeof(T).Name + " [" + name + "]");
                return def;
            }
        }
        if (Enum.IsDefined(typeof(T), value))
        {
            return (T)Enum.ToObject(typeof(T), value);
        }
        return def;
    }

    public QuestConfigInfo GetQuestConfigInfo(string questID)
    {
        QuestConfigInfo info;
        if (configInfos.TryGetValue(questID, out info))
        {
            return info;
        }
        return null;
    }

    public Dictionary<string, QuestConfigInfo> GetAllQuestConfig()
    {
        return configInfos;
    }
}
