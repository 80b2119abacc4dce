using UnityEngine;
using LitJson;
using BrivoRix.Unity3d;
using System;
using UnityEngine.UI;
using JalveVia;
using AlleRio;
using System.Xml.Serialization;

public class SDKData
{
    public string sdkUid;
    public string sdkVersion;
    public string session;
    public string deviceid;
    public string platform;
    public string login_channel;
    public string app_channel;
    public string udid;
    public int account_type;
    public string channel;
    public string ip;
    public string account_id;
    public string origGuestUID;
    public string aid;
    public string userProfileID;
}

public class ZenvaLorSDKManager : MonoBaseManager
{
    public const string TIMEOUT_WARNING = "连接可能已经取消，是否继续等待？";
    public const float TIMEOUT_WARNING_TIME = 5f;

    private SDKData _zenvaLorData;
    private string _aid;
    private static Payment payment;
    private GameObject shieldPanel;
    private ZenvaLorTask m_accountTask;

    public SDKData sdkData
    {
        get
        {
            return _zenvaLorData;
        }
    }

    public class LoginResult
    {
        public SDKData sdkData;
    }
    public class SwitchAccountResult
    {
        public SDKData sdkData;
    }
    public class ZenvaLorResult : BaseTaskResult
    {
        public ZenvaLorResult() { }
        public ZenvaLorResult(String err)
        {
            error_id = err;
        }
        public ZenvaLorResult(LoginResult res)
        {
            loginResult = res;
        }
        public ZenvaLorResult(SwitchAccountResult res)
        {
            switchAccountResult = res;
        }
        public LoginResult loginResult
        {
            set;
            get;
        }
        public SwitchAccountResult switchAccountResult
        {
            set;
            get;
        }
    }

    public enum ZenvaLorTaskType
    {
        None,
        LoginTask,
        SwichAccountTask,
    }
    public class ZenvaLorTask : ManagedTask<ZenvaLorResult>
    {
        public float m_startTime;
        public ZenvaLorTaskType taskType { get; private set; }
        public string notifyPanelID;
        NotifyView warningView;

        public ZenvaLorTask(ZenvaLorTaskType tt)
        {
            taskType = tt;
            m_startTime = Time.time;
        }

        public void checkTimeOut(NotifyButtonFunc cancelCB)
        {
            if (warningView != null)
                return;

            if ((Time.time - m_startTime) > TIMEOUT_WARNING_TIME)
            {
                warningView = NotifyPanel.SendNotify(TIMEOUT_WARNING, -1f, null)
                    .AddButton("继续等待", continueWait, string.Empty, false)
                    .AddCancelButton(cancelCB);
            }
        }
        public void forceShowWaitTimeout()
        {
            m_startTime = 0;
        }

        void continueWait()
        {
            m_startTime = Time.time;
            warningView = null;
        }

        public void invoke(bool bSuccess, ZenvaLorResult invokeInfo, AfterInvokeFunc func = null)
        {
            closeWarningView();
            base.invoke(bSuccess, invokeInfo, func);
        }

        public void closeWarningView()
        {
            if (warningView != null)
            {
                warningView.Close();
                warningView = null;
            }
        }
    }

    void Awake()
    {
    }

    public void Init()
    {
        SdkU3d.setPropStr("JF_GAMEID", "justdance");
        SdkU3d.setPropStr("JF_OPEN_LOG_URL", "http://applog.game.zenvalor.com:9990/open_log");
        SdkU3d.setPropStr("JF_PAY_LOG_URL", "http://applog.game.zenvalor.com:9990/pay_log");
        SdkU3d.setPropStr("JF_LOG_KEY", "YOUR_JF_LOG_KEY");
        SdkU3d.setCallbackModule("GlobalManager");
        Debug.Log("====ntInit====");
        SdkU3d.init();
        SdkU3d.setDebugMode(true);
    }

