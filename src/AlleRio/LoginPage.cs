/*
 * Runs the login screen, which has two paths: a typed game account or the platform SDK account.
 * Both paths end in LoginManager.ConnectAndLogin with onLoginFinish as the callback. Awake sets
 * SDK mode by default, restores the last typed account, and wires up input filtering and the
 * buttons. Start can log in automatically on some channels, starts the music, pops up an agreement
 * that has not been accepted, and shows a notice on the first entry in each run. isLogining blocks
 * repeated requests until onLoginFinish clears it, and a successful login moves on to loading or
 * to player creation.
 */
using UnityEngine;
using UnityEngine.UI;
using AlleRio;
using System.Collections.Generic;
using ZenvaLorProtocol;
using JalveVia;

namespace AlleRio
{
    public class LoginPage : MonoBehaviourPanel
    {
        /// <summary>
        /// This flag is static, so it persists across page instances and the notice in Start
        /// appears only once per run of the app.
        /// </summary>
        static bool firstEnter = true;
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Button loginButton;
        [SerializeField]
        private Button switchAccountButton;
        [SerializeField]
        private InputField inputUserName;
        [SerializeField]
        private InputField inputPassword;
        [SerializeField]
        private UnityEngine.UI.Button userCenterButton;

        /// <summary>
        /// When false, the page uses SDK login and hides the name field. When true, it logs in with
        /// the typed account name.
        /// </summary>
        private bool b_useGameAccount = false;
        /// <summary>
        /// Set when a connect request starts and cleared only in onLoginFinish, so any second click
        /// or callback in between is ignored.
        /// </summary>
        private bool isLogining = false;
        private Vector2 redPointPos = new Vector2(-9.5f, -9.5f);
        protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
        {
            return uiCheck
            .contains("LgoinButton", loginButton)
            .contains("UserCenterButton", userCenterButton)
            .contains("inputUserName", inputUserName)
            .contains("SwitchAccountButotn", switchAccountButton);
        }
        protected override void Awake()
        {
            base.Awake();
            b_useGameAccount = false;
            switchAccountButton.gameObject.SetActive(false);

            // Must come after b_useGameAccount is reset so that the field and the user-center
            // button match SDK mode.
            updateLoginMode();
            GlobalBehaviour.ZenvaLorSDKManager.NtIsDarenUpdated();

            // Get the last used player account.
            string playerAccount = LocalInfo.GetString("playerAccount", string.Empty);
            ELoginAccountType playerAccountType = (ELoginAccountType)LocalInfo.GetInt("playerAccountType", string.Empty);
            // The stored name is restored only if the last login used the basic-name account type.
            if (playerAccount != null && playerAccountType == ELoginAccountType.NAME_BASIC)
            {
                inputUserName.text = playerAccount;
            }

            BasicFunc.AddButtonClickEvent(backButton, delegate ()
            {
                Back();
            });
            // Each edit goes through OnTextUpdate, which writes back a copy trimmed to the length
            // limit.
            inputUserName.onValueChanged.AddListener(delegate (string str)
            {
                OnTextUpdate(inputUserName.text);
            });

            // Works together with onValidateInput, so typed characters other than letters, digits
            // and punctuation are dropped.
            inputUserName.onValidateInput += onValidateInput;

            BasicFunc.AddButtonClickEvent(userCenterButton, handleUserCenterClick);
            BasicFunc.AddButtonClickEvent(loginButton, handleLoginClick);
            Singleton<RedPointManager>.GetInstance().RegisterRedPoint(userCenterButton.gameObject, RedPointType.ZENVALOR, string.Empty, redPointPos);
        }

        void handleUserCenterClick()
        {
            GlobalBehaviour.ZenvaLorSDKManager.NtOpenManager();
        }

        /// <summary>
        /// Returning '\0' tells the InputField to reject the character.
        /// </summary>
        private char onValidateInput(string text, int charindex, char ch)
        {
            if (char.IsLetterOrDigit(ch))
            {
                return ch;
            }
            else if (char.IsPunctuation(ch))
            {
                return ch;
            }
            return '\0';
        }

