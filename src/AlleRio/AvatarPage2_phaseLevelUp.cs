/*
 * Fills and drives the level-up phase for the avatar passed to setCurrentAvatar. updateAvatar
 * picks one of three layouts from the level and rank. It shows a level-up view while the level is
 * below the current limit, and a rank-up view once the limit is reached but the rank is not at
 * max. At max rank it shows a maxed-out view with the button hidden. handleLevelUp makes the same
 * test to send a rank-up or level-up request and redraws in the callback. The body panel and
 * particle system are not serialized here; the owning page assigns them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using JalveVia;

namespace AlleRio
{
	[DisallowMultipleComponent]
	public class AvatarPage2_phaseLevelUp : MonoBehaviourUICheckable {
		public const string UI_LEVELUP_TITLE = "升 级";
		public const string UI_LEVELUP_TITLE_RANK = "进 阶";
		public const string UI_LEVELUP_LEVEL_RANK_MAX_LABEL = "等级上限";
		public const string UI_LEVELUP_LEVEL_RANK_LABEL = "提升等级上限";
		public const string UI_LEVELUP_LEVEL_LABEL = "当前等级上限 Lv.{0}";

		public const string UI_LEVELUP_SCORE_LABEL = "得分：";
		public const string UI_LEVELUP_HP_LABEL = "生命：";
		public const string UI_LEVELUP_SKILL_LABEL = "技能：";

		public const string UI_LEVELUP_LEVEL_FORMAT = "Lv.{0}";
		public const string UI_LEVELUP_LEVEL_RANK_FORMAT = "{0}/{1}";
		/// <summary>
		/// Unity rich-text colour tags highlight the next-level values in the level-up and rank-up
		/// views.
		/// </summary>
		public const string UI_LEVELUP_NEXTLEVEL_FORMAT = "<color=#a6cd38>Lv.{0}</color>";
		public const string UI_LEVELUP_NEXTLEVEL_RANK_FORMAT = "<color=#fff000>{0}/{1}</color>";

		public const string VALUEFORMAT_LEVEL = "Lv.{0}";
		/// <summary>
		/// Formats a buff fraction as a percentage with one decimal, for example 0.125 as 12.5%
		/// under a culture such as en-US.
		/// </summary>
		public const string VALUEFORMAT_PERCENT1 = "{0:P1}";

		public const string ACTION_LEVELUP = "升级";
		public const string ACTION_RANKUP = "进阶";

		[SerializeField]
		protected Sprite levelUpSprite;
		[SerializeField]
		protected Sprite rankUpSprite;

		public Text TitleText;
		public Image TitleIcon;

		public Text Level_Title;
		public Text Level_Current;
		public Text Level_Next;

		public Text Score_Title;
		public Text Score_Current;
		public Text Score_Next;
		public ProgressBar Score_ProgressBar;

		public Text HP_Title;
		public Text HP_Current;
		public Text HP_Next;
		public ProgressBar HP_ProgressBar;

		public RectTransform Skill_Container;
		public Text Skill_Title;
		public Text Skill_Current;
		public Text Skill_Next;
		public Text Skill_Name;
		public Image Skill_Icon;

		public RectTransform MaxReachedPanel;
		public RectTransform MaxReachedPanelOnButton;

		public CurrencyButton LevelUpButton;

		/// <summary>
		/// The skill widgets are checked under Skill_Container. Both title sprites must also be
		/// assigned.
		/// </summary>
		protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck) {
			return base.checkUIValidation(uiCheck)
				.contains("TitleText", TitleText)
				.contains("TitleIcon", TitleIcon)
				.contains("Level_Title", Level_Title)
				.contains("Level_Current", Level_Current)
				.contains("Level_Next", Level_Next)
				.contains("Score_Title", Score_Title)
				.contains("Score_Current", Score_Current)
				.contains("Score_Next", Score_Next)
				.contains("Score_ProgressBar", Score_ProgressBar)
				.contains("HP_Title", HP_Title)
				.contains("HP_Current", HP_Current)
				.contains("HP_Next", HP_Next)
				.contains("HP_ProgressBar", HP_ProgressBar)
				.contains("Skill_Container", MonoBehaviourUICheckable.checkUI(Skill_Container)
					.contains("Skill_Title", Skill_Title)
					.contains("Skill_Name", Skill_Name)
					.contains("Skill_Current", Skill_Current)
					.contains("Skill_Next", Skill_Next)
					.contains("Skill_Icon", Skill_Icon))
				.contains("LevelUpButton", LevelUpButton)
				.contains("MaxReachedPanel", MaxReachedPanel)
				.contains("MaxReachedPanelOnButton", MaxReachedPanelOnButton)
				.and(levelUpSprite != null, "LevelUpSprite")
				.and(rankUpSprite != null, "RankUpSprite")
				;	
		}

		/// <summary>
		/// Only this class and its subclasses can read these properties. The owning page sets them
		/// in its Awake.
		/// </summary>
		public JalveVia.AvatarBodyPanel avatarBodyPanel {
			protected get;
			set;
		}

		public ParticleSystem avatarLevelUpParticle {
			protected get;
			set;
		}

		private void Awake() {
			BasicFunc.AddButtonClickEvent(LevelUpButton.GetComponent<Button>(), handleLevelUp);
		}

		/// <summary>
		/// Uses the same max-level test as updateAvatar. For example, level 20 with limit 20 and
		/// rank 2 of 5 sends a rank-up request. At max rank nothing is sent; that layout also hides
		/// the button.
		/// </summary>
		private void handleLevelUp() {
			if(m_currentAvatar == null) {
				return;
			}

			bool bMaxLevel = m_currentAvatar.Level >= m_currentAvatar.CurrentLevelLimit;

			if(bMaxLevel) {
				bool bMaxRank = m_currentAvatar.Rank == m_currentAvatar.MaxRank;
				if(bMaxRank) {
					// Max rank?
					return;
				}

				// The redraw runs first, whatever the outcome. On success, the particle system and
				// its children are stopped and replayed, and the unlock page opens with the
				// rank-up reason and the current skin.
				GlobalBehaviour.AvatarManager.RankUpAvatar(m_currentAvatar).callback((bool success, AvatarManager.AvatarResult result) => {
					updateAvatar();
					if(success) {
						avatarLevelUpParticle.Stop();
						avatarLevelUpParticle.Play(true);
						PageController pageController = Singleton<PageController>.GetInstance();
						pageController.transferToNewPage(PageEnum.AVATAR_UNLOCK_PAGE,
							new AvatarUnlockPage_Arg(AvatarUnlockPage_Arg.Reason.RANKUP_AVATAR,
								m_currentAvatar.CurrentSkin));
					} else {
						if(!result.error_handled) {
							NotifyPanel.SendNotify(result.error_message, 3f)
								.AddOKButton();
						}
					}
					return true;
				});
			} else {
				// On success, Clear removes any live particles before the replay, so each level-up
				// starts a fresh burst. The redraw and the happy animation run whether or not the
				// request succeeded.
				GlobalBehaviour.AvatarManager.LevelUpAvatar(m_currentAvatar).callback((bool success, AvatarManager.AvatarResult result) => {
					if(success) {
						avatarLevelUpParticle.Clear();
						avatarLevelUpParticle.Play(true);
						SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiLevelUp());
					} else {
						if(!result.error_handled) {
							NotifyPanel.SendNotify(result.error_message, 3f)
								.AddOKButton();
						}
					}
					updateAvatar();
					avatarBodyPanel.playAnimation(SPECIAL_STATE.HAPPY.ToString().ToLower(), APPEARANCE_TYPE.SKIN_HIGH);
					return true;
				});
			}


		}


		private PlayerAvatar m_currentAvatar;
		/// <summary>
		/// Always redraws, even when the same avatar is passed in again.
		/// </summary>
		public void setCurrentAvatar(PlayerAvatar avatar) {
			if(m_currentAvatar != avatar) {
				m_currentAvatar = avatar;
			}
			updateAvatar();
		}

		/// <summary>
		/// Expects m_currentAvatar to be set. The current score and HP values and the bars are
		/// filled for every layout. Each bar shows the current buff over the max-level buff, so
		/// 0.06 against 0.12 fills half the bar.
		/// </summary>
		public void updateAvatar() {
			bool bMaxLevel = m_currentAvatar.Level >= m_currentAvatar.CurrentLevelLimit;
			bool bMaxRank = m_currentAvatar.Rank == m_currentAvatar.MaxRank;

			double levelScore = m_currentAvatar.LevelBuffs.getBuffByID("Buff_Score_Addition").FirstValue();
			double levelHp = m_currentAvatar.LevelBuffs.getBuffByID("Buff_Hp_Addition").FirstValue();
			double maxLevelScore = m_currentAvatar.MaxLevelBuffs.getBuffByID("Buff_Score_Addition").FirstValue();
			double maxLevelHp = m_currentAvatar.MaxLevelBuffs.getBuffByID("Buff_Hp_Addition").FirstValue();

			Score_Current.text = String.Format(VALUEFORMAT_PERCENT1, levelScore);
			HP_Current.text = String.Format(VALUEFORMAT_PERCENT1, levelHp);
			Score_ProgressBar.SetPercent((float)(levelScore / maxLevelScore), false);
			HP_ProgressBar.SetPercent((float)(levelHp / maxLevelHp), false);

			// In both the maxed-out and rank-up layouts, the next score and HP values are hidden
			// and the skill block shows the current rank, for example "Lv.2".
			if(bMaxLevel) {
				// Rank Up
				if(bMaxRank) {
					TitleText.text = UI_LEVELUP_TITLE;
					TitleIcon.sprite = levelUpSprite;
					Level_Title.text = UI_LEVELUP_LEVEL_RANK_MAX_LABEL;
					Level_Current.text = String.Format(UI_LEVELUP_LEVEL_FORMAT, m_currentAvatar.Level);

					MaxReachedPanel.gameObject.SetActive(true);
					MaxReachedPanelOnButton.gameObject.SetActive(true);
					Level_Next.gameObject.SetActive(false);
					Skill_Next.gameObject.SetActive(false);
					LevelUpButton.gameObject.SetActive(false);
				} else {
					// Rank-up layout. The current level is shown against the current limit, and
					// the next limit appears in yellow, for example 20/20 becomes 20/30. The skill
					// preview shows the rank plus one.
					TitleText.text = UI_LEVELUP_TITLE_RANK;
					TitleIcon.sprite = rankUpSprite;
					MaxReachedPanel.gameObject.SetActive(false);
					MaxReachedPanelOnButton.gameObject.SetActive(false);
					Level_Title.text = UI_LEVELUP_LEVEL_RANK_LABEL;
					Level_Current.text = String.Format(UI_LEVELUP_LEVEL_RANK_FORMAT, m_currentAvatar.Level,
						m_currentAvatar.CurrentLevelLimit);
					Level_Next.gameObject.SetActive(true);
					Level_Next.text = String.Format(UI_LEVELUP_NEXTLEVEL_RANK_FORMAT, m_currentAvatar.Level,
						m_currentAvatar.NextLevelLimit);
					Skill_Next.gameObject.SetActive(true);
					Skill_Next.text = String.Format(UI_LEVELUP_LEVEL_FORMAT, m_currentAvatar.Rank + 1);
					LevelUpButton.gameObject.SetActive(true);
					LevelUpButton.SetAction(ACTION_RANKUP);
					LevelUpButton.SetCost(m_currentAvatar.getRankUpCost());
				}

				Score_Next.gameObject.SetActive(false);
				HP_Next.gameObject.SetActive(false);

				Skill_Container.gameObject.SetActive(true);
				Skill_Current.text = String.Format(UI_LEVELUP_LEVEL_FORMAT, m_currentAvatar.Rank);
				Skill_Name.text = m_currentAvatar.Skill_Name;
				BasicFunc.LoadImage(Skill_Icon, m_currentAvatar.Skill_Icon, false);
			} else {
				// Level Up
				TitleText.text = UI_LEVELUP_TITLE;
				// Level-up layout. It shows the next level, for example Lv.7 then Lv.8, and
				// next-level buffs taken from NextLevelBuffs. The skill block is hidden.
				TitleIcon.sprite = levelUpSprite;
				MaxReachedPanel.gameObject.SetActive(false);
				MaxReachedPanelOnButton.gameObject.SetActive(false);

				LevelUpButton.SetAction(ACTION_LEVELUP);
				LevelUpButton.gameObject.SetActive(true);
				LevelUpButton.SetCost(m_currentAvatar.getLevelUpCost());


				Level_Title.text = String.Format(UI_LEVELUP_LEVEL_LABEL, m_currentAvatar.CurrentLevelLimit);
				Level_Current.text = String.Format(UI_LEVELUP_LEVEL_FORMAT, m_currentAvatar.Level);
				Level_Next.gameObject.SetActive(true);
				Level_Next.text = String.Format(UI_LEVELUP_NEXTLEVEL_FORMAT, m_currentAvatar.Level + 1);

				Score_Title.text = UI_LEVELUP_SCORE_LABEL;
				Score_Next.gameObject.SetActive(true);
				Score_Next.text = String.Format(VALUEFORMAT_PERCENT1,
					m_currentAvatar.NextLevelBuffs.getBuffByID("Buff_Score_Addition").FirstValue());

				HP_Title.text = UI_LEVELUP_HP_LABEL;
				HP_Next.gameObject.SetActive(true);
				HP_Next.text = String.Format(VALUEFORMAT_PERCENT1,
					m_currentAvatar.NextLevelBuffs.getBuffByID("Buff_Hp_Addition").FirstValue());

				Skill_Container.gameObject.SetActive(false);
			}
		}
	}
}
