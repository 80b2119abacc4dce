/*
 * Popup that lets the player buy a fixed amount of energy. Awake wires the cancel and buy buttons
 * and fills the amount and cost texts from StaminaManager's setting. Buying checks the cost
 * locally, raises a currency animation event from the button's position, sends an energy buy
 * request and closes straight away. The reply is handled later in OnBuyEnergyNotify, which passes
 * the changed data to the current player and to StaminaManager. Showing and hiding the popup play
 * pop-out and pop-in sounds.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using JalveVia;
using JalveVia.Mobile;

public class BuyEnergy : MonoBehaviourPopupPanel {
    [SerializeField]Button m_cancelBtn;
    [SerializeField]Button m_buyBtn;
    [SerializeField]Text m_energyCount;
    [SerializeField]Text[] m_costText;
    [SerializeField]Image[] m_currencyIcon;

    protected override void Awake()
    {
        base.Awake();
        BasicFunc.AddButtonClickEvent(m_cancelBtn, () => {
            Close();
        }, null);
        BasicFunc.AddButtonClickEvent(m_buyBtn, () => {
            SendBuyEnergyMsg(m_buyBtn);
        }, null);

        InitCostInfo();
    }

    /// <summary>
    /// m_currencyIcon is indexed by m_costText's length, so it needs at least as many entries.
    /// Every icon shows the same currency, and every label shows the same single cost.
    /// </summary>
    void InitCostInfo()
    {
        StaminaSetting setting = StaminaManager.GetInstance().Setting;
        m_energyCount.text = setting.BuyAmount.ToString();
        for(int i = 0; i < m_costText.Length; ++i)
        {
            BasicFunc.LoadImage(m_currencyIcon[i], AssetBundleLinkObject.GetInstance().GetCurrencyIcon(setting.costData.currencyType));
        }

        for (int i = 0; i < m_costText.Length; ++i)
        {
            m_costText[i].text = setting.costData.costs.ToString();
        }
    }

    string GetCurrencyString(CurrencyType type)
    {
        switch (type)
        {
            case CurrencyType.Coin:
                return "金币";
            case CurrencyType.Diamond:
                return "钻石";
        }
        return string.Empty;
    }

    void SendBuyEnergyMsg(Button btn)
    {
        // When the check fails, the popup just closes and no request is sent.
        bool haveMoney = MonoBaseManager.staticCheckCost(StaminaManager.GetInstance().Setting.costData, true, null);
        if (!haveMoney)
        {
            Close();
            return;
        }
        
        EventManager.GetInstance().SendEvent(EventSignal.CurrencyAddStart, new SimpleObject<Vector3>(btn.gameObject.transform.position), false);
        MsgEnergyBuyReq msg = MessageManager.GetInstance().Create<MsgEnergyBuyReq>();
        // Because the popup closes without waiting, the reply handler works only through managers
        // and never touches this panel's UI.
        ThreadHelperBase.GetInstance().RequestResponse(msg.ToJson(), OnBuyEnergyNotify);
        Close();
    }

    /// <summary>
    /// A failed reply changes nothing. The handler returns true in every case.
    /// </summary>
    bool OnBuyEnergyNotify(bool success, JsonData data, JsonData send)
    {
        if (success)
        {
            JsonData changedData = BasicFunc.readJson(data, "changedData");
            UserManager.GetInstance().CurrentUserPlayer.OnChangedData(changedData);
            StaminaManager.GetInstance().RefreshStaminaInfo(changedData);
        }
        return true;
    }

    void OnEnable()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopOutOs()); 
    }

    void OnDisable()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs());
    }
}