        /// <summary>
        /// Counts characters in the range 0x4E00 to 0x9FCB as two units and all others as one. A
        /// character is kept when the count before it is below the limit. With a limit of 4, "ab中文"
        /// becomes "ab中": the counts before each character are 0, 1, 2 and 4.
        /// </summary>
        private void OnTextUpdate(string text)
        {
            int length = 0;
            string result = string.Empty;
            char[] chs = text.ToCharArray();
            for (int i = 0; i < chs.Length; i++)
            {
                if (length < GameRule.MAX_USERNAME_LENGTH)
                {
                    result += text[i];
                }
                if (chs[i] >= 0x4e00 && chs[i] <= 0x9fcb)
                {
                    length += 2;
                }
                else
                {
                    length += 1;
                }
            }
            inputUserName.text = result;
        }

        #region 自动登陆
        /// <summary>
        /// Only these two channel names turn on automatic SDK login in Start.
        /// </summary>
        public bool isAutoLogin()
        {
            string channel = BrivoRix.Unity3d.SdkU3d.getChannel();
            if (channel == "uc_platform" || channel == "xiaomi_app")
            {
                return true;
            }
            return false;
        }
        #endregion


        // Use this for initialization
        public void Start()
        {
            if (isAutoLogin())
            {
                loginZenvalor();
            }

            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMPhMuscLoginLp());
            Singleton<AgreementsManager>.GetInstance().init();
            AgreementInfo info = Singleton<AgreementsManager>.GetInstance().GetAgreement("JDCULA");
            if (info != null)
            {
                // The agreement page opens when no local flag is stored under the agreement's ID.
                if (!LocalInfo.GetBool(info.agreementID, string.Empty))
                {
                    PageController.GetInstance().PopUpPage(PageEnum.AGREEMENTS_DETAIL_PAGE, new SimpleObject<AgreementInfo>(info));
                }
            }
            if (firstEnter)
            {
                firstEnter = false;
                NotifyView nv = NotifyPanel.SendNotify("<size=35>抵制不良游戏，拒绝盗版游戏。\n注意自我保护，谨防受骗上当。\n适度游戏益脑，沉迷游戏伤身。\n合理安排时间，享受健康生活。</size>");
                nv.AddOKButton(null);
            }
        }

        void handleSwitchAccountMode()
        {
            b_useGameAccount = !b_useGameAccount;
            updateLoginMode();
        }