    public void RegsiteExternalItem(string externalID, string pType, float price)
    {
        Debug.Log("externalID :::::: " + externalID);
        SdkU3d.regProduct(externalID, pType, price, 100);
    }

    void CreateShieldPanel()
    {
        shieldPanel = new GameObject();
        var image = shieldPanel.AddComponent<Image>();
        var button = shieldPanel.AddComponent<Button>();
        BasicFunc.AddButtonEvent(button, onClickShield);

        var rt = image.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;

        shieldPanel.transform.SetSiblingIndex(999999);
        BasicFunc.SetAlpha(shieldPanel, 0);
    }

    void onClickShield(Button btn)
    {
        if (m_accountTask != null)
        {
            onCancelTask();
        }
    }

    public void ShieldTouch(bool val)
    {
        if (shieldPanel == null)
        {
            CreateShieldPanel();
        }
        GameObject currentPage = Singleton<PageController>.GetInstance().GetCurrentPageObject();
        if (currentPage != null)
        {
            BasicFunc.SetParent(shieldPanel, currentPage);
        }
        shieldPanel.SetActive(val);
    }

    public void forceShowWaitTimeout()
    {
        if (m_accountTask != null)
        {
            m_accountTask.forceShowWaitTimeout();
            m_accountTask.checkTimeOut(onCancelTask);

            // 显示屏蔽层
            ShieldTouch(true);
        }
    }

    void onCancelTask()
    {
        if (m_accountTask != null)
        {
            ZenvaLorTask task = m_accountTask;
            m_accountTask = null;

            bool bSuccess = false;
            switch (task.taskType)
            {
                case ZenvaLorTaskType.LoginTask:
                    bSuccess = this.hasLoggedin();
                    break;
                case ZenvaLorTaskType.SwichAccountTask:
                    bSuccess = !this.hasLoggedin();
                    break;
            }
            task.invoke(bSuccess, new ZenvaLorResult("user_cancel"));
        }

        // 关闭屏蔽层
        ShieldTouch(false);
    }

    public void OnGetZenvaLorData(string account_id, string uid, int type, string sdkVersion,
        string sessionId, string deviceId, string platformId, string loginChannel, string appChannel, string udid, string channel, string ip, string origGuestUID)
    {
        if (uid == "0") // 表示是游客模式
        {
            _OnGetZenvalorData_NoUID(account_id, uid, type, sdkVersion, sessionId, deviceId, platformId, loginChannel, appChannel, udid, channel, ip, origGuestUID);
        }
        else
        {
            _OnGetZenvalorData(account_id, uid, type, sdkVersion, sessionId, deviceId, platformId, loginChannel, appChannel, udid, channel, ip, origGuestUID);
        }
    }

