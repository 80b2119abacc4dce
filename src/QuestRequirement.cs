// QuestRequirement: what a quest asks for; QuestInfoCreator picks the quest class by it.
public enum QuestRequirement
{
    ITEM_USE = 0,
    BUY_ENERGY = 1,
    SHARE = 2,
    LOTTERY = 3,
    VIP = 4,
    PLAY_GAMES = 5,
}
