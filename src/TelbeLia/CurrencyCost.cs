/*
 * Singleton holding the running coin and diamond totals for the item-choosing screen, each in its
 * own CurrencyCostItem. AddCost routes a signed change by currency type to the matching item and
 * returns that item's result. Any other type logs an error and returns false.
 */
using UnityEngine;
using JalveVia;
using System.Collections;

namespace TelbeLia
{
public class CurrencyCost : MonoBehaviour
{
    //目前玩家花费的代币的总和
    public CurrencyCostItem m_currencyCost0; //金币CostItem
    public CurrencyCostItem m_currencyCost1; //钻石CostItem

    private Hashtable costs;
    private static CurrencyCost instance;

    public static CurrencyCost GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        costs = new Hashtable();
    }

    //每个CostItem保存自己的值，而这个方法通过currencyId来找到对应的CostItem并增减其中的数值
    public bool AddCost(CurrencyType currencyId, float add)
    {
        // A coin or diamond slot left unassigned in the inspector also ends in the
        // unknown-currency error.
        CurrencyCostItem currencyCostItem = null;
        if (currencyId == CurrencyType.Coin)
        {
            currencyCostItem = m_currencyCost0;
        }
        else if (currencyId == CurrencyType.Diamond)
        {
            currencyCostItem = m_currencyCost1;
        }

        if (currencyCostItem == null)
        {
            Debug.LogError("unknown currency, currency = " + currencyId);
            return false;
        }

        return currencyCostItem.ChangeValue(add, currencyId);
    }

} // class CurrencyCost
// namespace
}
