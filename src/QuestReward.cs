// QuestReward: one currency reward of a quest, from the quest's "Rewards" object in the settings
// ({"Coin": 100, "Diamond": 5}).
public class QuestReward
{
    public CurrencyType rewardType;
    public int amount;

    public QuestReward(CurrencyType rewardType, int amount)
    {
        this.rewardType = rewardType;
        this.amount = amount;
    }
}