    void _OnGetZenvalorData_NoUID(string account_id, string uid, int type, string sdkVersion,
        string sessionId, string deviceId, string platformId, string loginChannel, string appChannel, string udid, string channel, string ip, string origGuestUID)
    {
        string server_host;
        string server_port;
        string sessionServer = string.Empty;

        if(ConnectionManager.GetInstance().IsConnected())
        {
            server_host = ConnectionManager.GetInstance().host;
            server_port = ConnectionManager.GetInstance().port;
        }
        else
        {
            ServerInfo defaultServer = JalveVia.Config.Data.DefaultServer;
            if (LocalInfo.HasKey("lastServerHost", string.Empty))
                server_host = LocalInfo.GetString("lastServerHost", string.Empty);
            else
                server_host = defaultServer.server;
            server_port = AppModeExt.getPort(AppMode.Dance); 
        }

        GlobalBehaviour.LoginManager.ConnectWithoutLogin(server_host, server_port).callback(delegate(bool success, JalveVia.LoginManager.LoginResult result)
        {
            if (success)
            {
                SDKData _ZenvaLorData2 = new SDKData();
                _ZenvaLorData2.account_id = account_id;
                _ZenvaLorData2.sdkUid = uid;
                _ZenvaLorData2.account_type = type;
                _ZenvaLorData2.sdkVersion = sdkVersion;
                _ZenvaLorData2.session = sessionId;
                _ZenvaLorData2.deviceid = deviceId;
                _ZenvaLorData2.platform = platformId;
                _ZenvaLorData2.login_channel = loginChannel;
                _ZenvaLorData2.app_channel = appChannel;
                _ZenvaLorData2.udid = udid;
                _ZenvaLorData2.channel = channel;
                _ZenvaLorData2.ip = ip;
                _ZenvaLorData2.origGuestUID = origGuestUID;
                _ZenvaLorData2.aid = _aid;
                /// 重复登录，重新连接，此处需要用account_id
                _ZenvaLorData2.userProfileID = account_id;
                string request = CommonMessageHelper.GetInstance().createAskUID(account_id, _ZenvaLorData2);
                Singleton<ThreadHelperBase>.GetInstance().RequestResponse(request, delegate(bool success2, JsonData data, JsonData sendData)
                {
                    if (success2)
                    {
                        JsonData sdkReturn = BasicFunc.readJson(data, "sdkReturn");
                        if (sdkReturn == null)
                        {
                            OnLoginError(-1);
                            return true;
                        }
                        string jdcAccountID = BasicFunc.readAsString(sdkReturn, "username", string.Empty);
                        if (jdcAccountID == string.Empty)
                        {
                            OnLoginError(-1);
                            return true;
                        }
                        account_id = jdcAccountID;
                        uid = account_id.Substring(0, account_id.IndexOf('@'));
                        _OnGetZenvalorData(account_id, uid, type, sdkVersion, sessionId, deviceId, platformId, loginChannel, appChannel, udid, channel, ip, origGuestUID);
                    }
                    else
                    {
                        OnLoginError(-1);
                        return true;
                    }
                    return true;
                }, null);
            }
            else
            {
                if (m_accountTask != null)
                {
                    ShieldTouch(false);
                    LoginResult loginRes = new LoginResult();
                    loginRes.sdkData = null;
                    ZenvaLorTask task = m_accountTask;
                    m_accountTask = null;
                    task.invoke(false, new ZenvaLorResult(loginRes));
                }
            }
            return true;
        });
    }

    void _OnGetZenvalorData(string account_id, string uid, int type, string sdkVersion,
        string sessionId, string deviceId, string platformId, string loginChannel, string appChannel, string udid, string channel, string ip, string origGuestUID)
    {
        bool bLogoutBeforeLogin = false;
        if (_zenvaLorData != null)
        {
            if (GlobalBehaviour.LoginManager.isLoggedIn && origGuestUID == _zenvaLorData.sdkUid && origGuestUID != "0")
            {
                bLogoutBeforeLogin = true;
            }

            if (!bLogoutBeforeLogin)
            {
                if (_zenvaLorData.sdkUid != uid || uid == "0")
                {
                    OnZenvaLorLogout();
                }
            }
        }
        _zenvaLorData = new SDKData();
        _zenvaLorData.account_id = account_id;
        _zenvaLorData.sdkUid = uid;
        _zenvaLorData.account_type = type;
        _zenvaLorData.sdkVersion = sdkVersion;
        _zenvaLorData.session = sessionId;
        _zenvaLorData.deviceid = deviceId;
        _zenvaLorData.platform = platformId;
        _zenvaLorData.login_channel = loginChannel;
        _zenvaLorData.app_channel = appChannel;
        _zenvaLorData.udid = udid;
        _zenvaLorData.channel = channel;
        _zenvaLorData.ip = ip;
        _zenvaLorData.origGuestUID = origGuestUID;
        _zenvaLorData.aid = _aid;
        /// 重复登录，重新连接，此处需要用account_id
        _zenvaLorData.userProfileID = account_id;
        
        if(bLogoutBeforeLogin == true)
        {
            string request = CommonMessageHelper.GetInstance().createLinkAccount(account_id, ELoginAccountType.SOCIAL_ACCOUNT_START);
            Singleton<ThreadHelperBase>.GetInstance().RequestResponse(request, delegate(bool success, JsonData data, JsonData sendData)
            {
                return false;
            }, null);
        }

        // 优先显示已登录的游戏UI
        if (m_accountTask != null)
        {
            ShieldTouch(false);
            LoginResult loginRes = new LoginResult();
            loginRes.sdkData = sdkData;
            ZenvaLorTask task = m_accountTask;
            m_accountTask = null;
            task.invoke(true, new ZenvaLorResult(loginRes));
        }
        NtDRPF();
    }
    public void OnLoginError(int code)
    {
        string errorMessage = "登录失败";

        if (code == 12)
        {
            errorMessage = "账号信息已过期，请重新登录";
        }
        if (_zenvaLorData != null)
        {
            GlobalBehaviour.LoginManager.logout(errorMessage);
            NotifyPanel.SendNotify(errorMessage).AddOKButton();
        }
        _zenvaLorData = null;
        if (m_accountTask != null)
        {
            ShieldTouch(false);
            finishTask(ref m_accountTask, m_accountTask.taskType != ZenvaLorTaskType.LoginTask, new ZenvaLorResult(new SwitchAccountResult()));
        }
    }
    public void OnZenvaLorLogout()
    {
        if (_zenvaLorData != null)
        {
            GlobalBehaviour.LoginManager.logout("账号退出");
        }
        _zenvaLorData = null;
        if (m_accountTask != null)
        {
            ShieldTouch(false);
            finishTask(ref m_accountTask, true, new ZenvaLorResult(new SwitchAccountResult()));
        }
    }

