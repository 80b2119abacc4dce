/*
 * Runs the client's connect, settings, login and reconnect sequence over the shared
 * ConnectionManager, and reports each step through ManagedTask results. A Connect* call creates
 * the single pending LoginTask, connect() opens or reuses a connection, on_connect asks for
 * settings, on_get_setting loads the config managers and calls login(), and on_login reads the
 * player data, may retry or link an account, and ends in finishLogin. After a successful login
 * this object registers as the reconnection manager, so a later drop reaches cb_disconnect. In
 * dance or touch mode that starts a ReconnectTask, which redials with growing delays and then
 * reconciles the local room with the server's. m_loginTask, m_reconnectTask, connectID, isLoggedIn
 * and isInnerLoggedIn are shared by all of these callbacks, and the pending tasks decide which
 * path on_connect takes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using UnityEngine;
namespace JalveVia
{
	/// <summary>
	/// Once OnAfterFinishLogin passes this object to ConnectionManager.SetManageReconnection,
	/// ConnectionManager calls cb_disconnect when the link drops; logout passes null so that later
	/// disconnects are no longer routed here.
	/// </summary>
	public class LoginManager : MonoBaseManager, IReconnectionManager
	{
		/// <summary>
		/// Read only in the failure branch of on_login, when the server reports the account as
		/// missing with the error type "database", "invalid_id" or "invalid.player".
		/// </summary>
		enum LoginNoAccountMethod
		{
			UseNewProfileIfNoAccount,
			UseOldProfileIfNoAccount,
			FailIfNoAccount,
		}

		/// <summary>
		/// finishLogin copies hasProfile into hasProfileCreated when the task ends, so it is false
		/// after a login reply that had no "profile" key, and the caller then has to run
		/// CreateProfile.
		/// </summary>
		public class LoginResult:BaseTaskResult
		{
			public bool hasProfileCreated;
			public LoginResult():base()
			{
				hasProfileCreated = true;
			}
			public LoginResult(bool hasProfile):base()
			{
				hasProfileCreated = hasProfile;
			}
		}
		public class AccountInfoResult : BaseTaskResult
		{
			public AccountInfoResult():base() { }
			/// <summary>
			/// Reads the "hasAccount" flag from the server reply and falls back to false when the
			/// key is absent.
			/// </summary>
			public bool hasAccount
			{ get { return BasicFunc.readAsBoolean(result, "hasAccount", false); } }
		}
		public class ReconnectResult:BaseTaskResult
		{
			public ReconnectResult():base(){}
		}
		public class CreateProfileResult:BaseTaskResult
		{
			public CreateProfileResult():base() {}
		}
		public class SetPlayerNameResult:BaseTaskResult
		{
			public SetPlayerNameResult():base(){}
		}
	#region task class
		/// <summary>
		/// Holds the input of one login attempt and also its progress, because on_login changes
		/// needLinkAccount, the link fields and noAccountMethod as it retries.
		/// </summary>
		class LoginTask:ManagedTask<LoginManager.LoginResult>
		{
			/// <summary>
			/// When false, the task only connects and fetches settings; no hello message is sent,
			/// and finishLogin leaves isLoggedIn unchanged.
			/// </summary>
			public bool needLogin = true;
			public string accountName;
			public ELoginAccountType accountType;
			public string linkAccountName;
			public ELoginAccountType linkAccountType;
			public bool needLinkAccount;
			public LoginNoAccountMethod noAccountMethod;
			public string origAccountName;
			public ELoginAccountType origAccountType;
			public LoginTask(bool bneedLogin)
			{
				needLogin = bneedLogin;
				needLinkAccount = false;
			}
			/// <summary>
			/// Plain login: if the account is missing, on_login creates a guest account and links
			/// accountName to it.
			/// </summary>
			public LoginTask(string accountName, ELoginAccountType accountType)
			{
				needLogin = true;
				needLinkAccount = false;
				this.accountName = accountName;
				this.accountType = accountType;
				noAccountMethod = LoginNoAccountMethod.UseNewProfileIfNoAccount;
			}
			/// <summary>
			/// origAccountName is the account that on_login logs into when accountName is missing;
			/// accountName is then linked to that account.
			/// </summary>
			public LoginTask(string accountName, ELoginAccountType accountType,
							 LoginNoAccountMethod noAccountMethod, string origAccountName, ELoginAccountType origAccountType = ELoginAccountType.NAME_BASIC)
			{
				needLogin = true;
				needLinkAccount = false;
				this.accountName = accountName;
				this.accountType = accountType;
				if (string.IsNullOrEmpty(origAccountName)) {
					if (noAccountMethod != LoginNoAccountMethod.FailIfNoAccount)
						noAccountMethod = LoginNoAccountMethod.UseNewProfileIfNoAccount;
				}
				else {
					this.noAccountMethod = noAccountMethod;
					this.origAccountName = origAccountName;
					this.origAccountType = origAccountType;
				}
			}
			/// <summary>
			/// Logs in as accountName and then links linkAccountName to it. FailIfNoAccount makes a
			/// missing base account fail the task instead of creating one.
			/// </summary>
			public LoginTask(string accountName, ELoginAccountType accountType, string linkAccountName, ELoginAccountType linkAccountType)
			{
				needLogin = true;
				needLinkAccount = true;
				this.accountName = accountName;
				this.accountType = accountType;
				this.linkAccountName = linkAccountName;
				this.linkAccountType = linkAccountType;
				noAccountMethod = LoginNoAccountMethod.FailIfNoAccount;
			}
		}

		class ReconnectTask:ManagedTask<LoginManager.ReconnectResult>
		{
			public ReconnectTask():base(){}
		}
	#endregion

		/// <summary>
		/// These strings are passed to finishLogin as error ids or shown through NotifyPanel;
		/// LOGIN_REJECT is shown with the app download address appended.
		/// </summary>
		public const string LOGIN_ERROR_CONNECT_ERROR = "连接服务器失败";
		public const string LOGIN_OK = "LoginOK";
		public const string LOGIN_ERROR_DISCONNECT_FIRST = "NeedDisconnectFirst";
		public const string LOGIN_REJECT = "此服务器不支持该版本，请到以下地址下载更新 ";
		public const string LOGIN_ERROR_RECONNECT_EXPIRED = "账号重连已过期，请重新登录";
		public const string LOGIN_ERROR_DISCONNECT = "与服务器断开连接，请重新登录";
		public const string LOGIN_ERROR_RECONNECT_NOTINROOM = "你已不在房间";


		/// <summary>
		/// The player's display name. It is filled from the login reply, the reconnect reply or a
		/// successful SetPlayerName, and it is stored as empty whenever the name is a generated
		/// guest name.
		/// </summary>
		private string m_setProfile_playerName = string.Empty;
		/// <summary>
		/// Id returned by ConnectionManager.Connect. A value of 0 is treated as an immediate
		/// failure, and on_connect and on_disconnected compare the id in each event with this
		/// value.
		/// </summary>
		int connectID = -1;
		
		LoginTask m_loginTask;
		NotifyView m_notifyReconnect;

		/// <summary>
		/// Marker placed inside every generated guest name; is_guest_name detects guest names by
		/// searching for it as a substring.
		/// </summary>
		const string GUEST_NAME_MAGIC = "##g \u3000*)T(**";
		/// <summary>
		/// Device id, then the marker, then a random integer from 0 up to but not including
		/// Int32.MaxValue. Each call gives a new suffix, which is why the duplicate_name retry in
		/// on_login calls it again.
		/// </summary>
		public static string generate_guest_name()
		{
			return DeviceManager.GetInstance().DeviceID+GUEST_NAME_MAGIC+UnityEngine.Random.Range(0,Int32.MaxValue).ToString();
		}
		public static bool is_guest_name(string s)
		{
			return s.Contains(GUEST_NAME_MAGIC);
		}
		
		/// <summary>
		/// finishLogin sets this only for tasks with needLogin. Connect*, logout and a disconnect
		/// of the tracked connection clear it.
		/// </summary>
		public bool isLoggedIn
		{get; protected set;}

		/// <summary>
		/// Set once the server accepts the hello, monitor hello or reconnect request, and cleared
		/// by cb_disconnect. Logged in but not inner logged in means a reconnect is under way.
		/// </summary>
		bool isInnerLoggedIn
		{get; set;}

		public bool hasProfile
		{get; protected set;}
		
		/// <summary>
		/// OnAfterFinishLogin resets this flag, so the announcements are shown once after each
		/// successful login.
		/// </summary>
		bool hasShownAnnounceMent = false;
		int curAnnounceMent = 0;

		List<string> announcesText = new List<string>();


		/// <summary>
		/// The full reply of the last successful hello. CreateProfile merges its keys into the
		/// create-avatar reply, so CreateProfile needs on_login to have succeeded first.
		/// </summary>
		JsonData m_loginSuccessData;
		/// <summary>
		/// Retry count and Invoke delay, in seconds, used by toReconnect_default. Both are reset
		/// when a new reconnect cycle starts.
		/// </summary>
		int cnt_reconnect = 0;
		float delayTime = 0;
		/// <summary>
		/// Sets the delay before the next scheduled retry; toReconnect_default adds 3 seconds after
		/// each retry it schedules.
		/// </summary>
		public void ResetReconnectDelayTime(float t = 3f)
		{
			delayTime = t;
		}

		/// <summary>
		/// The reply completes the returned task through finishTask. The tracking event is sent as
		/// soon as the request goes out, whatever the reply turns out to be.
		/// </summary>
		public ManagedTask<AccountInfoResult> AskAccountInfo(ELoginAccountType accountType,string username)
		{
			var task = new ManagedTask<AccountInfoResult>();
			thb.RequestResponse(CommonMessageHelper.GetInstance().createAskAccountInfo(username,accountType),
			                   (success, json, sender)=>{
									finishTask<AccountInfoResult,ManagedTask<AccountInfoResult>>(ref task,new AccountInfoResult(), success, json);
									return true;
							}
			    );
			TrackingManager.GetInstance().SendCreateCharacter(username);
			return task;
		}

		/// <summary>
		/// Like the other Connect* methods, this refuses while a login or reconnect task is
		/// pending: it returns a new task already invoked with failure and null data, and leaves
		/// the pending task untouched.
		/// </summary>
		public ManagedTask<LoginResult> ConnectAndCreateAccount(string host,string port, string playerAccount, ELoginAccountType accountType)
		{
			isLoggedIn = false;
			if(m_loginTask!=null||m_reconnectTask!=null){
				Debug.Log("Login task feil : task is null");
				var errorTask = new ManagedTask<LoginResult>();
				errorTask.invoke(false, new LoginResult(), null);
				return errorTask;
			}
			// Empty INNER_ID login account plus a link account: on_login then links playerAccount
			// to whatever the server logs in. The local copy is returned because connect can
			// finish the task before it returns, and finishTask receives m_loginTask by ref.
			LoginTask lt = m_loginTask = new LoginTask(string.Empty, ELoginAccountType.INNER_ID, playerAccount, accountType);
			connect(host, port);
			return lt;
			
		}
		public ManagedTask<LoginResult> ConnectAndLoginAndLinkAccount(string host,string port, string guestAccount, ELoginAccountType guestType, string playerAccount, ELoginAccountType accountType)
		{
			isLoggedIn = false;
			if(m_loginTask!=null||m_reconnectTask!=null){
				Debug.Log("Login task feil : task is null");
				var errorTask = new ManagedTask<LoginResult>();
				errorTask.invoke(false, new LoginResult(), null);
				return errorTask;
			}
			LoginTask lt = m_loginTask = new LoginTask(guestAccount,guestType, playerAccount,accountType);
			connect(host, port);
			return lt;
		}
		/// <summary>
		/// origAccountName picks the fallback. Without it a missing account gets a new guest
		/// account; with it, on_login first logs into origAccountName and links accountName to that
		/// account.
		/// </summary>
		public ManagedTask<LoginResult> ConnectAndLogin(string host,string port, string accountName, ELoginAccountType accountType = ELoginAccountType.NAME_BASIC, string origAccountName = null)
		{
			isLoggedIn = false;
			if(m_loginTask!=null||m_reconnectTask!=null){
				Debug.Log("Login task feil : task is null");
				var errorTask = new ManagedTask<LoginResult>();
				errorTask.invoke(false, new LoginResult(), null);
				return errorTask;
			}
			
			if(string.IsNullOrEmpty(origAccountName)){
				m_loginTask = new LoginTask(accountName, accountType);
			}
			else{
				m_loginTask = new LoginTask(accountName, accountType, LoginNoAccountMethod.UseOldProfileIfNoAccount, origAccountName);
			}
			LoginTask lt = m_loginTask;
			connect(host, port);
			return lt;
		}
		/// <summary>
		/// Unlike the other Connect* methods, this does not clear isLoggedIn, because a task with
		/// needLogin false never changes it.
		/// </summary>
		public ManagedTask<LoginResult> ConnectWithoutLogin(string host, string port)
		{
			if(m_loginTask!=null||m_reconnectTask!=null){
				Debug.Log("Login task feil : task is null");
				var errorTask = new ManagedTask<LoginResult>();
				errorTask.invoke(false, new LoginResult(), null);
				return errorTask;
			}
			LoginTask lt = m_loginTask = new LoginTask(false);
			connect(host, port);
			return lt;
		}
		/// <summary>
		/// On success, every key of the stored login reply except _rqid, func and _serverTime is
		/// copied over the reply, "name" is set to the current profile name, and onProfileRetrieved
		/// resets and reloads UserManager from the merged data. The tracking event is sent right
		/// away.
		/// </summary>
		public ManagedTask<CreateProfileResult> CreateProfile(int sex)
		{
			var task = new ManagedTask<CreateProfileResult>();
			thb.RequestResponse(CommonMessageHelper.GetInstance().createCreateAvatar(sex), (success, json, sender)=>{
				if(success){
					foreach(var key in m_loginSuccessData.Keys){
						if(key == "_rqid" || key == "func" || key == "_serverTime"){
							continue;
						}
						json[key] = m_loginSuccessData[key];
					}
					json["name"] = m_setProfile_playerName;
					onProfileRetrieved(json);
				}
				finishTask<CreateProfileResult,ManagedTask<CreateProfileResult>>(ref task, new CreateProfileResult(), success,json);
				return true;
			});
			TrackingManager.GetInstance().SendChooseAvatar(sex.ToString());
			return task;
		}
		public string profileName
		{
			get{
				return m_setProfile_playerName;
			}
		}
		/// <summary>
		/// The local name changes only after the server confirms; profileName then returns the new
		/// value.
		/// </summary>
		public ManagedTask<SetPlayerNameResult> SetPlayerName(string playerName)
		{
			var task = new ManagedTask<SetPlayerNameResult>();
			thb.RequestResponse(CommonMessageHelper.GetInstance().createSetPlayerProp(playerName),(success, json, sender)=>{
				if(success){
					m_setProfile_playerName = playerName;
				}
				finishTask<SetPlayerNameResult,ManagedTask<SetPlayerNameResult>>(ref task, new SetPlayerNameResult(), success,json);
				return true;
			});
			TrackingManager.GetInstance().SendCreateCharacter(playerName);
			return task;
		}

		#region use ConnectionManger as net layer

		/// <summary>
		/// Keep-alive is turned off (-1) during the handshake; OnAfterFinishLogin sets it back to
		/// 900 after a successful login.
		/// </summary>
		private void connect(string serverIp, string port)
		{
			ConnectionManager cm = ConnectionManager.GetInstance();
			
			cm.SetKeepAliveInterval(-1);

			//第一次登录为需要登录
			//下一次登录是不再与服务器交流的。
			//强行需要登录
			bool bNeedForceLogin = false;
			// If a login already happened and this task wants to log in again, reusing the open
			// connection is not allowed, so a fresh connection is made and the hello is sent
			// again.
			if (isInnerLoggedIn || isLoggedIn)
			{
				if (m_loginTask.needLogin)
				{
					bNeedForceLogin = true;
				}
			}

			// Same host, same port and already connected: on_connect will not fire, so the
			// settings request is sent directly.
			if (!bNeedForceLogin && serverIp == cm.host && port == cm.port && cm.IsConnected())//game不会走这里
			{
				if (m_loginTask.needLogin)
				{
					get_setting();
				}
				else
				{
					get_setting_simple();
				}
			}
			else
			{
				// A connection that is open or still opening is dropped first, so that the id kept
				// in connectID belongs to the new connection.
				if (!cm.IsConnecting() && !cm.IsConnected())
				{
					connectID = ConnectionManager.GetInstance().Connect(serverIp, port, false);	
					// Connect returned 0, meaning it failed at once, so the login task ends with
					// the connect error.
					if(connectID == 0){
						finishLogin(false, LoginManager.LOGIN_ERROR_CONNECT_ERROR);
					}
				}
				else
				{
					ConnectionManager.GetInstance().Disconnect(false);
					connectID = ConnectionManager.GetInstance().Connect(serverIp,port, false);
					if(connectID == 0){
						finishLogin(false, LoginManager.LOGIN_ERROR_CONNECT_ERROR);
					}
				}
			}
		}
		/// <summary>
		/// The disconnect notice is shown whenever the player is logged in. Only an event whose id
		/// equals connectID ends the pending login and clears login state: with connectID 7, an
		/// event for id 3 only shows the notice.
		/// </summary>
		protected override void on_disconnected (BaseObject info)
		{
			SimpleObject<int> so = info as SimpleObject<int>;
			if (isLoggedIn)
			{
				NotifyPanel.SendNotify(LoginManager.LOGIN_ERROR_DISCONNECT).AddOKButton();
			}

			if (connectID == so.val)
			{
				this.isLoggedIn = false;
				this.connectID = 0;
				finishLogin(false, LoginManager.LOGIN_ERROR_CONNECT_ERROR);
			}
		}

		/// <summary>
		/// Registered in Awake. The retry prompt is offered only during a reconnect, and
		/// m_notifyReconnect stops a second prompt from opening while one is already on screen.
		/// </summary>
		protected void on_waitingPanelForceClose(BaseObject info)
		{
			if (m_reconnectTask != null && m_notifyReconnect == null)
			{
				m_notifyReconnect = NotifyPanel.SendNotify("等待服务器超时，是否重新连接").AddCancelButton(reconnect_cancel).AddOKButton(reconnect_again);
			}
		}

		/// <summary>
		/// A pending reconnect takes precedence over a login task. Connections opened when neither
		/// task exists are ignored after connectID is updated.
		/// </summary>
		protected override void on_connect (BaseObject info)
		{
			SimpleObject<int> so = info as SimpleObject<int>;
			connectID = so.val;

			if (m_reconnectTask != null)
			{
				on_connect_forReconnect();
				return;
			}
			
			if (m_loginTask == null)
				return;

			// Only a positive id counts as a successful connection; 0 or a negative id fails the
			// login task.
			if (connectID > 0)
			{
				if (m_loginTask.needLogin)
				{
					get_setting();
				}
				else
				{
					get_setting_simple();
				}
			}
			else
			{
				finishLogin(false, LoginManager.LOGIN_ERROR_CONNECT_ERROR);
			}
			Debug.Log("ConnectingPage Get Connect ID = "+connectID);
		}
		/// <summary>
		/// Overload for server reply data; the string overload below passes an error id. In both,
		/// isLoggedIn changes only for login tasks, and OnAfterFinishLogin runs only when a login
		/// task succeeds. The bNeedLogin check keeps an earlier login from triggering it again on a
		/// settings-only task.
		/// </summary>
		void finishLogin(bool success, JsonData json)
		{
			if (m_loginTask != null)
			{
				bool bNeedLogin = m_loginTask.needLogin;
				if (bNeedLogin)
				{
					this.isLoggedIn = success;
				}
				finishTask<LoginManager.LoginResult,LoginManager.LoginTask>(ref m_loginTask, new LoginResult(hasProfile), success, json);
				if (isLoggedIn)
				{
					if (bNeedLogin)
					{
						OnAfterFinishLogin();
					}
				}
			}
		}
		void finishLogin(bool success, string errorId="")
		{
			if (m_loginTask != null)
			{
				bool bNeedLogin = m_loginTask.needLogin;
				if (bNeedLogin)
				{
					this.isLoggedIn = success;
				}
				//feedback
				finishTask<LoginManager.LoginResult, LoginManager.LoginTask>(ref m_loginTask, new LoginResult(hasProfile), success, errorId);
				if (isLoggedIn)
				{
					if (bNeedLogin)
					{
						OnAfterFinishLogin();
					}
				}
			}
		}
		/// <summary>
		/// Reads back the account that on_login or on_linkAccount saved to LocalInfo, sends the
		/// server name, account and profile name to the crash reporter, and registers for
		/// reconnection with a 900 keep-alive. Account-type-specific SDK calls run only for the
		/// matching account types, and then local notifications and the mail fetch start.
		/// </summary>
		private void OnAfterFinishLogin()
		{
			string playerAccountName = LocalInfo.GetString("playerAccount", string.Empty);
			ELoginAccountType type = (ELoginAccountType)LocalInfo.GetInt("playerAccountType");
			string userName = this.profileName;
			string serviceAccount = "";
			string serviceId = ConnectionManager.GetInstance().GetServerID();
			string serviceName = Config.Data.GetServerNameByID(serviceId);
			BrivoRix.Unity3d.CrashHunter.setUserInfo(serviceName, playerAccountName, userName);
			
			ConnectionManager.GetInstance().SetManageReconnection(this);
			ConnectionManager.GetInstance().SetKeepAliveInterval(900);
			// The ping average collects its samples from the login on, not only from the first
			// dance start that asks for it.
			NetworkSituationManager.GetInstance();

			if (ELoginAccountType_Extentions.isZenvalorAccount(type))
			{
				GlobalBehaviour.ZenvaLorSDKManager.NtUploadUserInfo(playerAccountName,userName,serviceAccount,serviceId,
				                               serviceName,"","","","","","","","","");
				GlobalBehaviour.ZenvaLorSDKManager.NtIsDarenUpdated();
				GlobalBehaviour.EplayManager.Login(Singleton<UserManager>.GetInstance().GetID());
			}

			Singleton<NotificationManager>.GetInstance().DoLocalNotificationLogin();
			Singleton<MailManager>.GetInstance().RequestAllMails();

			//announcement
			hasShownAnnounceMent = false;
		}
		
		/// <summary>
		/// The flag is set before the coroutine starts, so repeated calls while announcements are
		/// still downloading do not start a second run.
		/// </summary>
		public void showAnnounceMentIfNotShowed()
		{
			if(hasShownAnnounceMent)
			{
				return;
			}
			
			hasShownAnnounceMent = true;
			StartCoroutine(announceCoroutine());
		}
		/// <summary>
		/// Reads the noticeboard.URLs array from the settings and downloads the entries one at a
		/// time. Each text is shown in a notice, and the next download waits until that notice's OK
		/// is pressed. announcesText is cleared first; if there are no URLs, the coroutine ends and
		/// the list stays empty.
		/// </summary>
		private IEnumerator announceCoroutine()
		{
			announcesText.Clear();
			JsonData setting = SettingManager.GetInstance().GetSetting();
			JsonData noticeboard  = BasicFunc.readJson(setting,"noticeboard");
			JsonData urls = BasicFunc.readJson(noticeboard, "URLs");
			
			if(urls == null)
			{
				yield break;
			}
			
			curAnnounceMent = 0;
			while(curAnnounceMent < urls.Count)
			{
				Debug.Log("WaitingForConnect in announceCoroutine");
				EventManager.GetInstance().SendEvent(EventSignal.WaitingForConnect);

				string url = BasicFunc.readString(urls,curAnnounceMent,"");
				Debug.Log("Show annouce url = "+url);
				WWW www = new WWW(url);
				yield return www;
				Debug.Log("WaitingForConnectOver in announceCoroutine");
				EventManager.GetInstance().SendEvent(EventSignal.WaitingForConnectOver);

				// The OK callback advances curAnnounceMent, and this loop polls once per frame
				// until it does. For example, with index 0, the loop waits until OK makes it 1,
				// then fetches URL 1.
				int temp = curAnnounceMent;
				NotifyPanel.SendNotify(www.text).AddOKButton(()=>{
					curAnnounceMent++;
				});
				announcesText.Add(www.text);
				while(temp == curAnnounceMent)
				{
					yield return null;
				}
			}
		}
		
		public List<string> AnnouncesText
		{
			get{
				return announcesText;
			}
		}

		/// <summary>
		/// Server id whose settings the simple path last fetched. Asking again for the same server
		/// skips the request and succeeds at once; a redirect or reject clears the id so that the
		/// next attempt fetches again.
		/// </summary>
		private string m_lastSettingServer = string.Empty;

		/// <summary>
		/// Used by tasks with needLogin false. It only loads settings and song data, not the
		/// gameplay managers.
		/// </summary>
		private void get_setting_simple()
		{
			Debug.Log("request : get setting simple");
			if (m_lastSettingServer != ConnectionManager.GetInstance().GetServerID())
			{
				m_lastSettingServer = ConnectionManager.GetInstance().GetServerID();
				string msg = CommonMessageHelper.GetInstance().createGetSettingsObject();
				thb.RequestResponse(msg, on_get_setting_simple);	
			}
			else
			{
				finishLogin(true,string.Empty);
			}
		}
		/// <summary>
		/// Always requests the settings. on_get_setting then loads every config manager and sends
		/// the hello.
		/// </summary>
		private void get_setting()
		{
			Debug.Log("request : get setting (not simple)");
			string msg = CommonMessageHelper.GetInstance().createGetSettingsObject();
			thb.RequestResponse(msg, on_get_setting);
		}
		
		/// <summary>
		/// A redirect or reject with no server address, or with the address of the current host,
		/// fails the task and offers the download link. Any other address triggers a reconnect to
		/// it on the current port under the same login task. A "success" result stores the settings
		/// and song data and remembers the host.
		/// </summary>
		private bool on_get_setting_simple(bool success, JsonData data, JsonData sendData)
		{
			if (success)
			{
				string result = "";
				if (data.Keys.Contains("result"))
				{
					result = data["result"].ToString();
				}
				if (result == "redirect" || result == "reject") 
				{
					m_lastSettingServer = string.Empty;
					string appDownloadAddress = data.readAsString("appDownloadAddress");
					string serverAddress = data.readAsString("serverAddress");
					if(serverAddress == string.Empty)
					{
						finishLogin(false, LoginManager.LOGIN_REJECT);
						NotifyPanel.SendNotify(LoginManager.LOGIN_REJECT+appDownloadAddress).AddOKButton(()=>{
							Application.OpenURL(appDownloadAddress);
						});
						return true;
					}
					else if(serverAddress == ConnectionManager.GetInstance().host)
					{
						finishLogin(false, LoginManager.LOGIN_REJECT);
						NotifyPanel.SendNotify(LoginManager.LOGIN_REJECT+appDownloadAddress).AddOKButton(()=>{
							Application.OpenURL(appDownloadAddress);
						});
						return true;
					}
					
					// connect() keeps m_loginTask, so the same task ends once the new server
					// answers.
					VersionManager.GetInstance().setServerChanged();
					
					string port = ConnectionManager.GetInstance().port;
					
					connect(serverAddress, port);
					return true;
				}
				else if (result == "success")
				{
					Singleton<SettingManager>.GetInstance().UpdateSettings(data);
					data = Singleton<SettingManager>.GetInstance().GetSetting();
					Singleton<SongData>.GetInstance().Init(data.readJson("songs"), data.readJson("catalog"));
					
					LocalInfo.SetString("lastServerHost", ConnectionManager.GetInstance().host);
					finishLogin(true,string.Empty);
				}
			}
			else
			{
				finishLogin(false, data);
			}
			
			return false;
		}
		
		/// <summary>
		/// Any result other than "success" is treated as a reject: the task fails and the download
		/// link is offered. For example, a result of "maintenance" also shows LOGIN_REJECT.
		/// </summary>
		private bool on_get_setting(bool success, JsonData data, JsonData sendData)
		{
			if (success)
			{
				string result = "";
				if (data.Keys.Contains("result"))
				{
					result = data["result"].ToString();
				}
				
				string appDownloadAddress = data.readAsString("appDownloadAddress");
				if (result == "redirect" || result == "reject")
				{
					finishLogin(false, LoginManager.LOGIN_REJECT);
					NotifyPanel.SendNotify(LoginManager.LOGIN_REJECT+appDownloadAddress).AddOKButton(()=>{
						Application.OpenURL(appDownloadAddress);
					});
					return true;
				}
				else if (result != "success")
				{
					finishLogin(false, LoginManager.LOGIN_REJECT);
					NotifyPanel.SendNotify(LoginManager.LOGIN_REJECT+appDownloadAddress).AddOKButton(()=>{
						Application.OpenURL(appDownloadAddress);
					});
					return true;
				}
				
				// The config managers are initialised from the settings as SettingManager stores
				// them after the update, not from the raw reply; "cashItems" is optional.
				Singleton<SettingManager>.GetInstance().UpdateSettings(data);
				data = Singleton<SettingManager>.GetInstance().GetSetting();
				//初始化话一些静态数据
				Singleton<GamePlayConfig>.GetInstance().Init(data.readJson("gameplay"));
				Singleton<QuestConfig>.GetInstance().InitConfigInfo(data.readJson("quests"));
				Singleton<StaminaManager>.GetInstance().InitStaminaSetting(data.readJson("energy"));
				
				Singleton<ItemManager>.GetInstance().Init(data.readJson("items"));
				Singleton<BuffManager>.GetInstance().Init(data.readJson("buffs"));
				if(data.ContainsKey("cashItems")){
				    GlobalBehaviour.ShopManager.InitExternalSetting(data.readJson("cashItems"));
				}
				GlobalBehaviour.ShopManager.InitSettings(data.readJson("shops"));
				GlobalBehaviour.AvatarManager.initSettings(data.readJson("avatars"));
				
				//3:登录
				
				if (m_loginTask.needLogin)
				{
					login();
				}
				else
				{
					finishLogin(true, string.Empty);
				}
			}
			else
			{
				finishLogin(false, data);
			}
			return true;
		}
		
		/// <summary>
		/// The reconnection manager is unregistered before disconnecting, so this drop is not
		/// routed to cb_disconnect and cannot start a reconnect; the previous login state is passed
		/// to Disconnect.
		/// </summary>
		public void logout(string reason="null")
		{
			bool lastIsLogin = isLoggedIn;
			isLoggedIn = false;
			ConnectionManager.GetInstance().SetManageReconnection(null);
			Debug.Log("disconnect when logout. logout reason : " + reason);
			ConnectionManager.GetInstance().Disconnect(lastIsLogin);
		}

		/// <summary>
		/// Monitor mode sends a hello without account data and handles the reply in
		/// on_login_monitor; every other mode logs in with the task's account.
		/// </summary>
		private void login()
		{
			string msg = String.Empty;
			if (Singleton<AppModeManager>.GetInstance().GetAppMode() != AppMode.Monitor)
			{
				msg = CommonMessageHelper.GetInstance().createHelloObject_Login(m_loginTask.accountName, m_loginTask.accountType);
				thb.RequestResponse(msg, on_login);	
			}
			else
			{
				msg = CommonMessageHelper.GetInstance().createHelloObject_Monitor();
				thb.RequestResponse(msg, on_login_monitor);	
			}
		}

		/// <summary>
		/// Monitor logins read no profile and finish the task directly with the reply.
		/// </summary>
		bool on_login_monitor(bool success, JsonData data, JsonData send)
		{
			if(success)
			{
				isInnerLoggedIn = true;
			}
			finishLogin(success, data);
			return false;
		}
		
		/// <summary>
		/// On success this keeps the reply, playerId and relinkid (from "satellite") for later
		/// reconnects, blanks guest names and sets hasProfile from the "profile" key. The SDK aid
		/// is reset to "0" before any value in "sdkReturn" replaces it. Then it either links an
		/// account or saves the login account locally.
		/// </summary>
		private bool on_login(bool success, JsonData data, JsonData send)
		{
			if (success)
			{
				isInnerLoggedIn = true;

				m_loginSuccessData = data;
				string playerId = BasicFunc.readAsString(data, "_id");
				string relinkid = BasicFunc.readAsString(data, "satellite");

				this.playerId = playerId;
				this.relinkid = relinkid;
				
				m_setProfile_playerName = BasicFunc.readAsString(data, "name");
				if (is_guest_name(m_setProfile_playerName))
				{
					m_setProfile_playerName = string.Empty;
				}
				
				bool bHasProfile = data.ContainsKey("profile");
				if (bHasProfile)
				{
					onProfileRetrieved(data);
					this.hasProfile = true;
				}
				else
				{
					this.hasProfile = false;
				}
				
				if(data.ContainsKey("sdkReturn"))
				{
					//zenvalor
					GlobalBehaviour.ZenvaLorSDKManager.SetZenvaLorAid("0");
					JsonData sdkReturn = data.readJson("sdkReturn");
					if(sdkReturn.ContainsKey("aid"))
					{
						GlobalBehaviour.ZenvaLorSDKManager.SetZenvaLorAid(sdkReturn.readAsString("aid"));
					}
					//uc
					if(sdkReturn.ContainsKey("username") && BrivoRix.Unity3d.SdkU3d.getChannel() == "uc_platform")
					{
						string fullname = sdkReturn.readAsString("username");
						// Only the part before the first '@' is used; with no '@', the whole
						// string is used.
						string[] username = fullname.Split('@');
						BrivoRix.Unity3d.SdkU3d.setPropStr("UIN",username[0]);
					}
					
				}
				else
				{
					//not zenvalor
					GlobalBehaviour.ZenvaLorSDKManager.SetZenvaLorAid("0");
				}
				
				// When a link is pending, the link account, not the login account, is saved in
				// on_linkAccount.
				if (m_loginTask.needLinkAccount)
				{
					string msg = CommonMessageHelper.GetInstance().createLinkAccount(m_loginTask.linkAccountName, m_loginTask.linkAccountType);
					thb.RequestResponse(msg, on_linkAccount);	
				}
				else
				{
					LocalInfo.SetString("playerAccount", m_loginTask.accountName);
					LocalInfo.SetInt("playerAccountType", (int)m_loginTask.accountType);
					finishLogin(true, string.Empty);
				}
			}
			else
			{
				// Missing-account retries call on_login again. For example, ConnectAndLogin("x",
				// t, "old"): x is missing, so the method becomes UseNew, x becomes the link
				// target, and the hello is sent for "old"; if "old" is missing too, a guest
				// account is created and x is linked to it.
				string type = ThreadHelperBase.GetErrorType(data);
				if (type == "database" || type == "invalid_id" || type == "invalid.player")
				{
					if (m_loginTask.noAccountMethod == LoginNoAccountMethod.UseNewProfileIfNoAccount)
					{
						//Create new account and link with the account
						m_loginTask.needLinkAccount = true;
						m_loginTask.linkAccountName = m_loginTask.accountName;
						m_loginTask.linkAccountType = m_loginTask.accountType;
						string msg = CommonMessageHelper.GetInstance().createHelloObject_Create(generate_guest_name());
						thb.RequestResponse(msg, on_login);
					}
					else if (m_loginTask.noAccountMethod == LoginNoAccountMethod.UseOldProfileIfNoAccount)
					{
						//Sign in with orignal account
						m_loginTask.noAccountMethod = LoginNoAccountMethod.UseNewProfileIfNoAccount;
						if (!m_loginTask.needLinkAccount)
						{
							m_loginTask.needLinkAccount = true;
							m_loginTask.linkAccountName = m_loginTask.accountName;
							m_loginTask.linkAccountType = m_loginTask.accountType;
						}
						string msg = CommonMessageHelper.GetInstance().createHelloObject_Login(m_loginTask.origAccountName, m_loginTask.origAccountType);
						thb.RequestResponse(msg, on_login);
					}
					else
					{
						//No account found, and no new account needs to be created
						finishLogin(false, data);
					}
				}
				else if (type == "duplicate_name")
				{
					string msg = CommonMessageHelper.GetInstance().createHelloObject_Create(generate_guest_name());
					thb.RequestResponse(msg, on_login);							
				}
				else
				{
					finishLogin(false, data);				
				}
			}
			return true;
		}
		
		/// <summary>
		/// On success this applies the same SDK aid handling as on_login, and stores the linked
		/// account as playerAccount so that OnAfterFinishLogin reports it.
		/// </summary>
		private bool on_linkAccount(bool success, JsonData data, JsonData send)
		{
			if (success)
			{
				if(data.ContainsKey("sdkReturn"))
				{
					GlobalBehaviour.ZenvaLorSDKManager.SetZenvaLorAid("0");
					JsonData sdkReturn = data.readJson("sdkReturn");
					if(sdkReturn.ContainsKey("aid"))
					{
						GlobalBehaviour.ZenvaLorSDKManager.SetZenvaLorAid(sdkReturn.readAsString("aid"));
					}
					//uc
					if(sdkReturn.ContainsKey("username") && BrivoRix.Unity3d.SdkU3d.getChannel() == "uc_platform")
					{
						string fullname = sdkReturn.readAsString("username");
						string[] username = fullname.Split('@');
						BrivoRix.Unity3d.SdkU3d.setPropStr("UIN",username[0]);
					}
				}
				else
				{
					//not zenvalor
					GlobalBehaviour.ZenvaLorSDKManager.SetZenvaLorAid("0");
				}

				LocalInfo.SetString("playerAccount", m_loginTask.linkAccountName);
				LocalInfo.SetInt("playerAccountType", (int)m_loginTask.linkAccountType);
				finishLogin(true, data);
			}
			else
			{
				finishLogin(false, data);
			}
			return true;
		}
		/// <summary>
		/// A full login resets UserManager before loading the profile; the reconnect variant below
		/// re-reads the profile without the reset and without touching hasProfile.
		/// </summary>
		private void onProfileRetrieved(JsonData data)
		{
			hasProfile = true;
			Singleton<UserManager>.GetInstance().Reset();
			
			ReadProfile(data);
		}
		private void onProfileRetreived_ForReconnect(JsonData data)
		{
			ReadProfile(data);
		}
		/// <summary>
		/// InitPlayer gets the whole reply; quests come from the "profile" sub-object and the
		/// tutorial from the top level. The player cache is refreshed from the new UserManager
		/// state.
		/// </summary>
		private void ReadProfile(JsonData data)
		{
			JsonData profileData = BasicFunc.readJson(data, "profile");
			UserManager um = Singleton<UserManager>.GetInstance();
			um.InitPlayer(data);
			
			PlayerDetailInfo info = um.GetPlayerInfo();
			PlayersCache.GetInstance().UpdatePlayerInfo(info);

			JsonData quests = BasicFunc.readJson(profileData, "Quests");
			Singleton<QuestManager>.GetInstance().InitUserInfo(quests);
			
			JsonData tutorial = BasicFunc.readJson(data, "tutorial");
			TutorialManager.GetInstance().InitTutorialInfo(tutorial);
		}
		#endregion

		#region IReconnectionManager


		/// <summary>
		/// Not null while a reconnect is under way: it blocks every Connect* call and sends
		/// on_connect to the reconnect handler.
		/// </summary>
		ReconnectTask m_reconnectTask;
		/// <summary>
		/// playerId and relinkid come from the login reply and are sent with the reconnect request;
		/// the reply's _id must equal playerId.
		/// </summary>
		string playerId;

		string relinkid;
		
		/// <summary>
		/// True while logged in and either reconnecting or while ConnectionManager asks for the
		/// long waiting panel.
		/// </summary>
		public bool isWaitingReconnectOrResponse
		{
			get{
				return (isLoggedIn && 
				        (!isInnerLoggedIn || ConnectionManager.GetInstance().shouldShowLongWaitingPanel)
				        );
			}
		}
		/// <summary>
		/// Logged in but with the inner login lost, which is the state cb_disconnect leaves while a
		/// reconnect runs.
		/// </summary>
		public bool isWaitingReconnect
		{
			get
			{	//重连中的情况下，歌曲游玩/分享歌曲/获取房间信息 不应再发送请求
				return (isLoggedIn && !isInnerLoggedIn);
			}
		}
		
		//返回是否需要重连
		public bool cb_disconnect()
		{
			// Returns true without changing state when not logged in or without a profile.
			// Otherwise the inner login is marked as lost, and only Dance and Touch modes start a
			// reconnect and return false.
			if(!isLoggedIn)
			{
				return true;
			}
			if(!hasProfile)
			{
				return true;
			}
			isInnerLoggedIn = false;
			
			AppMode mode = Singleton<AppModeManager>.GetInstance().GetAppMode();
			if(mode == AppMode.Dance 
			   || mode == AppMode.Touch)
			{
				// if is in game / touch game / ( after finish the g	ame but didnt back to lobby and need send result to server
				toReconnect();
				return false;
			}
			return true;
		}


		/// <summary>
		/// The pause game gets the first chance to handle the reconnect; the default path runs when
		/// there is no pause game or it declines.
		/// </summary>
		void toReconnect()
		{
			//to ask pauseGame(includes touch game) show the reconnect panel or do something
			var pauseGame = TelbeLia.PauseGame.GetInstance();
			if(pauseGame == null || !pauseGame.handleLoginManagerReconnect()){
				toReconnect_default();
			}
		}
		//default action to reconnect
		void toReconnect_default()
		{
			// The first call resets the delay to 3 and the count to 0 and dials at once. Later
			// calls while the task is pending schedule retries 3, 6, 9, 12 and 15 seconds out;
			// after the fifth, nothing more is scheduled until the prompt or a reply acts.
			if(m_reconnectTask!=null)
			{
				cnt_reconnect++;
				if(cnt_reconnect<=5)
				{
					// Invoke is called by method name; the CancelInvoke calls for "delayReconnect"
					// stop a retry that is waiting.
					Invoke("delayReconnect",delayTime);
					delayTime += 3;
				}
			}
			else
			{
				delayTime = 3;
				cnt_reconnect = 0;
				reconnectTask();
			}
		}
		void delayReconnect()
		{
			reconnectTask();
		}
		public void Reconnect()
		{
			reconnectTask();
		}
		/// <summary>
		/// The task and the WaitingForConnect event are created once per reconnect cycle; every
		/// call redials the current host and port.
		/// </summary>
		ManagedTask<ReconnectResult> reconnectTask()
		{
			ConnectionManager cm = ConnectionManager.GetInstance();
			if (m_reconnectTask == null)
			{
				m_reconnectTask = new ReconnectTask();

				Debug.Log("WaitingForConnect in reconnectTask");
				EventManager.GetInstance().SendEvent(EventSignal.WaitingForConnect);
			}
			reconnect(cm.host, cm.port);
			return m_reconnectTask;
		}
		private void reconnect(string serverIP, string port)
		{
			// Zeroing connectID first means the disconnect event of the old connection no longer
			// matches, so it does not clear isLoggedIn. If Connect fails at once, the retry
			// schedule continues.
			connectID = 0;
			ConnectionManager.GetInstance().Disconnect(false);
			connectID = ConnectionManager.GetInstance().Connect(serverIP,port, false);
			if(connectID == 0){
				toReconnect();
			}
		}
		/// <summary>
		/// Ends the waiting indicator and completes the task; the task is passed by ref through
		/// finishTask.
		/// </summary>
		void finishReconnectTask(bool success, JsonData data)
		{
			EventManager.GetInstance().SendEvent(EventSignal.WaitingForConnectOver);

			finishTask<ReconnectResult, ReconnectTask>(ref m_reconnectTask, new ReconnectResult(), success, data);
		}
		/// <summary>
		/// The reply handler cancels any scheduled retry and completes the task before validating.
		/// A success whose _id differs from playerId logs out; a match reloads the profile,
		/// restores the inner login and the name, and then reconciles the room.
		/// </summary>
		private void on_connect_forReconnect()
		{	
			thb.RequestResponse(CommonMessageHelper.GetInstance().createReconnect(playerId,relinkid),
			                    (success, data, send)=>{
				CancelInvoke("delayReconnect");
				finishReconnectTask(success, data);
				if (success)
				{
					if (m_notifyReconnect != null) 
					{
						m_notifyReconnect.Close();
						m_notifyReconnect = null;
					}
					if (BasicFunc.readString(data, "_id") == playerId)
					{
						onProfileRetreived_ForReconnect(data);
						isInnerLoggedIn = true;
						
						if (data.ContainsKey("name"))
						{
							this.m_setProfile_playerName = BasicFunc.readAsString(data, "name");
							if (is_guest_name(m_setProfile_playerName))
							{
								this.m_setProfile_playerName = string.Empty;
							}
						}
						
						var new_room = BasicFunc.readJson(data, "room");
						
						var touch_game = TelbeLia.NavigationController.GetInstance();
						var pause_game = TelbeLia.PauseGame.GetInstance();
						var room = AlleRio.GameManager.GetInstance().GetRoom();
						
						// A server room is allowed only when a local party room exists. With a
						// touch controller whose check call returns true, or with a pause game, or
						// with no local room at all, a room on the server leads to logout.
						if (touch_game != null && touch_game.checkAndSendLastFailedEndTouchGameResult())
						{
							if (new_room != null)
							{
								logout("ReconnectServerError_severClientRoomInconsist");
								NotifyPanel.SendNotify(LoginManager.LOGIN_ERROR_RECONNECT_EXPIRED).AddOKButton();
								return true;
							}
						}
						else if (pause_game != null)
						{
							if (new_room != null)
							{
								logout("ReconnectServerError_severClientRoomInconsist");
								NotifyPanel.SendNotify(LoginManager.LOGIN_ERROR_RECONNECT_EXPIRED).AddOKButton();
								return true;
							}
							
							// Runs only when the server reports no room.
							pause_game.handleLoginManagerConnectionRestored();
						}
						else if (room != null)
						{
							// A local room that is not a party room cannot be matched with the
							// server's room, so the session ends.
							var partyRoom = room as TelsaNor.PartyModeRoom;
							if (partyRoom == null)
							{
								logout("ReconnectServerError_severClientRoomInconsist");
								NotifyPanel.SendNotify(LoginManager.LOGIN_ERROR_RECONNECT_EXPIRED).AddOKButton();
								return true;
							}
							// The local room is closed when the server has no room or reports a
							// different one.
							if (new_room == null)
							{
								AlleRio.GameManager.GetInstance().CloseRoom();
							}
							else
							{
								if (!partyRoom.isSameRoomCompareWithsonData(new_room))
								{
									AlleRio.GameManager.GetInstance().CloseRoom();
								}
								else
								{
									// These values are read before the update and compared after
									// it. For example, Ready before and Start after sets
									// needReSetUiNow.
									int newStatus = partyRoom.status;
									string newSongID = partyRoom.GetSongID();
									int newCoach = partyRoom.GetCoach(Singleton<UserManager>.GetInstance().GetID());
									
									partyRoom.updateRoomInfosByJson(new_room);
									
									int status = partyRoom.status;
									bool needReSetUiNow = !(status == newStatus);
									
									GameBase game = AlleRio.GameManager.GetInstance().GetCurrentGame();
									// Lobby and unknown statuses end a running game. Ready also
									// ends a running game and resets the UI if the song or coach
									// changed. Start builds and readies a game when none runs, and
									// leaves the room when the running game's start time differs.
									switch (status)
									{
									case (int)TelsaNor.RoomStatus.Lobby:
									default:
										if (game != null)
										{
											AlleRio.GameManager.GetInstance().GameEnd();
											needReSetUiNow = true;
										}
										break;
									case (int)TelsaNor.RoomStatus.Ready:
										if (game != null)
										{
											AlleRio.GameManager.GetInstance().GameEnd();
											needReSetUiNow = true;
										}
										if (newSongID != partyRoom.GetSongID())
										{
											needReSetUiNow = true;
										}
										if (newCoach != partyRoom.GetCoach(Singleton<UserManager>.GetInstance().GetID()))
										{
											needReSetUiNow = true;
										}
										break;
									case (int)TelsaNor.RoomStatus.Start:
										long startTime = BasicFunc.readAsLong(new_room, "startTime");
										if (game == null)
										{
											//开始
											TelsaNor.PartyModeGame g = new TelsaNor.PartyModeGame();
											g.Init(long.Parse(new_room["startTime"].ToString()), new_room["song"].ToString(), partyRoom);
											AlleRio.GameManager.GetInstance().GameReady(g);
											needReSetUiNow = true;
										}
										else if (game.StartTimeMsNoAdjust != startTime)
										{
											//曲不一样
											string msg = AlleRio.MessageHelper.GetInstance().createLeaveRoomObject();
											ConnectionManager.GetInstance().SendMsg(msg);
											NotifyPanel.SendNotify(LoginManager.LOGIN_ERROR_RECONNECT_NOTINROOM).AddOKButton();
										}
										break;
									}
									if (needReSetUiNow)
									{
										//必要な場合のみ
										TelsaNor.PartyModeRoom currentRoom = AlleRio.GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
										if (currentRoom != null)
										{
											currentRoom.transferUIAccoudingToStatus();
										}
									}
								}
							}
						}
						else
						{
							if (new_room != null)
							{
								//应该是服务器不大对劲
								logout("ReconnectServerError_severClientRoomInconsist");
								NotifyPanel.SendNotify(LoginManager.LOGIN_ERROR_RECONNECT_EXPIRED).AddOKButton();			
							}
						}
						
					}
					else
					{
						logout("ReconnectServerError_playerIdNotSame");
						NotifyPanel.SendNotify(LoginManager.LOGIN_ERROR_RECONNECT_EXPIRED).AddOKButton();
					}
				}
				else
				{
					// A failed reconnect closes the prompt, logs out and shows the expired notice.
					if (m_notifyReconnect != null) 
					{
						m_notifyReconnect.Close();
						m_notifyReconnect = null;
					}
					
					logout("ReconnectServerFail");
					NotifyPanel.SendNotify(LoginManager.LOGIN_ERROR_RECONNECT_EXPIRED).AddOKButton();
				}
				return true;
			});
		}

		//reconnect_cancel 会触发reconnect失败
		void reconnect_cancel()
		{
			// The cancel button stops scheduled retries, fails the reconnect task with null data
			// and logs out.
			m_notifyReconnect = null;
			CancelInvoke("delayReconnect");
			finishReconnectTask(false,null);
			logout("ReconnectCancel");
		}
		void reconnect_again()
		{
			// The retry button keeps the existing reconnect task, so cnt_reconnect is not reset;
			// it cancels any scheduled retry and dials at once.
			Debug.Log("WaitingForConnect in reconnect_again");
			EventManager.GetInstance().SendEvent(EventSignal.WaitingForConnect);

			m_notifyReconnect = null;
			CancelInvoke("delayReconnect");
			reconnectTask();
		}
		#endregion
		
		#region MonoBaseManager
		internal protected override void Awake ()
		{
			// Registers for the waiting panel's force close, which opens the reconnect prompt.
			base.Awake ();
			RegisterEvent(EventSignal.WaitingPanelForceClose, on_waitingPanelForceClose);
		}
		#endregion

	}

}
