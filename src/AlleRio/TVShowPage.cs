/*
 * A TV show page with three buttons. The live button replaces this page with the live show page,
 * and the game button returns home with a sound. On one channel name, Awake relabels the live
 * button with a fixed text and disables its Button component. The page plays the same sound
 * whenever it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using JalveVia;
using UnityEngine.Networking;
using ZenvaLorProtocol;

namespace AlleRio
{
	public class TVShowPage : MonoBehaviourPanel
	{
		[SerializeField]private UnityEngine.UI.Button m_liveBtn;
		[SerializeField]private UnityEngine.UI.Button m_GameBtn;
		[SerializeField]private UnityEngine.UI.Button m_starBtn;

		protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
		{
			return base.checkUIValidation(uiCheck)
				.contains("liveBtn", m_liveBtn)
				.contains("GameBtn", m_GameBtn)
				.contains("StartBtn", m_starBtn);
		}
		
		private void Awake()
		{
			// Any exception in the channel check is logged, so the click handlers below are still
			// registered.
			try
			{
				if (BrivoRix.Unity3d.SdkU3d.getChannel() == "uc_platform")
				{
					m_liveBtn.GetComponentInChildren<Text>().text = "敬请期待";
					m_liveBtn.GetComponent<UnityEngine.UI.Button>().enabled = false;
				}
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			BasicFunc.AddButtonClickEvent(m_liveBtn, SwitchToLiveShowPage);
			BasicFunc.AddButtonClickEvent(m_GameBtn, SwitchToHomePage);
		}
		
		private void SwitchToLiveShowPage()
		{
			// Replaces this page on the top of the page stack instead of pushing a new one.
			PageController.GetInstance().replaceTopPage(PageEnum.LIVE_SHOW_PAGE);
		}
		
		private void SwitchToHomePage()
		{
			SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
			PageController.GetInstance().backToPage(PageEnum.HOME, false);
		}
		
		private void SetButtonState(GameObject go, bool highlight)
		{
			go.transform.GetChild(0).gameObject.SetActive(!highlight);
			go.transform.GetChild(1).gameObject.SetActive(highlight);
		}

		private void OnEnable()
		{
			SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIMiniSqOs());
		}
	}
}