    void finishTask(ref ZenvaLorTask task, bool success, ZenvaLorResult result)
    {
        ZenvaLorTask tempTask = task;
        task = null;
        tempTask.invoke(success, result);
    }

    public void OnZenvaLorManagerClose()
    {
        ShieldTouch(false);
    }

    public ZenvaLorTask Login()
    {
        if (m_accountTask != null)
        {
            finishTask(ref m_accountTask, false, new ZenvaLorResult());
        }
        m_accountTask = new ZenvaLorTask(ZenvaLorTaskType.LoginTask);
        SdkU3d.ntLogin();
        return m_accountTask;
    }

    public bool hasLoggedin()
    {
        return (SdkU3d.hasLogin() && sdkData != null);
    }

    public ZenvaLorTask SwitchAccount()
    {
        if (m_accountTask != null)
        {
            finishTask(ref m_accountTask, false, new ZenvaLorResult());
        }
        SdkU3d.ntOpenManager();
        m_accountTask = new ZenvaLorTask(ZenvaLorTaskType.SwichAccountTask);

        // 显示屏蔽层
        ShieldTouch(true);
        return m_accountTask;
    }

    public void SendCheckOrderFinish(string snID)
    {
        OrderInfo orderInfo = GlobalBehaviour.OrderManager.GetOrderInfoBySnID(snID);
        string request = MessageHelper.GetInstance().createBuyCashResultObject(orderInfo.orderID);
        ConnectionManager.GetInstance().SendMsg(request);
    }

    public void HandleCheckOrderError(string snID)
    {
        OrderInfo orderInfo = GlobalBehaviour.OrderManager.GetOrderInfoBySnID(snID);
        if (orderInfo != null)
        {
            GlobalBehaviour.OrderManager.RemoveOrder(orderInfo.orderID);
        }
        GlobalBehaviour.ShopManager.onHandleBuyExternalTaskError();
    }

    public void NtOpenPauseView()
    {
        if (m_accountTask != null)
        {
            finishTask(ref m_accountTask, false, new ZenvaLorResult());
        }
        SdkU3d.ntOpenPauseView();
    }

    public void NtOpenManager()
    {
        if (m_accountTask != null)
        {
            finishTask(ref m_accountTask, false, new ZenvaLorResult());
        }
        SdkU3d.ntOpenManager();
    }

