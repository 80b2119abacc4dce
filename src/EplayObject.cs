/*
 * Parses one JSON reply into a flat result object. The constructor reads ErrCode, OpCode and
 * ErrMsg, and only when ErrCode is NO_ERR does it read Content and fill the field that matches
 * OpCode. All other fields keep their defaults, null or 0. Any exception, from malformed JSON, a
 * missing key or a wrong value type, is caught and turned into ERR_PARSE_FAILED with the
 * exception's message.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;

/// <summary>
/// Callers should check ErrCode first, then read only the field that belongs to OpCode.
/// </summary>
public class EplayObject
{
    //错误码定义
    public const int ERR_PARSE_FAILED = -1; //致命错误，解析网易发送的Json失败
    public const int NO_ERR = 0; //无错误
    public const int ERR_DISABLED = 1; //被暂停使用
    public const int ERR_NOT_INIT = 2; //SDK未初始化
    public const int ERR_NOT_LOGIN = 3; //未登录
    public const int ERR_LOGIN_FAILED = 4; //登录失败
    public const int ERR_USER_NOT_LOGGED = 5; //用户未登录
    //could not connect to Eplay server
    public const int ERR_NETWORK_UNAVAILABLE = 10; //达ERR_NETWORK_UNAVAILABLE（10）时，可以认为网络错误
    public const int ERR_CONNECT_FAILED = 11;
    public const int ERR_TIMEOUT = 12;
    public const int ERR_SEND_FAILED = 13;
    //not eplay user
    public const int ERR_USER_NOT_EXIST = 20;
    public const int ERR_BAD_USER_INFO = 21;
    //setting user info
    public const int ERR_NAME_CONTAINS_DIRTY_WORD = 30;
    public const int ERR_NAME_ALREADY_EXIST = 31;
    public const int ERR_NAME_LENGTH_EXCEED_LIMIT = 32;
    public const int ERR_PHOTO_IS_INVALID = 33;
    public const int ERR_PHOTO_UPLOAD_FAILED = 34;
    public const int ERR_PHOTO_DOWNLOAD_FAILED = 35;
    /// <summary>
    /// This class assigns only ERR_PARSE_FAILED itself; every other error code arrives as a value
    /// in the JSON.
    /// </summary>
    public const int ERR_EXCEPTION = 1000;
    public const int ERR_UNKNOWN = 1001;

    /// <summary>
    /// Key names must match the reply exactly; a failed lookup ends in the catch block.
    /// </summary>
    private const string KEY_OPCODE = "OpCode";
    private const string KEY_ERRCODE = "ErrCode";
    private const string KEY_ERRMSG = "ErrMsg";
    private const string KEY_CONTENT = "Content";

    public const int OPCODE_GET_FRIEND_LIST = 1;
    public const int OPCODE_GET_USER_INFO = 2;
    public const int OPCODE_SET_SELF_INFO = 3;
    public const int OPCODE_EPLAY_NOTIFICATION = 4;		//网易新闻通知回调操作码
    public const int OPCODE_GET_WHOLE_RANK = 5;		//获取总排行榜
    public const int OPCODE_GET_MY_RANK = 6;		//获取好友排行
    public const int OPCODE_SET_MY_RANK_SCORE = 7;	//设置排行榜分数
    public const int OPCODE_SAVE_DATA = 8;		//保存存档
    public const int OPCODE_RESTORE_DATA = 9;		//恢复存档
    public const int OPCODE_EPLAY_SHOW = 10;		//eplay界面展示
    public const int OPCODE_EPLAY_DISMISS = 11;		//eplay界面隐藏
    public const int SEX_DEFAULT = -1;	//性别未知
    public const int SEX_FEMALE = 0;		//性别：女
    public const int SEX_MALE = 1;		//性别：男
    public const int SEX_CONFIDENTIAL = 2;	//性别：保密
    public const int EPLAY_NOTIFICATION_NEW_FRIEND_REQUEST = 1; //新的好友请求
    public const int EPLAY_NOTIFICATION_NEW_REPLYS = 2;//新的回复
    /// <summary>
    /// Set from every reply whose header could be read, including error replies.
    /// </summary>
    public int OpCode;
    public int ErrCode;
    public string ErrMsg;

    /// <summary>
    /// Ret is filled for SET_MY_RANK_SCORE and SAVE_DATA, FriendList holds FriendInfo items,
    /// RankList holds CRank items, and Data is filled for RESTORE_DATA.
    /// </summary>
    public int Ret;
    /// <summary>
    /// Untyped lists: elements must be cast back to FriendInfo or CRank when read.
    /// </summary>
    public ArrayList FriendList;
    public ArrayList RankList;
    public string MyAccount;
    public UserInfo User;
    public int EplayNotification;
    public string Data;

    public EplayObject(string jsonStr)
    {
        try
        {
            JsonData jdEplayObject = JsonMapper.ToObject(jsonStr);

            // Explicit JsonData casts throw when the value has another JSON type, which also lands
            // in ERR_PARSE_FAILED.
            ErrCode = (int)jdEplayObject[KEY_ERRCODE];
            OpCode = (int)jdEplayObject[KEY_OPCODE];
            // If ErrMsg is missing, e.g. {"ErrCode":0,"OpCode":5}, ErrCode ends as -1, OpCode
            // stays 5 and ErrMsg holds the exception text.
            ErrMsg = (string)jdEplayObject[KEY_ERRMSG];

            if (ErrCode == NO_ERR)
            {
                // Content is only touched on success, so error replies may omit it.
                JsonData content = jdEplayObject[KEY_CONTENT];

                // Opcodes without a case, such as EPLAY_SHOW (10) and EPLAY_DISMISS (11), leave
                // all content fields at their defaults.
                switch (OpCode)
                {
                    case OPCODE_GET_FRIEND_LIST:
                        FriendList = new ArrayList();
                        // For the friend list Content itself must be a JSON array; an empty array
                        // yields an empty list rather than null.
                        for (int i = 0; i < content.Count; i++)
                        {
                            // Each element is serialised back to text so JsonMapper can map it
                            // onto the typed class.
                            string jsonFriendItem = content[i].ToJson();
                            FriendInfo info = JsonMapper.ToObject<FriendInfo>(jsonFriendItem);
                            FriendList.Add(info);
                        }
                        break;
                    case OPCODE_GET_USER_INFO:
                        {
                            string jsonUser = content.ToJson();
                            // The user object is mapped whole, so unknown keys or mismatched types
                            // make the whole reply fail.
                            User = JsonMapper.ToObject<UserInfo>(jsonUser);
                            break;
                        }
                    case OPCODE_SET_SELF_INFO:
                        {
                            string jsonUser = content.ToJson();
                            User = JsonMapper.ToObject<UserInfo>(jsonUser);
                            break;
                        }
                    case OPCODE_EPLAY_NOTIFICATION:
                        EplayNotification = (int)content["Type"];
                        break;
                    case OPCODE_GET_WHOLE_RANK:
                        {
                            // For rankings the array sits under a "RankList" key inside Content,
                            // unlike the friend list.
                            JsonData jRankList = content["RankList"];
                            RankList = new ArrayList();
                            for (int i = 0; i < jRankList.Count; i++)
                            {
                                string jsonRankItem = jRankList[i].ToJson();
                                CRank rank = JsonMapper.ToObject<CRank>(jsonRankItem);
                                RankList.Add(rank);
                            }
                            break;
                        }
                    case OPCODE_GET_MY_RANK:
                        {
                            // Account is read first; if it is missing, the exception leaves
                            // RankList null.
                            MyAccount = (string)content["Account"];
                            JsonData jRankList = content["RankList"];
                            RankList = new ArrayList();
                            for (int i = 0; i < jRankList.Count; i++)
                            {
                                string jsonRankItem = jRankList[i].ToJson();
                                CRank rank = JsonMapper.ToObject<CRank>(jsonRankItem);
                                RankList.Add(rank);
                            }
                            break;
                        }
                    case OPCODE_SET_MY_RANK_SCORE:
                        Ret = (int)content["Ret"];
                        break;
                    case OPCODE_SAVE_DATA:
                        Ret = (int)content["Ret"];
                        break;
                    case OPCODE_RESTORE_DATA:
                        // The restored data is the string under "Info", stored as-is without
                        // further parsing.
                        Data = (string)content["Info"];
                        break;
                }
            }

        }
        catch (Exception e)
        {
            // Fields filled before the failure stay set; for example, a friend list that breaks on
            // item 3 keeps items 1 and 2.
            ErrCode = ERR_PARSE_FAILED;//Json解析异常 
            ErrMsg = e.Message;
        }

    }
}
