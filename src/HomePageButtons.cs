/*
 * Wires the home page's buttons to page navigation and sets their visibility. Quest and shop open
 * through transferToNewPage, and account, settings and mail through PopUpPage. Quest, mail and the
 * account button get red-point markers from RedPointManager at one shared offset. The friend
 * button's parent is shown only when the SDK's app channel is "zenvalor", and settings only when
 * Config.Data.userIsQC is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePageButtons : MonoBehaviour
{
    [SerializeField]
    private Button questButton;

    [SerializeField]
    private Button friendButton;

    [SerializeField]
    private Button zenvalorManagerButton;

    [SerializeField]
    private Button shopButton;

    [SerializeField]
    private Button settingsButton;

    //弹窗按钮
    [SerializeField]
    private Button mailButton;

    /// <summary>
    /// One offset is shared by all three red-point registrations below.
    /// </summary>
    private Vector2 redPointPos = new Vector2(-9.5f, -9.5f);

    void Awake()
    {
        BasicFunc.AddButtonClickEvent(questButton, OnQuestButtonClick);
        BasicFunc.AddButtonClickEvent(friendButton, OnFriendButtonClick);
        BasicFunc.AddButtonClickEvent(zenvalorManagerButton, OnZenvaLorButtonClick);
        BasicFunc.AddButtonClickEvent(shopButton, OnShopButtonClick);
        BasicFunc.AddButtonClickEvent(settingsButton, OnSettingsButtonClick);
        BasicFunc.AddButtonClickEvent(mailButton, OnMailButtonClick);

        // Visibility is decided once, in Awake, and is not re-checked later.
        CheckFriendButtonVisible();

        Singleton<RedPointManager>.GetInstance().RegisterRedPoint(questButton.gameObject, RedPointType.QUEST, "", redPointPos);
        Singleton<RedPointManager>.GetInstance().RegisterRedPoint(mailButton.gameObject, RedPointType.MAIL, "", redPointPos);
        Singleton<RedPointManager>.GetInstance().RegisterRedPoint(zenvalorManagerButton.gameObject, RedPointType.ZENVALOR, "", redPointPos);

        settingsButton.gameObject.SetActive(Config.Data.userIsQC);
    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    // 这一步应该要在ZenvaLorSDK完成初始化之后才能进行
    // 这里没办法进行完全的控制
    void CheckFriendButtonVisible()
    {
        bool isZenvalor = false;
        try
        {
            // Any null along the SDK chain throws, which is caught and logged; isZenvalor then
            // stays false and the friend group is hidden.
            isZenvalor = GlobalBehaviour.ZenvaLorSDKManager.sdkData.app_channel == "zenvalor";
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogException(e);
        }
        // The button's parent is toggled, so everything grouped with the friend button shows or
        // hides with it.
        friendButton.transform.parent.gameObject.SetActive(isZenvalor);
    }
    
    private void OnQuestButtonClick()
    {
        Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.QUEST_PAGE, null);
    }
    
    private void OnFriendButtonClick()
    {
        GlobalBehaviour.EplayManager.ShowPage(NEEplayPage.PAGE_MYBUDDIES);
    }

    private void OnZenvaLorButtonClick()
    {
        Singleton<PageController>.GetInstance().PopUpPage(PageEnum.ACCOUNT_PAGE);
    }

    private void OnSettingsButtonClick()
    {
        Singleton<PageController>.GetInstance().PopUpPage(PageEnum.DANCE_SETTING_PANEL);
    }

    private void OnShopButtonClick()
    {
        Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.SHOP_PAGE, null);
    }
    
    private void OnMailButtonClick()
    {
        Singleton<PageController>.GetInstance().PopUpPage(PageEnum.MAIL_PAGE);
        
    }
}
