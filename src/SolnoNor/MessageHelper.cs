/*
 * Builds JSON message strings for the server protocol, each tagged with its function name under
 * the FUNC key. It also decides which helper instance callers get. GetInstance switches the shared
 * static instance to a PartyModeMessageHelper in BASIC mode or a MultiModeMessageHelper in CASUAL
 * mode, and replaces it whenever the mode changes. In any other mode it keeps the existing
 * instance and creates a plain MessageHelper only when there is none. Most builders start from
 * GetMessageBodyBase, while sync, hello, song status and final score start from an empty JsonData.
 */
using LitJson;
using UnityEngine;

namespace SolnoNor {
public class MessageHelper : MessageHelperBase {
    /// <summary>
    /// Protocol function names; several notify names have the same string values that
    /// MultiModeThreadHelper registers for incoming messages.
    /// </summary>
    public const string FUNC_HELLO = "hello";
    public const string FUNC_SYNC = "sync";
    public const string FUNC_SYNC_COMPLETE = "syncComplete";
    public const string FUNC_REPORT_SONG_STATUS = "reportSongStatus";
    public const string FUNC_GET_FINAL_SCORE = "getFinalScore";
    public const string FUNC_RELINK = "reconnect";
    public const string FUNC_SELECT_SONG = "selectSong";
    public const string FUNC_FIND_LINK_ID = "findConnectionID";
    public const string FUNC_CHANGE_ROOM_OWNER = "changeRoomOwner";
    public const string FUNC_KICK_PLAYER = "kickPlayer";
    public const string FUNC_TRACK = "track";
    public const string FUNC_NOTIFY_MOBILE_LINK = "notifyMobileConnect";
    public const string FUNC_NOTIFY_SCORE = "notifyScore";
    public const string FUNC_NOTIFY_SELECT_SONG = "notifySelectSong";
    public const string FUNC_NOTIFY_CREATE_ROOM = "notifyCreateRoom";
    public const string FUNC_NOTIFY_JOIN_ROOM = "notifyJoinRoom";
    public const string FUNC_NOTIFY_LEAVE_ROOM = "notifyLeaveRoom";
    public const string FUNC_NOTIFY_SET_COACH = "notifySetCoach";
    public const string FUNC_NOTIFY_CLOSE_ROOM = "notifyRoomClose";
    public const string FUNC_NOTIFY_SONG_CACHE = "notifySongCache";
    public const string FUNC_NOTIFY_PLAYER_READY = "notifyPlayerReady";
    public const string FUNC_NOTIFY_START_DANCE = "notifyStartDance";
    public const string FUNC_NOTIFY_DANCE_END = "notifyDanceEnd";
    public const string FUNC_NOTIFY_CANCEL_DANCE = "notifyCancelDance";
    public const string FUNC_NOTIFY_MOBILE_DISLINK = "notifyMobileDisconnect";
    public const string FUNC_NOTIFY_AFK = "notifyAfk";
    public const string FUNC_NOTIFY_OWNER = "notifyOwner";
    public const string FUNC_NOTIFY_ROOM_LB = "notifyRoomLB";
    public const string FUNC_NOTIFY_UNLOCKED_SONGS = "notifyUnlockedSongs";
    public const string FUNC_NOTIFY_GET_PLAYERPROP = "notifyGetPlayerProp";
    public const string FUNC_NOTIFY_PERFECTS = "notifyPerfects";
    public const string FUNC_NOTIFY_STAR = "notifyStar";

    /// <summary>
    /// Shared across all modes; GetInstance may replace it, so a reference held across a game-mode
    /// change can be out of date.
    /// </summary>
    private static MessageHelper instance = null;

    public static MessageHelper GetInstance() {
        switch(GameManager.GetInstance().GetGameMode()) {
            case GameMode.BASIC:
                if((instance is PartyModeMessageHelper) == false) {
                    instance = null;
                    instance = new PartyModeMessageHelper();
                }
                break;
            case GameMode.CASUAL:
                if((instance is MultiModeMessageHelper) == false) {
                    instance = null;
                    instance = new MultiModeMessageHelper();
                }
                break;
            default:
                // A leftover party or multi-mode helper is kept here, because only a null instance
                // gets replaced.
                if(instance == null) {
                    instance = new MessageHelper();
                }
                break;
        }

        return instance;
    }

