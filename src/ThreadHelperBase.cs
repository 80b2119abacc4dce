/*
 * Collects incoming messages and dispatches them on the Unity update loop. queueFunctionalEvent
 * appends typed events to a locked list. Each Update swaps that list out and passes OnMessage
 * items to HandleResponse. HandleResponse calls the handlers registered per signal, then the
 * one-shot callback that RequestResponse queued under the request's _rqid. A reply containing an
 * "error" key counts as a failure on both paths.
 */
using UnityEngine;
using LitJson;
using System;
using System.Threading;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine.UI;
using JDC;
using RAD.Encrypt;

using JalveVia;
using JalveVia.Mobile;
using JalveVia.Monitor;


public class ThreadHelperBase : Singleton<ThreadHelperBase>
{
    public delegate void ResponseFunc(JsonData dat, JsonData send);
    public delegate bool ResponseRequestFunc(bool success, JsonData dat, JsonData send);
    private const string FUNC_TYPE = "type";
    private const string FUNC_CONTENT = "content";

    protected class ReceivedInfo
    {
        public JsonData receive;
        public JsonData send;

        public ReceivedInfo()
        {
        }

        public ReceivedInfo(JsonData receive, JsonData send)
        {
            this.receive = receive;
            this.send = send;
        }
    }

    /// <summary>
    /// Guards both queuedEvents and m_requestResponseQueue, which can be touched from threads other
    /// than the update loop.
    /// </summary>
    object queueLock = new object();
    List<ReceivedInfo> queuedEvents = new List<ReceivedInfo>();
    private class RegisterResponseInfo
    {
        public ResponseFunc func;
        public ResponseFunc errFunc;

        public RegisterResponseInfo()
        {
        }

        public RegisterResponseInfo(ResponseFunc func, ResponseFunc errFunc)
        {
            this.func = func;
            this.errFunc = errFunc;
        }
    }

    /// <summary>
    /// One handler pair per signal; registering the same signal again replaces the earlier pair.
    /// </summary>
    private Dictionary<string, RegisterResponseInfo> responseMap = new Dictionary<string, RegisterResponseInfo>();

    /// <summary>
    /// Pending one-shot callbacks in send order, keyed by request id and removed when their reply
    /// is handled.
    /// </summary>
    private LinkedList<KeyValuePair<int /*_rqid*/, ResponseRequestFunc>> m_requestResponseQueue = 
        new LinkedList<KeyValuePair<int, ResponseRequestFunc>>();

    private ThreadHelperBase()
    {
        // Update is driven by GlobalBehaviour, so queued events are handled on its update tick.
        GlobalBehaviour.RegisterUpdateFunc(this, Update);
    }

    public void RegisterResponse(string signal, ResponseFunc func, ResponseFunc errFunc = null)
    {
        responseMap[signal] = new RegisterResponseInfo(func, errFunc);
    }

    /// <summary>
    /// sendData must parse to an object with an integer _rqid, as built by
    /// MessageHelperBase.GetMessageBodyBase. The callback is queued before the message goes out, so
    /// a reply handled afterwards can find it. Without a sender, the message goes through
    /// ConnectionManager.
    /// </summary>
    public void RequestResponse(string sendData, ResponseRequestFunc func, IMessageSender sender = null)
    {
        var send = (JsonData)JsonMapper.ToObject(sendData);
        lock (queueLock)
        {
            KeyValuePair<int, ResponseRequestFunc> kvp = new KeyValuePair<int, ResponseRequestFunc>((int)send["_rqid"], func);
            m_requestResponseQueue.AddLast(kvp);
        }

        if (sender == null)
        {
            ConnectionManager.GetInstance().SendMsg(sendData);
        }
        else
        {
            sender.SendMsg(sendData);
        }
    }

    /// <summary>
    /// Accepts either the original request object or a bare integer id; an object without _rqid
    /// yields no callback.
    /// </summary>
    private ResponseRequestFunc getRequestResponse(JsonData send)
    {
        if (send.IsObject && send.Keys.Contains("_rqid"))
        {
            return getRequestResponse((int)send["_rqid"]);
        }
        if (send.IsInt)
        {
            return getRequestResponse((int)send);
        }
        return null;
    }

