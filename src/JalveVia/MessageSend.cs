/*
 * Builds the JSON messages exchanged with the server. MessageBase serializes whatever subclass
 * instance it is called on through LitJson. MessageSend stamps each new outgoing message with a
 * request id taken from one process-wide counter. MessageReceive declares the common reply fields.
 * MessageDefinition gathers the string names used for the func field of requests and of the
 * notify* messages the existing comments mark as server-generated.
 */
using UnityEngine;
using System.Threading;

namespace JalveVia {
    public class MessageBase{
        public string func;

        /// <summary>
        /// Protected, so a bare MessageBase can't be created; every concrete message comes from a
        /// subclass that adds its own public fields.
        /// </summary>
        protected MessageBase() { }

        public string ToJson()
        {
            // JsonMapper.ToJson serializes the runtime object, so a subclass's public fields (for
            // example _rqid together with func) all land in one flat JSON object.
            return LitJson.JsonMapper.ToJson(this);
        }
    }

    /// <summary>
    /// Outgoing request base; every instance gets its id in the constructor, so a request object
    /// that is built and never sent still uses up a number.
    /// </summary>
    public class MessageSend : MessageBase{

        /// <summary>
        /// Per-instance copy of the counter value taken at construction; it is public so it is
        /// written into the JSON.
        /// </summary>
        public int _rqid;
        /// <summary>
        /// Static, so it is shared by every MessageSend subclass. It starts at 0, so the first
        /// message built gets id 1, the second 2, and so on.
        /// </summary>
        static int __rqid = 0;

        protected MessageSend():base()
        {
            // Interlocked.Increment makes read-and-add one atomic step, so messages built on
            // different threads at once still get distinct ids; past int.MaxValue the counter
            // wraps to int.MinValue.
            _rqid = Interlocked.Increment(ref __rqid);
		}
  	}

    /// <summary>
    /// Reply base: error, message and status are plain strings and _serverTime is a long, all
    /// public fields so JsonMapper can map them by name.
    /// </summary>
    public class MessageReceive : MessageBase{

        public long _serverTime;
        public string error;
        public string message;
        public string status;

        /// <summary>
        /// Protected like the base, so only concrete reply types can be instantiated.
        /// </summary>
        protected MessageReceive() : base() { }

    }

    /// <summary>
    /// No access modifier, so this class is internal and only code in the same assembly can use
    /// these names.
    /// </summary>
    class MessageDefinition{

        /// <summary>
        /// Each constant is a wire name, compared and sent as an exact, case-sensitive string;
        /// renaming one changes the protocol, not just the code.
        /// </summary>
        public const string MESSAGE_GET_SETTINGS = "getSettings";

        public const string MESSAGE_HELLO           = "hello";
        public const string MESSAGE_RECONNECT       = "reconnect";
        public const string MESSAGE_LINK_ACCOUNT     = "linkAccount";
        public const string MESSAGE_UNLINK_ACCOUNT  = "unlinkAccount";
        public const string MESSAGE_CONNECT_SCREEN   = "connectScreen";
        public const string MESSAGE_DISCONNECT_SCREEN = "disconnectScreen";
        public const string MESSAGE_FIND_CONNECT_ID  = "findConnectionID";
        public const string MESSAGE_NAVIGATE        = "navigate";
        public const string MESSAGE_AFK = "afk";
        public const string MESSAGE_SET_PLAYER_PROP = "setPlayerProp";
        public const string MESSAGE_GET_PLAYER_PROP = "getPlayerProp";
		public const string MESSAGE_UNLOCK_SONG = "unlockSong";
		public const string MESSAGE_SCORE = "score";
		public const string MESSAGE_ITEM_BUY = "itemBuy";
		public const string MESSAGE_ITEM_USE = "itemUse";
		public const string MESSAGE_ENERGY_BUY = "energyBuy";
        public const string MESSAGE_LB_UPDATE_SCORE = "lbUpdateScore";
        public const string MESSAGE_LB_GET_RANK = "lbGetRank";
        public const string MESSAGE_LB_GET_RANGE = "lbGetRange";

        public const string MESSAGE_TOUCH_DANCE_START = "touchDanceStart";
        public const string MESSAGE_TOUCH_DANCE_END = "touchDanceEnd";
        public const string MESSAGE_TOUCH_GET_RATING = "touchGetRating";
        public const string MESSAGE_TOUCH_GET_LB_RANK = "touchGetLBRank";
        public const string MESSAGE_TOUCH_GET_LB_RANGE = "touchGetLBRange";


        // 观舞
        public const string MESSAGE_CLOSE_ROOM = "closeRoom";
        public const string MESSAGE_JOIN_ROOM = "joinRoom";
        public const string MESSAGE_LEAVE_ROOM = "leaveRoom";
        public const string MESSAGE_SELECT_SONG = "selectSong";
        public const string MESSAGE_SET_COACH = "setCoach";

