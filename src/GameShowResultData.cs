/*
 * Collects each player's final score, rank and rewards for showing results. GameShowResultData
 * keeps one PlayerGameResultData per id plus an order list that SetPlayer keeps sorted by score,
 * highest first, adjusting the stored ranks as entries move; GetPlayerByIndex reads entries in
 * that order.
 */
using System;
using System.Collections.Generic;

public class PlayerGameResultData
{
    public string playerID = String.Empty;
    public int rank;
    public int score;
    /// <summary>
    /// Stays true until SetPlayer gives the entry a score.
    /// </summary>
    public bool unknown = true;
    public Dictionary<CurrencyType, int> currencyReward =
                    new Dictionary<CurrencyType, int>();
    public Dictionary<ItemType, int> itemReward =
                    new Dictionary<ItemType, int>();

    /// <summary>
    /// Sets rather than adds: a second reward of the same kind replaces the first amount. Currency
    /// rewards are keyed by currencyType, all other items by their item type.
    /// </summary>
    public void AddReward(ItemType type, int amount, CurrencyType currencyType)
    {
        if (type == ItemType.Currency)
        {
            if (!currencyReward.ContainsKey(currencyType))
            {
                currencyReward.Add(currencyType, 0);
            }

            currencyReward[currencyType] = amount;
        }
        else
        {
            if (!itemReward.ContainsKey(type))
            {
                itemReward.Add(type, 0);
            }

            itemReward[type] = amount;
        }
    }

    public int GetReward(CurrencyType type)
    {
        if (currencyReward.ContainsKey(type))
        {
            return currencyReward[type];
        }

        return 0;
    }

    public int GetReward(ItemType type)
    {
        if (itemReward.ContainsKey(type))
        {
            return itemReward[type];
        }

        return 0;
    }
}

public class GameShowResultData
{
    public Dictionary<string, PlayerGameResultData> result =
        new Dictionary<string, PlayerGameResultData>();
    protected List<string> order = new List<string>();

    /// <summary>
    /// Creates an entry on first use, appended to the end of order with rank 0, so rewards can be
    /// added before any score is set.
    /// </summary>
    public PlayerGameResultData GetPlayer(string id)
    {
        if (!result.ContainsKey(id))
        {
            order.Add(id);
            result.Add(id, new PlayerGameResultData());
            result[id].playerID = id;
        }

        return result[id];
    }

    public void RemovePlayer(string id)
    {
        if (result.ContainsKey(id))
        {
            result.Remove(id);
        }

        order.Remove(id);
    }

    /// <summary>
    /// Example: order [A 100 rank 1, B 50 rank 2] and SetPlayer(C, 80): C is appended, B is lower
    /// so it becomes rank 3 and swaps below C, A is not lower so the loop stops at index 0 and C
    /// gets rank 2, giving [A, C, B]. Equal scores stop the climb, so a new score ranks after
    /// existing equal ones.
    /// </summary>
    public void SetPlayer(string id, int score)
    {
        PlayerGameResultData info = GetPlayer(id);
        info.score = score;
        info.unknown = false;

        // Take the player out of its current place; everyone after it moves up one rank.
        int pos = order.IndexOf(id);
        order.RemoveAt(pos);
        for (int i = pos; i < order.Count; ++i)
        {
            // Rank 0 marks an entry never scored, and it stays 0.
            if (result[order[i]].rank > 0)
                --result[order[i]].rank;
        }
        order.Add(id);

        int index = 0;
        // The player being set now sits at the end of order. Each lower-scored player above it
        // swaps down one step and drops one rank.
        index = order.Count - 2;
        for (; index >= 0; --index)
        {
            if (result[order[index]].score < score)
            {
                ++result[order[index]].rank;
                string str = order[index];
                order[index] = order[index + 1];
                order[index + 1] = str;
            }
            else
                break;
        }

        // Position index + 1 is where this player stopped, which as a 1-based rank is index + 2;
        // index -1 gives rank 1.
        info.rank = index + 2;
    }

    public void AddReward(string playerID, ItemType type,
                                    int amount, CurrencyType currencyType = CurrencyType.NULL)
    {
        PlayerGameResultData player = GetPlayer(playerID);
        player.AddReward(type, amount, currencyType);
    }

    public int GetCount()
    {
        return result.Count;
    }

    /// <summary>
    /// Positions follow order, so index 0 is the highest score once scores are set.
    /// </summary>
    public PlayerGameResultData GetPlayerByIndex(int index)
    {
        if (index < 0 || index >= GetCount())
            return null;

        return result[order[index]];
    }
}
