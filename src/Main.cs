/*
 * Startup panel of the app. Start brings up global services and copies settings files, and
 * ExtractBundleAndStart runs as the callback of that copy. It extracts bundled files when needed
 * and then calls addCommonPanelandStart, which shows the loading page and either reports an
 * extraction error or goes on to _start. _start runs the launch initialisation and StartApp, which
 * hands control to the app mode manager with a mode chosen by which modes may be entered. A debug
 * panel, normally inactive, lets a server host be picked from a dropdown or typed in, and
 * onLoadingFailed offers a retry.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public class Main : MonoBehaviourPanel, ILoadingProgress
{
    [SerializeField]
    private AssetBundleLinkProperty commonPanelPrefab;
    [SerializeField]
    private PreinstallPrefab mainLoadinPagePreinstall;
    [SerializeField]
    private GameObject fakeCommonPrefab;
    [SerializeField]
    private GameObject developerPanelPrefab;

    [SerializeField]
    private RectTransform debugPanel;
    [SerializeField]
    private Button switchButton;
    [SerializeField]
    private GameObject dropdownPanel;
    [SerializeField]
    private Dropdown serverDropdown;
    [SerializeField]
    private InputField hostField;
    [SerializeField]
    private GameObject inputUrlPanel;
    [SerializeField]
    private Button button;
    [SerializeField]
    private Toggle toggleAssetBundleMode;
    [SerializeField]
    private InputField inputABFolder;
    [SerializeField]
    private RectTransform customBundlePanel;
    [SerializeField]
    private InputField inputAssetBundleAddress;
    [SerializeField]
    private Toggle toggleCompress;
    [SerializeField]
    private RectTransform serverBundlePanel;
    [SerializeField]
    private InputField inputFieldVersion;

    /// <summary>
    /// Set only in addCommonPanelandStart; SetLoadingProgress forwards every report to it.
    /// </summary>
    private LoadingPage mainLoadinPage;

    /// <summary>
    /// Dropdown option that carries the server host alongside the display name, so a selection can
    /// be mapped back to a host.
    /// </summary>
    class ServerOptionData : Dropdown.OptionData
    {
        public string host = string.Empty;
    }

    private void Start()
    {
        // Lowers the global shader level of detail on devices flagged as needing low quality.
        if (Singleton<DeviceManager>.GetInstance().NeedLowQuality)
        {
            Shader.globalMaximumLOD = 100;
        }

        //init other modules.
        if (GlobalBehaviour.GetInstance() == null)
        {
            // Created only when GetInstance finds no existing global behaviour.
            new GameObject("GlobalManager", typeof(GlobalBehaviour));
        }
        //Logger Reinit
        LogManager logger = Singleton<LogManager>.GetInstance();

        GlobalBehaviour.GetInstance().InstancialCommonPanelFake(fakeCommonPrefab);
        // The rest of startup continues in ExtractBundleAndStart, passed as the callback, so it
        // runs only after the copy reports back.
        Singleton<SettingManager>.GetInstance().CopySettingFiles(ExtractBundleAndStart);
        Singleton<TouchScreenKeyBoardEvent>.GetInstance();

        Singleton<NotificationManager>.GetInstance().initService();
        Singleton<NotificationManager>.GetInstance().unscheduleLocalNotificationWithID("ID_TEST2");

        Singleton<SensitiveWordsManager>.GetInstance().initService();
    }

    private void ExtractBundleAndStart()
    {
        Singleton<AssetBundleDownloadHelper>.GetInstance().GetPreinstallABHash();
        // While extraction runs the debug panel is hidden; extractFiles calls back with its error
        // flag.
        if (Singleton<BundleExtractManager>.GetInstance().needExtractFileFromSteamingAssets())
        {
            debugPanel.gameObject.SetActive(false);
            Singleton<BundleExtractManager>.GetInstance().extractFiles(addCommonPanelandStart);
        }
        else
        {
            addCommonPanelandStart(false);
        }
    }

    private void addCommonPanelandStart(bool hasError)
    {
        mainLoadinPage = mainLoadinPagePreinstall.GetInstanceComponent<LoadingPage>();

        debugPanel.gameObject.SetActive(true);
        mainLoadinPage.gameObject.SetActive(true);

        GlobalBehaviour.GetInstance().setCommonPanelPrefab(commonPanelPrefab);
        // Registers this object as the loading page the loading manager reports to.
        GlobalBehaviour.LoadingManager.referLoadingPage = this;

        // On error, a notice says resource initialisation failed, possibly from low disk space or
        // a damaged install. Its close button quits the app, and its continue button goes on to
        // _start anyway.
        if (hasError)
        {
            NotifyPanel.SendNotify("资源初始化失败，可能是磁盘空间不足，或者安装文件损坏。你可以尝试清理磁盘后重新启动，或者重新安装。", -1, null)
                .AddButton("关闭", () =>
                {
                    Application.Quit();
                }, string.Empty, true)
            .AddButton("继续", () =>
            {
                _start();
            }, string.Empty);
        }
        else
        {
            _start();
        }
    }

    /// <summary>
    /// Lists the serialized references that must be assigned, nested as in the hierarchy;
    /// inputFieldVersion is listed both under the debug panel and under serverBundlePanel.
    /// </summary>
    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
        return base.checkUIValidation(uiCheck)
            .contains("mainLoadinPagePreinstall", mainLoadinPagePreinstall)
            .contains("debugPanel", MonoBehaviourUICheckable.checkUI(debugPanel)
                .contains("button", button)
                .contains("inputFieldVersion", inputFieldVersion)
                .contains("dropdownPanel", MonoBehaviourUICheckable.checkUI(dropdownPanel)
                    .contains("serverDropdown", serverDropdown))
                .contains("inputUrlPanel", MonoBehaviourUICheckable.checkUI(inputUrlPanel)
                    .contains("hostField", hostField))
                .contains("toggleAssetBundleMode", toggleAssetBundleMode)
                .contains("inputABFolder", inputABFolder)
                .contains("customBundlePanel", MonoBehaviourUICheckable.checkUI(customBundlePanel)
                    .contains("toggleCompress", toggleCompress)
                    .contains("inputAssetBundleAddress", inputAssetBundleAddress))
                .contains("serverBundlePanel", MonoBehaviourUICheckable.checkUI(serverBundlePanel)
                    .contains("inputFieldVersion", inputFieldVersion))
                .contains("switchButton", switchButton));
    }

    /// <summary>
    /// First-launch and general initialisation run before StartApp. This path stores the configured
    /// default server as the last host, while the debug button path stores the chosen one instead.
    /// </summary>
    private void _start()
    {
        if (FirstLaunch())
        {
            AppInitOnFirstLaunch();
        }
        AppInit();
        Singleton<ResConfigGenerator>.GetInstance();

        LocalInfo.SetString("lastServerHost", Config.Data.DefaultServer.server);
        debugPanel.gameObject.SetActive(false);
        StartApp();
    }

    /// <summary>
    /// Shows the current host in the host field and offers a retry: cancel quits the app and OK
    /// calls StartApp again. The connection is dropped after the notice is queued.
    /// </summary>
    public void onLoadingFailed()
    {
        debugPanel.gameObject.SetActive(false);
        hostField.text = ConnectionManager.GetInstance().host;
        NotifyPanel.SendNotify("网络连接失败，是否重试", -1, null)
            .AddCancelButton(() =>
            {
                Application.Quit();
            }).AddOKButton(() =>
            {
                StartApp();
            });
        ConnectionManager.GetInstance().Disconnect(false);
    }

    /// <summary>
    /// The host comes from the selected dropdown option when the dropdown panel is visible,
    /// otherwise from the typed host field. An out-of-range selection stores an empty host.
    /// </summary>
    private void initVersionBeforeStartApp()
    {
        string host = string.Empty;
        if(dropdownPanel.activeSelf == true)
        {
            int idx = serverDropdown.value;
            if(idx >= 0 && idx < serverDropdown.options.Count)
            {
                ServerOptionData data = serverDropdown.options[idx] as ServerOptionData;
                host = data.host;
            }
        }
        else
        {
            host = hostField.text;
        }
        LocalInfo.SetString("lastServerHost", host);
    }

    override protected void Awake()
    {
        base.Awake();

        // Runs first so the dropdown is filled before the panel can be shown.
        InitButton();

        debugPanel.gameObject.SetActive(false);
        // Caps rendering at 30 frames per second.
        Application.targetFrameRate = 30;

        hostField.text = LocalInfo.GetString("danceHost");

        // The debug button stores the chosen host and starts the app directly.
        button.onClick.AddListener( () =>
        {
            debugPanel.gameObject.SetActive(false);
            initVersionBeforeStartApp();
            StartApp();
        });
    }

    /// <summary>
    /// Fills the dropdown with one option per configured server, in config order, and starts with
    /// the dropdown visible and the URL field hidden.
    /// </summary>
    private void InitButton()
    {
        ServerInfo[] serverList = Config.Data.ServerList;

        List<Dropdown.OptionData> serverOptionDatas = new List<Dropdown.OptionData>();
        string port = initMode.getPort();
        for (int i = 0; i < serverList.Length; i++)
        {
            string name = serverList[i].name;
            string host = serverList[i].server;
            var item = new ServerOptionData();
            item.text = name;
            item.host = host;
            serverOptionDatas.Add(item);
        }
        serverDropdown.ClearOptions();
        serverDropdown.AddOptions(serverOptionDatas);

        switchButton.onClick.AddListener(handleSwitchClick);
        toggleAssetBundleMode.onValueChanged.AddListener(handleAssetBundleToggle);
        dropdownPanel.SetActive(true);
        inputUrlPanel.SetActive(false);

        inputFieldVersion.text = Singleton<VersionManager>.GetInstance().GetVersion();
        debugPanel.gameObject.SetActive(false);
    }

    private void handleAssetBundleToggle(bool arg0)
    {
        customBundlePanel.gameObject.SetActive(arg0);
        serverBundlePanel.gameObject.SetActive(!arg0);
    }

    private void handleSwitchClick()
    {
        dropdownPanel.SetActive(!dropdownPanel.activeSelf);
        // Reads the state set on the line above, so exactly one of the two panels ends up visible.
        inputUrlPanel.SetActive(!dropdownPanel.activeSelf);
    }

    private void StartApp()
    {
        JumpToMainScene();
    }

    private void JumpToMainScene()
    {
        ToChangeMode();
    }

    /// <summary>
    /// Both modes allowed gives Entry, only Monitor gives Monitor, and only Dance gives Dance; when
    /// neither is allowed it logs an error and returns NULL.
    /// </summary>
    public AppMode initMode
    {
        get
        {
            AppMode mode = AppMode.NULL;
            bool canLaunchModoka = Singleton<AppModeManager>.GetInstance().CanEnter(AppMode.Dance);
            bool canLaunchKawaii = Singleton<AppModeManager>.GetInstance().CanEnter(AppMode.Monitor);
            if (!canLaunchKawaii && !canLaunchModoka)
            {
                Debug.LogError("impossible");
            }
            else if (canLaunchModoka && canLaunchKawaii)//程序入口，进入选择模式场景
            {
                mode = AppMode.Entry;
            }
            else if (canLaunchKawaii)//跳转到kawaii
            {
                mode = AppMode.Monitor;
            }
            else if (canLaunchModoka && !canLaunchKawaii)//跳转modoka场景
            {
                mode = AppMode.Dance;
            }
            return mode;
        }

    }

    private void ToChangeMode()
    {
        Singleton<AppModeManager>.GetInstance().ChangeMode(initMode, PageEnum.NULL);
    }

    private void AppInit()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        InitResolution();

        Singleton<MemoryManageHelper>.GetInstance();

        //init tracking source
        Singleton<TrackingManager>.GetInstance().Init();

        //init message
        JalveVia.MessageManager mm = JalveVia.MessageManager.GetInstance();
        // Messages are initialised once for each mode that can be entered, with true for Dance and
        // false for Monitor, so both calls run when both modes are allowed.
        if (Singleton<AppModeManager>.GetInstance().CanEnter(AppMode.Dance))
        {
            mm.InitMessages(true);
        }
        if (Singleton<AppModeManager>.GetInstance().CanEnter(AppMode.Monitor))
        {
            mm.InitMessages(false);
        }
    }

    private void InitResolution()
    {
        //注意：UnityEditor下不会执行此段代码！
        if (JDCDebug.IsDebug())
        {
            return;
        }
        // Only Windows players and editors set a resolution; the app is also kept running in the
        // background there.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            Application.runInBackground = true;
            SolnoNor.SettingPanel.Init();

            bool hasFirstSetting = LocalInfo.GetBool("monitorHasFirstSetting");
            int iFullScreen = 0;
            // The default is the last entry of the resolutions list.
            int iDisplay = SolnoNor.SettingPanel.resolutions.Length - 1;
            Resolution res = SolnoNor.SettingPanel.resolutions[iDisplay];
            if (!hasFirstSetting)
            {
                //使用默认分辨率
            }
            else//使用存储分辨率
            {
                iFullScreen = LocalInfo.GetInt("monitorFullScreen");
                int savedDisplay = LocalInfo.GetInt("monitorDisplayIndex");
                // The stored index is used only when it falls within the list; otherwise the default stays.
                if (savedDisplay >= 0 && savedDisplay < SolnoNor.SettingPanel.resolutions.Length)
                {
                    iDisplay = savedDisplay;
                }
                res = SolnoNor.SettingPanel.resolutions[iDisplay];
            }
            // A stored value of 0 means full screen, so the default of 0 also gives full screen.
            bool fullScreen = iFullScreen == 0;
            Screen.SetResolution(res.width, res.height, fullScreen);
        }
    }

    /// <summary>
    /// A launch counts as first whenever the current version differs from the stored
    /// lastLaunchVersion, including when nothing is stored.
    /// </summary>
    private bool FirstLaunch()
    {
        string nowVersion = Singleton<VersionManager>.GetInstance().GetVersion();
        string lastVersion = LocalInfo.GetString("lastLaunchVersion");
        if (nowVersion == lastVersion)
        {
            return false;
        }
        return true;
    }

    private void AppInitOnFirstLaunch()
    {

    }

    public void SetLoadingProgress(float progress, string info = null)
    {
        ((ILoadingProgress)mainLoadinPage).SetLoadingProgress(progress, info);
    }
}
