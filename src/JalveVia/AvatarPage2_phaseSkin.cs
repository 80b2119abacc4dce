/*
 * Skin tab of the avatar page. It lists one avatar's skins, shows details for the selected skin
 * and lets the player buy or equip it. setCurrentSkin fills the list with every skin of that
 * skin's avatar and selects it. The list's selection callback then stores m_currentSkin, refreshes
 * the details and dresses avatarBodyPanel in that skin. Buy and equip go through AvatarManager,
 * and their callbacks refresh the view whatever the outcome. avatarBodyPanel must be assigned
 * before a selection or a buy/equip callback runs.
 */
using UnityEngine;
using System.Linq;
using Live2DRuntime;
using UnityEngine.UI;

namespace JalveVia
{
	[DisallowMultipleComponent]
	public class AvatarPage2_phaseSkin : MonoBehaviourUICheckable
	{
		public const string UI_TOTAL_TITLE = "时装总加成：";
		public const string UI_UNLOCK_TITLE = "解锁时装后获得：";
		public const string UI_UNLOCKED_TITLE = "已获得：";

		public ListPanel skinListPanel;
		public Text skinName;
        public Text skinDescTitle;
		public Text skinDesc;
        public Text skinBuffTitle;
        public Text skinBuffDesc;

        public CurrencyButton buySkinButton;
		public Button equipSkinButton;

		public RectTransform skinNotifyPanel;
		public Text skinNotifyText;

		/// <summary>
		/// Only this class and its subclasses can read it, while the owning page sets it from
		/// outside.
		/// </summary>
		public AvatarBodyPanel avatarBodyPanel
		{
			protected get; set;
		}

		private AvatarSkin m_currentSkin;

		/// <summary>
		/// skinNotifyText is validated as a requirement inside skinNotifyPanel rather than at the
		/// top level.
		/// </summary>
		protected override UICheck checkUIValidation(UICheck uiCheck)
		{
            return base.checkUIValidation(uiCheck)
            .contains("SkinListPanel", skinListPanel)
            .contains("SkinName", skinName)
            .contains("SkinDescTitle", skinDescTitle)
            .contains("SkinDesc", skinDesc)
            .contains("buySkinButton", buySkinButton)
            .contains("EquipSkinButton", equipSkinButton)
			.contains("skinNotifyPanel", checkUI(skinNotifyPanel).contains("skinNotifyText", skinNotifyText));
		}

		private void Awake()
		{
			skinListPanel.onItemSelectChanged += onSkinSelectChanged;
			skinListPanel.onItemCreated += onSkinUpdated;

			buySkinButton.SetAction("购买");
			BasicFunc.AddButtonClickEvent(buySkinButton.GetComponent<Button>(), handle_buy_skin_click);
			BasicFunc.AddButtonClickEvent(equipSkinButton, handle_use_skin_click);
		}

		/// <summary>
		/// Does nothing until a skin has been selected.
		/// </summary>
		public void updateSkin()
		{
			if (m_currentSkin == null)
				return;

			skinName.text = m_currentSkin.Name;
            skinDesc.text = m_currentSkin.Desc;

			// Default hidden
			skinNotifyPanel.gameObject.SetActive(false);
			buySkinButton.gameObject.SetActive(false);
			equipSkinButton.gameObject.SetActive(false);

			// Order sets priority: in use beats unlocked, and unlocked beats buyable. Any skin
			// left over cannot be bought, so it gets the locked notice.
			if (m_currentSkin.IsInUse)
			{
				skinNotifyPanel.gameObject.SetActive(true);
				skinNotifyText.text = "使用中";
                skinDescTitle.text = UI_UNLOCKED_TITLE;
			}
			else if (m_currentSkin.IsUnlocked)
			{
				equipSkinButton.gameObject.SetActive(true);
                skinDescTitle.text = UI_UNLOCKED_TITLE;
			}
			else if (m_currentSkin.CanBuy)
			{
				buySkinButton.gameObject.SetActive(true);
				buySkinButton.SetCost(m_currentSkin.Cost);
                skinDescTitle.text = UI_UNLOCK_TITLE;
			}
			else if (!m_currentSkin.CanBuy)
			{
				skinNotifyPanel.gameObject.SetActive(true);
				skinNotifyText.text = "未解锁";
                skinDescTitle.text = UI_UNLOCK_TITLE;
			}

			// Refreshes every list item so each box reflects the new in-use or unlocked state.
			skinListPanel.updateAllData();

            // Replaces the Desc text set above with the skin's own buff summary. The buff text
            // shows the avatar-wide skin buff summary.
            skinDesc.text = m_currentSkin.Buffs.SummaryForAvatarUI;

            skinBuffDesc.text = m_currentSkin.Avatar.SkinBuffs.SummaryForAvatarUI;
		}

