// Stand-in for the vendor account/payment SDK's Unity bridge (BrivoRix.Unity3d.SdkU3d and NtOrderInfo).
// There is no native SDK and no login server here: props are kept in memory, nobody is ever logged in,
// and orders stay unpaid unless a test sets PayOrders. Like the native SDK, it answers through Unity
// messages: each callback is a JSON string sent on the next frame, as
// GameObject.Find(callbackModule).SendMessage("OnSdkMsgCallback", json), with
// json = {"callbackType":"OnFinishInit","code":0} after init(),
//        {"callbackType":"OnLoginDone","code":1,"message":"no account"} after ntLogin(),
//        {"callbackType":"OnOrderCheckDone","code":0|1,"orderId":"...","orderStatus":"paid"|"unpaid"} after ntCheckOrder().
using System;
using System.Collections.Generic;
using System.Text;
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
            SendCallback("{\"callbackType\":\"OnFinishInit\",\"code\":0}");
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

        /// <summary>There is no account service: login always ends without an account.</summary>
        public static void ntLogin()
        {
            Log("ntLogin: no account service");
            SendCallback("{\"callbackType\":\"OnLoginDone\",\"code\":1,\"message\":\"no account\"}");
        }

        public static bool hasLogin()
        {
            return false;
        }

        public static void ntOpenManager()
        {
            Log("ntOpenManager");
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
            SendCallback("{\"callbackType\":\"OnOrderCheckDone\",\"code\":" + (paid ? "0" : "1")
                + ",\"orderId\":" + Quote(orderInfo.orderId)
                + ",\"orderStatus\":\"" + (paid ? "paid" : "unpaid") + "\"}");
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

        private static void SendCallback(string json)
        {
            if (string.IsNullOrEmpty(callbackModule))
            {
                Log("no callback module, dropped " + json);
                return;
            }
            SdkU3dMessagePump.Post(callbackModule, json);
        }

        private static string Quote(string s)
        {
            if (s == null)
            {
                return "null";
            }
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.Append('"').ToString();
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
