/*
 * Builds the booster list for the item-choosing screen and collects the player's picks. Init
 * spawns one ChooseItemRow per booster-pool entry. Rows call back into the add and remove methods
 * to track boosters to buy (charged now) and boosters to consume (already owned). StartGame checks
 * diamond, coin and stamina, rebuilds the equipped buffs and sends the start message.
 */
#region

using System.Collections.Generic;
using static Config;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using JalveVia;

#endregion

namespace TelbeLia
{
public class ChooseItemList : MonoBehaviour
{
    [SerializeField] private AssetBundleLinkProperty m_currencyAsset0;
    [SerializeField] private AssetBundleLinkProperty m_currencyAsset1;
    [SerializeField] private GameObject m_itemRowPrefab;
    /// <summary>
    /// Static handle set in Awake, so the last list to wake wins; rows read currency colors through
    /// it.
    /// </summary>
    private static ChooseItemList instance;
    /// <summary>
    /// HashSets, so picking the same item twice records it once, and removing an id that is not
    /// present does nothing.
    /// </summary>
    private HashSet<string> m_boostersToBuy = new HashSet<string>();
    private HashSet<string> m_boostersToConsume = new HashSet<string>();

    public static ChooseItemList GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Init();
    }

    private void Init()
    {
        // Any children already under this object are removed first, so the list holds only the
        // rows built here.
        BasicFunc.ClearChildren(gameObject);

        Dictionary<string, ItemSetting> boosterPool = BoosterManager.GetInstance().BoosterPool;
        foreach (KeyValuePair<string, ItemSetting> pair in boosterPool)
        {
            ItemSetting boosterData = pair.Value;
            GameObject go = Instantiate(m_itemRowPrefab) as GameObject;
            go.SetParent(this.gameObject);
            go.GetComponent<ChooseItemRow>().Init(boosterData, this);
        }
    }

    public string GetCurrencyAsset(CurrencyType currencyType)
    {
        string asset = string.Empty;

        switch (currencyType)
        {
            case CurrencyType.Coin:
                asset = m_currencyAsset0.relativePath;
                break;
            case CurrencyType.Diamond:
                asset = m_currencyAsset1.relativePath;
                break;
        }

        // The asset path is used as a format string with the enum's integer value as argument 0; a
        // currency other than coin or diamond leaves the path empty and gives an empty result.
        return string.Format(asset, (int) currencyType);
    }

    public Color GetCurrencyColor(CurrencyType currencyType)
    {
        Color color = Color.white;
        switch (currencyType)
        {
            case CurrencyType.Coin:
                color = new Color(1f, 0.90588236f, 0.5176471f);
                break;
            case CurrencyType.Diamond:
                color = new Color(0.50980395f, 0.92156863f, 1f);
                break;
        }

        return color;
    }

    public void AddBoosterToBuy(string itemID)
    {
        m_boostersToBuy.Add(itemID);
    }

    public void RemoveBoosterToBuy(string itemID)
    {
        this.m_boostersToBuy.Remove(itemID);
    }

    public void AddBoosterToConsume(string itemID)
    {
        this.m_boostersToConsume.Add(itemID);
    }

    public void RemoveBoosterToConsume(string itemID)
    {
        this.m_boostersToConsume.Remove(itemID);
    }

    public void StartGame(Button btn)
    {
        // Checks run in order diamond, coin, stamina; the first shortfall returns with nothing
        // changed and the button still enabled.
        float curDiamondCost = CurrencyCost.GetInstance().m_currencyCost1.m_cost;
        bool isDiamondEnough = MonoBaseManager.staticCheckCost(new CostData(CurrencyType.Diamond, curDiamondCost));
        if (!isDiamondEnough)
            return;

        float curCoinCost = CurrencyCost.GetInstance().m_currencyCost0.m_cost;
        bool isCoinEnough = MonoBaseManager.staticCheckCost(new CostData(CurrencyType.Coin, curCoinCost));
        if (!isCoinEnough)
            return;

        int consumeStamina = StaminaManager.GetInstance().Setting.TouchCost;
        bool isEnough = StaminaManager.GetInstance().IsStaminaEnough(consumeStamina);
        if (!isEnough)
            return;

        // Bought and owned boosters get the same buff call after avatar buffs; the split between
        // the two sets only affects how ChooseItemRow charged for them.
        BoosterManager.GetInstance().ClearEquipItems();
        BoosterManager.GetInstance().AddAvatarBuffs();
        foreach (var id in m_boostersToBuy)
        {
            BoosterManager.GetInstance().AddItemBuffs(ItemManager.GetInstance().GetItemSettingById(id));
        }

        foreach (var id in m_boostersToConsume)
        {
            BoosterManager.GetInstance().AddItemBuffs(ItemManager.GetInstance().GetItemSettingById(id));
        }

        // Disabled before the message is sent, so repeated taps cannot start the game twice.
        btn.enabled = false;
        NavigationController.GetInstance().SendStartGameMsg();
    }
} // class ChooseItemList
// namespace
}
