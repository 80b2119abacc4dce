/*
 * Fills one row of the mail list from a MailInfo and opens the detail popup when any of its detail
 * buttons is clicked. Init stores the row on info.mailElement so it can be reached later from the
 * mail data. OnDeleted lets the owning MailPage check whether the list is empty before the row is
 * destroyed, and the read state picks between the normal and highlighted areas.
 */
using UnityEngine;
using UnityEngine.UI;
using AlleRio;

public class MailElement : MonoBehaviourPanel
{
	[SerializeField]
	private Text[] m_title;
	[SerializeField]
	private Text[] m_sender;
	[SerializeField]
	private Text[] m_time;

	[SerializeField]
	private Image[] m_rewardIcon;

	[SerializeField]
	private Image[] m_rewardTypeIcon;

	[SerializeField]
	private GameObject m_normalArea;
	[SerializeField]
	private GameObject m_highlightArea;

	[SerializeField]
	private Button[] m_showDetailButton;

	private MailInfo m_mailInfo;

	private long m_currentTime;

	private MailPage m_mailpage;

	private void Awake()
	{
		// Each detail button opens the same popup; they are registered once here, so calling Init
		// again does not add more handlers.
		for (int i = 0; i < m_showDetailButton.Length; ++i) {
			BasicFunc.AddButtonClickEvent(m_showDetailButton[i], OnShowDetailButtonClick);
		}
	}

	public void Init(MailInfo info, long currentTime, MailPage mailpage)
	{
		m_currentTime = currentTime;
		m_mailpage = mailpage;
		m_mailInfo = info;
        info.mailElement = this;

		// Each field has several Text copies, and all of them get the same value.
		for (int i = 0; i < m_title.Length; ++i) {
			m_title [i].text = info.subject;
		}
		for (int i = 0; i < m_sender.Length; ++i) {
			m_sender [i].text = info.from;
		}
		for (int i = 0; i < m_time.Length; ++i) {
			m_time [i].text = MailManager.GetInstance ().GetTimeString (currentTime, info.time);
		}
		for (int i = 0; i < m_rewardTypeIcon.Length; ++i) {
			BasicFunc.LoadImage(m_rewardTypeIcon[i], AssetBundleLinkObject.GetInstance().GetMailIcon(info.icon) );
		}

        // The reward icon appears only for unclaimed rewards, meaning items are present and the
        // mail is still unread.
        bool showRewardIcon = info.items != null && info.items.Length > 0 && info.read == 0;
        for (int i = 0; i < m_rewardIcon.Length; ++i)
        {
            m_rewardIcon[i].gameObject.SetActive(showRewardIcon);
        }

		//有可能内部信息标记为已读，但客户端没有发送已读请求。这部分邮件可以按已读处理。
		if (info.read == 1)
		{
			SetToNormal();
		}
		else
		{
			SetToHighLight();
		}
	}

	public void SetToNormal()
	{
		m_normalArea.SetActive(true);
		m_highlightArea.SetActive(false);
	}

	public void SetToHighLight()
	{
		m_normalArea.SetActive(false);
		m_highlightArea.SetActive(true);
	}

	private void OnShowDetailButtonClick()
	{
		// Passes the time given at Init, not the current time, so the popup shows the same
		// relative time as the row.
		GameObject detailPanel = Singleton<PageController>.GetInstance().PopUpPage(PageEnum.MAIL_DETAIL_PAGE);
		MailDetail panel = detailPanel.GetComponent<MailDetail>();
		panel.Init(m_mailInfo, m_currentTime);

	}

	public void OnDeleted(bool needCheckEmpty)
	{
		// The page check runs before Destroy, which Unity carries out only at the end of the
		// current frame.
		if (needCheckEmpty)
		{
			m_mailpage.CheckEmpty();
		}
		Destroy(this.gameObject);
	}
}
