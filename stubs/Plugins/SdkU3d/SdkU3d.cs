// Stand-in for the vendor account/payment SDK's Unity bridge (BrivoRix.Unity3d.SdkU3d and NtOrderInfo).
// There is no native SDK and no sign-in service here: props and the signed-in account are kept in memory
// for the process only. ntLogin signs this device in as the SDK's guest (uid "0", account id "guest_<udid>",
// account type 2); the account manager (ntOpenManager) switches to this device's platform account
// (uid <udid>, account id "<udid>@stand-in", type 1) and closes. Orders stay unpaid unless a test sets
// PayOrders. Like the native SDK, it answers through Unity messages: each callback is a JSON string sent on
// the next frame, as GameObject.Find(callbackModule).SendMessage("OnSdkMsgCallback", json), with
// json = {"callbackType":"OnFinishInit","code":0} after init(),
//        {"callbackType":"OnLoginDone","code":0,"account_id":..,"uid":..,"type":..,...} after ntLogin() and ntOpenManager(),
//        {"callbackType":"OnLeaveSdk","code":0} when the manager closes,
//        {"callbackType":"OnOrderCheck","code":0|1,"orderId":"...","orderStatus":"paid"|"unpaid"} after ntCheckOrder().
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace BrivoRix.Unity3d
{
    public class NtOrderInfo
    {
        public string orderId;
        public string productId;
        public float productCurrentPrice;
        public int productCount;
        public string orderDesc;
        public string transactionReceipt;
    }

    public static class SdkU3d
    {
        /// <summary>The method that receives every callback on the callback module's GameObject.</summary>
        public const string CALLBACK_METHOD = "OnSdkMsgCallback";

        /// <summary>Stand-in hook for tests: when true, ntCheckOrder reports the order paid and keeps it as checked.</summary>
        public static bool PayOrders;

        private static readonly Dictionary<string, string> props = new Dictionary<string, string>();
        private static readonly Dictionary<string, float> products = new Dictionary<string, float>();
        private static readonly List<NtOrderInfo> checkedOrders = new List<NtOrderInfo>();
        private static readonly object sync = new object();
        private static string callbackModule;
        private static bool debugMode;
        private static bool inited;
        private static bool loggedIn;
        private static bool platformAccount;

        public static void setPropStr(string key, string value)
        {
            lock (sync)
            {
                props[key] = value;
            }
        }

        public static void setCallbackModule(string moduleName)
        {
            callbackModule = moduleName;
        }

        public static void setDebugMode(bool debug)
        {
            debugMode = debug;
        }

        public static void init()
        {
            // The SDK initializes once per process; a later init() has nothing more to report.
            if (inited) return;
            inited = true;
            SendCallback("OnFinishInit", 0);
        }

        /// <summary>The app channel set through the APP_CHANNEL prop; empty when none was set.</summary>
        public static string getChannel()
        {
            return GetProp("APP_CHANNEL");
        }

        /// <summary>A feature is on only when a prop of that name was set to "1" or "true".</summary>
        public static bool hasFeature(string feature)
        {
            string value = GetProp(feature);
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static string getPayChannelByPid(string pid)
        {
            return GetProp("PAY_CHANNEL");
        }

        public static string getUdid()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public static bool isDeviceRooted()
        {
            return false;
        }

        public static void regProduct(string pid, string pType, float price, int eRatio)
        {
            lock (sync)
            {
                products[pid] = price;
            }
        }

        /// <summary>Signs in the SDK's current account: this device's guest, or its platform account once
        /// the manager has switched to it.</summary>
        public static void ntLogin()
        {
            loggedIn = true;
            SendLoginDone();
        }

        public static bool hasLogin()
        {
            return loggedIn;
        }

        /// <summary>The account manager switches to this device's platform account, then closes.</summary>
        public static void ntOpenManager()
        {
            Log("ntOpenManager");
            loggedIn = platformAccount = true;
            SendLoginDone();
            SendCallback("OnLeaveSdk", 0);
        }

        private static void SendLoginDone()
        {
            string udid = getUdid();
            SendCallback("OnLoginDone", 0, new Dictionary<string, object>
            {
                ["account_id"] = platformAccount ? udid + "@stand-in" : "guest_" + udid,
                ["uid"] = platformAccount ? udid : "0",
                ["type"] = platformAccount ? 1 : 2,
                ["sdkVersion"] = "stand-in",
                ["sessionId"] = Guid.NewGuid().ToString("N"),
                ["deviceId"] = udid,
                ["platformId"] = Application.platform.ToString(),
                ["loginChannel"] = platformAccount ? "native" : "guest",
                ["appChannel"] = getChannel(),
                ["udid"] = udid,
                ["channel"] = getChannel(),
                ["ip"] = "127.0.0.1",
                ["origGuestUID"] = "",
            });
        }

        public static void ntOpenPauseView()
        {
            Log("ntOpenPauseView");
        }

        public static void ntOpenExitView()
        {
            Log("ntOpenExitView");
        }

        public static void ntGetAnnouncementInfo()
        {
            Log("ntGetAnnouncementInfo");
        }

        public static void ntIsDarenUpdated()
        {
            Log("ntIsDarenUpdated");
        }

        public static void ntUpLoadUserInfo()
        {
            Log("ntUpLoadUserInfo");
        }

        public static void exit()
        {
            inited = false;
        }

        /// <summary>Data points are only logged; 0 means accepted.</summary>
        public static int DRPF(string data)
        {
            Log("DRPF " + data);
            return 0;
        }

        /// <summary>Answers unpaid unless PayOrders is set; a paid order is kept until removeCheckedOrders.</summary>
        public static void ntCheckOrder(NtOrderInfo orderInfo)
        {
            if (orderInfo == null)
            {
                return;
            }
            bool paid = PayOrders;
            if (paid)
            {
                lock (sync)
                {
                    orderInfo.transactionReceipt = "standin-receipt-" + orderInfo.orderId;
                    checkedOrders.RemoveAll(o => o.orderId == orderInfo.orderId);
                    checkedOrders.Add(orderInfo);
                }
            }
            SendCallback("OnOrderCheck", paid ? 0 : 1, new Dictionary<string, object>
            {
                ["orderId"] = orderInfo.orderId,
                ["orderStatus"] = paid ? "paid" : "unpaid",
            });
        }

        public static NtOrderInfo[] getCheckedOrders()
        {
            lock (sync)
            {
                return checkedOrders.ToArray();
            }
        }

        public static void removeCheckedOrders(string orderId)
        {
            lock (sync)
            {
                checkedOrders.RemoveAll(o => o.orderId == orderId);
            }
        }

        private static string GetProp(string key)
        {
            lock (sync)
            {
                string value;
                return props.TryGetValue(key, out value) && value != null ? value : string.Empty;
            }
        }

        private static void Log(string msg)
        {
            if (debugMode)
            {
                Debug.Log("[SdkU3d stand-in] " + msg);
            }
        }

        private static void SendCallback(string type, int code, Dictionary<string, object> msg = null)
        {
            msg = msg ?? new Dictionary<string, object>();
            msg["callbackType"] = type;
            msg["code"] = code;
            string json = JsonSerializer.Serialize(msg);
            if (string.IsNullOrEmpty(callbackModule))
            {
                Log("no callback module, dropped " + json);
                return;
            }
            SdkU3dMessagePump.Post(callbackModule, json);
        }
    }

    /// <summary>
    /// Delivers the SDK's callbacks on a later frame, the way a native plug-in's message reaches Unity:
    /// to the GameObject named by the callback module at delivery time.
    /// </summary>
    internal class SdkU3dMessagePump : MonoBehaviour
    {
        private static SdkU3dMessagePump instance;
        private static readonly Queue<KeyValuePair<string, string>> pending = new Queue<KeyValuePair<string, string>>();

        public static void Post(string module, string json)
        {
            lock (pending)
            {
                pending.Enqueue(new KeyValuePair<string, string>(module, json));
            }
            if (instance == null)
            {
                GameObject go = new GameObject("SdkU3dMessagePump");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SdkU3dMessagePump>();
            }
        }

        private void Update()
        {
            List<KeyValuePair<string, string>> batch;
            lock (pending)
            {
                batch = new List<KeyValuePair<string, string>>(pending);
                pending.Clear();
            }
            foreach (KeyValuePair<string, string> msg in batch)
            {
                GameObject target = GameObject.Find(msg.Key);
                if (target == null)
                {
                    Debug.LogWarning("SendMessage: object " + msg.Key + " not found!");
                    continue;
                }
                target.SendMessage(SdkU3d.CALLBACK_METHOD, msg.Value, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