    /// <summary>
    /// Takes out the first entry with a matching id, so each queued callback runs at most once.
    /// </summary>
    private ResponseRequestFunc getRequestResponse(int rqid)
    {
        ResponseRequestFunc ret = null;
        lock ( queueLock ) 
        {
            for (var node = m_requestResponseQueue.First; node != null; node = node.Next) 
            {
                KeyValuePair<int, ResponseRequestFunc> pair = node.Value;
                if (pair.Key == rqid) 
                {
                    ret = node.Value.Value;
                    m_requestResponseQueue.Remove(node);
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Client notifications share responseMap with normal signals under this prefix. For example,
    /// key "page" registers as "ClientNotifypage".
    /// </summary>
    string MakeClientNotifySignal(string signal)
    {
        return "ClientNotify" + signal;
    }
    public void RegisterClientNotify(string signal, ResponseFunc func, ResponseFunc errFunc = null)
    {
        RegisterResponse(MakeClientNotifySignal(signal), func, errFunc);
    }

    public void ClearRegisterFunc()
    {
        responseMap.Clear();
    }

    /// <summary>
    /// Drops all signal handlers and undelivered events; the pending request callbacks in
    /// m_requestResponseQueue are kept.
    /// </summary>
    public void Reset()
    {
        responseMap.Clear();
        lock (queueLock)
        {
            queuedEvents.Clear();
        }
    }

    bool IsClientNotify(string signal)
    {
        return signal == MessageHelperBase.FUNC_NOTIFY_DEVICE;
    }

    private void HandleResponse(string signal, JsonData dat, JsonData send)
    {
		// 收到服务器发来的时间
		if (dat.Keys.Contains("_serverTime"))
		{
			// 通过EventSignal.GetServerTime发送时间
			long serverTime = long.Parse(dat["_serverTime"].ToString());
			EventManager.GetInstance().SendEvent (EventSignal.GetServerTime, new SimpleObject<long>(serverTime));
		}

        bool didHandle = false;
        bool isFail = dat.Keys.Contains("error");

        string fixSignal = signal;
        // A "notifyNavigate" message is routed by its "key" field instead of its func, so it
        // reaches handlers added with RegisterClientNotify.
        if (IsClientNotify(signal))
        {
            fixSignal = MakeClientNotifySignal(dat["key"].ToString());
        }

		if (responseMap.ContainsKey(fixSignal))
		{
			var responseInfo = responseMap[fixSignal];
			// On failure only errFunc runs and on success only func runs; a missing delegate for
			// that case is skipped.
			if (isFail)
			{
				if (responseInfo.errFunc != null)
				{
					responseInfo.errFunc.Invoke(dat, send);
					didHandle = true;
				}
			}
			else
			{
				if (responseInfo.func != null)
				{
					responseInfo.func.Invoke(dat, send);
				}
			}
		}

        // The request callback is told success as !isFail and runs whether or not a signal handler
        // also ran.
        if (send != null)
        {
            var responseInfo = getRequestResponse(send);
            if (responseInfo != null)
            {
                didHandle = responseInfo(!isFail, dat, send);
            }
        }

        if (isFail)
        {
            string str = "Func[" + dat.readAsString("func", string.Empty) + "] Error[" + dat.readAsString("error", string.Empty) + "] : " + dat.readAsString("message", string.Empty);
            Debug.LogWarning(str);
        }

    }

    void Update(float deltaTime)
    {
        // The swap trades a cleared pooled list for the filled queue, so the lock is held only for
        // the exchange and handlers run outside it. The drained list goes back to the pool
        // afterwards.
        List<ReceivedInfo> data = ListPool< ReceivedInfo >.Get();

        data.Clear();

        lock (queueLock)
        {
            data = Interlocked.Exchange(ref queuedEvents, data);
        }

        for (int i = 0; i < data.Count; ++i)
        {
            ReceivedInfo info = data[i];
            JsonData receive = info.receive;
            JsonData content = receive[FUNC_CONTENT];

            // Each event has its own try block, so one bad message is logged and the rest of the
            // batch still runs.
            try
            {
                int type = (int)receive[FUNC_TYPE];

                switch (type)
                {
                    // Only OnMessage events are dispatched; every other type is dropped without
                    // effect.
                    case (int)ThreadFunctionEnum.OnMessage:
                        {
                            string signal = (string)content["func"];
                            HandleResponse(signal, content, info.send);
                            break;
                        }
					default:
						break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        ListPool<ReceivedInfo>.Release(data);
    }

    /// <summary>
    /// Wraps the content with its type under "type" and "content", the shape Update reads back.
    /// </summary>
    public void queueFunctionalEvent(ThreadFunctionEnum func, JsonData content, JsonData sendContent)
    {
        JsonData receive = new JsonData();
        receive[FUNC_TYPE] = (int)func;
        receive[FUNC_CONTENT] = content;

        lock (queueLock)
        {
            queuedEvents.Add(new ReceivedInfo(receive, sendContent));
        }
    }

    /// <summary>
    /// Skips the queue and runs HandleResponse right away on the calling thread.
    /// </summary>
    public void FakeReceive(JsonData data, JsonData send)
    {
        HandleResponse(data["func"].ToString(), data, send);
    }

	public static string GetErrorType(JsonData data)
	{
		// Lower-cased so callers can compare error types without caring about case; a missing
		// "error" gives an empty string.
		return data.readAsString ("error", string.Empty).ToLower ();
	}

	public static string GetErrorMessage(JsonData data)
	{
		return data.readAsString ("message", string.Empty);
	}
}
