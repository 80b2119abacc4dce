/*
 * Collects shared constants for the Unity side of the SDK layer. It holds string keys that name
 * configuration and account properties, integer codes for choices such as orientation, engine,
 * login state and pay type, result codes for init, login and logout, and callback type names. The
 * class has no state and no methods. Every member is a compile-time const, so code that references
 * it gets the literal value built in, and changing a value means rebuilding that code.
 */
namespace BrivoRix.Unity3d
{
	using UnityEngine;
	using LitJson;

	public class ConstProp
	{
		// for app setup info, must be set before init
		public const string SDK_NAME = "SDK_NAME";
		public const string GAMEID = "GAMEID";
		public const string CPID = "CPID";
		public const string MERUHANT_ID = "MERUHANT_ID";
		public const string APP_URL_SCHEME = "APP_URL_SCHEME";
		public const string APP_NAME = "APP_NAME";
		public const string APPID = "APPID";
		public const string APP_KEY = "APP_KEY";
		public const string APP_SECRET = "APP_SECRET";
		public const string SERVER_ID = "SERVER_ID";
		public const string SCR_ORIENTATION = "SCR_ORIENTATION";//屏幕方向
		/// <summary>
		/// The three orientation values are distinct single bits (1, 2, 4), so they can be tested
		/// with a bitwise AND. For example, 0x01 | 0x02 gives 0x03, and both the portrait and
		/// landscape bits can be read back from that.
		/// </summary>
		public const int E_SO_PORTRAIT =0x01;						//竖屏
		public const int E_SO_LANDSCAPE=0x02;						//横屏
		public const int E_SO_AUTO=0x04;							//自动
		public const string PAY_CB_URL = "PAY_CB_URL";
		public const string PAY_CB_URL_DEBUG = "PAY_CB_URL_DEBUG";
		public const string SDK_UPDATE_CHECK_STRICT = "SDK_UPDATE_CHECK_STRICT";
        public const string APP_CHANNEL = "APP_CHANNEL";

