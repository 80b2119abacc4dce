// QuestConfigInfo: the configuration of one quest from the "quests" settings: what it asks for
// (requirement, totalProcess), in which game types it counts, its rewards and its display text.
using System.Collections.Generic;

public class QuestConfigInfo : BaseObject
{
    public string questID = string.Empty;
    public string name = string.Empty;
    public string desc = string.Empty;
    public int iconIndex;
    public QuestRequirement requirement;
    public int totalProcess;
    public List<GameType> gameType = new List<GameType>();
    public List<QuestReward> rewards = new List<QuestReward>();
}
