/*
 * Runs an avatar page with three phases, each in its own child RectTransform: a main view, a skin
 * view and a level-up view. The main view lists avatars and offers buy, use, skin and level-up
 * actions. Start fills the list from the current player's owned avatars and selects the current
 * one. List selection, the button handlers, Back and OnPageBack all go through setCurrentAvatar,
 * which refreshes the banner info and the main-phase buttons. setPhase switches the active child,
 * fires a matching trigger on the middle-banner animator and reshapes the spacers and body-panel
 * anchors. Awake hands the shared body panel and particle system to both phase components.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using JalveVia;

namespace AlleRio
{
	public class AvatarPage2 : MonoBehaviourPanel {
		[SerializeField]
		protected RectTransform phaseMain;
		[SerializeField]
		protected RectTransform phaseSkin;
		[SerializeField]
		protected RectTransform phaseLevelUp;

		[SerializeField]
		protected RectTransform MiddleBanner;
		/// <summary>
		/// Cached from MiddleBanner in Start. OnPageBack and updateCurrentPhase use it without a
		/// null check, so Start must run before either of them.
		/// </summary>
		[NonSerialized]
		private Animator m_MiddleBannerAnimator = null;


		/// <summary>
		/// Spacers around the banner text, with widths set per phase: 40/200 on main, 40/0 on
		/// level-up and 20/100 on skin.
		/// </summary>
		[SerializeField]
		protected LayoutElement FirstSpace;
		[SerializeField]
		protected LayoutElement LastSpace;
		[SerializeField]
		protected Text avatarName;
		[SerializeField]
		protected AvatarQuality avatarQuality;
		[SerializeField]
		protected Text avatarLevel;
		[SerializeField]
		protected AvatarBodyPanel avatarBodyPanel;
		[SerializeField]
		protected ParticleSystem avatarParticle;

		public CurrencyButton buttonBuyAvatar;
		public Button buttonSkin;
		public Button buttonLevelUp;

		public ListPanel avatarLists;
		public Text skillName;
		public Text skillDesc;
		public Image skillIcon;
		public Image inuseTag;
		public Button buttonUse;

		public RectTransform main_panelForLock;
		public Text main_lockedInfo;

		public Image QualityBanner;
		/// <summary>
		/// Indexed by avatar quality minus one in updateAvatar_Infos. The UI check requires at
		/// least six entries.
		/// </summary>
		public Sprite[] qualitySprites;

		[NonSerialized]
		private AvatarPage2_phaseSkin _phaseSkinComp;
		[NonSerialized]
		private AvatarPage2_phaseLevelUp _phaseLevelUpComp;

		/// <summary>
		/// PHASE_NONE is the default value of both phase fields, so the first setPhase call with a
		/// real phase always rebuilds the layout.
		/// </summary>
		protected enum _PhaseEnum {
			PHASE_NONE = 0,		//Not settled yet.
			PHASE_MAIN,
			PHASE_SKIN,
			PHASE_LEVELUP,
		}
		/// <summary>
		/// m_currentPhase is the phase that was requested. m_lastUpdatedPhase is the phase the
		/// layout was last built for, which lets updateCurrentPhase skip rebuilding when the two
		/// already match.
		/// </summary>
		private _PhaseEnum m_currentPhase;
		protected _PhaseEnum m_lastUpdatedPhase;

		private AvatarPage2() : base() {
			needBackButton = true;
		}

		/// <summary>
		/// Builds a nested check. The main-phase widgets sit under phaseMain and the banner widgets
		/// under MiddleBanner, which must also carry an Animator. The body panel and particle
		/// system are checked at the top level.
		/// </summary>
		protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck) {
			base.checkUIValidation(uiCheck)
				.contains("phaseMain", MonoBehaviourUICheckable.checkUI(phaseMain)
					.contains(skillName, "Skill Name")
					.contains(skillDesc, "Skill Desc")
					.contains(skillIcon, "Skill Icon")
					.contains(buttonBuyAvatar, "buttonBuyAvatar")
					.contains(buttonSkin, "Skin")
					.contains(buttonLevelUp, "LevelUp")
					.contains("main_panelForLock", MonoBehaviourUICheckable.checkUI(main_panelForLock)
						.contains("main_LockedInfo", main_lockedInfo))
					.contains(avatarLists, "AvatarLists")
					.contains(inuseTag, "InUseTag")
					.contains(buttonUse, "buttonUse"));
			uiCheck.contains("phaseSkin", MonoBehaviourUICheckable.checkUI(phaseSkin));
			uiCheck.contains("phaseLevelUp", phaseLevelUp);

			uiCheck.contains("MiddleBanner", MonoBehaviourUICheckable.checkUI(MiddleBanner)
				.hasComponent<Animator>()
				.contains("QualityBanner", QualityBanner)
				.and(qualitySprites != null && qualitySprites.Length >= 6, "Quality Sprites should have 6 image")
				.contains("FirstSpace", FirstSpace)
				.contains("AvatarName", avatarName)
				.contains("AvatarQuality", avatarQuality)
				.contains("avatarLevel", avatarLevel)
				.contains("LastSpace", LastSpace));

			uiCheck.contains("AvatarBodyPanel", avatarBodyPanel);
			uiCheck.contains("avatarParticle", avatarParticle);
			return uiCheck;
		}


		protected override void Awake () {
			base.Awake();

			// These list events are hooked here so they are in place before Start fills the list.
			avatarLists.onItemSelectChanged += onItemSelectionChanged;
			avatarLists.onItemCreated += onItemCreated;
			avatarLists.onItemClick += onItemClick;

			// buttonBuyAvatar is a CurrencyButton, so its Button component is fetched to attach
			// the click handler.
			Button buttonBuy = buttonBuyAvatar.GetComponent<Button>();

			BasicFunc.AddButtonClickEvent(buttonBuy, handle_button_buy_click);
			BasicFunc.AddButtonClickEvent(buttonLevelUp, handle_button_levelup_click);
			BasicFunc.AddButtonClickEvent(buttonUse, handle_button_use_click);
			BasicFunc.AddButtonClickEvent(buttonSkin, handle_skin_click);

			// The phase components get the shared body panel, and the level-up phase also gets the
			// particle system, through properties that are assigned only here.
			_phaseSkinComp = phaseSkin.GetComponent<AvatarPage2_phaseSkin>();
			_phaseSkinComp.avatarBodyPanel = avatarBodyPanel;

			_phaseLevelUpComp = phaseLevelUp.GetComponent<AvatarPage2_phaseLevelUp>();
			_phaseLevelUpComp.avatarBodyPanel = avatarBodyPanel;
			_phaseLevelUpComp.avatarLevelUpParticle = avatarParticle;
		}

		/// <summary>
		/// Holds the last trigger sent to the banner animator. Start and OnPageBack resend it so
		/// the banner goes back to the current phase's state when the page is shown again.
		/// </summary>
		private string m_triggerNameNow = "GotoMain";
		public void Start() {
			if(m_MiddleBannerAnimator == null) {
				m_MiddleBannerAnimator = MiddleBanner.GetComponent<Animator>();
			}
			m_MiddleBannerAnimator.SetTrigger(m_triggerNameNow);

			// In demo mode the banner is triggered, but no phase is set and no avatar data is
			// loaded.
			if(GlobalBehaviour.IsDemo) {
				return;
			}

			setPhase(_PhaseEnum.PHASE_MAIN);
			var	avatarList = Singleton<UserManager>.GetInstance().CurrentUserPlayer.OwnedAvatars.ToList();
			this.avatarLists.setDataList(avatarList);
			this.avatarLists.setSelectedData(Singleton<UserManager>.GetInstance().CurrentUserPlayer.CurrentAvatar);
			setCurrentAvatar(Singleton<UserManager>.GetInstance().CurrentUserPlayer.CurrentAvatar);
		}

		/// <summary>
		/// On the first enable, the phase is still PHASE_NONE, so no sound plays here. The later
		/// switch to PHASE_MAIN in Start plays the same slide sound.
		/// </summary>
		private void OnEnable() {
			if(m_currentPhase != _PhaseEnum.PHASE_NONE) {
				SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUISlideVertiOs());
			}
		}

		/// <summary>
		/// In the skin phase, only the skin component is refreshed. In other phases the same avatar
		/// is passed back through setCurrentAvatar, so changes made on another page show up, such
		/// as ownership after a purchase opened the unlock page.
		/// </summary>
		public override void OnPageBack(object obj = null) {
			base.OnPageBack(obj);
			m_MiddleBannerAnimator.SetTrigger(m_triggerNameNow);
			if(m_currentPhase == _PhaseEnum.PHASE_SKIN){
				_phaseSkinComp.updateSkin();
				_phaseSkinComp.forceUpdateAvatar();
			}else{
				setCurrentAvatar(m_currentAvatar);
			}
		}

		/// <summary>
		/// Asking for the phase that is already current returns early, so no sound or banner
		/// animation is replayed.
		/// </summary>
		protected void setPhase(_PhaseEnum p) {
			if(p == m_currentPhase) {
				return;
			}
			m_currentPhase = p;
			updateCurrentPhase();
		}

		/// <summary>
		/// First hides all three phase children and the level text, then enables only what the new
		/// phase needs. The level text is shown only on main. If the phase is PHASE_NONE,
		/// everything stays hidden.
		/// </summary>
		protected void updateCurrentPhase() {
			if(m_lastUpdatedPhase == m_currentPhase) {
				return;
			}
			phaseMain.gameObject.SetActive(false);
			phaseLevelUp.gameObject.SetActive(false);
			phaseSkin.gameObject.SetActive(false);
			avatarLevel.gameObject.SetActive(false);

			switch(m_currentPhase) {
				case _PhaseEnum.PHASE_MAIN:
					phaseMain.gameObject.SetActive(true);
					m_triggerNameNow = "GotoMain";
					m_MiddleBannerAnimator.SetTrigger(m_triggerNameNow);
					avatarLevel.gameObject.SetActive(true);
					FirstSpace.preferredWidth = 40;
					LastSpace.preferredWidth = 200;
					// The body panel's horizontal anchors are set to the full width (0 to 1) on
					// main, the left half (0 to 0.5) on level-up and the right half (0.5 to 1) on
					// skin.
					setAnchorX(avatarBodyPanel.GetComponent<RectTransform>(), 0, 1);
					SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUISlideVertiOs());
					break;
				case _PhaseEnum.PHASE_LEVELUP:
					phaseLevelUp.gameObject.SetActive(true);
					m_triggerNameNow = "GotoLevelup";
					m_MiddleBannerAnimator.SetTrigger(m_triggerNameNow);
					FirstSpace.preferredWidth = 40;
					LastSpace.preferredWidth = 0;
					setAnchorX(avatarBodyPanel.GetComponent<RectTransform>(), 0, 0.5f);
					SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUISlideHoriOs());
					break;
				case _PhaseEnum.PHASE_SKIN:
					phaseSkin.gameObject.SetActive(true);
					m_triggerNameNow = "GotoSkin";
					m_MiddleBannerAnimator.SetTrigger(m_triggerNameNow);
					setAnchorX(avatarBodyPanel.GetComponent<RectTransform>(), 0.5f, 1);
					FirstSpace.preferredWidth = 20;
					LastSpace.preferredWidth = 100;
					SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUISlideHoriOs());
					break;
				default:
					break;
			}

			this.m_lastUpdatedPhase = this.m_currentPhase;
		}

		/// <summary>
		/// Changes only the x of anchorMin and anchorMax and keeps y. Vector2 is a struct, so each
		/// value is copied, edited and assigned back.
		/// </summary>
		protected void setAnchorX(RectTransform rect, float xMin, float xMax) {
			var vector = rect.anchorMin;
			vector.x = xMin;
			rect.anchorMin = vector;
			vector = rect.anchorMax;
			vector.x = xMax;
			rect.anchorMax = vector;
		}

		/// <summary>
		/// On main, plays the back sound and leaves the page. In a sub-phase, it refreshes the
		/// avatar first, so a level gained in the level-up phase already shows, and then returns to
		/// main.
		/// </summary>
		protected override void Back() {
			if(m_currentPhase == _PhaseEnum.PHASE_MAIN) {
				SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMCmUiMainValidBackOs());
				base.Back();
			}else{
				setCurrentAvatar(m_currentAvatar);
				setPhase(_PhaseEnum.PHASE_MAIN);
			}
		}
		/// <summary>
		/// Routes an external back request through the same phase-aware Back.
		/// </summary>
		public override void AskBack() {
			this.Back();
		}


		/// <summary>
		/// Stays null until Start or a list selection sets it, for example in demo mode. The info
		/// and main updates skip their work while it is null.
		/// </summary>
		private PlayerAvatar m_currentAvatar;

		/// <summary>
		/// Always calls updateAvatar, even when the avatar has not changed. Back and OnPageBack
		/// depend on this to redraw after changes.
		/// </summary>
		private void setCurrentAvatar(PlayerAvatar data) {
			if(m_currentAvatar != data) {
				m_currentAvatar = data;
			}
			updateAvatar();
		}

		private void updateAvatar() {
			updateAvatar_Infos();
			updateAvatar_Main();
		}

		private void updateAvatar_Infos() {
			if(m_currentAvatar != null) {
				avatarName.text = m_currentAvatar.Name;
				avatarQuality.SetQuality(m_currentAvatar.Quality);
				// Maps quality to a sprite index: quality 1 uses sprite 0, and quality 6 uses
				// sprite 5.
				QualityBanner.sprite = qualitySprites[(int)m_currentAvatar.Quality - 1];
				// Shows the level against the current limit, for example "12/20".
				avatarLevel.text = m_currentAvatar.Level + "/" + m_currentAvatar.CurrentLevelLimit;

				skillName.text = m_currentAvatar.Skill_Name + " Lv. " + m_currentAvatar.Rank;
				skillDesc.text = m_currentAvatar.Skill_Desc;
				BasicFunc.LoadImage(skillIcon, m_currentAvatar.Skill_Icon, false);
			}
		}

		/// <summary>
		/// Chooses among three states. A non-owned avatar that can be bought shows the buy button.
		/// A non-owned avatar that cannot be bought shows the lock panel. An owned avatar shows the
		/// skin and level-up buttons, plus either the in-use tag or the Use button. The list is
		/// refreshed even when no avatar is set.
		/// </summary>
		private void updateAvatar_Main() {
			if(m_currentAvatar != null) {
				avatarBodyPanel.SetCurrentSkin(m_currentAvatar.CurrentSkin);
				if(m_currentAvatar.IsNotOwned) {
					buttonSkin.gameObject.SetActive(false);
					buttonLevelUp.gameObject.SetActive(false);
					buttonBuyAvatar.SetCost(m_currentAvatar.getBuyAvatarCost());
					buttonBuyAvatar.SetAction("购买");
					if(m_currentAvatar.CanBuy) {
						buttonBuyAvatar.gameObject.SetActive(true);
						main_panelForLock.gameObject.SetActive(false);
					} else {
						main_panelForLock.gameObject.SetActive(true);
						buttonBuyAvatar.gameObject.SetActive(false);
					}

					inuseTag.gameObject.SetActive(false);
					buttonUse.gameObject.SetActive(false);
				} else {
					main_panelForLock.gameObject.SetActive(false);
					buttonBuyAvatar.gameObject.SetActive(false);

					buttonSkin.gameObject.SetActive(true);
					buttonLevelUp.gameObject.SetActive(true);

					if(m_currentAvatar.IsInUse) {
						inuseTag.gameObject.SetActive(true);
						buttonUse.gameObject.SetActive(false);
					} else {
						inuseTag.gameObject.SetActive(false);
						buttonUse.gameObject.SetActive(true);
					}
				}
			}

			avatarLists.updateAllData();
		}

		/// <summary>
		/// Data that is not a PlayerAvatar is ignored. A real selection becomes the current avatar
		/// and plays the greeting animation.
		/// </summary>
		private void onItemSelectionChanged(object itemData, GameObject item) {
			PlayerAvatar aData = itemData as PlayerAvatar;
			if(aData != null) {
				setCurrentAvatar(aData);

				avatarBodyPanel.playAnimation(SPECIAL_STATE.HELLO.ToString().ToLower(), APPEARANCE_TYPE.SKIN_HIGH);
			}
		}

		/// <summary>
		/// Binds each new list cell's AvatarBox to its item data. Data that is not a PlayerAvatar
		/// is passed on as null.
		/// </summary>
		private void onItemCreated(object itemData, GameObject item) {
			PlayerAvatar aData = itemData as PlayerAvatar;
			AvatarBox listBox = item.GetComponent<AvatarBox>();
			if(listBox != null) {
				listBox.setData(aData);
			}
		}

		/// <summary>
		/// On a confirm click, acts like the Use button, but only when that button is visible,
		/// meaning the avatar is owned and not in use. Then it returns false. Clicks that are not
		/// confirms return true.
		/// </summary>
		private bool onItemClick(object itemData, GameObject item, bool bConfirm) {
			if(bConfirm) {
				if(buttonUse.isActiveAndEnabled) {
					this.handle_button_use_click();
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Switches the phase first, then gives the skin component the avatar's current skin.
		/// </summary>
		private void handle_skin_click() {
			setPhase(_PhaseEnum.PHASE_SKIN);
			_phaseSkinComp.setCurrentSkin(m_currentAvatar.CurrentSkin);
		}

		/// <summary>
		/// The avatar is captured before the request, so the callback refreshes the avatar that was
		/// equipped even if the selection changed in the meantime. The refresh and the happy
		/// animation run on both success and failure. Errors that are not already handled get a
		/// notice that lasts 3 seconds with an OK button.
		/// </summary>
		private void handle_button_use_click() {
			if(m_currentAvatar != null) {
				var theAvatar = m_currentAvatar;
				GlobalBehaviour.AvatarManager.EquipAvatar(m_currentAvatar).callback((bool success, AvatarManager.AvatarResult result) => {
					if(success) {
					} else {
						if(!result.error_handled) {
							NotifyPanel.SendNotify(result.error_message, 3f)
								.AddButton("OK", null);
						}
					}
					setCurrentAvatar(theAvatar);
					avatarBodyPanel.playAnimation(SPECIAL_STATE.HAPPY.ToString().ToLower(), APPEARANCE_TYPE.SKIN_HIGH);
					return true;
				});
			}
		}

		/// <summary>
		/// The component receives the avatar before the phase is shown, so its widgets are already
		/// filled when they appear.
		/// </summary>
		private void handle_button_levelup_click() {
			_phaseLevelUpComp.setCurrentAvatar(m_currentAvatar);
			setPhase(_PhaseEnum.PHASE_LEVELUP);
		}

		/// <summary>
		/// On success, moves to the unlock page with the avatar that was bought. In every case, the
		/// callback then refreshes that avatar and plays the happy animation.
		/// </summary>
		private void handle_button_buy_click() {
			if(m_currentAvatar != null) {
				var theAvatar = m_currentAvatar;
				GlobalBehaviour.AvatarManager.BuyAvatar(m_currentAvatar).callback((bool success, AvatarManager.AvatarResult result) => {
					if(success) {
						PageController pageController = Singleton<PageController>.GetInstance();
						pageController.transferToNewPage(PageEnum.AVATAR_UNLOCK_PAGE, theAvatar);
					} else if(!result.error_handled) {
						NotifyPanel.SendNotify(result.error_message, 3f)
							.AddButton("OK", null);
					}
					setCurrentAvatar(theAvatar);
					avatarBodyPanel.playAnimation(SPECIAL_STATE.HAPPY.ToString().ToLower(), APPEARANCE_TYPE.SKIN_HIGH);
					return true;
				});
			}
		}
	}

}
