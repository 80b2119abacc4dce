/*
 * One row in the booster list: shows an item's icon, name, description, price and owned count, and
 * toggles between selected and unselected. Selecting an item the player owns none of charges its
 * price to the running total through CurrencyCost and marks it to buy. If the player owns some, it
 * is marked to consume with no charge. Owned counts follow the item-count event until the game
 * registers.
 */
#region

using JalveVia;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace TelbeLia
{
public class ChooseItemRow : MonoBehaviourExtend
{
    [SerializeField] private Image m_itemImg;
    [SerializeField] private Text m_itemCount;
    [SerializeField] private Text m_itemName;
    [SerializeField] private Text m_itemDescription;
    [SerializeField] private Image m_currencyType;
    [SerializeField] private Text m_currencyCost;
    [SerializeField] private GameObject m_selectBtn;
    [SerializeField] private GameObject m_disSelectBtn;
    [SerializeField] private GameObject m_itemCountArea;
    [SerializeField] private GameObject m_normalBG;
    [SerializeField] private GameObject m_highlightBG;
    [SerializeField] private GameObject m_highlightEffect;

    private CurrencyType m_currencyId;
    private float m_cost;
    /// <summary>
    /// Mirrors the last select call that went through; a failed charge leaves it unchanged.
    /// </summary>
    private bool m_selected;
    public JalveVia.ItemSetting ItemInfo
    {
        get { return this.m_itemInfo; }
    }

    public bool Selected
    {
        get { return this.m_selected; }
    }

    private JalveVia.ItemSetting m_itemInfo;
    private ChooseItemList m_chooseItemListScript = null;
    /// <summary>
    /// Set once a successful registration is reported and never cleared; after that the displayed
    /// count stops updating.
    /// </summary>
    private bool m_gameRegistered = false;

    void Awake()
    {
        this.RegisterEvent(EventSignal.ItemCountChanged, this.OnItemCountChanged);
        NavigationController.GetInstance().OnGameRegistered += OnGameRegistered;

        BasicFunc.AddButtonClickEvent(m_selectBtn.GetComponent<Button>(), delegate { this.select(true); },
            AudioPathHelper.GetInstance().GetJDCMCmUicheckOs());
        BasicFunc.AddButtonClickEvent(m_disSelectBtn.GetComponent<Button>(), delegate { this.select(false); },
            AudioPathHelper.GetInstance().GetJDCMCmUiUncheckOs());
    }

    private void OnGameRegistered(bool result)
    {
        if (result)
            this.m_gameRegistered = true;
    }

    /// <summary>
    /// Must run before select, which needs the list reference, currency and cost stored here.
    /// </summary>
    public void Init(ItemSetting item, ChooseItemList list)
    {
        m_itemInfo = item;
        this.m_chooseItemListScript = list;
        string itemId = item.ItemID;
        BasicFunc.LoadImage(m_itemImg, AssetBundleLinkObject.GetInstance().GetBoosterIcon(itemId), false);
        BasicFunc.LoadImage(m_currencyType,
            AssetBundleLinkObject.GetInstance().GetCurrencyIcon(item.Cost.currencyType), false);
        int count = UserManager.GetInstance().CurrentUserPlayer.GetItemCount(itemId);
        // Every row starts unselected, with the select button shown and the deselect button
        // hidden.
        m_selectBtn.SetActive(true);
        m_disSelectBtn.SetActive(false);
        CheckRemainingCountState(count);
        m_itemName.text = item.ItemName;
        m_itemDescription.text = item.Desc;
        m_currencyCost.text = item.Cost.costs.ToString();
        m_currencyCost.color = ChooseItemList.GetInstance().GetCurrencyColor(item.Cost.currencyType);
        m_currencyId = item.Cost.currencyType;
        m_cost = item.Cost.costs;
    }

    private void CheckRemainingCountState(int remainCount)
    {
        // A count of zero or less hides the count badge entirely.
        if (remainCount > 0)
        {
            m_itemCountArea.SetActive(true);
            m_itemCount.text = remainCount.ToString();
        }
        else
        {
            m_itemCountArea.SetActive(false);
        }
    }

    public void select(bool flag)
    {
        // The branch uses the count at click time: zero owned means pay for it, and any other
        // count means consume from stock.
        int itemCount = UserManager.GetInstance().CurrentUserPlayer.GetItemCount(m_itemInfo.ItemID);
        if (itemCount == 0)
        {
            // Selecting adds the price and deselecting subtracts it. For example, a 50-coin item
            // takes the coin total from 0 to 50 and back to 0; CurrencyCostItem clamps the total
            // at zero.
            float changeCost = 0;
            if (flag)
            {
                changeCost = this.m_cost;
            }
            else
            {
                changeCost = -this.m_cost;
            }

            bool changeResult = CurrencyCost.GetInstance().AddCost(this.m_currencyId, changeCost);
            // A failed charge returns before the sets or the visuals change.
            if (!changeResult)
            {
                return;
            }

            if (flag)
            {
                this.m_chooseItemListScript.AddBoosterToBuy(this.m_itemInfo.ItemID);
            }
            else
            {
                this.m_chooseItemListScript.RemoveBoosterToBuy(this.m_itemInfo.ItemID);
            }
        }
        else if (flag)
        {
            this.m_chooseItemListScript.AddBoosterToConsume(this.m_itemInfo.ItemID);
        }
        else
        {
            this.m_chooseItemListScript.RemoveBoosterToConsume(this.m_itemInfo.ItemID);
        }


        // The select and deselect buttons, and the normal and highlight backgrounds, are always
        // shown opposite each other.
        m_selected = flag;
        m_selectBtn.SetActive(!flag);
        m_disSelectBtn.SetActive(flag);
        m_normalBG.SetActive(!flag);
        m_highlightBG.SetActive(flag);
        m_highlightEffect.SetActive(flag);
    }

    public void OnItemCountChanged(BaseObject obj)
    {
        if (this.m_gameRegistered)
            return;

        // The payload carries the item id in val0 and the count change in val1, of which only
        // curVal is used; only this row's item updates the badge.
        var evt = obj as SimpleObject<string, DataChangedObject<int>>;
        if (evt.val0 == m_itemInfo.ItemID)
        {
            int remain = evt.val1.curVal;
            CheckRemainingCountState(remain);
        }
    }
} // class ChooseItemRow
// namespace
}