        /// <summary>
        /// Game-account mode shows the name field. SDK mode hides it and shows the user-center
        /// button only if the SDK reports that manager feature.
        /// </summary>
        void updateLoginMode()
        {
            if (b_useGameAccount)
            {
                inputUserName.gameObject.SetActive(true);
                userCenterButton.gameObject.SetActive(false);
            }
            else
            {
                bool useManager = BrivoRix.Unity3d.SdkU3d.hasFeature("FEATURE_HAS_MANAGER");
                inputUserName.gameObject.SetActive(false);
                userCenterButton.gameObject.SetActive(useManager);
            }
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Left empty, so the base back behaviour does not run on this page. A back request goes
        /// through AskBack to the quit prompt instead.
        /// </summary>
        protected override void Back()
        {
        }

        /// <summary>
        /// Ignored while a login is in progress, and otherwise sent to the path that matches the
        /// current mode.
        /// </summary>
        void handleLoginClick()
        {
            if (isLogining)
            {
                return;
            }

            if (b_useGameAccount)
            {
                loginGameAccount();
            }
            else
            {
                loginZenvalor();
            }
        }

        /// <summary>
        /// The host comes from the last saved server and the port from the app mode. An empty or
        /// all-whitespace name does not start a login.
        /// </summary>
        void loginGameAccount()
        {
            string host = LocalInfo.GetString("lastServerHost", string.Empty);
            string port = AppMode.Dance.getPort();
            string playerAccount = inputUserName.text;
            if (playerAccount.Length == 0)
            {
                return;
            }
            playerAccount = playerAccount.Trim();
            if (playerAccount.Length > 0)
            {
                Login(host, port, playerAccount);
            }
        }

        void Login(string host, string port, string playerAccount)
        {
            if (isLogining)
            {
                return;
            }
            
            isLogining = true;
            GlobalBehaviour.LoginManager.ConnectAndLogin(host, port, playerAccount, ELoginAccountType.NAME_BASIC)
                .callback(onLoginFinish);
            
        }

        void handleSwitchAccountClick()
        {
            GlobalBehaviour.ZenvaLorSDKManager.SwitchAccount();
        }

        /// <summary>
        /// If the SDK is not logged in yet, its login runs first and the server login continues
        /// only if the SDK reports a logged-in state afterwards. If it is already logged in, the
        /// stored profile ID is used directly.
        /// </summary>
        void loginZenvalor()
        {
            if (!GlobalBehaviour.ZenvaLorSDKManager.hasLoggedin())
            {
                GlobalBehaviour.ZenvaLorSDKManager.Login()
                    .callback(
                        delegate(bool success, ZenvaLorSDKManager.ZenvaLorResult result)
                        {
                            if(GlobalBehaviour.ZenvaLorSDKManager.hasLoggedin())
                            {
                                ZenvaLorLoginCallBack(result.loginResult.sdkData.account_id);
                            }
                            return true;
                        }
                    );
            }
            else
            {
                ZenvaLorLoginCallBack(GlobalBehaviour.ZenvaLorSDKManager.sdkData.userProfileID);
            }
        }

        void ZenvaLorLoginCallBack(string playerAccount)
        {
            if (isLogining)
            {
                return;
            }
            isLogining = true;
            string origGuestUID = GlobalBehaviour.ZenvaLorSDKManager.sdkData.origGuestUID;
            string host = LocalInfo.GetString("lastServerHost", string.Empty);
            string port = AppMode.Dance.getPort();
            ELoginAccountType loginAccountType = ELoginAccountType.SOCIAL_ACCOUNT_START;
            // An account type of 2 logs in as a guest with the SDK uid. Any other type uses the
            // passed account, the social account type and the original guest UID.
            if (GlobalBehaviour.ZenvaLorSDKManager.sdkData.account_type == 2)
            {
                GlobalBehaviour.LoginManager.ConnectAndLogin(host, port, GlobalBehaviour.ZenvaLorSDKManager.sdkData.sdkUid, ELoginAccountType.ZENVALOR_GUEST)
                    .callback(onLoginFinish);
            }
            else
            {
                GlobalBehaviour.LoginManager.ConnectAndLogin(host, port, playerAccount, loginAccountType, origGuestUID)
                    .callback(onLoginFinish);
            }
        }

        /// <summary>
        /// Clears isLogining whatever the outcome. A failure leaves the player on this page so they
        /// can try again.
        /// </summary>
        bool onLoginFinish(bool success, LoginManager.LoginResult cb_login_data)
        {
            isLogining = false;
            if (success)
            {
                // A player whose profile exists goes to loading. Otherwise the player-creation
                // page is opened.
                if (cb_login_data.hasProfileCreated)
                {
                    startLoading();
                }
                else
                {
                    PageController.GetInstance().transferToNewPage(PageEnum.PLAYER_CREATE_PAGE, null);
                }
            }

            return false;
        }

        /// <summary>
        /// Switches to loading mode, passing the server-choice page and home as the pages that
        /// follow.
        /// </summary>
        void startLoading()
        {
            AppMode mode = AppMode.LOADING;
            AppModeManager.GetInstance().ChangeMode(mode,
                new List<PageEnum>() { PageEnum.CHOOSE_SERVER, PageEnum.HOME });
        }

        void onLoadFinish()
        {
            PageController.GetInstance().replaceTopPage(PageEnum.HOME, null);
        }

        /// <summary>
        /// The back action on this page asks whether to quit.
        /// </summary>
        public override void AskBack()
        {
            AskQuit();
        }

        /// <summary>
        /// Stops the login music that Start began when the page is disabled.
        /// </summary>
        void OnDisable()
        {
            SoundManager.GetInstance().StopBGM(AudioPathHelper.GetInstance().GetJDCMPhMuscLoginLp());
        }
    }
}
