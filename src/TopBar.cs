/*
 * Top bar showing energy, coin and diamond counts and the stamina countdown. Awake subscribes to
 * currency, energy, level, VIP and stamina-time events. Each event refreshes the matching text
 * from the current player info, and large numbers are capped as "limit+". The buttons open the
 * energy purchase popup or the shop on its coin or diamond tab. Start fills every field once
 * unless the game is running as a demo.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviourUICheckable
{
    /// <summary>
    /// Display caps used by GetDisplayText; values above them show as the cap followed by "+".
    /// </summary>
    private const int MAX_COIN_DISPLAY = 999999;
    private const int MAX_DIAMOND_DISPLAY = 99999;
    private const int MAX_ENERGY_DISPLAY = 9999;

    [SerializeField]
    private Text energyText;
    [SerializeField]
    private Button energyButton;
    [SerializeField]
    private Text jdcoinText;
    [SerializeField]
    private Button coinButton;
    [SerializeField]
    private Text diamondText;
    [SerializeField]
    private Button diamondButton;
    [SerializeField]
    private Text playerPointTimer;


    protected override UICheck checkUIValidation(UICheck uiCheck)
    {
        return uiCheck.contains(energyText, "EnergyText")
                      .contains(jdcoinText, "jdcoinText")
                      .contains(diamondText, "diamondText")
                      .contains(energyButton, "energyButton")
                      .contains(coinButton, "coinButton")
                      .contains(diamondButton, "diamondButton");
    }

    void Awake()
    {
        RegisterEvent(EventSignal.CurrencyChanged, OnCurrencyChanged);
        RegisterEvent(EventSignal.EnergyChanged, OnEnergyChanged);
        RegisterEvent(EventSignal.LevelChanged, OnLevelChanged);
        RegisterEvent(EventSignal.VipLevelChanged, OnVipLevelChanged);
        RegisterEvent(EventSignal.StaminaTimeChanged, OnStaminaTimeChanged);
        BasicFunc.AddButtonClickEvent(energyButton, AddPlayPoint);
        BasicFunc.AddButtonClickEvent(coinButton, AddJDCoin);
        BasicFunc.AddButtonClickEvent(diamondButton, AddDiamond);
    }

    void Start()
    {
        // In demo mode the first fill is skipped, but the events registered in Awake can still
        // refresh the texts later.
        if (GlobalBehaviour.IsDemo)
        {
            return;
        }
        Init();
    }

    void Update()
    {

    }

    void Init()
    {
        RefreshEnergyInfo();
        RefreshCurrencyInfo(CurrencyType.Diamond);
        RefreshCurrencyInfo(CurrencyType.Coin);
        RefreshStaminaTime(Singleton<StaminaManager>.GetInstance().TimeToNextUpdate);
    }
    void OnLevelChanged(BaseObject obj)
    {
        RefreshEnergyInfo();
    }

    void OnVipLevelChanged(BaseObject obj)
    {
        // The payload is a SimpleObject<int> holding the VIP level, and the energy text, which
        // includes the max play point, is refreshed afterwards.
        SetVipLevelInfo((obj as SimpleObject<int>).val);
        RefreshEnergyInfo();
    }

    void OnCurrencyChanged(BaseObject obj)
    {
        CurrencyChangedInfo info = obj as CurrencyChangedInfo;
        RefreshCurrencyInfo(info.type);
    }

    void OnEnergyChanged(BaseObject obj)
    {
        RefreshEnergyInfo();
    }

    void OnStaminaTimeChanged(BaseObject obj)
    {
        SimpleObject<int> info = obj as SimpleObject<int>;
        RefreshStaminaTime(info.val);
    }

    void RefreshCurrencyInfo(CurrencyType type)
    {
        PlayerDetailInfo playerInfo = Singleton<UserManager>.GetInstance().GetPlayerInfo();
        if (playerInfo == null)
            return;
        long amount = playerInfo.GetCurrency(type);
        // Currency types other than Coin and Diamond change no text.
        switch (type)
        {
            case CurrencyType.Coin:
                jdcoinText.text = GetDisplayText(amount, MAX_COIN_DISPLAY);
                break;
            case CurrencyType.Diamond:
                diamondText.text = GetDisplayText(amount, MAX_DIAMOND_DISPLAY);
                break;
        }
    }

    void RefreshEnergyInfo()
    {
        PlayerDetailInfo info = Singleton<UserManager>.GetInstance().GetPlayerInfo();
        // Shown as "energy/max"; for example, energy 12000 with max 100 reads "9999+/100".
        energyText.text = GetDisplayText(info.Energy, MAX_ENERGY_DISPLAY) + "/" + info.GetMaxPlayPoint();
    }

    void RefreshStaminaTime(int time)
    {
        // int.MaxValue means there is no countdown, so the timer is hidden.
        if (time == int.MaxValue)
        {
            playerPointTimer.gameObject.SetActive(false);
        }
        else
        {
            // Seconds become mm:ss, for example 125 becomes "02:05"; D2 only pads, so 100 minutes
            // or more shows three digits.
            playerPointTimer.text = string.Format("{0:D2}:{1:D2}", time / 60, time % 60);
            playerPointTimer.gameObject.SetActive(true);
        }
    }

    string GetDisplayText(long val, int limit)
    {
        // The test is strictly greater, so 999999 coins show as is and 1000000 shows "999999+".
        if (val > limit)
            return limit + "+";
        else
            return val.ToString();
    }

    void SetVipLevelInfo(int vipLevel)
    {

    }
    void AddPlayPoint()
    {
        StaminaSetting setting = Singleton<StaminaManager>.GetInstance().Setting;
        // When the stamina cost check fails, the energy popup is not opened.
        if (!MonoBaseManager.staticCheckCost(setting.costData))
        {
            return;
        }

        Singleton<PageController>.GetInstance().PopUpPage(PageEnum.BUY_ENERGY_PAGE);
    }

    void AddJDCoin()
    {
        // ShopPage.SendArg uses this name to choose the tab to select.
        ShopPage.ArgStruct arg = new ShopPage.ArgStruct(ShopPage.SHOP_NAME_COIN);
        Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.SHOP_PAGE, arg);
    }

    void AddDiamond()
    {
        ShopPage.ArgStruct arg = new ShopPage.ArgStruct(ShopPage.SHOP_NAME_DIAMOND);
        Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.SHOP_PAGE, arg);
    }

    void HandleOpenPlayer()
    {
    }    
}