		private void handle_buy_skin_click()
		{
			// Captures the skin so the callback acts on the skin that was bought even if the
			// selection changes meanwhile.
			AvatarSkin theSkin = m_currentSkin;
			GlobalBehaviour.AvatarManager.BuySkin(theSkin).callback((success, result) =>
			{
				if (success)
				{
					// The unlock page receives the bare AvatarSkin, which AvatarUnlockPage shows
					// as a newly obtained skin.
					PageController.GetInstance().transferToNewPage(PageEnum.AVATAR_UNLOCK_PAGE, theSkin);
				}
				else if (!result.error_handled)
				{
					NotifyPanel.SendNotify(result.error_message).AddButton("OK");
				}

				// Runs after failures too, so the buttons match the latest state.
				updateSkin();
				avatarBodyPanel.playAnimation("special", 2);
				return true;
			});
		}

		private void handle_use_skin_click()
		{
			AvatarSkin theSkin = m_currentSkin;
			GlobalBehaviour.AvatarManager.EquipSkin(theSkin).callback((success, result) =>
			{
				if (success)
				{
				}
				else if (!result.error_handled)
				{
					NotifyPanel.SendNotify(result.error_message).AddButton("OK");
				}

				updateSkin();
				avatarBodyPanel.playAnimation("happy", 2);
				return true;
			});
		}

		/// <summary>
		/// Runs for each created list item. Items whose data is not an AvatarSkin, or that lack an
		/// AvatarSkinBox, are left as they are.
		/// </summary>
		private void onSkinUpdated(object itemData, GameObject item)
		{
			AvatarSkinBox skinBox = item.GetComponent<AvatarSkinBox>();
			AvatarSkin avatarskin = itemData as AvatarSkin;
			if (skinBox != null && avatarskin != null)
			{
				skinBox.setData(avatarskin);
			}
		}

		/// <summary>
		/// A null itemData clears m_currentSkin, after which updateSkin returns early and the body
		/// panel receives null.
		/// </summary>
		private void onSkinSelectChanged(object itemData, GameObject item)
		{
			AvatarSkin skin = itemData as AvatarSkin;
			if (m_currentSkin != skin)
			{
				m_currentSkin = skin;
			}

			updateSkin();

			avatarBodyPanel.SetCurrentSkin(m_currentSkin);
			avatarBodyPanel.playAnimation("hello", 3);
		}

		public void forceUpdateAvatar()
		{
			this.avatarBodyPanel.SetCurrentSkin(m_currentSkin);
		}

		/// <summary>
		/// A null skin is ignored. Otherwise the list gets the values of the avatar's Skins
		/// dictionary in its enumeration order.
		/// </summary>
		public void setCurrentSkin(AvatarSkin currentSkin)
		{
			if (currentSkin != null)
			{
				// 设置皮肤列表
				skinListPanel.setDataList(currentSkin.Avatar.Skins.Values.ToList());
				skinListPanel.setSelectedData(currentSkin);
				updateSkin();
			}
		}
	}
}