		// for app account info
		public const string LOGIN_STAT = "LOGIN_STAT";
		/// <summary>
		/// Login state codes: 0 means not logged in and 1 means login succeeded. No other login
		/// states are defined in this class.
		/// </summary>
		public const int E_LS_NOT_LOGIN = 0;
		public const int E_LS_LOGIN_OK = 1;
		public const string S_NOT_LOGIN_SESSION = "not_login";
		public const string INVALID_DEVICE_ID = "unknown_device";
		/// <summary>
		/// Declared as a float, matching the float price field of NtProduct, so comparing the two
		/// needs no conversion.
		/// </summary>
		public const float C_MAX_PRICE = 10000;
		public const string INVALID_UID = "";
		/// <summary>
		/// PSEUDO_UID is the string "0", not an integer, so any check against it must be a string
		/// comparison.
		/// </summary>
		public const string PSEUDO_UID = "0";
		/// <summary>
		/// UID and FULL_UID do not carry their own identifier as text: their stored text uses UIN.
		/// Anything that matches keys by text must use "UIN" and "FULL_UIN".
		/// </summary>
		public const string UID = "UIN";
		public const string FULL_UID = "FULL_UIN";
		public const string DEVICE_ID = "DEVICE_ID";
		public const string USR_NAME = "USR_NAME";
		public const string SESSION = "SESSION";
		public const string GAME_UID = "GAME_UID";
		public const string GAME_NAME = "GAME_NAME";
        /// <summary>
        /// The MODE_ constants for logout, manager, pause view, united login and exit view carry
        /// FEATURE_-prefixed text. MODE_HAS_GUEST and MODE_USE_IAP keep the MODE_ prefix. The text,
        /// not the identifier, is the value in use.
        /// </summary>
        public const string MODE_HAS_LOGOUT = "FEATURE_HAS_LOGOUT";
		public const string MODE_HAS_MANAGER = "FEATURE_HAS_MANAGER";
		public const string MODE_HAS_PAUSE_VIEW = "FEATURE_HAS_PAUSE_VIEW";
		public const string MODE_NEED_UNITED_LOGIN = "FEATURE_NEED_UNITED_LOGIN";
		public const string MODE_EXIT_VIEW = "FEATURE_EXIT_VIEW";
		public const string MODE_HAS_GUEST = "MODE_HAS_GUEST";
		public const string MODE_USE_IAP = "MODE_USE_IAP";
		public const string GAME_ENGINE = "GAME_ENGINE";
		/// <summary>
		/// Engine codes run from 0 to 2, and Unity3d is 1.
		/// </summary>
		public const int ENGINE_COCOS = 0;
		public const int ENGINE_UNITY3D = 1;
		public const int ENGINE_NEOX = 2;
        public const string ENABLE_EXLOGIN_GUEST = "ENABLE_EXLOGIN_GUEST";
	    public const string ENABLE_EXLOGIN_WEIBO = "ENABLE_EXLOGIN_WEIBO";
		public const string USERINFO_UID = "USERINFO_UID";//角色ID
		public const string USERINFO_NAME = "USERINFO_NAME";//角色名
		public const string USERINFO_AID = "USERINFO_AID";//账户ID
		public const string USERINFO_GRADE = "USERINFO_GRADE";//角色等级
		public const string USERINFO_HOSTID = "USERINFO_HOSTID";//大区ID
		public const string USERINFO_HOSTNAME = "USERINFO_HOSTNAME";//大区名称
		public const string USERINFO_ROLE_TYPE_ID = "USERINFO_ROLE_TYPE_ID";//角色类型ID
		public const string USERINFO_ROLE_TYPE_NAME = "USERINFO_ROLE_TYPE_NAME";//角色类型名称
		public const string USERINFO_MENPAI_ID = "USERINFO_MENPAI_ID";//中心ID
		public const string USERINFO_MENPAI_NAME = "USERINFO_MENPAI_NAME";//中心名称
		public const string USERINFO_CAPABILITY = "USERINFO_CAPABILITY";//玩家战力
		public const string USERINFO_REGION_ID = "USERINFO_REGION_ID";//服务器ID
		public const string USERINFO_REGION_NAME = "USERINFO_REGION_NAME";//服务器名称
		public const string USERINFO_BALANCE = "USERINFO_BALANCE";//代币信息，没找到具体解释，应该是战场分值金银币信息，如果没有这个信息可以无视
		public const string USERINFO_VIP = "USERINFO_VIP";//角色VIP等级
		public const string USERINFO_ORG = "USERINFO_ORG";//所属帮会 如果没有帮会那此信息就保持为空即可
		public const string USERINFO_DATATYPE = "USERINFO_DATATYPE";

		/// <summary>
		/// USERINFO_STAGE is followed by the USERINFO_STAGE_ constants, which share its prefix.
		/// Each of those is a string whose text equals its identifier, so the exact spelling of
		/// each identifier is also the value.
		/// </summary>
		public const string USERINFO_STAGE = "USERINFO_STAGE";

		public const string USERINFO_STAGE_CREATE_ROLE = "USERINFO_STAGE_CREATE_ROLE";//创建角色，登入游戏之后立马提交
		public const string USERINFO_STAGE_ENTER_SERVER = "USERINFO_STAGE_ENTER_SERVER";//点击开始游戏按钮之后提交
		public const string USERINFO_STAGE_LEVEL_UP = "USERINFO_STAGE_LEVEL_UP";//升级完成之后提交
		public const string USERINFO_STAGE_PAY = "USERINFO_STAGE_PAY";//点击支付按钮
		public const string USERINFO_STAGE_PAY_SUCESS = "USERINFO_STAGE_PAY_SUCESS";//支付回调成功
		public const string USERINFO_STAGE_LEAVE_SERVER = "USERINFO_STAGE_LEAVE_SERVER"; //离开游戏或者切换游戏账号
		public const string IS_ANTI_ADDICTION = "IS_ANTI_ADDICTION";//是否调用防沉迷SDK以及是否弹出实名制界面
		public const string FORUM_URL = "FORUM_URL";
		public const string FORUM_TITLE = "FORUM_TITLE";
		public const string ORIGIN_GUEST_UID = "ORIGIN_GUEST_UID";
        
