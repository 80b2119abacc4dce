/*
 * Shows one mail in a popup and handles its close, delete and claim-reward buttons. Init must be
 * called with the mail before any button works, because it stores the MailInfo and registers the
 * click handlers. Reading and claiming use the same read-mails request: a mail without items is
 * marked read as soon as it opens, while a mail with items is only marked read when the reward
 * button is pressed. Server replies come back through OnGetMailRead and OnGetMailDeleted, which
 * update the local MailInfo, notify MailManager and swap the buttons, while short messages use a
 * hint that hides itself after two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

using AlleRio;
public class MailDetail : MonoBehaviourPopupPanel
{
    /// <summary>
    /// Written into m_rewardText once this mail's reward has been claimed, either already when it
    /// opens or after the read reply arrives.
    /// </summary>
    private const string RewardHint = "\n\n已领取：\n";

	[SerializeField]
	private Text					m_title;
	[SerializeField]
	private Text					m_sender;
	[SerializeField]
	private Text					m_time;
	[SerializeField]
	private Text					m_contentText;
	[SerializeField]
	private Button					m_deleteButton;
	[SerializeField]
	private Button					m_rewardButton;
	[SerializeField]
	private Button					m_okButton;
    [SerializeField]
    private Button m_backButton;
    [SerializeField]
    private Button m_closeButton;
    [SerializeField]
    private Text m_rewardText;
	[SerializeField]
	private GameObject				m_rewardView;
	[SerializeField]
	private MailReward				m_mailReward;

    [SerializeField]
    private GameObject m_hintObject;
    [SerializeField]
    private Text m_hintText;

	private MailInfo				m_mailInfo;

    /// <summary>
    /// True when the mail has at least one item; for such mail, read == 1 means the reward has been
    /// claimed.
    /// </summary>
    private bool m_hasReward;

	private long					m_currentTime;

	public void Init(MailInfo info, long currentTime)
	{
		m_mailInfo = info;
        m_currentTime = currentTime;

        BasicFunc.AddButtonClickEvent(m_okButton, OnCloseButtonClick);
        BasicFunc.AddButtonClickEvent(m_backButton, OnCloseButtonClick);
        BasicFunc.AddButtonClickEvent(m_closeButton, OnCloseButtonClick);
        BasicFunc.AddButtonClickEvent(m_deleteButton, OnDeleteClick);
        BasicFunc.AddButtonClickEvent(m_rewardButton, OnRewardClick);

        // For mail with items, read == 1 means the reward was already claimed, so only the back
        // button shows; otherwise the reward button takes the place of ok.
        bool hasReward = info.items != null && info.items.Length > 0;
        m_hasReward = hasReward;
        if (hasReward)
        {
			m_okButton.gameObject.SetActive(false);
            m_rewardButton.gameObject.SetActive(true);
            if (info.read == 1)
            {
                m_rewardText.text = RewardHint;
                m_rewardButton.gameObject.SetActive(false);
                m_backButton.gameObject.SetActive(true);
            }
            else
            {
                m_rewardButton.gameObject.SetActive(true);
                m_backButton.gameObject.SetActive(false);
            }
            m_rewardText.gameObject.SetActive(true);
			m_mailReward.Init(info.items);
            m_rewardView.SetActive(true);
        }
        else
        {
            m_okButton.gameObject.SetActive(true);
            m_rewardButton.gameObject.SetActive(false);
            m_backButton.gameObject.SetActive(false);
            m_rewardText.gameObject.SetActive(false);
            m_rewardView.SetActive(false);
        }

        m_title.text = info.subject;
        m_sender.text = info.from;
        m_contentText.text = info.message;
        m_time.text = MailManager.GetInstance().GetTimeString(currentTime, info.time);

		#region Social Task - Mail Read
		// Mail without items counts as read on opening, while mail with items stays unread until
		// the reward is claimed.
		if (!hasReward && info.read == 0)
		{
			List<string> ids = new List<string>();
			ids.Add(m_mailInfo._id);

			string readMails = MessageHelper.GetInstance().createReadMailsObject(ids);
			ThreadHelperBase.GetInstance().RequestResponse(readMails, OnGetMailRead);
		}
		#endregion
	}

	private void OnCloseButtonClick()
	{
		Close();
	}

	private void OnDeleteClick()
	{
        // An unclaimed reward mail cannot be deleted; the player is told to claim it first and no
        // request is sent.
        if (m_hasReward && m_mailInfo.read == 0)
        {
            ShowHint("请先领取奖励");
            return;
        }
        List<string> ids = new List<string>();
        ids.Add(m_mailInfo._id);

        string readMails = MessageHelper.GetInstance().createDeleteMailsObject(ids);
		ThreadHelperBase.GetInstance().RequestResponse(readMails, OnGetMailDeleted);
	}

    private void OnRewardClick()
    {
		//Get reward animation
		EventManager.GetInstance().SendEvent(EventSignal.CurrencyAddStart, new SimpleObject<Vector3>(m_rewardButton.gameObject.transform.position));

        List<string> ids = new List<string>();
        ids.Add(m_mailInfo._id);

        // Claiming sends the same read request used for plain mail, and OnGetMailRead hands the
        // reply's changedData to MailManager.
        string readMails = MessageHelper.GetInstance().createReadMailsObject(ids);
        ThreadHelperBase.GetInstance().RequestResponse(readMails, OnGetMailRead);
    }

	#region Social Task
	private bool OnGetMailDeleted(bool success, JsonData result, JsonData sendData)
	{
		// On success MailManager is told first and then the popup closes. On failure a
		// notification is shown and the popup stays open.
		if (success) {
			MailManager.GetInstance ().OnMailDeleted (m_mailInfo._id);
			this.OnCloseButtonClick ();
		} else {
			NotifyPanel.SendNotify ("删除失败").AddOKButton (null);
		}
		return true;
	}

    private bool OnGetMailRead(bool success, JsonData result, JsonData sendData)
    {
        if (success)
        {
            JsonData changedData = BasicFunc.readJson(result, "changedData");
            // Marking the mail read locally means a later delete is no longer blocked by
            // OnDeleteClick.
            m_mailInfo.read = 1;      
            MailManager.GetInstance().OnMailRead(m_mailInfo._id, changedData);

            // For reward mail, the layout switches to the claimed state, matching what Init shows
            // for read reward mail. A failed reply changes nothing.
            if (m_hasReward)
            {
                ShowHint("奖励已经领取！");
                m_rewardText.text = RewardHint;
                m_rewardButton.gameObject.SetActive(false);
                m_backButton.gameObject.SetActive(true);
            }
        }

        return true;
    }
	#endregion

    private void ShowHint(string msg)
    {
        // Stopping by name first restarts the timer, so a second hint gets its full two seconds.
        // The string form of StopCoroutine only stops coroutines started by name, which is why
        // StartCoroutine also uses the name.
        this.StopCoroutine("CloseHint");
        m_hintText.text = msg;
        m_hintObject.SetActive(true);

        this.StartCoroutine("CloseHint");
    }

    private IEnumerator CloseHint()
    {
        yield return new WaitForSeconds(2);
        m_hintObject.SetActive(false);
    }
}
