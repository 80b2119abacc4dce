/*
 * Shop panel with a tab bar of shop settings and a grid of goods for the selected tab. SendArg
 * reloads the default shop settings from ShopManager and fills the tab bar. It then selects the
 * tab named in an ArgStruct, or the first tab when there is none. Callbacks wired in Awake write
 * tab labels, refill the goods grid when a tab is selected and toggle a coming-soon overlay.
 * Moving to any other page removes the shop from the page stack.
 */
using LitJson;
using System.Collections.Generic;
using JalveVia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopPage : MonoBehaviourPanel
{
    /// <summary>
    /// Argument for SendArg naming the shop tab to open; TopBar passes one of the two SHOP_NAME
    /// constants below.
    /// </summary>
    public class ArgStruct : BaseObject
    {
        public string shopName;
        public ArgStruct(string sn)
        {
            shopName = sn;
        }
    }

    public const string SHOP_NAME_COIN = "Shop_Coin";
    public const string SHOP_NAME_DIAMOND = "Shop_Diamond";

    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
        base.checkUIValidation(uiCheck).contains(m_itemGrid, "ItemGrid")
                                       .contains(m_shopBar, "ShopBar")
                                       .contains("comingSoon", m_compingSoon);
        // The prefab checks run only for lists that are assigned, so a missing list is reported by
        // contains instead of being dereferenced here.
        if (m_shopBar != null)
        {
            uiCheck.and(m_shopBar.checkPrefab<JalveVia.ShopTab>(), "ShopBar's Prefab must be a ShopTab Component");
        }
        if (m_itemGrid != null)
        {
            uiCheck.and(m_itemGrid.checkPrefab<ShopPurchaseItem>(), "ItemGrid's Prefab must be a ShopPurchaseItem Component");
        }
        return uiCheck;
    }

    protected override void Awake()
    {
        base.Awake();

        RegisterEvent(EventSignal.PageTransfered, OnPageTransfered);

        // logic period
        m_shopBar.onItemSelectChanged += onTabSelect;
        m_shopBar.onItemCreated += onTabUpdated;
        m_itemGrid.onItemCreated += onGoodsUpdate;
    }

    void OnPageTransfered(BaseObject obj)
    {
        // The payload is expected to be a SimpleObject<PageEnum> holding the target page; any
        // target other than the shop drops the shop page from the stack.
        PageEnum target_page = (obj as SimpleObject<PageEnum>).val;
        if (target_page != PageEnum.SHOP_PAGE)
        {
            Singleton<PageController>.GetInstance().RemovePageFromStack(PageEnum.SHOP_PAGE);
        }
    }

    void initTabs()
    {
        m_shopBar.setDataList(m_settings);
    }

    void onTabUpdated(object itemData, GameObject item)
    {
        // Tab items whose data is not a ShopSetting, or that lack a ShopTab component, are left
        // unlabelled.
        ShopSetting setting = itemData as ShopSetting;
        JalveVia.ShopTab tab = item.GetComponent<JalveVia.ShopTab>();
        if (tab != null && setting != null)
        {
            tab.m_normalText.text = setting.Name;
            tab.m_selectText.text = setting.Name;
        }
    }

    void onTabSelect(object itemData, GameObject item)
    {
        ShopSetting setting = itemData as ShopSetting;
        if (setting != null)
        {
            SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
            // The grid is always refilled with the tab's goods, even when the coming-soon overlay
            // then hides it.
            m_itemGrid.setDataList(setting.goods);
            // A Privilege of exactly "ComingSoon" shows the overlay and hides the grid; any other
            // value does the reverse.
            bool isComingSoon = setting.Privilege == "ComingSoon";
            m_compingSoon.gameObject.SetActive(isComingSoon);
            m_itemGrid.gameObject.SetActive(!isComingSoon);
        }
    }

    void onGoodsUpdate(object itemData, GameObject item)
    {
        ShopGoodsSetting setting = itemData as ShopGoodsSetting;
        ShopPurchaseItem i = item.GetComponent<ShopPurchaseItem>();
        if (i != null && setting != null)
        {
            i.setData(setting);
        }
    }

    public override void SendArg(BaseObject obj)
    {
        base.SendArg(obj);

        // Settings are fetched again on every SendArg and must be set before initTabs, which hands
        // m_settings to the tab bar.
        m_settings = GlobalBehaviour.ShopManager.getDefaultShopSettings();

        initTabs();
        bool foundShop = false;

        ArgStruct arg = obj as ArgStruct;
        if (arg != null)
        {
            ShopSetting tab_setting = GlobalBehaviour.ShopManager.getShopSetting(arg.shopName);
            // A named shop is selected only if ShopManager knows it and it is in the default list;
            // otherwise the first tab is selected.
            if (tab_setting != null && m_settings.Contains(tab_setting))
            {
                m_shopBar.setSelectedData(tab_setting);
                foundShop = true;
            }
        }

        if (!foundShop)
        {
            // default to index 0
            m_shopBar.setSelectedItem(0);
        }
    }

    public override void AskBack()
    {
        Back();
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // Each time the panel is enabled, the order list is requested from the server and
        // OrderManager checks retry orders before the pop-out sound plays.
        GlobalBehaviour.OrderManager.GetOrderListFromServer();
        GlobalBehaviour.OrderManager.CheckRetryOrder();

        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopOutOs());
    }

    void OnDisable()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs());
    }


    [SerializeField]
    ListPanel m_shopBar;

    [SerializeField]
    ListPanel m_itemGrid;

    [SerializeField]
    RectTransform m_compingSoon;

    ShopPage()
    {
        // The panel asks for a back button, and AskBack simply calls Back.
        needBackButton = true;
    }

    List<ShopSetting> m_settings;
}
