/*
 * Title panel of the monitor app: the start button connects and logs in, the settings button opens
 * the monitor settings popup, and exit asks for confirmation. On start it shows the JDCULA
 * agreement if that agreement has not been accepted, and on enable it hides the exit button on
 * iPad.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolnoNor
{
    /// <summary>
    /// 启动游戏，到达主界面
    /// </summary>

    public class StartGame : MonoBehaviourPanel
    {
        [SerializeField]
        private Button startButton;
        [SerializeField]
        private Button exitButton;
        [SerializeField]
        private Button setButton;
       

        private void Awake()
        {
            // Uses the last saved host and the TV port of the config (3001). An open connection's
            // host replaces the saved one.
            BasicFunc.AddButtonClickEvent(startButton, delegate() {
                // Logs in with the NAME_BASIC account type; the argument after the delegate comes
                // from AudioPathHelper.
                string serverIP = LocalInfo.GetString("lastServerHost", string.Empty);
                string serverPort = AppMode.Monitor.getPort();
                if (ConnectionManager.GetInstance().IsConnected())
                {
                    serverIP = ConnectionManager.GetInstance().host;
                }
                GlobalBehaviour.LoginManager.ConnectAndLogin(serverIP, serverPort, string.Empty, JalveVia.ELoginAccountType.NAME_BASIC);
            },AudioPathHelper.GetInstance().GetJDCMCmUiMainValid());

            BasicFunc.AddButtonClickEvent(exitButton, delegate () {
                AskIfReallyWannaExit();
            });


            BasicFunc.AddButtonClickEvent(setButton, delegate () {
                PageController.GetInstance().PopUpPage(PageEnum.MONITOR_SETTING_PANEL);
            });

        }

        public void Start()
        {
            // init runs before the lookup; when no JDCULA agreement is found, no page opens.
            AgreementsManager.GetInstance().init();
            AgreementInfo agreemennt = AgreementsManager.GetInstance().GetAgreement("JDCULA");
            if (agreemennt == null)
            {
                return;
            }
            else
            {
                // A stored true under the agreement's own ID marks it as accepted; otherwise the
                // detail page opens with the agreement wrapped in a SimpleObject.
                if (!LocalInfo.GetBool(agreemennt.agreementID,string.Empty))
                {
                    PageController.GetInstance().PopUpPage(PageEnum.AGREEMENTS_DETAIL_PAGE, new SimpleObject<AgreementInfo>(agreemennt));
                }
            }
        }

        void AskIfReallyWannaExit()
        {
            MonitorQuitHelper.GetInstance().AskQuitMonitor();
        }

        void OnEnable()
        {
            bool isiPad = DeviceManager.GetInstance().IsIpad();

            exitButton.gameObject.SetActive(!isiPad);
        }

        /// <summary>
        /// Quits at once, unlike AskIfReallyWannaExit, which asks first.
        /// </summary>
        void OnExit()
        {
            MonitorQuitHelper.GetInstance().QuitMonitor();
        }

        public void DebugQuit()
        {
            AppModeManager.GetInstance().Quit();
        }
    }
}