        //Product extdata
        public const string CURRENCY = "currency";
        public const string RATE = "rate";
        public const string APP_DATA = "app_data";
        //ugcenter
        public const string SPLASH_COLOR = "splash_color";

        /// <summary>
        /// A negative sentinel, kept apart from zero and positive results.
        /// </summary>
        public const int CC_PERFORMANCE_NOT_SUPPORT = -1;
		
  		public const string CHANNEL_ID = "CHANNEL_ID";
		public const string REFRESH_TOKEN = "REFRESH_TOKEN";
		
		public const string JF_GAMEID = "JF_GAMEID";  //计费分配的游戏编号
		public const string JF_OPEN_LOG_URL = "JF_OPEN_LOG_URL";
		public const string JF_PAY_LOG_URL = "JF_PAY_LOG_URL";
		public const string JF_LOG_KEY = "JF_LOG_KEY";
		
		public const string REQUEST_UNISDK_SERVER = "REQUEST_UNISDK_SERVER";
		public const string UNISDK_CREATEORDER_URL = "UNISDK_CREATEORDER_URL";
		public const string UNISDK_QUERYORDER_URL = "UNISDK_QUERYORDER_URL";
		public const string UNISDK_QUERYPRODUCT_URL = "UNISDK_QUERYPRODUCT_URL";
		
		public const string RETRIEVE_USER = "RETRIEVE_USER";
		/// <summary>
		/// RETRIEVE_USER uses the integer flags 1 and 0 rather than a bool.
		/// </summary>
		public const int  RETRIEVE_USER_TRUE = 1;
		public const int RETRIEVE_USER_FALSE = 0; 
		
		public const string NT_QUERY_FRIENDS_COUNT = "NT_QUERY_FRIENDS_COUNT";  //取随机好友个数
		
		//浮动图标的位置
		public const string FLOAT_BTN_POS = "FLOAT_BTN_POS";
		/// <summary>
		/// Float button positions run from 1 to 8 with no 0, so zero is not one of the defined
		/// positions.
		/// </summary>
		public const int FLOAT_BTN_POS_LEFT_TOP = 1;      //左上
		public const int FLOAT_BTN_POS_LEFT_CENTER = 2;   //左边中部
		public const int FLOAT_BTN_POS_LEFT_BOTTOM = 3;   //左下
		public const int FLOAT_BTN_POS_RIGHT_TOP = 4;     //右上
		public const int FLOAT_BTN_POS_RIGHT_CENTER = 5;  //右边中间
		public const int FLOAT_BTN_POS_RIGHT_BOTTOM = 6;  //右下
		public const int FLOAT_BTN_POS_CENTER_TOP = 7;    //中部上方 
		public const int FLOAT_BTN_POS_CENTER_BOTTOM = 8; //中部下方 
		//query ranklist
		public const string QUERY_RANK_LIMIT = "QUERY_RANK_LIMIT"; 
		
		/// <summary>
		/// PAYTYPE codes are 1 for standalone and 2 for online.
		/// </summary>
		public const string PAYTYPE="PAYTYPE";
		public const int PAYTYPE_STANDALONE=1;
		public const int PAYTYPE_ONLINE=2;
		public const string PAYCODE = "PAYCODE";
		public const string GAME_INNER_SWITCH_USER = "GAME_INNER_SWITCH_USER";
		public const string CPCODE="CPCODE";//(华为)CP商品ID，对应金立道具编码
		public const string CREATE_ROLE="CREATE_ROLE";//创建订单时是否已创建角色ID 1:已创建，0:未创建
		public const string USER_ID = "USER_ID"; //	32字节	是	联运SDK对登录用户的唯一标识，也是商务要求透传给游戏服务器的金立字段。
		public const string PRODUCT_NAME_PREFIX = "PRODUCT_NAME_PREFIX";
		