    public void NtOpenExitView()
    {
        string playerAccountID = LocalInfo.GetString("playerAccount", string.Empty);
        string profileName = GlobalBehaviour.LoginManager.profileName;
        string grade = string.Empty;
        string serverID = ConnectionManager.GetInstance().GetServerID();
        string serverName = JalveVia.Config.Data.GetServerNameByID(serverID);
        NtUploadUserInfo(playerAccountID, profileName, grade, serverID, serverName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        if (SdkU3d.hasFeature("FEATURE_EXIT_VIEW") && SdkU3d.getChannel() != "zenvalor")
        {
            SdkU3d.ntOpenExitView();
        }
        else
        {
            NotifyPanel.SendNotify("您确定要退出吗？", -1f, null)
                                   .AddCancelButton(null)
                                   .AddOKButton(() =>
                {
                    SdkU3d.exit();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                    Application.Quit();
                });
        }
    }

    bool _hasNotification;
    public bool NtHasNotification
    {
        get
        {
            return _hasNotification;
        }
        set
        {
            _hasNotification = value;
        }
    }

    public void NtIsDarenUpdated()
    {
        SdkU3d.ntIsDarenUpdated();
    }

    public string NtGetUdid()
    {
        return SdkU3d.getUdid();
    }

    public string NtGetAid()
    {
        return _zenvaLorData.aid;
    }

    public void SetZenvaLorAid(string aid = "0")
    {
        _aid = aid;
        if (_zenvaLorData != null)
        {
            _zenvaLorData.aid = aid;
        }
    }

    public void NtUploadUserInfo(string uid, string name, string grade, string host_id, string host_name, string role_type_id, string role_type_name, string menpai_id, string menpai_name, string capability, string vip, string org, string region_id, string region_name)
    {
        SdkU3d.setPropStr("USERINFO_UID", uid);
        SdkU3d.setPropStr("USERINFO_NAME", name);
        SdkU3d.setPropStr("USERINFO_GRADE", grade);
        SdkU3d.setPropStr("USERINFO_HOSTID", host_id);
        SdkU3d.setPropStr("USERINFO_HOSTNAME", host_name);
        SdkU3d.setPropStr("USERINFO_ROLE_TYPE_ID", role_type_id);
        SdkU3d.setPropStr("USERINFO_ROLE_TYPE_NAME", role_type_name);
        SdkU3d.setPropStr("USERINFO_MENPAI_ID", menpai_id);
        SdkU3d.setPropStr("USERINFO_MENPAI_NAME", menpai_name);
        SdkU3d.setPropStr("USERINFO_CAPABILITY", capability);
        SdkU3d.setPropStr("USERINFO_VIP", vip);
        SdkU3d.setPropStr("USERINFO_ORG", org);
        SdkU3d.setPropStr("USERINFO_REGION_ID", region_id);
        SdkU3d.setPropStr("USERINFO_REGION_NAME", region_name);
        SdkU3d.ntUpLoadUserInfo();
    }

    public void NtCheckOrder(string orderID, string itemID)
    {
        if (!SdkU3d.hasLogin())
        {
            Debug.Log("You hasn't login");
            return;
        }
        ExternalItemSetting externalItem = GlobalBehaviour.ShopManager.GetExternalItem(itemID);
        NtOrderInfo orderInfo = new NtOrderInfo();
        orderInfo.productId = externalItem.GoodsID;
        orderInfo.productCurrentPrice = externalItem.Price;
        orderInfo.productCount = 1;
        orderInfo.orderDesc = externalItem.Desc;
        orderInfo.orderId = orderID;
        Debug.Log("orderID::" + orderID);
        SdkU3d.ntCheckOrder(orderInfo);
        OrderInfo PayOrderInfo = GlobalBehaviour.OrderManager.GetOrderInfoBySnID(orderID);
        string request = MessageHelper.GetInstance().createCashBuyPayCallback(PayOrderInfo.orderID, true, false);
        ConnectionManager.GetInstance().SendMsg(request);
    }

    //Check whether there is already checkedOrder in game,only for android
    public void NtGetCheckedOrders()
    {
        NtOrderInfo[] checkedOrders = SdkU3d.getCheckedOrders();
        for (int i = 0; i < checkedOrders.Length; i++)
        {
            OrderInfo orderInfo = GlobalBehaviour.OrderManager.GetOrderInfoBySnID(checkedOrders[i].orderId);
            if (orderInfo != null)
            {
                Debug.Log("HasCheckedOrder:::" + orderInfo.orderID);
                GlobalBehaviour.OrderManager.UpdateOrderStatusWithSnID(checkedOrders[i].orderId, OrderInfo.PAY_RESULT_RETRY);
            }            
        }
    }

    public void NtRemoveFinishedOrder(string  orderID, string pay_method)
    {
        OrderInfo orderInfo = GlobalBehaviour.OrderManager.GetOrderInfoByOrderID(orderID);
        if (orderInfo != null)
        {
            SdkU3d.removeCheckedOrders(orderInfo.snID);
            ExternalItemSetting externalItem = GlobalBehaviour.ShopManager.GetExternalItem(orderInfo.itemID);
            Singleton<TrackingManager>.GetInstance().SendPay(externalItem.Price, externalItem.GoodsID, 1, externalItem.Price, pay_method);
            GlobalBehaviour.OrderManager.RemoveOrder(orderID);
        }
    }

    /// <summary>
    /// orderInfo里面没有添加transaction_receipt，只能重新取。后面order细化的时候可以取
    /// </summary>
    /// <param name="orderID"></param>
    /// <returns></returns>
    public string NtGetTransactionReceipt(string orderID)
    {
        string result = string.Empty;
        OrderInfo orderInfo = GlobalBehaviour.OrderManager.GetOrderInfoByOrderID(orderID);
        NtOrderInfo[] checkedOrders = SdkU3d.getCheckedOrders();
        for (int i = 0; i < checkedOrders.Length; i++)
        {
            if (checkedOrders[i].orderId == orderInfo.snID)
            {
                result = checkedOrders[i].transactionReceipt;
            }
        }
        Debug.Log("transactionReceipt length ::: " + (result == null ? 0 : result.Length));
        return result;
    }

    public bool isDeviceRooted()
    {
        return SdkU3d.isDeviceRooted();
    }

    public void NtDRPF()
    {
        JsonData rawData = new JsonData();       
        rawData["project"] = "mau";
        rawData["source"] = "zenvalor_p1";
        rawData["type"] = "Activation";
        rawData["install_time"] = 0;
#if !UNITY_EDITOR        
        AndroidJavaClass jc = null;
        AndroidJavaClass jcUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject joActivity = jcUnity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject joContext = joActivity.Call<AndroidJavaObject>("getApplicationContext");
        jc = new AndroidJavaClass("com.valdemex.jdc.systeminfohelper.MainActivity");
        long installTime = jc.CallStatic<long>("GetInstallTime", joContext);
        rawData["install_time"] = installTime.ToString();
#endif        
        rawData["ip"] = _zenvaLorData.ip;
        rawData["device_model"] = Singleton<DeviceManager>.GetInstance().DeviceModel;
        rawData["os_name"] = Singleton<DeviceManager>.GetInstance().OS;
        rawData["os_ver"] = Singleton<DeviceManager>.GetInstance().osVersion;
        rawData["mac_addr"] = Singleton<SystemInfoHelper>.GetInstance().GetMacAddress();
        rawData["udid"] = _zenvaLorData.udid;
        rawData["nation"] = 86;
        rawData["app_channel"] =  _zenvaLorData.app_channel;
        rawData["app_ver"] = Singleton<VersionManager>.GetInstance().GetVersion();

        string str = rawData.ToJson();
        int ret = SdkU3d.DRPF(str);
    }
}
