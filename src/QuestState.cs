// QuestState: a quest is accepted (working on it), then finished, then its reward received.
// (ACCPETED is spelt as the code spells it.)
public enum QuestState
{
    ACCPETED = 0,
    FINISHED = 1,
    REWARD_RECEIVED = 2,
}