		public const string NT_CALLBACK_MESSAGE = "NT_CALLBACK_MESSAGE"; // extdata参数
		
		//账号体系
		public const int AUTH_UNLOGIN = 0; // SDK未登录状态
		public const int AUTH_NATIVE = 1;	//益世界
		public const int AUTH_GUEST = 2; // 游客状态
		public const int AUTH_WEIBO = 3; //iOS weibo
		public const int AUTH_FACEBOOK = 5; // facebook
		public const int AUTH_GOOGLE = 5; // google
		public const int AUTH_MOBILE = 6; // 手机
	    public const int AUTH_QQ = 7; // QQ
		public const int AUTH_WEIXIN = 8; // 微信
		public const int AUTH_DUOKU = 9; //多酷账号
		public const int AUTH_91 = 10; //91账号
		public const int AUTH_BEETALK = 11; //BeeTalk
		public const int AUTH_KAKAO = 13;//kaKao

		
		
		//账号类型 配合登录接口使用 添加为 ConstProp.LOGIN_TYPE , ConstProp.NT_AUTH_NAME_NATIVE
		public const string NT_AUTH_NAME_UNLOGIN = "unlogin"; // SDK未登录状态
		public const string NT_AUTH_NAME_NATIVE = "native"; 
		public const string NT_AUTH_NAME_GUEST = "guest"; // 游客状态
		public const string NT_AUTH_NAME_WEIBO = "weibo"; //iOS weibo
		public const string NT_AUTH_NAME_FACEBOOK = "facebook"; // facebook
		public const string NT_AUTH_NAME_GameCenter = "gamecenter"; // gamecenter账号
		public const string NT_AUTH_NAME_WECHAT = "wechat"; // wechat
		public const string NT_AUTH_NAME_GARENA = "garena"; // 台湾garena账号
		public const string NT_AUTH_NAME_BEETALK = "beetalk"; // 台湾beetalk账号
	    public const string NT_AUTH_NAME_QQ = "qq"; // QQ
	    public const string NT_AUTH_NAME_GOOGLE = "google"; // google
		public const string NT_AUTH_NAME_JOYBOMB = "joybomb"; // joybomb
		public const string NT_AUTH_NAME_MOBILE = "mobile"; // 手机
		public const string NT_AUTH_NAME_DUOKU = "duoku"; //多酷账号
		public const string NT_AUTH_NAME_91 = "91"; //91账号
		public const string NT_AUTH_NAME_KAKAO = "kakao"; // kaka账号

		
		public const string LOGIN_TYPE = "LOGIN_TYPE";
		
		//share
		public const string SHARE_YIXIN_API="SHARE_YIXIN_API";
		public const string SHARE_WEIXIN_API="SHARE_WEIXIN_API";
		public const string SHARE_WEIBO_API="SHARE_WEIBO_API";
		public const string SHARE_QQ_API="SHARE_QQ_API";
		public const string WEIBO_SSO_APP_KEY="WEIBO_SSO_APP_KEY";
		public const string WEIBO_SSO_URL="WEIBO_SSO_URL";
		
		// erro code
		public const int OnFinishInit_OK = 0;
		public const int OnFinishInit_FAILED = 1;
		public const int OnFinishInit_MISSED = 2;
		public const int OnFinishInit_NEED_UPDATE_PACKAGE = 3;                 // , 3 需要更新整包，现在已经被废弃，如果客户端SDK升级后会增加此错误码
		
		/// <summary>
		/// Login result codes leave 7 to 9 unassigned: after 6, the list resumes at 10, 11 and 12.
		/// </summary>
		public const int OnLoginDone_OK = 0;
		public const int OnLoginDone_CANCEL = 1;
		public const int OnLoginDone_WRONG_PASSWD = 2;
		public const int OnLoginDone_NET_UNAVAILABLE = 3;
		public const int OnLoginDone_SDK_SERV_ERR = 4;
		public const int OnLoginDone_NET_TIME_OUT = 5; // 登录接口网络超时
		public const int OnLoginDone_SDK_NOT_INIT = 6; // 未执行init接口或SDK初始化失败
		public const int OnLoginDone_UNKNOWN_ERR = 10; // 不是以上原因的其他未识别原因
		public const int OnLoginDone_NEED_GS_CONFIRM = 11;
		public const int OnLoginDone_NEED_RELOGIN = 12;
		
