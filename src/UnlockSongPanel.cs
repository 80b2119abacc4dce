/*
 * Panel that lets the player pay coins or diamonds to unlock one song. Open stores the song and
 * game type, shows the panel and calls RefreshUI. RefreshUI reads that type's unlock condition
 * from SongData and shows a coin or diamond option for each positive cost; an already unlocked
 * song shows neither. The shown song also follows SongPreSelect events and is refreshed when room
 * unlocks are reset. A currency button checks the balance, then sends an unlock request. On
 * success it pops up the success page, applies the changed data, raises OnSongUnlockDelegate and
 * closes.
 */
using UnityEngine;
using JalveVia;
using UnityEngine.UI;
using LitJson;

public class UnlockSongPanel : MonoBehaviourExtend
{
    [SerializeField] Button backButton;
    [SerializeField] Button jdcoinUnlockButton;
    [SerializeField] Button diamondUnlockButton;
    [SerializeField] GameObject jdcoinUnlockPanel;
    [SerializeField] GameObject diamondUnlockPanel;
    [SerializeField] Text coinText;
    [SerializeField] Text diamondText;

    /// <summary>
    /// Raised by Close, including after a successful unlock. ChooseSongMobile uses it to bring the
    /// song list back.
    /// </summary>
    public BasicDelegateV OnCloseDelegate;
    public BasicDelegateV<string> OnSongUnlockDelegate;

    /// <summary>
    /// Set by Open and by SongPreSelect events. The events keep the previously opened
    /// currentSongType.
    /// </summary>
    string currentSongID;
    GameType currentSongType;

    bool curSongUnlocked = false;

    int coinCost;
    int diamandCost;

    void Awake()
    {
        RegisterEvent(EventSignal.ResetRoomUnlockedSongs, OnResetRoomUnlockedSongs);
        RegisterEvent(EventSignal.SongPreSelect, OnSongPreselect);
        BasicFunc.AddButtonClickEvent(jdcoinUnlockButton, OnCoinButtonClick);
        BasicFunc.AddButtonClickEvent(diamondUnlockButton, OnDiamondButtonClick);
        BasicFunc.AddButtonClickEvent(backButton, buttonClose);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Open(string songID, GameType type)
    {
        this.currentSongID = songID;
        this.currentSongType = type;
        gameObject.SetActive(true);
        RefreshUI();
    }

    /// <summary>
    /// A cost of zero hides that currency's panel. For example, coin 200 and diamond 0 show only
    /// the coin option.
    /// </summary>
    void SetUnlockCondition(long coin, long diamond)
    {
        coinText.text = coin.ToString();
        diamondText.text = diamond.ToString();
        jdcoinUnlockPanel.SetActive(coin > 0);
        diamondUnlockPanel.SetActive(diamond > 0);
    }

    void RefreshUI()
    {
        bool unlocked = false;
        var room = AlleRio.GameManager.GetInstance().GetRoom();
        if (room != null && room.IsSongUnlocked(currentSongID))
        {
            unlocked = true;
        }

        if (unlocked)
        {
            this.SetUnlockCondition(0, 0);
            return;
        }

        SongDataInfo data = SongData.GetInstance().GetSong(currentSongID);
        SongUnlockCondition condition = null;

        switch (currentSongType)
        {
            case GameType.DANCE:
                condition = data.unlockCondition;
                break;
            case GameType.TOUCH:
                condition = data.unlockConditionTouch;
                break;
        }

        // Only PAY sets new costs. Under VIP, the costs and panels keep whatever values they had
        // before.
        switch (condition.payCondition)
        {
            case PayCondition.PAY:
                this.coinCost = condition.coin;
                this.diamandCost = condition.diamond;
                this.SetUnlockCondition(this.coinCost, this.diamandCost);
                break;
            case PayCondition.VIP:
                break;
        }
    }
    /// <summary>
    /// 检查不通过将会出现货币不足弹窗
    /// </summary>
    void OnCoinButtonClick()
    {
        bool findEnoughCoin = MonoBaseManager.staticCheckCost(new CostData(CurrencyType.Coin, coinCost), true, null);
        if (!findEnoughCoin)
        {
            return;
        }

        UnlockCurrentSong(CurrencyType.Coin);
    }
    /// <summary>
    /// 检查不通过将会出现货币不足弹窗
    /// </summary>
    void OnDiamondButtonClick()
    {
        bool findEnoughDiamond = MonoBaseManager.staticCheckCost(new CostData(CurrencyType.Diamond, diamandCost), true, null);
        if (!findEnoughDiamond)
        {
            return;
        }

        UnlockCurrentSong(CurrencyType.Diamond);
    }
    public void Close()
    {
        // Returning when already hidden keeps OnCloseDelegate from firing twice for one close.
        if (!gameObject.activeSelf)
            return;
        gameObject.SetActive(false);
        if (OnCloseDelegate != null)
            OnCloseDelegate();
    }
    void buttonClose()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs()); 
        Close();
    }

    void UnlockCurrentSong(CurrencyType unlockType)
    {
        // Copying the ID ties the reply to this song even if currentSongID changes before the
        // reply arrives.
        string songID = currentSongID;
        string str = AlleRio.MessageHelper.GetInstance().createUnlockSongObject(currentSongID, currentSongType, unlockType);
        Singleton<ThreadHelperBase>.GetInstance().RequestResponse(str, (success, dat, send) => {
            if (success)
            {
                PageController.GetInstance().PopUpPage(PageEnum.UNLOCK_SONG_SUCCESS_PAGE, new SimpleObject<string>(songID));
                UserManager.GetInstance().CurrentUserPlayer.OnChangedData(dat["changedData"]);

                if (OnSongUnlockDelegate != null)
                    OnSongUnlockDelegate(songID);

                Close();
            }
            // Returns false whether or not the request succeeded. A failure leaves the panel open
            // and changes nothing.
            return false;
        });
    }

    void OnResetRoomUnlockedSongs(BaseObject obj)
    {
        RefreshUI();
    }

    void OnSongPreselect(BaseObject obj)
    {
        if (obj is SimpleObject<string, string>)
        {
            string songID = (obj as SimpleObject<string, string>).val0;
            this.currentSongID = songID;
            RefreshUI();
        }
    }
}
