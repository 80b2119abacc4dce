/*
 * Runs the home panel: it wires the mode, avatar, live-show, TV and tutorial buttons to page
 * changes or app-mode switches. On each enable it shows the mode-choice tutorial overlay when the
 * tutorial manager asks for it; otherwise it shows the announcement, and in either case it
 * requests the order list. The avatar panel gets the current user's skin at start and again
 * whenever the page is returned to. The tutorial buttons reuse the ordinary mode handlers and then
 * mark the mode as chosen. Skipping the tutorial opens an unlock popup, and closing that popup
 * shows the announcement that the tutorial had held back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JalveVia;
using Live2DModel;
using BrivoRix.Unity3d;

namespace AlleRio
{
	public class Homepage : MonoBehaviourPanel {
	
		[SerializeField] private Button logoutButton;  
	    [SerializeField] private Button danceButton;
	    [SerializeField] private Button touchButton;
	    [SerializeField] private Button storyButton;
	    [SerializeField] private Button avatarButton;
	    [SerializeField] private AvatarBodyPanel avatarBodyPanel;
	    [SerializeField] private Button danceTutorialButton;
	    [SerializeField] private Button touchTutorialButton;
	    [SerializeField] private Button skipTutorialButton;
	    [SerializeField] private GameObject tutorialObject;
	    [SerializeField] private Button m_liveBtn;
	    [SerializeField] private Button m_GameBtn;
	    [SerializeField] private Button m_starBtn;
	
		override 
		protected UICheck	checkUIValidation(UICheck uiCheck)
		{
			// Adds the mode buttons, the avatar panel and the live, game and star buttons to the
			// base checks. logoutButton is not checked, and Awake treats it as optional by testing
			// it for null.
			return base.checkUIValidation(uiCheck)
				.contains("danceButton", danceButton)
				.contains("touchButton", touchButton)
				.contains("storyButton", storyButton)
				.contains("avatarButton", avatarButton)
				.contains("avatarBodyPanel", avatarBodyPanel)
				.contains("liveBtn", m_liveBtn)
				.contains("GameBtn", m_GameBtn)
				.contains("StartBtn", m_starBtn)
			   ;
		}
	
	    private void Awake()
	    {
			if (logoutButton != null)
			{
				logoutButton.AddButtonClickEvent(Logout);
			}
	        danceButton.AddButtonClickEvent(OnDanceModeButtonClick);
	        touchButton.AddButtonClickEvent(OnTouchModeButtonClick);
	        storyButton.AddButtonClickEvent(OnStoryModeButtonClick);
	        avatarButton.AddButtonClickEvent(OnAvatarButtonClick);
	        danceTutorialButton.AddButtonClickEvent(OnDanceTutorialClick);
	        touchTutorialButton.AddButtonClickEvent(OnTouchTutorialClick);
	        skipTutorialButton.AddButtonClickEvent(SkipTutorial);
			m_liveBtn.AddButtonClickEvent(SwitchToLiveShowPage);
			m_GameBtn.AddButtonClickEvent(delegate{});
			m_starBtn.AddButtonClickEvent(SwitchToTVPage);
	        // When the tutorial needs no home page, the panel switches straight to touch mode
	        // during Awake.
	        if (TutorialManager.GetInstance().NeedNoHomePage() == true)
	        {
	            OnTouchModeButtonClick();
	        }
			
			// A failing channel lookup is only logged, so the panel still opens with the live
			// button unchanged.
			try
			{
				// On this channel the live button gets a fixed label and its Button component is
				// disabled, so clicks do nothing.
				if (SdkU3d.getChannel () == "uc_platform")
				{
					m_liveBtn.GetComponentInChildren<Text>().text = "敬请期待";
					m_liveBtn.GetComponent<Button>().enabled = false;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
	    }
		private void SwitchToTVPage()
		{
			PageController.GetInstance().transferToNewPage(PageEnum.TV_SHOW_PAGE);
		}
		private void SwitchToLiveShowPage()
		{
			PageController.GetInstance().transferToNewPage(PageEnum.LIVE_SHOW_PAGE);
		}
	
	    private void OnEnable()
		{
			// The overlay is hidden first, so it shows only when NeedShowChooseMode returns true.
			// Demo builds never show it or the announcement.
			tutorialObject.SetActive(false);
			if (!GlobalBehaviour.IsDemo)
			{	
	        	if(TutorialManager.GetInstance().NeedShowChooseMode())
	        	{
		            tutorialObject.SetActive(true);
		            TrackingManager.GetInstance().SendCheck_Point4_Mode();
					TrackingManager.GetInstance().SendTutorialStart();
	        	}
				else
				{
					// The announcement appears here only when the mode-choice overlay is not
					// shown; otherwise the skip path shows it later.
					GlobalBehaviour.LoginManager.showAnnounceMentIfNotShowed();
				}
			}
			// The order list is requested on every enable, in demo builds too.
			GlobalBehaviour.OrderManager.GetOrderListFromServer();
		}
	
		void Start ()
		{
			// The skin is set only outside demo builds, while OnPageBack refreshes it with no demo
			// check.
			if (!GlobalBehaviour.IsDemo)
			{
				SetAvatarBodyInfo();
			}
		}
	
		private void OnDanceTutorialClick()
		{
	        OnDanceModeButtonClick();
	        TutorialManager.GetInstance().SetModeChosen();
	        TrackingManager.GetInstance().SendAfter_Point4_Dancemode();
		}
	
		private void OnTouchTutorialClick()
		{
	        OnTouchModeButtonClick();
	        TutorialManager.GetInstance().SetModeChosen();
	        TrackingManager.GetInstance().SendAfter_Point4_Touchmode();
		}
	
		private void SkipTutorial()
		{
			NotifyView notify = NotifyPanel.SendNotify("您是否确定\n跳过新手引导？");
			notify.AddOKButton(delegate
			                   {
				tutorialObject.SetActive(false);
				TutorialManager.GetInstance().SetTutorialFinish();
				TutorialManager.GetInstance().SetNerverShowTutorial();
				
				// The popup's component may be missing, so the close delegate is attached only
				// when it is found.
				GameObject gameObject = PageController.GetInstance().PopUpPage(PageEnum.UNLOCK_SONG_SUCCESS_PAGE, new SimpleObject<string>("StadiumFlow"));
				UnlockSongSuccessPage successPage = gameObject.GetComponent<UnlockSongSuccessPage>();
				if (successPage)
				{
					successPage.SetCloseDelegate(onCloseSongPanel);
				}
				TrackingManager.GetInstance().SendTutorialSkip();
				TrackingManager.GetInstance().SendTutorialEnd();
			});
			notify.AddCancelButton(null);
		}
	
		private void onCloseSongPanel()
		{
			// This uses Unity's overloaded null check, which treats a destroyed page as null, so
			// the announcement is skipped if the page is gone by the time the popup closes.
			if (this != null)
			{
				GlobalBehaviour.LoginManager.showAnnounceMentIfNotShowed();
			}
		}
	
		private void OnDanceModeButtonClick()
	    {
	        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMCmUiMainValid());
			PageController.GetInstance().transferToNewPage(PageEnum.LINK_ID_INPUT);
	        TrackingManager.GetInstance().SendDanceModeButtonClick();
	    }
	
	    private void OnTouchModeButtonClick()
	    {
	        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMCmUiMainValid());
	        AppModeManager.GetInstance().ChangeMode(AppMode.Touch);
	        TrackingManager.GetInstance().SendTouchModeButtonClick();
	    }
	
	    private void OnStoryModeButtonClick()
	    {
			NotifyPanel.SendNotify("998$ to unlock").AddButton("OK", null);
	    }
	
	    private void OnAvatarButtonClick()
	    {
	        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMCmUiMainValid());
	        PageController.GetInstance().transferToNewPage(PageEnum.AVATAR_MANAGE_PAGE);
	        TrackingManager.GetInstance().SendAvatarButtonClick();
	    }
	
		private void SetAvatarBodyInfo()
		{
	        avatarBodyPanel.SetCurrentSkin(UserManager.GetInstance().CurrentUserPlayer.CurrentAvatar.CurrentSkin);
		}
	
		override public void OnPageBack(object obj)
		{
			SetAvatarBodyInfo();
		}
	
		/// <summary>
		/// Back and AskBack both go to AskQuit, so leaving the home page always asks whether to
		/// quit.
		/// </summary>
		override protected void Back()
		{
			AskQuit();
		}
	
		public void Logout()
	    {
			// If dance mode was entered from the app, logout returns to App mode instead of ending
			// the login session.
			if (AppModeManager.GetInstance().enterDanceByApp)
			{
				AppModeManager.GetInstance().ChangeMode(AppMode.App);
			}
			else
			{
				GlobalBehaviour.LoginManager.logout("null");
			}
	    }
	
		override public void AskBack()
		{
			AskQuit();
		}
	}
}