		/// <summary>
		/// Logout codes are numbered separately from login codes, so the same number means
		/// different outcomes. For example, 3 is a network-unavailable result for login but a
		/// need-relogin result for logout.
		/// </summary>
		public const int OnLogoutDone_OK = 0;
		public const int OnLogoutDone_FAILED = 1;
		public const int OnLogoutDone_NOLOGIN = 2; 
		public const int OnLogoutDone_NEED_RELOGIN = 3; 
		
		//call back type with unity
		public const string CALLBACKTYPE_OnFinishInit = "OnFinishInit";
		public const string CALLBACKTYPE_OnLoginDone = "OnLoginDone";
		/// <summary>
		/// Unlike its siblings, this value starts with a lowercase o. C# string equality is
		/// case-sensitive by default, so matching code must use "onLogoutDone" exactly.
		/// </summary>
		public const string CALLBACKTYPE_OnLogoutDone = "onLogoutDone";
		public const string CALLBACKTYPE_OnLeaveSdk = "OnLeaveSdk";
		public const string CALLBACKTYPE_OnOrderCheck = "OnOrderCheck";
		public const string CALLBACKTYPE_OnContinue = "OnContinue";
		public const string CALLBACKTYPE_OnExitView = "OnExitView";
		public const string CALLBACKTYPE_OnQueryFriendList = "OnQueryFriendList";
		public const string CALLBACKTYPE_OnQueryAvailablesInvitees = "OnQueryAvailablesInvitees";
		public const string CALLBACKTYPE_OnQueryMyAccount = "OnQueryMyAccount";
		public const string CALLBACKTYPE_OnApplyFriend = "OnApplyFriend";
	    public const string CALLBACKTYPE_OnIsDarenUpdated = "OnIsDarenUpdated";
		public const string CALLBACKTYPE_OnQueryRank = "OnQueryRank";
		public const string CALLBACKTYPE_OnUpdateRank = "OnUpdateRank";
		public const string CALLBACKTYPE_OnShare = "OnShare";
		public const string CALLBACKTYPE_OnReceivedNotification = "OnReceivedNotification";
		public const string CALLBACKTYPE_OnQuerySkuDetails = "OnQuerySkuDetails";//google cmb
		public const string CALLBACKTYPE_OnRewarded = "OnRewarded";
		public const string CALLBACKTYPE_OnOpened = "OnOpened";
		public const string CALLBACKTYPE_OnFailed = "OnFailed";
		public const string CALLBACKTYPE_OnClosed = "OnClosed";
		public const string CALLBACKTYPE_OnQuestCompleted = "OnQuestCompleted";
		
		public const string CALLBACKTYPE_OnSendPushNotificationFinished  = "OnSendPushNotificationFinished";
		public const string CALLBACKTYPE_OnSendLocalNotificationFinished = "OnSendLocalNotificationFinished";
		public const string CALLBACKTYPE_OnGetUserPushFinished           = "OnGetUserPushFinished";
		public const string CALLBACKTYPE_OnSetUserPushFinished           = "OnSetUserPushFinished";
		public const string CALLBACKTYPE_OnCancelLocalPushFinished       = "OnCancelLocalPushFinished";
		
		//switch state
		public const int S_PREPARING = 0;
		public const int S_SDK_CHECKING = 1;
		public const int S_SDK_CHECK_OK = 2;
		public const int S_SDK_CHECK_ERR = 3;
		public const int S_GS_CHECKING = 4;
		public const int S_GS_CHECK_OK = 5;
		public const int S_GS_CHECK_ERR = 6;
		
		// 各SDK名字
		public const string SDK_ZENVALOR = "zenvalor";
		public const string SDK_YIXIN = "yixin";
		
	}
}
