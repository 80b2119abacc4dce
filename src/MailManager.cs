/*
 * Keeps the in-memory mail list, loaded from the server, with unread mails first and newer mails
 * first within each group. Read and delete callbacks update the list and the matching UI elements,
 * then raise MailListChanged so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using AlleRio;

public class MailManager : Singleton<MailManager>
{
    public List<MailInfo> MailList { get { return m_mailInfos; } }
    private List<MailInfo> m_mailInfos = new List<MailInfo>();

    [SerializeField]
    private GameObject mailElementPrefab;


    /// <summary>
    /// Copies the list into an array first because InitMailInfos clears the list before filtering
    /// it again, which drops mails that have expired since they were loaded.
    /// </summary>
    public void RecheckMailStates() {
        MailList mails = new MailList();
        mails.mails = m_mailInfos.ToArray();
        InitMailInfos(mails);
    }

    public void RequestAllMails() {
        string content = MessageHelper.GetInstance().createGetMailsObject();
        ThreadHelperBase.GetInstance().RequestResponse(content, OnGetMails);
    }

    private bool OnGetMails(bool success, JsonData result, JsonData sendData)
    {
        if (success)
        {
            MailList mailList = new MailList();
            // Replaces the empty MailList made above; the callback returns true whether or not the
            // request succeeded.
            mailList = JsonUtility.FromJson<MailList>(result.ToJson());
            InitMailInfos(mailList);
            // Sorting by read puts 0 (unread) first, and the negated time puts newer mails first
            // within each group.
            this.m_mailInfos = this.m_mailInfos.OrderBy(info => info.read).ThenBy(info => -info.time).ToList();
            EventManager.GetInstance().SendEvent(EventSignal.MailListChanged);
        }
        return true;
    }

    public void InitMailInfos(MailList maillist) {
        this.m_mailInfos.Clear();
        long time = TimeManager.GetInstance().GetServerTime();
        for (int index = 0; index < maillist.mails.Length; index++)
        {
            MailInfo mail = maillist.mails[index];
            // A mail is dropped when read is negative or when expire is earlier than server time,
            // so both values must use the same time unit.
            if(mail.read < 0 || mail.expire < time)    //过期
            {
                continue;
            }
            this.m_mailInfos.Add(mail);
        }
    }

    /// <summary>
    /// Marks a mail as read and moves it to its sorted place among the read mails, keeping the list
    /// order and the UI sibling order the same.
    /// </summary>
    public void OnMailRead(string mailID, JsonData changedData = null)
    {
        MailInfo mail = null;
        for (int i = 0; i < this.m_mailInfos.Count; i++)
        {
            MailInfo info = this.m_mailInfos[i];
            if(info._id == mailID)
            {
                mail = info;
                this.m_mailInfos.Remove(info);
                break;
            }
        }
        if(mail == null)
        {
            return;
        }
        mail.read = 1;

        // The mail goes before the first read mail older than it, or at the end if there is none;
        // for example, with [unread t9, read t8, read t5] a mail with t6 lands at index 2.
        int findIndex = this.m_mailInfos.Count;
        for (int j = 0; j < this.m_mailInfos.Count; j++)
        {
            MailInfo info = this.m_mailInfos[j];
            if(info.read == 0)  //未读消息
            {
                continue;
            }
            if(mail.time > info.time)
            {
                findIndex = j;
                break;
            }
        }

        if(mail.mailElement != null)
        {
            mail.mailElement.gameObject.transform.SetSiblingIndex(findIndex);
            mail.mailElement.SetToNormal();
        }

        this.m_mailInfos.Insert(findIndex, mail);

        // Player data is refreshed and the event raised only when changedData is given; OnReadAll
        // passes none and raises the event once itself.
        if(changedData != null)
        {
            StaminaManager.GetInstance().RefreshStaminaInfo(changedData);
            UserManager.GetInstance().CurrentUserPlayer.OnChangedData(changedData);
            EventManager.GetInstance().SendEvent(EventSignal.MailListChanged);
        }
    }

    public void OnReadAll(List<string> mails, JsonData changedData)
    {
        StaminaManager.GetInstance().RefreshStaminaInfo(changedData);
        UserManager.GetInstance().CurrentUserPlayer.OnChangedData(changedData);
        for (int index = 0; index < mails.Count; index++)
        {
            OnMailRead(mails[index]);
        }
        EventManager.GetInstance().SendEvent(EventSignal.MailListChanged);
    }

    public void OnMailDeleted(string mailID)
    {
        for (int i = 0; i < this.m_mailInfos.Count; i++)
        {
            MailInfo info = this.m_mailInfos[i];
            if(info._id == mailID)
            {
                this.m_mailInfos.Remove(info);
                if(info.mailElement != null)
                {
                    info.mailElement.OnDeleted(true);
                }
                EventManager.GetInstance().SendEvent(EventSignal.MailListChanged);
                break;
            }
        }
    }

    public void OnDeletedAll(List<string> mails)
    {
        // Walks backward so removing an entry does not skip the next one.
        for (int i = this.m_mailInfos.Count - 1; i >= 0; i--)
        {
            MailInfo info = this.m_mailInfos[i];
            if(mails.Contains(info._id))
            {
                if(info.mailElement != null)
                {
                    info.mailElement.OnDeleted(false);
                }
                this.m_mailInfos.Remove(info);
            }
        }
        EventManager.GetInstance().SendEvent(EventSignal.MailListChanged);
    }

    /// <summary>
    /// Both times are in milliseconds; a delta of 7,200,000 gives "2小时之前", exactly 5 minutes still
    /// gives "刚刚", and anything older than three days gives the mail's local date.
    /// </summary>
    public string GetTimeString(long currentTime, long mailTime)
    {
        long delta = currentTime - mailTime;
        if(delta <= 5 * 60 * 1000)   //五分钟之内
        {
            return "刚刚";
        }
        else if(delta <= 60 * 60 * 1000)    //小时之内
        {
            return delta / 60 / 1000 + "分钟之前";
        }
        else if(delta <= 24 * 60 * 60 * 1000)    //一天之内
        {
            return delta / 60 / 60 / 1000 + "小时之前";
        }
        else if (delta <= 3 * 24 * 60 * 60 * 1000)    //三天之内
        {
            return delta / 60 / 60 / 24 / 1000 + "天之前";
        }
        DateTime date = DateTime.MinValue;
        date = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds(mailTime);
        return date.ToShortDateString();
    }

    public bool HasUnReadMail() {
        for (int i = 0; i < this.m_mailInfos.Count; i++)
        {
            MailInfo mail = this.m_mailInfos[i];
            if(mail.read == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sums reward items from the listed mails by type@id; two mails each with 5 of the same item
    /// give one entry with count 10, and the output follows dictionary order.
    /// </summary>
    public MailItemInfo[] CalcAllRewards(List<string> mails)
    {
        Dictionary<string, MailItemInfo> itemDic = new Dictionary<string, MailItemInfo>();
        for (int i = 0; i < this.m_mailInfos.Count; i++)
        {
            MailInfo mail = this.m_mailInfos[i];
            if(mails.Contains(mail._id))
            {
                MailItemInfo[] items = mail.items;
                if(items == null)
                {
                    continue;
                }
                for (int j = 0; j < items.Length; j++)
                {
                    MailItemInfo item = items[j];
                    string key = item.itemType + "@" + item.itemID;
                    if(itemDic.ContainsKey(key))
                    {
                        itemDic[key].count += item.count;
                    }
                    else
                    {
                        MailItemInfo info = new MailItemInfo(item);
                        itemDic.Add(key, info);
                    }
                }
            }
        }
        MailItemInfo[] rewardItems = new MailItemInfo[itemDic.Count];
        int index = 0;
        foreach (KeyValuePair<string, MailItemInfo> kv in itemDic)
        {
            rewardItems[index] = kv.Value;
            index++;
        }
        return rewardItems;
    }
    
}
