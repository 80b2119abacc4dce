/*
 * Builds outgoing JSON request strings. Each carries a "func" name, and most also carry a "_rqid"
 * request id. Static helpers create the base bodies, and instance methods add per-request fields
 * before serializing with LitJson. Virtual builders can be overridden to change the navigation
 * payloads.
 */
using System;
using System.Collections.Generic;

using JDC;
using LitJson;
using UnityEngine;
using JalveVia;
using JalveVia.Mobile;

public class MessageHelperBase
{
    /// <summary>
    /// JSON key holding the remote function name in every message body.
    /// </summary>
    public const string FUNC = "func";
    /// <summary>
    /// JSON key for the request id that ThreadHelperBase uses to match a reply to its queued
    /// callback.
    /// </summary>
    public const string RQID = "_rqid";

    public const string SEND_TIME = "__SEND_TIME__";
    public const string RAWSTRING = "__RAW_STRING__";

    public const string FUNC_SEND_NOTIFY_LINK_DEVICE = "navigate";
    public const string FUNC_SEND_NOTIFY_OTHER_DEVICES = "navigateInRoom";
    public const string FUNC_NOTIFY_DEVICE = "notifyNavigate";

    public const string FUNC_CLOSE_ROOM = "closeRoom";
    public const string FUNC_LEAVE_ROOM = "leaveRoom";

    public const string FUNC_START_DANCE = "startDance";
    public const string FUNC_GET_SETTINGS = "getSettings";
	public const string FUNC_GET_PLAYERPROP = "getPlayerProp";

    public const string NAVI_SONG_SYNC = "songSync";
    public const string NAVI_SONG_SELECT = "songSelect";
    public const string NAVI_PAGE_CHANGE = "page";
    public const string NAVI_EVENT = "event";
    public const string NAVI_VIDEO_DOWNLOAD = "videoDownload";
    public const string NAVI_VIDEO_SYNC = "videoSync";

    public const string NAVI_DANCE_TUTORIAL = "danceTutorial";

    static int __rqid = 0;

    /// <summary>
    /// Interlocked.Increment gives each body a distinct id even when called from several threads;
    /// the first id issued is 1.
    /// </summary>
    public static JsonData GetMessageBodyBase(string funName)
    {
        int newRqid = System.Threading.Interlocked.Increment(ref __rqid);

        JsonData objToSend = new JsonData();
        objToSend[FUNC] = funName;
        objToSend[RQID] = newRqid;

        return objToSend;
    }

    /// <summary>
    /// The body has no _rqid, so it cannot be matched to a reply by request id.
    /// </summary>
    public static JsonData GetMessageBodyNoResponse(string funName)
    {
        JsonData objToSend = new JsonData();
        objToSend[FUNC] = funName;

        return objToSend;
    }

	public static string createGetPlayerPropObject(string playerID, List<string> players = null)
	{
		JsonData objToSend = GetMessageBodyBase (FUNC_GET_PLAYERPROP);
		objToSend ["player"] = playerID;
		// The "players" array is written only when a list is passed; otherwise only the single
		// player id is sent.
		if (players != null) {
			objToSend ["players"] = new JsonData ();
			for (int i = 0, iMax = players.Count; i < iMax; i++) {
				objToSend ["players"].Add (players [i]);
			}
		}

		return objToSend.ToJson();
	}

    public string closeRoomObject()
    {
        JsonData objToSend = GetMessageBodyBase(FUNC_CLOSE_ROOM);

        return objToSend.ToJson();
    }

    public string startDance()
    {
		JsonData objToSend = GetMessageBodyBase(FUNC_START_DANCE);
		// The delay grows with network latency: an average ping of 50 gives 2000 + 50 * 2 = 2100.
		objToSend["delay"] = 2000 + NetworkSituationManager.GetInstance().GetAveragePing() * 2;

        return objToSend.ToJson();
    }

    public string createCancelDanceObject()
    {
        MsgCancelDanceReq data = MessageManager.GetInstance().Create<MsgCancelDanceReq>();
        return data.ToJson();
    }

    public string createGetSettingsObject()
    {
        JsonData objToSend = GetMessageBodyBase(FUNC_GET_SETTINGS);
		objToSend["region"] = AppModeManager.GetInstance().GetRegion();
		objToSend["clientVersion"] = VersionManager.GetInstance().GetVersion();

		// Settings are reloaded before reading, so the hashes sent reflect the stored file at call
		// time.
		SettingManager.GetInstance().LoadSettings();
		JsonData setting = SettingManager.GetInstance().GetSetting();

		foreach (string key in setting.Keys)
		{
			// Only keys containing "Hash" are sent, renamed with every "Hash" removed and the
			// value sent as a string. For example, "songHash" becomes field "song".
			if (key.Contains("Hash"))
			{
				string keyToSend = key.Replace("Hash", string.Empty);
				objToSend[keyToSend] = setting[key].ToString();
			}
		}

        return objToSend.ToJson();
    }

    /// <summary>
    /// Targets the linked device through func "navigate"; notifyOtherDevices builds the same body
    /// but with "navigateInRoom".
    /// </summary>
    public string notifyLinkDevice(string key, string val)
    {
        JsonData objToSend = GetMessageBodyBase(FUNC_SEND_NOTIFY_LINK_DEVICE);
        objToSend["key"] = key;
        objToSend["val"] = val;

        return objToSend.ToJson();
    }

    public string notifyOtherDevices(string key, string val)
	{
		JsonData objToSend = GetMessageBodyBase(FUNC_SEND_NOTIFY_OTHER_DEVICES);
		objToSend["key"] = key;
		objToSend["val"] = val;

		return objToSend.ToJson();
	}

	public virtual string createNotifySongSync(string songID, string catalog)
	{
		JsonData objToSend = GetMessageBodyBase(FUNC_SEND_NOTIFY_OTHER_DEVICES);
		objToSend["key"] = NAVI_SONG_SYNC;
		objToSend["song"] = songID;
		objToSend["catalog"] = catalog;

		return objToSend.ToJson();
	}

	public virtual string createDanceTutorialObject(int step)
	{
		JsonData objToSend = GetMessageBodyBase(FUNC_SEND_NOTIFY_OTHER_DEVICES);
		objToSend["key"] = NAVI_DANCE_TUTORIAL;
		objToSend["step"] = step;

		return objToSend.ToJson();
	}

	/// <summary>
	/// Same step payload as createDanceTutorialObject, but sent to the linked device instead of the
	/// other devices in the room.
	/// </summary>
	public virtual string createDanceTutorialTellMonitorObject(int step)
	{
		JsonData objToSend = GetMessageBodyBase(FUNC_SEND_NOTIFY_LINK_DEVICE);
		objToSend["key"] = NAVI_DANCE_TUTORIAL;
		objToSend["step"] = step;

		return objToSend.ToJson();
	}
}
