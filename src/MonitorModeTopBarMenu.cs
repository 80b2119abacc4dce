/*
 * Drives a pop-up menu with a shield behind it: the menu button shows both, and the shield button
 * or any menu action hides both. The player-list and settings actions open their pages through the
 * page controller before closing. The auto-dance action only closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonitorModeTopBarMenu : MonoBehaviourExtend
{
    [SerializeField]
    Button menuButton;
    [SerializeField]
    Button menuShieldButton;

    [SerializeField]
    GameObject menuShield;
    [SerializeField]
    GameObject menu;

    [SerializeField]
    Button autoDanceButton;
    [SerializeField]
    Button playerListButton;
    [SerializeField]
    Button settingButton;

    private void Awake()
    {
        // Closing first makes the menu and shield start hidden, whatever their state was in the
        // scene.
        CloseMenu();
        BasicFunc.AddButtonClickEvent(menuButton, OpenMenu);
        BasicFunc.AddButtonClickEvent(menuShieldButton, CloseMenu);

        BasicFunc.AddButtonClickEvent(autoDanceButton, OnAutoDanceButtonClick);
        BasicFunc.AddButtonClickEvent(playerListButton, OnPlayerListButtonClick);
        BasicFunc.AddButtonClickEvent(settingButton, OnSettingButtonButtonClick);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OpenMenu()
    {
        menuShield.SetActive(true);
        menu.SetActive(true);
    }

    void CloseMenu()
    {
        menuShield.SetActive(false);
        menu.SetActive(false);
    }

    void OnAutoDanceButtonClick()
    {
        CloseMenu();
    }

    void OnPlayerListButtonClick()
    {
        Singleton<PageController>.GetInstance().PopUpPage(PageEnum.ROOM_PLAYER_MANAGE);
        CloseMenu();
    }

    void OnSettingButtonButtonClick()
    {
        Singleton<PageController>.GetInstance().PopUpPage(PageEnum.MONITOR_SETTING_PANEL);
        CloseMenu();
    }
}
