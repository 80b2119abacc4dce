/*
 * Popup listing the player's mails from MailManager, with bulk claim, bulk delete and announcement
 * viewing. Each enable rechecks mail states and rebuilds one MailElement per mail, passing the
 * server time and this page. Each bulk action collects mail IDs and sends one request through
 * ThreadHelperBase. Its callback reads the IDs back from the sent data before updating
 * MailManager, so the update covers exactly the requested IDs. CheckEmpty swaps between the empty
 * text and the bottom buttons.
 */
using System.Collections.Generic;
using AlleRio;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class MailPage : MonoBehaviourPopupPanel
{
    [SerializeField]
    private Button m_closeButton;

    [SerializeField]
    private Button m_deleteAllButton;

    [SerializeField]
    private Button m_rewardAllButton;

    [SerializeField]
    private Button m_announcementAllButton;

    [SerializeField]
    private GameObject m_mailListArea;

    [SerializeField]
    private GameObject m_mailElementPrefab;

    [SerializeField]
    private GameObject m_noMailText;

    [SerializeField]
    private GameObject m_bottomButtons;

    private void Awake()
    {
        BasicFunc.AddButtonClickEvent(m_closeButton, OnCloseButtonClicked, null);
        BasicFunc.AddButtonClickEvent(m_deleteAllButton, DeleteAllMails, null);
        BasicFunc.AddButtonClickEvent(m_rewardAllButton, ReadAllMails, null);
        BasicFunc.AddButtonClickEvent(m_announcementAllButton, ShowAnnounces, null);
    }

    private void OnCloseButtonClicked()
    {
        Close();
    }

    private void OnEnable()
    {
        InitMailList();
    }

    private void InitMailList()
    {
        Singleton<MailManager>.GetInstance().RecheckMailStates();
        List<MailInfo> mailList = Singleton<MailManager>.GetInstance().MailList;
        BasicFunc.ClearChildren(m_mailListArea);
        // One server time value is read before the loop and shared by every element.
        long serverTime = Singleton<TimeManager>.GetInstance().GetServerTime();
        for (int i = 0; i < mailList.Count; i++)
        {
            MailInfo info = mailList[i];
            GameObject gameObject = Object.Instantiate<GameObject>(m_mailElementPrefab);
            BasicFunc.SetParent(gameObject, m_mailListArea);
            gameObject.GetComponent<MailElement>().Init(info, serverTime, this);
        }
        CheckEmpty();
    }

    private void ReadAllMails()
    {
        List<MailInfo> mailList = Singleton<MailManager>.GetInstance().MailList;
        List<string> list = new List<string>();
        for (int i = 0; i < mailList.Count; i++)
        {
            MailInfo mailInfo = mailList[i];
            // Claim targets are the mails with read == 0. If there are none, a notice is shown and
            // no request is sent.
            if (mailInfo.read == 0)
            {
                list.Add(mailInfo._id);
            }
        }
        if (list.Count == 0)
        {
            NotifyPanel.SendNotify("\u6ca1\u6709\u672a\u9886\u53d6\u7684\u5956\u52b1", 3f, null).AddOKButton(null);
            return;
        }
        string request = MessageHelper.GetInstance().createReadMailsObject(list);
        Singleton<ThreadHelperBase>.GetInstance().RequestResponse(request, OnReadAll, null);
    }

    private bool OnReadAll(bool success, JsonData result, JsonData sendData)
    {
        if (success)
        {
            List<string> list = new List<string>();
            // The IDs come from the ids array of the request that was sent, not from the response.
            JsonData jsonData = BasicFunc.readJson(sendData, "ids");
            for (int i = 0; i < jsonData.Count; i++)
            {
                list.Add(BasicFunc.readString(jsonData, i, string.Empty));
            }
            // CalcAllRewards runs and the reward popup opens before MailManager.OnReadAll applies
            // the response's changedData.
            MailItemInfo[] array = Singleton<MailManager>.GetInstance().CalcAllRewards(list);
            GameObject gameObject = Singleton<PageController>.GetInstance().PopUpPage(PageEnum.MAIL_REWARD_PAGE, null);
            gameObject.GetComponent<MailRewardPopUp>().Init(array);
            Singleton<MailManager>.GetInstance().OnReadAll(list, BasicFunc.readJson(result, "changedData"));
        }
        else
        {
            NotifyPanel.SendNotify("\u9886\u53d6\u5931\u8d25 " + BasicFunc.readAsBoolean(result, "error", false), 3f, null).AddOKButton(null);
        }
        return true;
    }

    private void DeleteAllMails()
    {
        List<MailInfo> mailList = Singleton<MailManager>.GetInstance().MailList;
        List<string> list = new List<string>();
        for (int i = 0; i < mailList.Count; i++)
        {
            MailInfo mailInfo = mailList[i];
            // A single unread mail that still has items stops the whole deletion with a notice,
            // and no request is sent. Mails without items are deleted whether read or not. With an
            // empty MailList, the request is sent with an empty list.
            bool rewardUnclaimed = mailInfo.items != null && mailInfo.items.Length > 0 && mailInfo.read == 0;
            if (rewardUnclaimed)
            {
                NotifyPanel.SendNotify("\u8fd8\u6709\u5956\u52b1\u672a\u9886\u53d6", 3f, null).AddOKButton(null);
                return;
            }
            list.Add(mailInfo._id);
        }
        string request = MessageHelper.GetInstance().createDeleteMailsObject(list);
        Singleton<ThreadHelperBase>.GetInstance().RequestResponse(request, OnDeleteAll, null);
    }

    private bool OnDeleteAll(bool success, JsonData result, JsonData sendData)
    {
        if (success)
        {
            List<string> list = new List<string>();
            JsonData jsonData = BasicFunc.readJson(sendData, "ids");
            for (int i = 0; i < jsonData.Count; i++)
            {
                list.Add(BasicFunc.readString(jsonData, i, string.Empty));
            }
            Singleton<MailManager>.GetInstance().OnDeletedAll(list);
            // Only CheckEmpty runs here; the list elements are not rebuilt in this callback.
            CheckEmpty();
        }
        else
        {
            NotifyPanel.SendNotify("\u5220\u9664\u5931\u8d25 " + BasicFunc.readAsBoolean(result, "error", false), 3f, null).AddOKButton(null);
        }
        return true;
    }

    public void CheckEmpty()
    {
        // An empty list shows the no-mail text and hides the bottom buttons; otherwise the
        // reverse.
        bool active = Singleton<MailManager>.GetInstance().MailList.Count == 0;
        m_noMailText.SetActive(active);
        m_bottomButtons.SetActive(!active);
    }

    private void ShowAnnounces()
    {
        List<string> announcesText = GlobalBehaviour.LoginManager.AnnouncesText;
        ShowAnnoucePanel(announcesText, 0);
    }

    private void ShowAnnoucePanel(List<string> texts, int index)
    {
        // Stops once index reaches the list length, which includes an empty list.
        if (texts.Count <= index)
        {
            return;
        }
        NotifyPanel.SendNotify(texts[index], -1f, null).AddOKButton(delegate
        {
            // Each OK opens the next announcement, so they appear one at a time. With 3 texts,
            // indices 0, 1 and 2 are shown, and the call with 3 returns.
            ShowAnnoucePanel(texts, index += 1);
        });
    }
}
