/*
 * Shows one agreement in a popup and records the player's answer in LocalInfo under the
 * agreement's ID. SendArg must run first: it fills the title and text, shows only the buttons the
 * agreement allows, and keeps the ID and quit rule that the accept and decline handlers use later.
 */
using UnityEngine.UI;
using UnityEngine;

public class AgreementsPanel : MonoBehaviourPopupPanel {
	AgreementsPanel()
	{
		needBackButton = true;
	}




	[SerializeField]
	Button m_buttonAceept;

	[SerializeField]
	Button m_buttonDecline;

	[SerializeField]
	Text m_title;

	[SerializeField]
	Text m_content;

	[SerializeField]
	RectTransform m_buttonContainer;

	string agreementID;

	bool quitOnDecline;

	protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
	{
		return base.checkUIValidation(uiCheck).contains("ButtonAccept", m_buttonAceept)
			.contains("ButtonDecline", m_buttonDecline)
			.contains("Title", m_title)
			.contains("Contents", m_content)
			.contains("ButtonContainer", m_buttonContainer);
	}

	protected override void Awake()
	{
		base.Awake();
		BasicFunc.AddButtonClickEvent(m_buttonAceept, onAccept);
		BasicFunc.AddButtonClickEvent(m_buttonDecline, onDecline);
	}

	/// <summary>
	/// Takes the same SimpleObject&lt;AgreementInfo&gt; wrapper the agreement list sends; any other
	/// argument, or a null agreement, leaves the panel unchanged.
	/// </summary>
	public override void SendArg(BaseObject obj)
	{
		var simpleobj = obj as SimpleObject<AgreementInfo>;
		if (simpleobj == null)
			return;

		var info = simpleobj.val;

		if (info == null)
			return;

		string content = string.Empty;

		// content holds the name of a TextAsset resource, not the text itself; if it is empty or
		// fails to load, the body is blank.
		if (!string.IsNullOrEmpty(info.content))
		{
			var asset = Singleton<ResourceManager>.GetInstance().LoadResource<TextAsset>(info.content);
			if (asset != null)
			{
				content = asset.text;
			}
		}

		m_title.text = info.title;
		m_content.text = content;
		m_buttonAceept.gameObject.SetActive(info.accept);
		m_buttonDecline.gameObject.SetActive(info.decline);
		baseBackButton.gameObject.SetActive(info.hasClose);
		agreementID = info.agreementID;
		quitOnDecline = info.quitOnDecline;
		
		// With neither answer button, the container is hidden and the back button is forced on
		// whatever hasClose says, so the popup can still be closed.
		if (info.accept == false && info.decline == false)
		{
			m_buttonContainer.gameObject.SetActive(false);
			baseBackButton.gameObject.SetActive(true);
		}
		

	}

	void onDecline()
	{
		// Declining clears any stored acceptance, so the agreement is asked again next launch; it
		// quits only where the agreement says so, and otherwise closes the popup.
		LocalInfo.DeleteKey(agreementID);
		if (quitOnDecline)
		{
			Application.Quit();
		}
		else
		{
			this.Close();
		}
	}

	void onAccept()
	{
		LocalInfo.SetBool(agreementID, true);
		this.Close();
	}
}
