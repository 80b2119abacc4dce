/*
 * Shows a celebration page when an avatar is unlocked, a skin is obtained or an avatar ranks up.
 * The page takes one argument through SendArg: an AvatarUnlockPage_Arg with an explicit reason and
 * skin, a bare AvatarSkin, or a PlayerAvatar. From it the page picks the skin to dress bodyPanel
 * in, sets the title, turns on one of two effect objects, plays a body animation and plays a
 * one-shot sound. Hiding the page plays a pop-in sound from OnDisable.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

namespace AlleRio
{
	/// <summary>
	/// Bundles a reason with the skin so one page can tell the three cases apart. A bare skin or
	/// avatar has no way to ask for the rank-up case.
	/// </summary>
	public class AvatarUnlockPage_Arg : BaseObject
	{
		public enum Reason
		{
			UNLOCK_AVATAR,
			UNLOCK_SKIN,
			RANKUP_AVATAR
		}

		public Reason showReason;
		public JalveVia.AvatarSkin avatarSkin;

		public AvatarUnlockPage_Arg(Reason reason, JalveVia.AvatarSkin skin)
		{
			showReason = reason;
			avatarSkin = skin;
		}
	}

	public class AvatarUnlockPage : MonoBehaviourPanel
	{
		public JalveVia.AvatarBodyPanel bodyPanel;
		public Text TitleText;
		public GameObject m_UnlockAvatarFx;
		public GameObject m_RankUpAvatarFx;

		/// <summary>
		/// Marks the panel as needing a back button before any Unity lifecycle method runs.
		/// </summary>
		AvatarUnlockPage()
		{
			needBackButton = true;
		}

		/// <summary>
		/// Adds bodyPanel and TitleText to the base panel's checks, so a missing reference is
		/// reported through the same validation chain.
		/// </summary>
		protected override UICheck checkUIValidation(UICheck uiCheck)
		{
			return base.checkUIValidation(uiCheck)
			.contains(bodyPanel, "BodyPanel")
			.contains(TitleText, "TitleText");
		}

		public override void SendArg(BaseObject obj)
		{
			base.SendArg(obj);

			JalveVia.AvatarSkin skin = obj as JalveVia.AvatarSkin;
			JalveVia.PlayerAvatar avatar = obj as JalveVia.PlayerAvatar;
			AvatarUnlockPage_Arg arg = obj as AvatarUnlockPage_Arg;

			// The explicit argument is tested first. A skin passed on its own gets the same
			// treatment as UNLOCK_SKIN. An avatar passed on its own gets the UNLOCK_AVATAR
			// treatment and shows its CurrentSkin.
			if (arg != null)
			{
				bodyPanel.SetCurrentSkin(arg.avatarSkin);
				switch (arg.showReason)
				{
					case AvatarUnlockPage_Arg.Reason.UNLOCK_SKIN:
						TitleText.text = "恭喜你获得新的时装!";
						// Both unlock reasons share m_UnlockAvatarFx, and only the rank-up case
						// uses m_RankUpAvatarFx. SendArg only ever turns these effects on.
						m_UnlockAvatarFx.gameObject.SetActive(true);
						bodyPanel.playAnimation("special", 2);
						SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiCustumeUnLock());
						break;
					case AvatarUnlockPage_Arg.Reason.RANKUP_AVATAR:
						TitleText.text = "恭喜你进阶成功!";
						m_RankUpAvatarFx.gameObject.SetActive(true);
						bodyPanel.playAnimation("special", 2);
						SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiRankUp());
						break;
					case AvatarUnlockPage_Arg.Reason.UNLOCK_AVATAR:
						TitleText.text = "恭喜你解锁了新的角色!";
						m_UnlockAvatarFx.gameObject.SetActive(true);
						bodyPanel.playAnimation("happy", 2);
						SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMCmUiAvatarUnLock());
						break;
				}
			}
			else if (skin != null)
			{
				bodyPanel.SetCurrentSkin(skin);
				TitleText.text = "恭喜你获得新的时装!";
				m_UnlockAvatarFx.gameObject.SetActive(true);
				bodyPanel.playAnimation("special", 2);
				SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiCustumeUnLock());
			}
			else if(avatar != null)
			{
				bodyPanel.SetCurrentSkin(avatar.CurrentSkin);
				TitleText.text = "恭喜你解锁了新的角色!";
				m_UnlockAvatarFx.gameObject.SetActive(true);
				bodyPanel.playAnimation("happy", 2);
				SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMCmUiAvatarUnLock());
			}
		}

		void OnDisable()
		{
			SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs()); 
		}
	}
}
