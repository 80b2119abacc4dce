/*
 * Lists the agreements held by AgreementsManager as buttons labelled with each title. Clicking one
 * opens the detail page with that agreement when it has content, or else opens its URL.
 */
using UnityEngine.UI;
using UnityEngine;

public class AgreementsListPanel : MonoBehaviourPopupPanel {
	AgreementsListPanel()
	{
		needBackButton = true;
	}



	[SerializeField]
	ListPanel m_agreementList;

	void Start()
	{
		// Awake has already hooked the item callbacks by the time Start runs, so the items created
		// here get their labels.
		m_agreementList.setDataList(Singleton<AgreementsManager>.GetInstance().agreements);
	}

	protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
	{
		return base.checkUIValidation(uiCheck).contains("agreementList", m_agreementList)
			.and(m_agreementList != null && m_agreementList.checkPrefab<Button>(), "AgreementList's prefab must be a Button");
	}

	protected override void Awake()
	{
		base.Awake();
		m_agreementList.onItemCreated += OnItemCreated;
		m_agreementList.onItemClick += OnItemClicked;
	}

	void OnItemCreated(object itemData, GameObject item)
	{
		// Items whose data is not an AgreementInfo, or whose object lacks a Button, are left as
		// they are.
		AgreementInfo info = itemData as AgreementInfo;
		if (info == null)
			return;

		Button button = item.GetComponent<Button>();
		if (button == null)
			return;

		Text text = button.GetComponentInChildren<Text>();
		if (text != null)
		{
			text.text = info.title;
		}
	}

	bool OnItemClicked(object itemData, GameObject item, bool bConfirm)
	{
		AgreementInfo info = itemData as AgreementInfo;
		if (info == null)
			return false;

		// Content wins over url: an agreement with both opens the detail page only.
		if (!string.IsNullOrEmpty(info.content))
		{
			Singleton<PageController>.GetInstance().PopUpPage(PageEnum.AGREEMENTS_DETAIL_PAGE, new SimpleObject<AgreementInfo>(info));
		}

		else if (!string.IsNullOrEmpty(info.url))
		{
			Application.OpenURL(info.url);
		}

		return false;
	}
}
