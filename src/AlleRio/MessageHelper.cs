/*
 * Builds the client's outgoing request bodies as JSON strings with LitJson. Each builder starts
 * from a base-class body for one function name, adds that request's fields and serializes the
 * result. GetInstance keeps one shared instance in a static field and replaces it with a
 * mode-specific subclass when the current game mode requires one, so callers should fetch it
 * through GetInstance rather than hold it across mode changes. When the song or mode argument is
 * empty, the builder uses the default song and the current game mode. The payment builders nest a
 * separate sdkProps object inside the body.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Net.Sockets;
using System.IO;
using UnityEngine;
using LitJson;

namespace AlleRio
{
    public class MessageHelper : MessageHelperBase
    {

        #region server and client protocol
		/// <summary>
		/// Function names written into request bodies. The same strings serve as keys when response
		/// handlers are registered, so a changed value affects both the request and the handler
		/// lookup.
		/// </summary>
		public const string FUNC_HELLO = "hello";
		public const string FUNC_SYNC = "sync";
		public const string FUNC_SYNC_COMPLETE = "syncComplete";
		public const string FUNC_LINK_SCREEN = "connectScreen";
		public const string FUNC_DISLINK_SCREEN = "disconnectScreen";
		public const string FUNC_CREATE_ROOM = "createRoom";
		public const string FUNC_JOIN_ROOM = "joinRoom";
		public const string FUNC_PLAYER_JOINED = "playerJoined";
		public const string FUNC_KICK_PLAYER = "kickPlayer";
        public const string FUNC_NAV_REST = "navRest";
		public const string FUNC_SET_COACH = "setCoach";
		public const string FUNC_SELECT_SONG = "selectSong";
		public const string FUNC_SET_READY = "setReady";
		public const string FUNC_SCORE = "score";
		public const string FUNC_DANCE_END = "danceEnd";
		public const string FUNC_RELINK = "reconnect";
		public const string FUNC_AFK = "afk";
		public const string FUNC_ITEM_BUY = "itemBuy";
		public const string FUNC_ITEM_USE = "itemUse";
		public const string FUNC_BUY_CASH ="cashBuyInit";
		public const string FUNC_BUYPAY_CALLBACK ="cashBuyPayCallback";
		public const string FUNC_BUY_CASH_RESULT = "cashBuyResult";
		public const string FUNC_CANCEL_CASH = "cashBuyCancel"; 
		public const string FUNC_CASH_ORDER_LIST = "cashBuyOrders";
		public const string FUNC_ADD_CURRENCY = "addCurrency";
		public const string FUNC_ADD_ENERGY = "addEnergy";
		public const string FUNC_UNLOCK_SONG = "unlockSong";
		public const string FUNC_GET_CUR_PLAYER = "getCurPlayer";
		public const string FUNC_GET_MAILS = "getMails";
		public const string FUNC_READ_MAILS = "readMails";
		public const string FUNC_DELETE_MAILS = "deleteMails";
		public const string FUNC_QUEST_REWARD = "questReward";	
		public const string FUNC_LIVE_TIPOFF = "complain";
        #endregion

        #region server and client notify
		/// <summary>
		/// Names of messages the server pushes. No builder here uses them, but
		/// MultiModeThreadHelper registers handlers under three of them.
		/// </summary>
		public const string FUNC_NOTIFY_SELECT_SONG = "notifySelectSong";
		public const string FUNC_NOTIFY_JOIN_ROOM = "notifyJoinRoom";
		public const string FUNC_NOTIFY_LEAVE_ROOM = "notifyLeaveRoom";
		public const string FUNC_NOTIFY_CLOSE_ROOM = "notifyRoomClose";
		public const string FUNC_NOTIFY_CANCEL_DANCE = "notifyCancelDance";
		public const string FUNC_NOTIFY_SONG_CACHE = "notifySongCache";
		public const string FUNC_NOTIFY_PLAYER_READY = "notifyPlayerReady";
		public const string FUNC_NOTIFY_START_DANCE = "notifyStartDance";
		public const string FUNC_NOTIFY_DANCE_END = "notifyDanceEnd";
		public const string FUNC_NOTIFY_SCREEN_DISLINK = "notifyScreenDisconnect";
		public const string FUNC_NOTIFY_OWNER = "notifyOwner";
		public const string FUNC_NOTIFY_UNLOCKED_SONGS = "notifyUnlockedSongs";
		public const string FUNC_NOTIFY_MULTI_DEVICE_LOGIN = "multiDeviceLogin";
		public const string FUNC_NOTIFY_QUEST_COMPLETE = "notifyQuestComplete";
		public const string FUNC_NOTIFY_TOUCH_RATING ="notifyTouchRating";
		#endregion        

		/// <summary>
		/// Shared instance handed out by GetInstance. It is replaced whenever the game mode needs a
		/// different subclass, so a reference kept from earlier may point to a discarded object.
		/// </summary>
		static MessageHelper instance = null;
        public MessageHelper(){}

		/// <summary>
		/// BASIC requires a PartyModeMessageHelper and CASUAL a MultiModeMessageHelper, and a new
		/// object is created only if the cached one is not already of that type. In any other mode
		/// the cached instance is kept whatever its type, so after leaving CASUAL the
		/// MultiModeMessageHelper stays in use. A plain MessageHelper is created only when nothing
		/// is cached yet.
		/// </summary>
		public static MessageHelper GetInstance()
		{
			switch(GameManager.GetInstance().GetGameMode())
			{
			case GameMode.BASIC:
				if(!(instance is PartyModeMessageHelper))
				{
					instance = null;
					instance = new PartyModeMessageHelper();
				}
				break;

			case GameMode.CASUAL:
				if(!(instance is MultiModeMessageHelper))
				{
					instance = null;
					instance = new MultiModeMessageHelper();
				}
				break;

			default:
				if(instance == null)
				{
					instance = new MessageHelper();
				}
				break;
			}
			return instance;
		}

		/// <summary>
		/// Starts from GetMessageBodyNoResponse rather than GetMessageBodyBase. Keys r and t
		/// receive the same client clock reading, d is zero and o echoes the argument. For example,
		/// a client time of 1000 and a serverTime of 900 give r=1000, t=1000, d=0, o=900.
		/// </summary>
		public virtual string createSyncObject(long serverTime)
		{
			long clientTime = Singleton<TimeManager>.GetInstance().GetClientTime();

			JsonData syncData = GetMessageBodyNoResponse(FUNC_SYNC);
			syncData["r"] = clientTime;
			syncData["t"] = clientTime;
			syncData["d"] = 0;
			syncData["o"] = serverTime;

			return syncData.ToJson();
		}

        /// <summary>
        /// An empty songID or mode falls back to the default song or to the server name of the
        /// current game mode, so createLinkScreenObject(7) sends connectionID 7 with both values
        /// derived. The check is an equality test against string.Empty, so a null argument is not
        /// replaced.
        /// </summary>
        public virtual string createLinkScreenObject(int linkID, string songID = "", string mode ="")
        {
			JsonData linkObj = GetMessageBodyBase(FUNC_LINK_SCREEN);
			linkObj["connectionID"] = linkID;
			linkObj["mode"] = mode == string.Empty ? EnumNameInProtocolHelper.ToServerName(GameManager.GetInstance().GetGameMode()) : mode;
			linkObj["song"] = songID == string.Empty ? Singleton<SongData>.GetInstance().GetDefaultSong().songID : songID;
            return linkObj.ToJson();
        }


		public virtual string createDislinkScreenObject()
		{
			JsonData dislinkObj = GetMessageBodyBase(FUNC_DISLINK_SCREEN);
			return dislinkObj.ToJson();
		}

		/// <summary>
		/// Identifies the player to remove only by playerID; the body has no other fields.
		/// </summary>
		public virtual string createKickPlayerObject(string playerID)
		{
			JsonData kickObj = GetMessageBodyBase(FUNC_KICK_PLAYER);
			kickObj["player"] = playerID;
			return kickObj.ToJson();
		}

		/// <summary>
		/// Mode and region are always derived, from the current game mode and from the app mode
		/// manager. Only the song can be supplied, and it falls back to the default song when
		/// empty.
		/// </summary>
		public virtual string createCreateRoomObject(string songID = "")
		{
			JsonData roomObj = GetMessageBodyBase(FUNC_CREATE_ROOM);
			roomObj["mode"] = EnumNameInProtocolHelper.ToServerName(GameManager.GetInstance().GetGameMode());
			roomObj["region"] = Singleton<AppModeManager>.GetInstance().GetRegion();
			roomObj["song"] = songID == string.Empty ? Singleton<SongData>.GetInstance().GetDefaultSong().songID : songID;
			return roomObj.ToJson();
		}

		public virtual string createSetCoachObject(int coachIndex)
		{
			JsonData coachObj = GetMessageBodyBase(FUNC_SET_COACH);
			coachObj["coach"] = coachIndex;
			return coachObj.ToJson();
		}

		/// <summary>
		/// Shares its function name with createQuickJoinObject but adds roomID and writes a fixed
		/// mode string instead of deriving the mode from the game mode.
		/// </summary>
		public virtual string createJoinRoomObject(int roomID, string songID = "")
		{
			JsonData joinRoomObj = GetMessageBodyBase(FUNC_JOIN_ROOM);
			joinRoomObj["song"] = songID == string.Empty ? Singleton<SongData>.GetInstance().GetDefaultSong().songID : songID;
            joinRoomObj["roomID"] = roomID;
			joinRoomObj["mode"] = "JDP";
			joinRoomObj["region"] = Singleton<AppModeManager>.GetInstance().GetRegion();

			return joinRoomObj.ToJson();
		}

		/// <summary>
		/// Sends the join function without a roomID, so song, mode and region alone describe the
		/// request.
		/// </summary>
		public virtual string createQuickJoinObject(string songID = "")
		{
			JsonData quickJoinObj = GetMessageBodyBase(FUNC_JOIN_ROOM);
			quickJoinObj["song"] = songID == string.Empty ? Singleton<SongData>.GetInstance().GetDefaultSong().songID : songID;
			quickJoinObj["mode"] = EnumNameInProtocolHelper.ToServerName(GameManager.GetInstance().GetGameMode());
			quickJoinObj["region"] = Singleton<AppModeManager>.GetInstance().GetRegion();
			return quickJoinObj.ToJson();
		}

		public virtual string createLeaveRoomObject()
		{
			JsonData leaveObj = GetMessageBodyBase(FUNC_LEAVE_ROOM);

			return leaveObj.ToJson();
		}

		public virtual string createSelectSongObject(string song)
		{
			JsonData selectSongObj = GetMessageBodyBase(FUNC_SELECT_SONG);
			selectSongObj["song"] = song;
			return selectSongObj.ToJson();
		}
			
		/// <summary>
		/// coachID defaults to 1, the same value MultiModeThreadHelper passes when it readies a
		/// casual player after joining.
		/// </summary>
		public virtual string createSetReadyObject(bool ready, int coachID = 1)
		{
			JsonData setReadyObj = GetMessageBodyBase(FUNC_SET_READY);
			setReadyObj["coach"] = coachID;
			setReadyObj["ready"] = ready;
			return setReadyObj.ToJson();
		}

		/// <summary>
		/// Appends each move's ToJson result to the moves array in list order. A null list throws
		/// at moves.Count.
		/// </summary>
		public virtual string createPlayerScoreObject(List<MoveInfo> moves)
		{
			JsonData scoreCount = GetMessageBodyBase(FUNC_SCORE);
			scoreCount["moves"] = new JsonData();

			for(int i=0; i < moves.Count; i++)
			{
				scoreCount["moves"].Add(moves[i].ToJson());
			}

			return scoreCount.ToJson();
		}

		/// <summary>
		/// Wraps one move in a one-element list and goes through the virtual list overload, so a
		/// subclass override of that overload also applies here.
		/// </summary>
		public virtual string createPlayerScoreObject(MoveInfo move)
		{
			List<MoveInfo> moves = new List<MoveInfo>();
			moves.Add(move);

			return createPlayerScoreObject(moves);
		}

		/// <summary>
		/// total is always written. The moves key is added only when a list is passed: null leaves
		/// the key out, while an empty list still adds it.
		/// </summary>
		public virtual string createDanceEndObject(int totalScore,List<MoveInfo> moves = null)
		{
			JsonData endObj = GetMessageBodyBase(FUNC_DANCE_END);
			endObj["total"] = totalScore;
			if(moves != null)
			{	
				endObj["moves"] = new JsonData();

				for(int i =0; i< moves.Count; i++)
				{
					endObj["moves"].Add(moves[i].ToJson());
				}
			}
			return endObj.ToJson();
		}

		public virtual string createAfkObject(bool val)
		{
			JsonData afkObj = GetMessageBodyBase(FUNC_AFK);
			afkObj["enabled"] = val;
			return afkObj.ToJson();
		}

		public virtual string createItemBuyObject(string itemID, int count)
		{
			JsonData buyItemObj = GetMessageBodyBase(FUNC_ITEM_BUY);
			buyItemObj["itemID"] = itemID;
			buyItemObj["count"] = count;

			return buyItemObj.ToJson();
		}

		/// <summary>
		/// Declared static, unlike the virtual builders around it, so it needs no GetInstance call
		/// and a mode subclass cannot change it.
		/// </summary>
		public static string createItemUseObject(string itemID)
		{
			JsonData useItemObj = GetMessageBodyBase(FUNC_ITEM_USE);
			useItemObj["itemID"] = itemID;
			return useItemObj.ToJson();
		}

		public string createGetOrderListObject()
		{
			JsonData orderObj = GetMessageBodyBase(FUNC_CASH_ORDER_LIST);
			return orderObj.ToJson();
		}
			
		/// <summary>
		/// Starts a cash purchase with a fixed account type and a nested sdkProps object. The pay
		/// channel is looked up from goodsID, the channel, platform, uid, udid, account_id and ip
		/// fields come from the SDK manager's cached data, and aid comes from its NtGetAid call.
		/// unum is the user manager's ID and devname is Unity's device model.
		/// </summary>
		public string createApplyOrderObject(string itemID, string goodsID, int goodsCount)
		{	
			JsonData applyOrderObj = GetMessageBodyBase(FUNC_BUY_CASH);
			applyOrderObj["itemID"] = itemID;
			applyOrderObj["accountType"] = "zenvalor";

			JsonData sdkPropsObj = new JsonData();

			sdkPropsObj["pay_channel"] = BrivoRix.Unity3d.SdkU3d.getPayChannelByPid(goodsID);
			sdkPropsObj["app_channel"] = GlobalBehaviour.ZenvaLorSDKManager.sdkData.app_channel;
			sdkPropsObj["platform"] =  GlobalBehaviour.ZenvaLorSDKManager.sdkData.platform;
			sdkPropsObj["unum"] = Singleton<UserManager>.GetInstance().GetID();
			sdkPropsObj["uid"] = GlobalBehaviour.ZenvaLorSDKManager.sdkData.sdkUid;
			sdkPropsObj["udid"] = GlobalBehaviour.ZenvaLorSDKManager.sdkData.udid;
			sdkPropsObj["aid"] = GlobalBehaviour.ZenvaLorSDKManager.NtGetAid();
			sdkPropsObj["account_id"] = GlobalBehaviour.ZenvaLorSDKManager.sdkData.account_id;
			sdkPropsObj["ip"] = GlobalBehaviour.ZenvaLorSDKManager.sdkData.ip;
			sdkPropsObj["devname"] = UnityEngine.SystemInfo.deviceModel;
			sdkPropsObj["goodsid"] = goodsID;

			applyOrderObj["sdkProps"] = sdkPropsObj;

			return applyOrderObj.ToJson();
		}
			
		/// <summary>
		/// Uses the same fixed account type as createApplyOrderObject. Its sdkProps holds only
		/// receipt_data, which is set to an empty string.
		/// </summary>
		public string createBuyCashResultObject(string orderID)
		{
			JsonData buyObj = GetMessageBodyBase(FUNC_BUY_CASH_RESULT);
			buyObj["orderID"] = orderID;
			buyObj["accountType"] = "zenvalor";

			JsonData sdkPropsObj = new JsonData();
			sdkPropsObj["receipt_data"] = string.Empty;

			buyObj["sdkProps"] = sdkPropsObj;

			return buyObj.ToJson();
		}

		/// <summary>
		/// Unlike the other cash builders it writes no accountType, and its two flags sit inside
		/// sdkProps rather than at the top level.
		/// </summary>
		public string createCashBuyPayCallback(string orderID, bool hasReceipt, bool endPay)
		{
			JsonData buyCallbackObj = GetMessageBodyBase(FUNC_BUYPAY_CALLBACK);
			buyCallbackObj["orderID"] = orderID;

			JsonData sdkPropsObj = new JsonData();
			sdkPropsObj["hasReceipt"] = hasReceipt;
			sdkPropsObj["endPay"] = endPay;

			buyCallbackObj["sdkProps"] = sdkPropsObj;

			return buyCallbackObj.ToJson();
		}

		public string createCancelOrderObject(string orderID)
		{
			JsonData cancelOrderObj = GetMessageBodyBase(FUNC_CANCEL_CASH);
			cancelOrderObj["orderID"] = orderID;
			cancelOrderObj["accountType"] = "zenvalor";

			return	cancelOrderObj.ToJson();
		}

		/// <summary>
		/// Gets the currency name from EnumNameInProtocolHelper, whereas createUnlockSongObject
		/// maps the currency itself.
		/// </summary>
		public virtual string createAddCurrencyObject(CurrencyType currencyType, int amount)
		{
			JsonData aCurrencyObj = GetMessageBodyBase(FUNC_ADD_CURRENCY);
			aCurrencyObj["currency"] = EnumNameInProtocolHelper.ToServerName(currencyType);
			aCurrencyObj["amount"] = amount;
			return aCurrencyObj.ToJson();
		}
			
		public virtual string createAddEnergyObject(int amount)
		{
			JsonData eneryObj = GetMessageBodyBase(FUNC_ADD_ENERGY);
			eneryObj["amount"] = amount;
			return eneryObj.ToJson();
		}

		/// <summary>
		/// The mode comes from the GameType argument, not from the current game mode. The currency
		/// is mapped inline: CurrencyType.Coin gives "Coin" and any other value gives "Diamond".
		/// </summary>
		public virtual string createUnlockSongObject(string songID, GameType type, CurrencyType currencyType)
		{
			JsonData unlockObj = GetMessageBodyBase(FUNC_UNLOCK_SONG);
			unlockObj["song"] = songID;
			unlockObj["mode"] = EnumNameInProtocolHelper.ToServerName(type);
			unlockObj["currency"] = currencyType == CurrencyType.Coin ? "Coin" : "Diamond"; ;

			return	unlockObj.ToJson();
		}

		public string createGetCurPlayerObject()
		{
			JsonData curPlayerObj = GetMessageBodyBase(FUNC_GET_CUR_PLAYER);
			return curPlayerObj.ToJson();
		}

		/// <summary>
		/// Builds a typed request through MessageManager instead of a JsonData body and serializes
		/// it with the request's own ToJson, so FUNC_QUEST_REWARD is not used here.
		/// </summary>
		public string createQuestRewardObject(string questID)
		{
			JalveVia.Mobile.MsgQuestRewardReq rewardObj = JalveVia.MessageManager.GetInstance().Create<JalveVia.Mobile.MsgQuestRewardReq>();
			rewardObj.questID = questID;
			return rewardObj.ToJson();
		}

		public string createGetMailsObject()
		{
			JsonData getMailsObj = GetMessageBodyBase(FUNC_GET_MAILS);
			return getMailsObj.ToJson();
		}

		/// <summary>
		/// Copies each mail ID into the ids array in list order, keeping duplicates as they are. A
		/// null list throws at mails.Count.
		/// </summary>
		public string createReadMailsObject(List<string> mails)
		{
			JsonData readMailsObj = GetMessageBodyBase(FUNC_READ_MAILS);

			JsonData ids = new JsonData();

			for(int i = 0; i < mails.Count; i++)
			{
				ids.Add(mails[i]);
			}

			readMailsObj["ids"] = ids;

			return readMailsObj.ToJson();
		}

		/// <summary>
		/// Builds the same ids array as createReadMailsObject, under the delete function name.
		/// </summary>
		public string createDeleteMailsObject(List<string> mails)
		{
			JsonData deleteMailsObj = GetMessageBodyBase(FUNC_DELETE_MAILS);

			JsonData ids = new JsonData();

			for(int i =0; i < mails.Count; i++)
			{
				ids.Add(mails[i]);
			}

			deleteMailsObj["ids"] = ids;

			return deleteMailsObj.ToJson();
		}

		/// <summary>
		/// Passes message and url through unchanged under the complain function name.
		/// </summary>
		public string createLiveTipOffObject(string message, string url)
		{
			JsonData tipOffObj = GetMessageBodyBase(FUNC_LIVE_TIPOFF);
			tipOffObj["message"] = message;
			tipOffObj["url"] = url;
			return tipOffObj.ToJson();
		}
			

    }
}                         