    /// <summary>
    /// r and t both carry the same current client time, d starts at 0, and o echoes the server time
    /// passed in, so one message carries both clocks.
    /// </summary>
    public string createSyncObject(long serverTime) {
        long clientTime = Singleton<TimeManager>.GetInstance().GetClientTime();

        JsonData data = new JsonData();
        data[FUNC] = FUNC_SYNC;

        data["r"] = clientTime;
        data["t"] = clientTime;
        data["d"] = 0;
        data["o"] = serverTime;

        return data.ToJson();
    }

    public string createHelloObject() {
        JsonData json = new JsonData();
        json[FUNC] = FUNC_HELLO;

        string serverID = ConnectionManager.GetInstance().GetServerID();
        json["text"] = string.Empty;
        json["region"] = "TV_";
        return json.ToJson();
    }

    /// <summary>
    /// percent and estimate are written exactly as given, with no range check.
    /// </summary>
    public string createReportSongStatusObject(string songID, int percent, int estimate) {
        JsonData json = new JsonData();
        json[FUNC] = FUNC_REPORT_SONG_STATUS;
        json["song"] = songID;
        json["percent"] = percent;
        json["estimate"] = estimate;

        return json.ToJson();
    }

    public string createGetFinalScoreObject() {
        JsonData json = new JsonData();
        json[FUNC] = FUNC_GET_FINAL_SCORE;

        return json.ToJson();
    }

    public string createFindLinkIDObject() {
        JsonData data = GetMessageBodyBase(FUNC_FIND_LINK_ID);

        return data.ToJson();
    }

    public string createSelectSongObject(string songID) {
        JsonData data = GetMessageBodyBase(FUNC_SELECT_SONG);
        data["song"] = songID;

        return data.ToJson();
    }

    public string createChangeRoomOwnerObject(string playerID) {
        JsonData data = GetMessageBodyBase(FUNC_CHANGE_ROOM_OWNER);
        data["owner"] = playerID;
        return data.ToJson();
    }

    public string createKickPlayerObject(string playerID){
        JsonData data = GetMessageBodyBase(FUNC_KICK_PLAYER);
        data["player"] = playerID;
        return data.ToJson();
    }

    /// <summary>
    /// The loop fills NAVI_EVENT in a fixed numbered order: prop1 mode_id, prop2 mode_session_id,
    /// prop3 camera, prop4 screen, prop5 roomID.
    /// </summary>
    public string createModeSessionStartTV(int roomID, long time, string mode_id, long mode_session_id, int camera, int screen) {
        JsonData json = GetMessageBodyBase(FUNC_TRACK);
        json["name"] = "mode_session_start_tv";
        json["id"] = Singleton<UserManager>.GetInstance().GetID();
        json["time"] = time;
        // A new JsonData is assigned first so the numbered prop writes have a nested object to go
        // into.
        json[NAVI_EVENT] = new JsonData();
        for (int i = 1;i <= 5; i++)
        {
            switch (i) {
            case 1:
                json[NAVI_EVENT][ "prop"+i ] = mode_id;
                break;
            case 2:
                json[NAVI_EVENT][ "prop"+i ] = mode_session_id;
                break;
            case 3:
                json[NAVI_EVENT][ "prop"+i ] = camera;
                break;
            case 4:
                json[NAVI_EVENT][ "prop"+i ] = screen;
                break;
            case 5:
                json[NAVI_EVENT][ "prop"+i ] = roomID;
                break;
            }
        }

        string jsonStr = json.ToJson();

        return jsonStr;
    }

    /// <summary>
    /// The offset travels as a key/value pair under the generic notify-other-devices function
    /// rather than under a function name of its own.
    /// </summary>
    public string createVideoSyncObject(long offset) {
        JsonData json = GetMessageBodyBase(FUNC_SEND_NOTIFY_OTHER_DEVICES);
        json["key"] = NAVI_VIDEO_SYNC;
        json["val"] = offset;

        return json.ToJson();
    }
}
}