        public const string MESSAGE_START_DANCE = "startDance";
        public const string MESSAGE_CANCEL_DANCE = "cancelDance";
        public const string MESSAGE_DANCE_END = "danceEnd";//谱面结束时客户端发
        public const string MESSAGE_NAVIGATE_IN_ROOM = "navigateInRoom";
        public const string MESSAGE_CHANGE_ROOM_OWNER = "changeRoomOwner";
        public const string MESSAGE_KICK_PLAYER = "kickPlayer";		//观舞过程中服务器auto生成
        // 观舞

        // 虚拟形象
        public const string MESSAGE_AVATAR_LEVEL_UP = "avatarLevelUp";
        public const string MESSAGE_AVATAR_RANK_UP = "avatarRankUp";
        public const string MESSAGE_AVATAR_BUY = "avatarBuy";//购买龙猫
        public const string MESSAGE_AVATAR_BUY_SKIN = "avatarBuySkin";//购买皮肤
        public const string MESSAGE_AVATAR_EQUIPT = "avatarEquipt";//装备龙猫/皮肤
        // 虚拟形象

        // 邮件
        public const string MESSAGE_SEND_MAIL = "sendMail";
        public const string MESSAGE_GET_MAILS = "getMails";
        public const string MESSAGE_READ_MAILS = "readMails";
        public const string MESSAGE_DELETE_ALL_MAILS = "deleteAllMails";
        // 邮件
		public const string MESSAGE_QUEST_REWARD = "questReward";

        // UGC相关
        public const string MESSAGE_UGC_UPLOAD_START = "ugcUploadStart";
        public const string MESSAGE_UGC_UPLOAD_END = "ugcUploadEnd";
        public const string MESSAGE_UGC_LIST = "ugcList";
        public const string MESSAGE_UGC_DELETE = "ugcDelete";

        public const string MESSAGE_GET_CUR_PLAYER = "getCurPlayer";
        public const string MESSAGE_GET_CUR_SCREEN = "getCurScreen";

        public const string MESSAGE_CHEAT_ADD_ENERGY = "addEnergy";
        public const string MESSAGE_CHEAT_ADD_CURRENCY = "addCurrency";
        public const string MESSAGE_CHEAT_SET_VIP = "setVIP";
        // 同步玩家信息
        public const string MESSAGE_SYNC            = "sync";
        public const string MESSAGE_SYNC_COMPLETE   = "syncComplete";

        // 服务器自动生成的消息定义
        public const string MESSAGE_NOTIFY_MOBILE_CONNECT    = "notifyMobileConnect";
        public const string MESSAGE_NOTIFY_MOBILE_DISCONNECT = "notifyMobileDisconnect";
        public const string MESSAGE_NOTIFY_SCREEN_DISCONNECT = "notifyScreenDisconnect";
        public const string MESSAGE_NOTIFY_NAVIGATE = "notifyNavigate";
        public const string MESSAGE_NOTIFY_AFK = "notifyAfk";
        public const string MESSAGE_NOTIFY_MAINTENANCE = "notifyMaintenance";
		//解锁梯层的歌曲
		public const string MESSAGE_NOTIFY_UNLOCKED_SONGS = "notifyUnlockedSongs";
        public const string MESSAGE_NOTIFY_EXTEND_VIP = "notifyExtendVIP";


        // 观舞 server auto 服务器自动生成
        public const string MESSAGE_NOTIFY_CREATE_ROOM = "notifyCreateRoom";
        public const string MESSAGE_NOTIFY_ROOM_CLOSE = "notifyRoomClose";
        public const string MESSAGE_NOTIFY_JOIN_ROOM  = "notifyJoinRoom";
        public const string MESSAGE_NOTIFY_LEAVE_ROOM = "notifyLeaveRoom";
        public const string MESSAGE_NOTIFY_SELECT_SONG = "notifySelectSong";
        public const string MESSAGE_NOTIFY_OWNER = "notifyOwner";
        public const string MESSAGE_NOTIFY_SET_COACH = "notifySetCoach";

        public const string MESSAGE_NOTIFY_PERFECTS = "notifyPerfects";
        public const string MESSAGE_NOTIFY_STAR = "notifyStar";

        public const string MESSAGE_NOTIFY_START_DANCE = "notifyStartDance";
        public const string MESSAGE_NOTIFY_CANCEL_DANCE = "notifyCancelDance";
        public const string MESSAGE_NOTIFY_SCORE = "notifyScore";
        public const string MESSAGE_NOTIFY_DANCE_END = "notifyDanceEnd";
        public const string MESSAGE_NOTIFY_MATCH_RESULT = "notifyMatchResult";

        // quest 玩家任务达成
        public const string MESSAGE_NOTIFY_QUEST_COMPLETE = "notifyQuestComplete";
        public const string MESSAGE_NOTIFY_TOUCH_RATING = "notifyTouchRating";



    }

}
