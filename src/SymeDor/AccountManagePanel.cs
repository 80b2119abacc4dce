/*
 * Account panel that picks one of three button layouts from the stored account type and the login
 * state, and runs the login flow for the Zenvalor SDK account. A login click starts a coroutine.
 * It logs into the SDK if needed, connects to the server without logging in, and asks whether the
 * SDK profile already has a server account. It then logs in or creates an account, or asks the
 * player what to do with local guest progress. Each server login path reports to onLoginFinish,
 * which refreshes the UI and clears busy. Logout switches the SDK account and clears the stored
 * account if the SDK is no longer logged in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JalveVia;

namespace SymeDor {
public class AccountManagePanel : MonoBehaviourUICheckable {
	#region UI绑定成员变量
	[SerializeField] private Button m_closeButton;
	[SerializeField] private Button m_logoutButton;
	[SerializeField] private Button m_loginButton;
	[SerializeField] private Button m_loginServerButton;
	[SerializeField] private Text m_loginInfo;

	[SerializeField] private RectTransform m_chooseLoginPanel;
	[SerializeField] private Button m_loginByZenvalorButton;
	[SerializeField] private Button m_chooseLoginPanelClose;

	[SerializeField] private SocialBindInfo m_zenvalorBind;
	[SerializeField] private Image m_accountImage;
	[SerializeField] private Image m_noAccountImage;

	[SerializeField] private RectTransform m_debugPanel;
	#endregion

	#region 变量定义
	/// <summary>
	/// Set while a login attempt runs, so loginAccountClick refuses overlapping clicks with a
	/// notice. Cleared on each failing exit of the coroutine and in onLoginFinish.
	/// </summary>
	bool busy;
	#endregion

	/// <summary>
	/// Lists the serialized references that must be assigned; the choose-login and debug panels get
	/// nested checks of their own.
	/// </summary>
	protected override UICheck checkUIValidation(UICheck uiCheck) {
		return base.checkUIValidation( uiCheck )
			.contains( "Close Button", m_closeButton )
			.contains( "Login Button", m_loginButton )
			.contains( "Logout Button", m_logoutButton )
			.contains( "Login Server Button", m_loginServerButton )
			.contains( "Login Info", m_loginInfo )
			.contains( "Zenvalor Bind", m_zenvalorBind )
			.contains( "AccountImage", m_accountImage )
			.contains( "NoAccountImage", m_noAccountImage )
			.contains( MonoBehaviourUICheckable.checkUI( m_chooseLoginPanel )
					.contains( m_loginByZenvalorButton, "MonoBehaviourName" )
					.contains( m_chooseLoginPanelClose, "MonoBehaviourName" ),
				"checkName" )
			.contains( "Debug Panel", MonoBehaviourUICheckable.checkUI( m_debugPanel ) );
	}

	void Awake() {
		BasicFunc.AddButtonClickEvent(m_closeButton, ()=>{ gameObject.SetActive(false); });
		BasicFunc.AddButtonClickEvent( m_loginButton, loginAccountClick );
		BasicFunc.AddButtonClickEvent( m_logoutButton, logoutClick );
		BasicFunc.AddButtonClickEvent( m_loginServerButton, loginServerClick );
		m_debugPanel.gameObject.SetActive(false);
	}

	void logoutClick() {
		// Runs after the SDK account switch. If no SDK login remains, the stored account and type
		// are cleared and the server session is logged out; the UI refreshes either way.
		GlobalBehaviour.ZenvaLorSDKManager.SwitchAccount().callback( ( success, result ) => {
			if (!GlobalBehaviour.ZenvaLorSDKManager.hasLoggedin()) {
				//not login
				LocalInfo.SetString("playerAccount", string.Empty);
				LocalInfo.SetInt("playerAccountType", 0);
				GlobalBehaviour.LoginManager.logout("UserClick");
			}
			updateUI();
			return true;
		});
	}

	void loginServerClick() {
		loginAccountClick();
	}

	void loginAccountClick() {
		if (busy) {
			NotifyPanel.SendNotify("正在登录，请等待", 3, null);
			return;
		}
		
		StartCoroutine( coroutineAccountLogin() );
	}

	void OnEnable() {
		updateUI();
	}

	public void updateUI() {
		// Type 0 is what logoutClick stores when clearing.
		var accountType = (ELoginAccountType) LocalInfo.GetInt("playerAccountType");
		var accountName = LocalInfo.GetString("playerAccount");
		var shouldDisplayAs_socialAccount = accountType.isSocialAccount();
		var loggedIn = GlobalBehaviour.LoginManager.isLoggedIn;
		var hasAccountName = !string.IsNullOrEmpty(accountName);

		// A social account shows the logged-in layout or the reconnect layout depending on server
		// login; every other case uses the guest layout with a login button.
		if (loggedIn && shouldDisplayAs_socialAccount) {
			//show login buttons: logout
			showAsAccountLoggedIn();
		}else if (!loggedIn && shouldDisplayAs_socialAccount) {
			showAsAccountNotLoggedIn();
		}else {
			showAsGuestOrNoAccount();
		}
	}

	void showAsAccountLoggedIn() {
		m_chooseLoginPanel.gameObject.SetActive(false);
		m_loginButton.gameObject.SetActive(false);
		m_logoutButton.gameObject.SetActive(true);
		m_loginServerButton.gameObject.SetActive(false);

		m_loginInfo.gameObject.SetActive(true);
		m_zenvalorBind.gameObject.SetActive(false);
		m_accountImage.gameObject.SetActive(true);
		m_noAccountImage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows both the logout button and the server login button, so the player can reconnect or
	/// drop the account.
	/// </summary>
	void showAsAccountNotLoggedIn() {
		m_chooseLoginPanel.gameObject.SetActive(false);
		
		m_chooseLoginPanel.gameObject.SetActive(false);
		m_logoutButton.gameObject.SetActive(true);
		m_loginButton.gameObject.SetActive(false);
		m_loginServerButton.gameObject.SetActive(true);

		m_loginInfo.gameObject.SetActive(false);
		m_zenvalorBind.gameObject.SetActive(false);
		m_accountImage.gameObject.SetActive(true);
		m_noAccountImage.gameObject.SetActive(false);
	}

	void showAsGuestOrNoAccount() {
		m_chooseLoginPanel.gameObject.SetActive(false);
				
		m_logoutButton.gameObject.SetActive(false);
		m_loginButton.gameObject.SetActive(true);
		m_loginServerButton.gameObject.SetActive(false);

		m_loginInfo.gameObject.SetActive(false);
		m_zenvalorBind.gameObject.SetActive(false);
		m_accountImage.gameObject.SetActive(false);
		m_noAccountImage.gameObject.SetActive(true);
	}

	IEnumerator coroutineAccountLogin() {
		busy = true;
		// Defers the rest by one frame after setting busy.
		yield return null;
		
		var oldAccountType = (ELoginAccountType) LocalInfo.GetInt("playerAccountType");
		var oldAccountName = LocalInfo.GetString("playerAccount");
		var hasGuestGame = oldAccountType == ELoginAccountType.NAME_BASIC && !string.IsNullOrEmpty(oldAccountName);
		var hasSocialAccount = oldAccountType.isSocialAccount() && !string.IsNullOrEmpty(oldAccountName);

		// Runs for a Zenvalor-type account or any non-social stored type; other social types do
		// nothing and fall through to clear busy.
		if (oldAccountType.isZenvalorAccount() || ( !oldAccountType.isSocialAccount() )) {
			var zenvalor = GlobalBehaviour.ZenvaLorSDKManager;
			// A fresh SDK login is needed when the SDK is logged in under a profile ID other than
			// the stored account name.
			var needRelogin = zenvalor.hasLoggedin() && oldAccountName != zenvalor.sdkData.userProfileID;
			var host = LocalInfo.GetString( "lastServerHost" );
			if (!zenvalor.hasLoggedin() || needRelogin) {
				var zenvalor_login_result = zenvalor.Login().ToCoroutine();
				yield return zenvalor_login_result;
				if (!zenvalor.hasLoggedin()) {
					busy = false;
					yield break;
				}
			}

			// Connects without logging in so that AskAccountInfo can query the server before
			// choosing login, create or link.
			var connection_result = GlobalBehaviour.LoginManager.ConnectWithoutLogin(host, AppMode.Dance.getPort());
			yield return connection_result;
			if (!ConnectionManager.GetInstance().IsConnected()) {
				NotifyPanel.SendNotify("与服务器连接失败", 3, null);
				busy = false;
				yield break;
			}

			if (hasGuestGame) {
				var result = GlobalBehaviour.LoginManager.AskAccountInfo(
					ELoginAccountType.SOCIAL_ACCOUNT_START, 
					zenvalor.sdkData.userProfileID
				).ToCoroutine();
				yield return result;

				if (result.Success) {
					bool hasAccount = result.InvokedInfo.hasAccount;
					// The SDK profile already has a server account: the player is warned that
					// local progress will be lost, and continuing logs into the SDK account.
					if (hasAccount) {
						NotifyPanel.SendNotify("登录该账号后，本地娱乐进度将丢失，是否继续？", -1, null)
						.AddButton( "继续", ()=> {
							ToLoginNewAccount(zenvalor.sdkData.userProfileID, ELoginAccountType.SOCIAL_ACCOUNT_START);
						}).AddButton( "取消", null, null, isCancelButton:true);
						busy = false;
						yield break;
					}else {
						// The first button logs into the SDK account through ToLoginNewAccount;
						// the second links the stored guest account to the SDK profile.
						NotifyPanel.SendNotify("关联已有娱乐进度，还是创建全新娱乐？", -1, null)
						.AddButton( "创建新进度", ()=> {
							ToLoginNewAccount(zenvalor.sdkData.userProfileID, ELoginAccountType.SOCIAL_ACCOUNT_START);
						}).AddButton( "关联", ()=> {
							ToLinkAccount(oldAccountName, oldAccountType, zenvalor.sdkData.userProfileID, ELoginAccountType.SOCIAL_ACCOUNT_START);
						});
						// busy is cleared while the prompt waits; the chosen button's To* helper
						// sets it again.
						busy = false;
						yield break;
					}
				}else {
					NotifyPanel.SendNotify("获取账号信息失败", 3, null);
					busy = false;
					yield break;
				}
			}else {
				var result = GlobalBehaviour.LoginManager.AskAccountInfo( 
				ELoginAccountType.SOCIAL_ACCOUNT_START, 
				zenvalor.sdkData.userProfileID
				).ToCoroutine();
				yield return result;

				if (result.Success) {
					bool hasAccount = result.InvokedInfo.hasAccount;
					
					if (hasAccount) {
						//login
						ToLoginNewAccount(zenvalor.sdkData.userProfileID, ELoginAccountType.SOCIAL_ACCOUNT_START);

					}else {
						//create
						ToCreateNewAccount(zenvalor.sdkData.userProfileID, ELoginAccountType.SOCIAL_ACCOUNT_START);
					}
					// busy stays set here; onLoginFinish clears it when the server call finishes.
					yield break;
				}
			}
		}
		// Also reached when the account query fails outside the guest branch, which ends with no
		// notice.
		busy = false;
	}
	/// <summary>
	/// Each To* helper reads the stored host and the Dance-mode port, sets busy and routes the
	/// result to onLoginFinish.
	/// </summary>
	void ToLoginNewAccount(string playerAccount, ELoginAccountType accountType) {
		busy = true;

		var host = LocalInfo.GetString( "lastServerHost" );
		var port = AppMode.Dance.getPort();

		GlobalBehaviour.LoginManager.ConnectAndLogin( host, port, playerAccount, accountType ).callback(onLoginFinish);
	}
	void ToLinkAccount(string guestAccount, ELoginAccountType guestType, string playerAccount, ELoginAccountType accountType) {
		busy = true;

		var host = LocalInfo.GetString( "lastServerHost" );
		var port = AppMode.Dance.getPort();

		GlobalBehaviour.LoginManager.ConnectAndLoginAndLinkAccount(host, port, guestAccount, guestType, playerAccount, accountType).callback(onLoginFinish);
	}
	void ToCreateNewAccount( string playerAccount, ELoginAccountType accountType ) {
		busy = true;

		var host = LocalInfo.GetString( "lastServerHost" );
		var port = AppMode.Dance.getPort();

		GlobalBehaviour.LoginManager.ConnectAndCreateAccount( host, port, playerAccount, accountType ).callback(onLoginFinish);
	}
	/// <summary>
	/// Refreshes the UI and clears busy whatever the outcome. The SDK auth error id gets its own
	/// re-login message; any other failure gets a generic one.
	/// </summary>
	bool onLoginFinish(bool success, LoginManager.LoginResult cb_login_data) {
		updateUI();
		busy = false;
		if (!success) {
			if (cb_login_data.error_id == "sdk.zenvalor.auth") {
				NotifyPanel.SendNotify( "账号验证错误，请重新登录", -1, null ).AddOKButton();
			}else {
				NotifyPanel.SendNotify( "登录错误", -1, null ).AddOKButton();
			}
		}
		return true;
	}
}
}
