/*
 * Plain data holders that LitJson's JsonMapper fills by matching public field names to JSON keys.
 * AccountInfo extends the UserInfo fields with an account string.
 */
using UnityEngine;
using System;
using LitJson;

public class FriendInfo
{
    public int ID;
    public string Name;
}

public class AccountInfo : UserInfo
{
    public string Account;

    /// <summary>
    /// Returns null instead of throwing when mapping fails, so callers must check for null.
    /// </summary>
    public static AccountInfo parse(string jsonStr)
    {
        try
        {
            return JsonMapper.ToObject<AccountInfo>(jsonStr);
        }
        catch (Exception)
        {
            return null;
        }
    }
}


public class UserInfo
{
    public int ID;
    public string Photo;
    public string PhotoPath;
    public string Name;
    public int Sex;
    public int PostCount;
    public int LikedCount;
}

public class CRank
{
    public string Account;
    public string Name;
    public string Photo;//用户头像
    public int Score;//用户得分
    public int Rank;//用户名次
}
