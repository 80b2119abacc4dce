/*
 * Serializable shapes for mail data: MailList wraps the mails array so JsonUtility can parse a
 * server reply, MailInfo is one mail and MailItemInfo one reward entry.
 */
using System;
using UnityEngine;


[Serializable]
public class MailList : LocalDataObject
{
    public MailInfo[] mails;
}

[Serializable]
public class MailInfo : LocalDataObject
{
    public string _id;          // 邮件ID
    public string from;         // 发件人
    public long time;           // 邮件发送时间
    public long expire;         // 邮件的过期时间
    public int icon;            // 邮件图标
    public string subject;      // 标题
    public string message;      // 内容
    public MailItemInfo[] items;// 物品内容

    /// <summary>
    /// MailManager treats 0 as unread, 1 as read and drops mails with a negative value.
    /// </summary>
    public int read;            // 是否已读
    public string to;           // 收件人
    public string parent;       // 邮件的上一封邮件的ID

    public MailElement mailElement;// 对应的mailELement对象
}

[Serializable]
public class MailItemInfo
{
    public string itemType; // 物品类型
    public int count;       // 数量
    public string itemID;   // itemID

    /// <summary>
    /// Copy constructor, used so that summing reward counts does not change the counts stored in a
    /// mail.
    /// </summary>
    public MailItemInfo(MailItemInfo info)
    {
        this.itemID = info.itemID;
        this.itemType = info.itemType;
        this.count = info.count;
    }
}
