/*
 * Controls which application mode is active and switches modes by loading a scene named after the
 * mode. ChangeMode decides whether a switch is needed. It falls back to Entry when the platform or
 * config disallows the requested mode, then starts the ChangeLevel coroutine on GlobalBehaviour.
 * That coroutine picks a server and connects if the mode's bundles were not yet loaded for the
 * current host. It then downloads the mode's catalogs behind a loading page, changes the scene,
 * sets orientation and marks the switch as succeeded. curMode, nextMode and the per-mode host
 * slots in m_validModes are the shared state that ChangeMode, isModeDataValid and GetRegion read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JDCRegistrationInfoManagerInterface;
using JDCRegistrationInfoManagerClient;
using System;
using ApplicationMode;

public class AppModeManager : Singleton<AppModeManager>
{
    /// <summary>
    /// Static, so it is shared across instances; it is cleared at the start of each download pass
    /// and then filled with the catalog names for the target mode.
    /// </summary>
    private static List<string> catalogs = new List<string>();
    /// <summary>
    /// Mode whose scene is in use; ConfirmMode sets it, or ChangeLevel sets it right after the
    /// scene load starts and before that load finishes.
    /// </summary>
    private AppMode curMode = AppMode.NULL;
    /// <summary>
    /// Target of a switch in progress; it is NULL when no switch is running, which lets GetRegion
    /// fall back to curMode.
    /// </summary>
    private AppMode nextMode = AppMode.NULL;
    /// <summary>
    /// Pages to open once the new scene is up; ChangeMode stores them and
    /// GetInitPageAfterChangeMode reads them back.
    /// </summary>
    private List<PageEnum> initPages = new List<PageEnum>();
    /// <summary>
    /// Region that GetRegion returns for Dance, Touch and App, and its fallback when no valid
    /// region has been recorded yet.
    /// </summary>
    private string mobileRegion = "DEV";
    /// <summary>
    /// One slot per AppMode value (indices 0 to 5) holding the host whose bundles were last loaded
    /// for that mode; a slot stays empty until a load succeeds. isModeDataValid creates the list on
    /// first use.
    /// </summary>
    private List<string> m_validModes;
    /// <summary>
    /// Region from the last GetRegion call that hit a known mode, reused when the current mode is
    /// unknown.
    /// </summary>
    private string m_lastValidRegion = string.Empty;
    public AppMode GetAppMode()
    {
        return curMode;
    }
    /// <summary>
    /// False from the moment ChangeMode starts a switch until ChangeLevel finishes the scene load.
    /// A failed switch leaves it false, so the next ChangeMode to the same mode runs a full switch
    /// instead of short-circuiting.
    /// </summary>
    public bool LevelChangedSucceeded
    {
        get;
        private set;
    }
    public bool enterDanceByApp
    {
        get;
        set;
    }
    /// <summary>
    /// Debug builds allow every mode. Otherwise the platform decides which side is available: an
    /// iPad gets Monitor, an iPhone gets Dance, Touch and App. The config flags can only add to
    /// that, never remove. Entry and any unlisted mode are always allowed.
    /// </summary>
    public bool CanEnter(AppMode mode)
    {
        if (JDCDebug.IsDebug())
        {
            return true;
        }
        bool bMobileModeEnabled = false;
        bool bMonitorModeEnabled = false;
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsEditor:
                bMonitorModeEnabled = true;
                bMobileModeEnabled = true;
                break;
            case RuntimePlatform.Android:
                bMobileModeEnabled = true;
                break;
            case RuntimePlatform.IPhonePlayer:
                if (DeviceManager.GetInstance().IsIpad())
                {
                    bMonitorModeEnabled = true;
                }
                else if (DeviceManager.GetInstance().IsIphone())
                {
                    bMobileModeEnabled = true;
                }
                break;
            default:
                bMonitorModeEnabled = true;
                break;
        }
        bMobileModeEnabled |= Config.Data.firstScreenEnabled;
        bMonitorModeEnabled |= Config.Data.secondScreenEnabled;

        bool bCanEnter = false;
        switch (mode)
        {
            case AppMode.Dance:
                bCanEnter = bMobileModeEnabled;
                break;
            case AppMode.Touch:
                bCanEnter = bMobileModeEnabled;
                break;
            case AppMode.Monitor:
                bCanEnter = bMonitorModeEnabled;
                break;
            case AppMode.App:
                bCanEnter = bMobileModeEnabled;
                break;
            case AppMode.Entry:
            default:
                bCanEnter = true;
                break;
        }
        return bCanEnter;
    }
    /// <summary>
    /// Adopts a mode without loading anything. It updates curMode and sends AppModeConfirm only
    /// when the mode differs, so repeated calls with the same mode fire the event once.
    /// </summary>
    public void ConfirmMode(AppMode mode)
    {
        if (curMode != mode)
        {
            Debug.Log("you enter [" + mode + "] without setting the mode");
            curMode = mode;
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.AppModeConfirm, new SimpleObject<AppMode>(curMode));
        }
    }
    public List<PageEnum> GetInitPageAfterChangeMode()
    {
        return initPages;
    }
    /// <summary>
    /// PageEnum.NULL means no initial page and becomes an empty list.
    /// </summary>
    public void ChangeMode(AppMode mode, PageEnum initPage = PageEnum.NULL)
    {
        if (initPage == PageEnum.NULL)
        {
            ChangeMode(mode, new List<PageEnum>());
        }
        else
        {
            ChangeMode(mode, BasicFunc.MakeListByOneElement<PageEnum>(initPage));
        }
    }
    /// <summary>
    /// The switch is skipped when the mode is already active, its bundles are loaded for the
    /// current host and the last switch succeeded. In that case only the given pages are opened, or
    /// nothing happens for an empty list.
    /// </summary>
    public void ChangeMode(AppMode mode, List<PageEnum> initPages)
    {
        if (isModeDataValid(mode) && curMode == mode && LevelChangedSucceeded)
        {
            if (initPages.Count > 0)
            {
                Singleton<PageController>.GetInstance().transferToNewPage(initPages, null);
            }
            return;
        }

        {

            // Blocks touches on the current page so no input reaches it while the coroutine runs.
            GameObject curPageObj = Singleton<PageController>.GetInstance().GetCurrentPageObject();
            if (curPageObj != null)
            {
                MonoBehaviourPanel curPage = curPageObj.GetComponent<MonoBehaviourPanel>();
                if (curPage != null)
                {
                    curPage.ShieldTouch(true);
                }
            }

            LevelChangedSucceeded = false;

            // A mode the device cannot enter is replaced by Entry, for example Monitor on an
            // Android phone without secondScreenEnabled.
            if (!CanEnter(mode))
            {
                mode = AppMode.Entry;
            }
            this.initPages = initPages;
            GlobalBehaviour.GetInstance().StartCoroutine(ChangeLevel(mode));
        }
    }
    /// <summary>
    /// True only when the mode lies above NULL and below 6 and its slot matches the connected host,
    /// meaning bundles were loaded for this mode against the same server. Connecting to another
    /// host therefore makes the mode invalid and forces a reload.
    /// </summary>
    private bool isModeDataValid(AppMode mode)
    {
        if (m_validModes == null)
        {
            m_validModes = new List<string>();
            for (int index = 0; index < 6; ++index)
            {
                m_validModes.Add(string.Empty);
            }
        }

        if (mode <= AppMode.NULL || (int)mode >= 6 ||
            m_validModes[(int)mode] != ConnectionManager.GetInstance().host)
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Every early exit before the scene load leaves curMode unchanged and LevelChangedSucceeded
    /// false.
    /// </summary>
    private IEnumerator ChangeLevel(AppMode nextMode)
    {
        this.nextMode = nextMode;
        string debugHost = string.Empty;

        string host = string.Empty;
        string port = string.Empty;

        // An existing connection is reused. Otherwise the last saved host, or the default server's
        // host, is paired with the port for the target mode.
        if (ConnectionManager.GetInstance().IsConnected())
        {
            host = ConnectionManager.GetInstance().host;
            port = ConnectionManager.GetInstance().port;
        }
        else
        {
            ServerInfo serverInfo = Config.Data.DefaultServer;
            if (LocalInfo.HasKey("lastServerHost", string.Empty))
            {
                host = LocalInfo.GetString("lastServerHost", string.Empty);
            }
            else
            {
                host = serverInfo.server;
            }
            port = nextMode.getPort();
        }
        ILoadingProgress loadingPage = null;
        // Entering or leaving Touch skips the loading page, the connect and the download, and goes
        // straight to the scene change, so loadingPage stays null on that path.
        if (NeedDownloadAssetBundle(nextMode, curMode))
        {
            GameObject loadingPageObject = GlobalBehaviour.LoadingManager.showLoadingPage();
            loadingPage = GlobalBehaviour.LoadingManager.referLoadingPage;
            if (loadingPage != null)
            {
                loadingPage.SetLoadingProgress(0.0f, "正在连接" + debugHost);
            }

            // Connect and download only when this mode's slot does not match the current host;
            // otherwise the earlier load is reused and only the ban list and the scene change
            // remain.
            if (!isModeDataValid(nextMode))
            {
                CoroutinedTask<JalveVia.LoginManager.LoginResult> cor = GlobalBehaviour.LoginManager.ConnectWithoutLogin(host, port).ToCoroutine();
                yield return cor;
                if (!cor.Success)
                {
                    {
                        // A failed connect still goes on to the scene change without downloading
                        // in two cases: Entry (on first start too, when curMode is NULL), and App
                        // while its slot is still empty. In the App case, m_validModes is never null here
                        // because isModeDataValid has just filled it.
                        if (nextMode == AppMode.Entry)
                        {
                            if (curMode == AppMode.NULL)
                            {
                                //没有登陆成功，可以进主页面，但其他模式均不能进入。
                                goto fail;
                            }
                            else
                            {
                                goto fail;
                            }
                        }
                        else if (nextMode == AppMode.App)
                        {
                            // 没有登陆成功，也可以进入App模式，使UnlockOne和UKBox可以正常工作
                            if (string.IsNullOrEmpty(m_validModes[(int)nextMode]))
                            {
                                goto fail;
                            }
                        }
                    }
                    // Any other mode that fails to connect aborts here: the loading page reports
                    // failure and nextMode is cleared.
                    if (loadingPage != null)
                    {
                        loadingPage.SetLoadingProgress(0.0f, "连接服务器失败！" + debugHost);
                        loadingPage.onLoadingFailed();
                    }
                    this.nextMode = AppMode.NULL;
                    yield break;
                }

                catalogs.Clear();
                // The usage table that lists catalogs per mode is itself a bundle. If it is not
                // loaded yet, it is downloaded first, with the no-Wi-Fi prompt marked as already
                // asked for that one download and reset afterwards.
                AssetBundleUsageInfo usageInfo = AssetBundleUsageManager.GetInstance().UsageInfo;
				if (usageInfo == null)
				{
					DownloadNoWifiWarningHelper.GetInstance().setAlreadyAsked();
					List<string> abUsageCatalog = new List<string>();
					abUsageCatalog.Add("AssetBundleUsage".ToLower());
					CoroutinedTask<LoadingManager.LoadingResult> downloadABUsage = GlobalBehaviour.LoadingManager.StartLoading(abUsageCatalog).ToCoroutine();
					yield return downloadABUsage;
					DownloadNoWifiWarningHelper.GetInstance().resetAlreadyAsked();
					AssetBundleUsageManager.GetInstance().LoadAssetBundleUsage();
					usageInfo = AssetBundleUsageManager.GetInstance().UsageInfo;
					if (usageInfo == null)
					{
						Debug.LogError("no usage info found!");
						loadingPage.SetLoadingProgress(0.0f, "配置文件加载失败！" + debugHost);
						loadingPage.onLoadingFailed();
						yield break;
					}
				}

                // Entry loads the common catalogs. Dance adds the first-screen catalogs plus all
                // song and touch-song bundles. Monitor adds the second-screen catalogs plus the
                // song bundles. Any other mode, such as App, is loaded with an empty list.
                switch (nextMode)
                {
                    case AppMode.Entry:
                        {
                            for (int i = 0; i < usageInfo.common.Length; ++i)
                            {
                                catalogs.Add(usageInfo.common[i]);
                            }
                            break;
                        }
                    case AppMode.Dance:
                        {
                            for (int i = 0; i < usageInfo.common.Length; ++i)
                            {
                                catalogs.Add(usageInfo.common[i]);
                            }
                            for (int i = 0; i < usageInfo.firstScreen.Length; ++i)
                            {
                                catalogs.Add(usageInfo.firstScreen[i]);
                            }
                            catalogs.AddRange(SongData.GetInstance().GetAllAvailableSongsBundle());
                            catalogs.AddRange(SongData.GetInstance().GetAllAvailableTouchSongsBundle());
                            break;
                        }
                    case AppMode.Monitor:
                        {
                            for (int i = 0; i < usageInfo.common.Length; ++i)
                            {
                                catalogs.Add(usageInfo.common[i]);
                            }
                            for (int i = 0; i < usageInfo.secondScreen.Length; ++i)
                            {
                                catalogs.Add(usageInfo.secondScreen[i]);
                            }
                            catalogs.AddRange(SongData.GetInstance().GetAllAvailableSongsBundle());
                            break;
                        }
                }


                if (loadingPage != null)
                {
                    loadingPage.SetLoadingProgress(0.0f, "更新资源" + debugHost);
                }
                // The filter from GetFilter lets SongData decide per bundle whether it is
                // downloaded for this mode.
                CoroutinedTask<LoadingManager.LoadingResult> cor2 = GlobalBehaviour.LoadingManager.StartLoading(catalogs, GetFilter(nextMode)).ToCoroutine();
                yield return cor2;
                if (!cor2.Success)
                {
                    if (loadingPage != null)
                    {
                        loadingPage.SetLoadingProgress(-1.0f, "下载最新内容失败！" + debugHost);
                        loadingPage.onLoadingFailed();
                    }

                    this.nextMode = AppMode.NULL;
                    yield break;
                }

                // The common panel is built from the freshly loaded bundles; if it cannot be
                // built, the switch aborts.
                GlobalBehaviour.GetInstance().InstancialCommonPanel();
                if (!GlobalBehaviour.GetInstance().IsCommonPanelValid())
                {
                    loadingPage.SetLoadingProgress(-1.0f, "基本资源加载失败！" + debugHost);
                    loadingPage.onLoadingFailed();
                    this.nextMode = AppMode.NULL;
                    yield break;
                }

                // The host is recorded only after the download and panel setup succeed; this is
                // what makes isModeDataValid true for later switches to this mode on this server.
                m_validModes[(int)nextMode] = host;

                if (loadingPage != null)
                {
                    loadingPage.SetLoadingProgress(-1.0f, "资源加载完成！" + debugHost);
                }
            }

            if (loadingPage != null)
            {
                loadingPage.SetLoadingProgress(1.0f, "资源准备完毕");
            }

            // The ban list is split into lines on CR and LF, with blank lines dropped.
            TextAsset texts = ResourceManager.GetInstance().LoadResource<TextAsset>("Base/Settings/banlist.txt");
            if (texts != null)
            {
                BanListManager.loadBanList(texts.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
            }
// Reached either normally or by goto after a tolerated connect failure; it waits for the loading
// page to report ready before the scene changes.
fail:


            MonoBehaviourPanel.PanelReady panelReady = null;
            if (loadingPageObject != null)
            {
                MonoBehaviourPanel loadingPageScript = loadingPageObject.GetComponent<MonoBehaviourPanel>();
                panelReady = loadingPageScript.StartReady();
                if (panelReady != null)
                {
                    yield return panelReady;
                }
            }
        }

        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.BeforeSceneChanged, new SimpleObject<AppMode>(nextMode));
        PreinstallPrefab.EnsureUnloadFonts();
        // The scene name is JDC_ followed by the mode name, for example JDC_Monitor; curMode is
        // updated before the load completes.
        AsyncOperation operation = BasicFunc.ChangeLevel("JDC_" + nextMode.ToString());
        curMode = nextMode;
        if (loadingPage != null)
        {
            loadingPage.SetLoadingProgress(-1.0f, "正在切换场景！" + nextMode.ToString());
        }
        yield return operation;
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.SceneChanged, new SimpleObject<AppMode>(nextMode));

        // Orientation, the success flag and the cleanup of unused assets happen only after the new
        // scene has loaded.
        ChangeOrientation(nextMode);
        LevelChangedSucceeded = true;
        Resources.UnloadUnusedAssets();

        // Clearing nextMode ends the transition, so GetRegion falls back to curMode.
        this.nextMode = AppMode.NULL;
        yield break;
    }
    /// <summary>
    /// Dance and Touch use the mobile judge and Monitor the monitor judge; Entry, App and any other
    /// mode use the entry judge.
    /// </summary>
    private AssetBundleDownloadHelper.AssetBundleDownloadJudgeDelegate GetFilter(AppMode mode)
    {
        AssetBundleDownloadHelper.AssetBundleDownloadJudgeDelegate filter = null;
        if (mode == AppMode.Dance ||
            mode == AppMode.Touch
            )
        {
            filter = SongData.GetInstance().MobileDownloadJudge;
           
        }
        else if (mode == AppMode.Monitor)
        {
            filter = SongData.GetInstance().MonitorDownloadJudge;
        }
        else
        {
            filter = SongData.GetInstance().EntryDownloadJudge;
        }

        return filter;
    }
    /// <summary>
    /// False whenever either side of the switch is Touch; Dance to Touch and Touch to Dance both
    /// skip downloading.
    /// </summary>
    private bool NeedDownloadAssetBundle(AppMode nextMode, AppMode curMode)
    {
        return !(
            nextMode == AppMode.Touch ||
            curMode == AppMode.Touch);
    }
    public void Quit()
    {
    }
    /// <summary>
    /// Dance and Touch are vertical and Monitor horizontal; other modes return false and leave dir
    /// untouched.
    /// </summary>
    private bool TryGetDirection(AppMode mode, ref Direction dir)
    {
        bool result = false;
        switch (mode)
        {
            case AppMode.Dance:
            case AppMode.Touch:
                dir = Direction.VERTICAL;
                result = true;
                break;
            case AppMode.Monitor:
                dir = Direction.HORIZONTAL;
                result = true;
                break;
        }

        return result;
    }

    /// <summary>
    /// Entry, App and any mode without a direction keep the current orientation.
    /// </summary>
    private void ChangeOrientation(AppMode mode)
    {
        Direction dir = Direction.HORIZONTAL;
        if (!TryGetDirection(mode, ref dir))
        {
            return;
        }
        OrientationManager.SetOrientation(dir);
    }
    /// <summary>
    /// During a switch the target mode decides the region, otherwise curMode does. Mobile modes
    /// give mobileRegion and Monitor gives TV_. Any other mode logs a warning and reuses the last
    /// valid region, or mobileRegion if none has been seen yet.
    /// </summary>
    public string GetRegion()
    {
        string mode = string.Empty;
        AppMode curMode = nextMode;
        if (nextMode == AppMode.NULL)
        {
            curMode = this.curMode;
        }
        switch (curMode)
        {
            case AppMode.Dance:
            case AppMode.Touch:
            case AppMode.App:
                {
                    mode = mobileRegion;
                    m_lastValidRegion = mode;
                    break;
                }
            case AppMode.Monitor:
                {
                    mode = "TV_";
                    m_lastValidRegion = mode;
                    break;
                }
            default:
                Debug.LogWarning("cur mode error : " + curMode);
                mode = m_lastValidRegion;
                if (m_lastValidRegion == string.Empty)
                {
                    mode = mobileRegion;
                }
                break;
        }
        return mode;
    }
}
