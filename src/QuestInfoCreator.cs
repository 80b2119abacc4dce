/*
 * Maps each quest requirement to the QuestInfo subclass that tracks it, so each quest object
 * registers the right event handlers.
 */
using System;
using System.Collections.Generic;

public class QuestInfoCreator : Singleton<QuestInfoCreator>
{
    Dictionary<QuestRequirement, Type> questListenerClass = new Dictionary<QuestRequirement, Type>();

    protected QuestInfoCreator()
    {
        questListenerClass[QuestRequirement.ITEM_USE] = typeof(QuestInfoItemUse);
        questListenerClass[QuestRequirement.BUY_ENERGY] = typeof(QuestInfo);
        questListenerClass[QuestRequirement.SHARE] = typeof(QuestInfo);
        questListenerClass[QuestRequirement.LOTTERY] = typeof(QuestInfo);
        questListenerClass[QuestRequirement.VIP] = typeof(QuestInfo);
        questListenerClass[QuestRequirement.PLAY_GAMES] = typeof(QuestInfoPlayGames);
    }

    public QuestInfo CreateQuestInfo(QuestRequirement req)
    {
        // Requirements with no entry get a plain QuestInfo, which subscribes to nothing.
        if (!questListenerClass.ContainsKey(req))
            return new QuestInfo();

        // The "as" cast yields null if the created object is not a QuestInfo.
        return BasicFunc.GetObjectByType(questListenerClass[req]) as QuestInfo;
    }
}
