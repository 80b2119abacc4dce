/*
 * Drives the touch-mode song picker on top of the shared mobile picker. It loads the touch catalog
 * into the list view, picks the default song, and sends song clicks either to the difficulty popup
 * or to the unlock panel. Awake may redirect first-time players to the touch tutorial, then wires
 * the management, back and unlock hooks. Start must build the list before it selects the default
 * song.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PlatformBaseDiff;
using JalveVia;

public class ChooseSongMobileTouch : ChooseSongMobile
{
    [SerializeField]
    private Button m_songManagementButton;
    [SerializeField]
    private Button m_backButton;

    protected override void Awake()
    {
        // The tutorial redirect is requested before base.Awake, so the page transfer is issued
        // before the base picker sets itself up.
        if (Singleton<TutorialManager>.GetInstance().EnterTouchTutorialFirstTime())
        {
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.TOUCH_TUTORIAL);
        }
        base.Awake();
        BasicFunc.AddButtonClickEvent(m_songManagementButton, () => {
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.TOUCH_SONG_MANAGE);
        });
        BasicFunc.AddButtonClickEvent(m_backButton, () => {
            // The back handler passes the server page and then the home page, in that order, to
            // the switch back to dance mode.
            List<PageEnum> backPage = new List<PageEnum>();
            backPage.Add(PageEnum.CHOOSE_SERVER);
            backPage.Add(PageEnum.HOME);
            Singleton<AppModeManager>.GetInstance().ChangeMode(AppMode.Dance, backPage);
        },AudioPathHelper.GetInstance().GetJDCMCmUiMainValidBackOs());
        unlockPanel.OnSongUnlockDelegate += OnSongUnlock;
    }

    //解锁歌曲
    void OnSongUnlock(string songID)
    {
        Singleton<UserManager>.GetInstance().CurrentUserPlayer.TouchSongUnlocked(songID);

        // A song can have more than one row object in the list, so every view returned for it is
        // switched to unlocked, not just the one that was clicked.
        List<GameObject> views = listView.GetSongView(songID);
        for (int i = 0; i < views.Count; i++)
        {
            ChooseSongItemTouch view = views[i].GetComponent<ChooseSongItemTouch>();
            view.SetUnlock(true);
        }
    }

    protected override void Start()
    {
        InitSongList();
        InitCurrentSongInfo();
    }

    private void InitSongList()
    {
        listView.SetCategoriesFromTouchSongData();
        listView.SetSongs(TelbeLia.TouchSongData.GetInstance().getCatalogInfo());
        initSongList = true;
    }

    protected override void ShowUnlockPanel()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopOutOs());
        songListPanel.SetActive(false);
        unlockPanel.Open(currentSongID, GameType.TOUCH);
    }

    private void InitCurrentSongInfo()
    {
        // This guard stops the method from running before InitSongList has filled the list; Start
        // calls the two methods in that order.
        if (!initSongList)
        {
            return;
        }
        string tmpSongId = string.Empty;
        string tmpCatalog = string.Empty;
        TelbeLia.TouchSongData.GetInstance().getDefaultCatalog(out tmpSongId, out tmpCatalog);
        SongNavRest(tmpSongId, tmpCatalog, false);
    }

    protected override void OnSongClick(string songID, string catalog, ChooseSong.State state)
    {
        switch (state)
        {
            case ChooseSong.State.Confirm:
                TelbeLia.NavigationController.GetInstance().SongID = songID;
                Singleton<PageController>.GetInstance().PopUpPage(PageEnum.TOUCH_CHOOSE_DIFFICULTY);
                break;
            case ChooseSong.State.Unlock:
                ShowUnlockPanel();
                break;
            default:
                break;
        }
    }

    protected override bool CheckSongValid(string songID, string catalog)
    {
        return true;
    }

    protected override bool CheckSongUnlock(string songID)
    {
        // This is the same unlock rule as the tile's Init: either an unlock recorded for the
        // player or a free touch song.
        return Singleton<UserManager>.GetInstance().CurrentUserPlayer.IsTouchSongUnlock(songID) || Singleton<SongData>.GetInstance().IsFreeSongTouch(songID);
    }

    public override void AskBack()
    {
        m_backButton.onClick.Invoke();
    }
}
