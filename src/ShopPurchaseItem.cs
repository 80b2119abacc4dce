/*
 * One purchasable goods cell in the shop grid. setData stores a ShopGoodsSetting and pushes its
 * background, picture, name and cost into the UI. The buy button, wired in Awake, buys through
 * ShopManager. Goods of Type "Item" first ask for confirmation in a notify popup, and other types
 * are bought at once. Both paths send CurrencyAddStart with the button's position before buying,
 * and pass the result to onBuyRet.
 */
using UnityEngine;
using UnityEngine.UI;
using JalveVia;
using System.Text.RegularExpressions;


public class ShopPurchaseItem : MonoBehaviourUICheckable
{
    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
        return base.checkUIValidation(uiCheck).contains(BG, "BG")
                                              .contains(PIC, "PIC")
                                              .contains(TitleText, "TitleText")
                                              .contains(BuyButton, "BuyButton");
    }

    public void setData(ShopGoodsSetting goods)
    {
        m_goods = goods;
        updateUI();
    }

    void updateUI()
    {
        // Until setData supplies goods, the UI keeps whatever the prefab shows.
        if (m_goods != null)
        {
            BasicFunc.LoadImage(BG, m_goods.BG);
            BasicFunc.LoadImage(PIC, m_goods.PIC);
            TitleText.text = m_goods.DisplayName;
            BuyButton.SetCost(m_goods.cost);
        }
    }

    void Awake()
    {
        BasicFunc.AddButtonClickEvent(BuyButton.GetComponent<Button>(), () =>
        {
            // m_goods is read at click time, so it must have been set by setData before the button
            // is clicked.
            if (m_goods.Type.Equals("Item"))
            {
                // 自定义道具  弹窗确认一下
                string noRichTextName = Regex.Replace(m_goods.DisplayName, @"<.*?>", string.Empty);
                // The lazy pattern strips each rich-text tag on its own, so "<b>Gem</b>" appears
                // in the prompt as "Gem".
                string content = string.Format("确定使用 {0} 钻石购买 {1}吗?", m_goods.cost.costs, noRichTextName);
                NotifyView view = NotifyPanel.SendNotify(content);
                view.AddOKButton(() =>
                {
                    // The start event fires only after OK, so cancelling starts no currency
                    // animation and no purchase.
                    Singleton<EventManager>.GetInstance().SendEvent(EventSignal.CurrencyAddStart, new SimpleObject<Vector3>(BuyButton.gameObject.transform.position));
                    GlobalBehaviour.ShopManager.buyGoods(m_goods).callback((bool success, ShopManager.ShopResult result) =>
                    {
                        return onBuyRet(success, result);
                    });
                });
                view.AddCancelButton(null);
            }
            else
            {
                // 其他道具  直接购买
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal .CurrencyAddStart, new SimpleObject<Vector3>(BuyButton.gameObject.transform.position));
                GlobalBehaviour.ShopManager.buyGoods(m_goods).callback((bool success, ShopManager.ShopResult result) =>
                {
                    return onBuyRet(success, result);
                });
            }
        });
    }

    bool onBuyRet(bool success, ShopManager.ShopResult result)
    {
        // An error is shown only for a failed purchase that ShopManager has not already handled
        // and that carries a non-empty message; it passes 3f as the second argument.
        if (!success && !result.error_handled && result.error_message != string.Empty)
        {
            NotifyPanel.SendNotify(result.error_message, 3f);
        }
        // The callback always returns true, whatever the result.
        return true;
    }

    public Image BG;

    public Image PIC;

    public Text TitleText;

    public CurrencyButton BuyButton;

    ShopGoodsSetting m_goods;
}
