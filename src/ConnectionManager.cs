/*
 * Keeps one TCP connection to a server as a Unity component, moving _status from Idle through
 * IsConnecting and IsConnected to IsDisconnecting and back to Idle, with every write made under
 * syncStatus. Connect resolves the host and starts an asynchronous connect. Its callback, on a
 * pool thread, starts a receive thread that gathers raw bytes in a growing buffer, cuts framed
 * messages out with the stream reader, and hands them to ThreadHelperBase. Update sends at most
 * one queued message per frame, tracks requests carrying "_rqid" until a matching reply arrives,
 * enforces the connect and response timeouts, and sends keep-alives. Disconnect answers every
 * pending request with a timeout error before closing the socket.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using LitJson;
using System.Net.Sockets;
using UnityEngine;

public class ConnectionManager : MonoBehaviour , IMessageSender
{
    /// <summary>
    /// MessageDispatcher drops incoming messages with this func before request matching.
    /// </summary>
    const string FUNC_KEEP_ALIVE = "keepAlive";

    /// <summary>
    /// Framed once into KEEPALIVE_BYTES on the first SendKeepAlive, then reused.
    /// </summary>
    const string KEEPALIVE_MSG = "{\"func\":\"keepAlive\"}";
    const int KEEP_ALIVE_INTERVAL = 50000;
    /// <summary>
    /// Seconds of accumulated Update time that IsConnecting may last before Update calls
    /// Disconnect.
    /// </summary>
    public const float CONNECT_TIMEOUT = 30.0f;
    /// <summary>
    /// Seconds the oldest pending request may wait before checkTimeout disconnects;
    /// shouldShowLongWaitingPanel divides it by one more than the pending count.
    /// </summary>
    public const float RESPONSE_TIMEOUT = 30.0f;
    /// <summary>
    /// Used as both error and message in the synthetic replies Disconnect builds for requests still
    /// awaiting a response.
    /// </summary>
    public const string ERROR_TIMEOUT = "__timeout";

    /// <summary>
    /// Static, so every instance shares the one framed keep-alive.
    /// </summary>
    static byte[] KEEPALIVE_BYTES = null;

	/// <summary>
	/// Set only by the first Awake; later instances leave it unchanged.
	/// </summary>
	private static ConnectionManager instance;

    protected enum ConnectionStatus
    {
        Idle = 0,
        IsConnecting,
        IsConnected,
        IsDisconnecting
    }
    // status lock is used to lock _status only!
    private object syncStatus = new object();
    protected ConnectionStatus _status = ConnectionStatus.Idle;

    /// <summary>
    /// Called on the pool thread after each connect attempt that is still current; true only when
    /// the socket connected.
    /// </summary>
    public BasicDelegateV<bool> connectCallbackDelegate;
    private bool appQuiting = false;

    /// <summary>
    /// Received bytes not yet consumed as complete messages; currentBufferSize counts the valid
    /// bytes at its front.
    /// </summary>
    protected byte[] currentBuffer = new byte[1];
    /// <summary>
    /// When set, its cb_disconnect return value decides whether a Disconnected event is raised.
    /// </summary>
    protected IReconnectionManager m_ReconnectionManager;
    protected int currentBufferSize = 0;

    /// <summary>
    /// Requests with "_rqid" in send order, each stamped with "__SEND_TIME__"; guarded by
    /// syncMsgNeedResponse, and Disconnect swaps in a new list.
    /// </summary>
    private LinkedList<JsonData> m_msgsNeedResponse = new LinkedList<JsonData>();
	
    /// <summary>
    /// Outgoing messages not yet written; every access locks the list itself.
    /// </summary>
    private LinkedList<string> requestQueue = new LinkedList<string>();

    protected GALVONEXStreamReader streamReader = new GALVONEXStreamReader();

    /// <summary>
    /// Update treats this thread's death while connected as a dropped connection.
    /// </summary>
    private Thread receiveThread;
    private TcpClient tcp = null;
    /// <summary>
    /// Identifies the current connect attempt; the callback ignores completions that no longer
    /// match, such as attempts abandoned by a disconnect.
    /// </summary>
    private IAsyncResult asyncResult = null;
    private float waitingConnectTime = 0f;
	
    private float m_lastKeepAliveSent = 0.0f;

    /// <summary>
    /// Incremented per attempt, returned by Connect and carried in Connected and Disconnected
    /// events so listeners can tell attempts apart.
    /// </summary>
    private int connectID = 0;
    private string _lastError;

    private object syncMsgNeedResponse = new object();

    /// <summary>
    /// Zero or less disables the interval keep-alive.
    /// </summary>
    private float m_keepAliveInterval = 60.0f; // seconds

    /// <summary>
    /// Connected state seen at the end of the previous Update, used to detect the first connected
    /// frame.
    /// </summary>
    bool m_isLastConnected = false;

    public ConnectionManager()
    {
        // Static field, so the most recently constructed instance sets the thread IsMainThread
        // compares against.
        mainThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    #region Status

    public bool IsConnecting()
    {
        return _status == ConnectionStatus.IsConnecting;
    }

    public bool IsConnected()
    {
        return _status == ConnectionStatus.IsConnected;
    }

    #endregion

    public string host
    {
        get;
        protected set;
    }

    public string port
    {
        get;
        protected set;
    }

    public long Latency
    {
        get;
        set;
    }

    protected virtual void Awake()
    {
		// Later instances do not replace the singleton and are not kept across scene loads.
		if(instance == null)
		{
			instance = this;
			streamReader.init();
			GameObject.DontDestroyOnLoad(this);
		}
    }

    #region Callbacks

    void OnApplicationQuit()
    {
        // The reconnection manager is dropped first, so disconnects during teardown raise
        // Disconnected without asking it.
        SetManageReconnection(null);
        appQuiting = true;
        if (tcp != null)
        {
            // 尝试强制在App退出时发送包
            tcp.LingerState = new LingerOption(true, 30);
        }
        // The farewell message is framed and written directly, bypassing the request queue and
        // pending-request tracking.
        if (Singleton<AppModeManager>.GetInstance().GetAppMode() == AppMode.Monitor)
        {
            string curMsg = MessageHelperBase.GetMessageBodyBase("closeRoom").ToJson();
            byte[] message = streamReader.makeReadableMessage(curMsg);
            tcp.GetStream().BeginWrite(message, 0, message.Length, null, null);
        }
        else if (Singleton<AppModeManager>.GetInstance().GetAppMode() == AppMode.Dance)
        {
            string curMsg = MessageHelperBase.GetMessageBodyBase("leaveRoom").ToJson();
            byte[] message = streamReader.makeReadableMessage(curMsg);
            tcp.GetStream().BeginWrite(message, 0, message.Length, null, null);
        }
    }

    #endregion


    public static ConnectionManager GetInstance()
    {
		// Null until the first Awake has run.
		return instance;
    }

    #region Start/Stop

    public void SetManageReconnection(IReconnectionManager rec)
    {
        m_ReconnectionManager = rec;
    }

    void OnDestroy()
    {
        Debug.Log("disconnect on destroy");
        Disconnect(false);
    }

    #endregion

    public string GetServerID()
    {
        return host;
    }

	public void SetKeepAliveInterval(float seconds)
	{
		m_keepAliveInterval = seconds;
	}

	/// <summary>
	/// Called each connected frame by Update; sends only once m_keepAliveInterval seconds have
	/// passed, e.g. with 60 and a last send at 100, the next goes out once Time.time reaches 160.
	/// </summary>
	public void SendIntervalKeepAlive()
	{
		if(m_keepAliveInterval <= 0)
		{
			return;
		}

        if(Time.time - m_lastKeepAliveSent < m_keepAliveInterval)
		{
			return;
		}

		SendKeepAlive();
	}

	public void SendKeepAlive()
	{
	    // Stamped even when not connected, so the interval restarts from this call.
	    m_lastKeepAliveSent = Time.time;
	    if (!IsConnected())
	    {
	        return;
	    }

	    if (KEEPALIVE_BYTES == null)
	    {
	        KEEPALIVE_BYTES = streamReader.makeReadableMessage(KEEPALIVE_MSG);
	    }

		// A blocking write on the calling thread, unlike queued messages, which use BeginWrite.
		tcp.GetStream().Write(KEEPALIVE_BYTES, 0, KEEPALIVE_BYTES.Length);
	}

    public int Connect(string host, string port, bool allowDisconnectFromConnecting = false)
    {
        // Returns the new connectID, or 0 when refused or when starting the attempt failed. The
        // two lock blocks first tear down any existing state, then start a new attempt.
        Debug.Log("Start connect " + host + ":" + port);

        lock (syncStatus)
        {
            // A second Connect while connecting is refused unless allowDisconnectFromConnecting
            // lets it abandon the first.
            if (!allowDisconnectFromConnecting && _status == ConnectionStatus.IsConnecting)
            {
                return 0;
            }
            if (_status != ConnectionStatus.Idle)
            {
                // re-connect
                Debug.Log("disconnect before connect");
                // Resets to Idle and may raise Disconnected for the previous connection.
                _syncToDisconnect();
            }
        }

        lock (syncStatus)
        {
            // Rechecked because the lock was released between the two blocks.
            if (_status == ConnectionStatus.Idle)
            {
                if(_syncToConnecting(host, port))
                {
                    return connectID;
                }
            }
            return 0;
        }
    }

    private bool _syncToConnecting(string host, string port)
    {
        // Caller holds syncStatus. The id is consumed even when the attempt fails. Any exception,
        // from DNS lookup, int.Parse of the port or BeginConnect, closes the client and returns to
        // Idle with the error recorded.
        connectID++;
        _status = ConnectionStatus.IsConnecting;
        this.host = host;
        this.port = port;
        try
        {
            IPAddress hostIP;
            if (!IPAddress.TryParse(host, out hostIP))
            {
                // A host that is not an IP literal is resolved with a blocking DNS lookup on the
                // calling thread.
                IPHostEntry hostEntry = Dns.GetHostEntry(host);
                hostIP = hostEntry.AddressList[0];
            }
            // The client is created for the resolved address's family, so IPv4 and IPv6 addresses
            // both work.
            tcp = new TcpClient(hostIP.AddressFamily);
            // The callback always runs on a pool thread: a connect that completes at once would
            // otherwise call back here, before asyncResult is set, and be taken for a stale one.
            asyncResult = tcp.BeginConnect(hostIP, int.Parse(port), ar => ThreadPool.QueueUserWorkItem(_ => _connectCallback(ar)), tcp);
            Debug.Log("WaitingForConnect in _syncToConnecting");
            // Paired with WaitingForConnectOver from either the callback or _syncToDisconnect.
            EventManager.GetInstance().SendEvent(EventSignal.WaitingForConnect, null, true);
            // Reset here because Update compares it to CONNECT_TIMEOUT.
            waitingConnectTime = 0f;
        }
        catch (Exception e)
        {
            if (tcp != null) {tcp.Close();}
            asyncResult = null;
            tcp = null;
            setLastError(e.Message);
            _status = ConnectionStatus.Idle;
            return false;
        }
        return true;
    }

    private void _connectCallback(IAsyncResult ar)
    {
        bool connSuccess = false;
        TcpClient t = (TcpClient) ar.AsyncState;
        try
        {
            // EndConnect errors are swallowed; the outcome is read from t.Connected afterwards.
            t.EndConnect(ar);
        }
        catch
        {
        }

        lock (syncStatus)
        {
            // A completion for an abandoned attempt changes nothing and skips the delegate.
            if (asyncResult != ar)
            {
                return;
            }
            asyncResult = null;
            Debug.Log("WaitingForConnectOver in _connectCallback");
            EventManager.GetInstance().SendEvent(EventSignal.WaitingForConnectOver, null);
            if (!t.Connected)
            {
                _status = ConnectionStatus.IsConnected;
                Debug.Log("Connect failed");
            }
            else
            {
                // The receive thread reads this.tcp when it starts, so it is started while this
                // attempt's client is still current.
                receiveThread = new Thread(ReceiveDataThread);
                receiveThread.Start();

                _status = ConnectionStatus.IsConnected;
                Debug.Log("Connect Success");
                connSuccess = true;
                EventManager.GetInstance().SendEvent(EventSignal.Connected, new SimpleObject<int>(connectID));
            }
        }
        // Invoked after the lock is released, on the pool thread.
        if (connectCallbackDelegate != null)
        {
            connectCallbackDelegate(connSuccess);
        }
    }

    /// <returns>Is Disconnect Success ?</returns>
    public bool Disconnect(bool forceSendEvent = false)
    {
        // Pending requests are taken by swapping the list under the lock. Each gets a reply with
        // its _rqid and func and error "__timeout", queued with the original request so waiting
        // callers are answered. Returns true only when the previous status was connecting or
        // connected; forceSendEvent raises Disconnected even when it was not.
        LinkedList<JsonData> msgs;
        lock (syncMsgNeedResponse)
        {
            msgs = m_msgsNeedResponse;
            m_msgsNeedResponse = new LinkedList<JsonData>();
        }
        JsonData resp;
        foreach (JsonData req in msgs)
        {
            resp = new JsonData();
            resp["_rqid"] = req["_rqid"];
            resp["func"] = req["func"];

            resp["error"] = ERROR_TIMEOUT;
            resp["message"] = ERROR_TIMEOUT;
            ThreadHelperBase.GetInstance().queueFunctionalEvent(ThreadFunctionEnum.SERVER_MESSAGE, resp, req);
        }

        bool result = false;
        lock (syncStatus)
        {
            result = _syncToDisconnect();
            if (forceSendEvent && !result)
            {
                EventManager.GetInstance().SendEvent(EventSignal.Disconnected, new SimpleObject<int>(connectID));
            }
        }
        return result;
    }

    private bool _syncToDisconnect()
    {
        // Caller holds syncStatus. A connect in progress is abandoned by dropping asyncResult so
        // its callback is ignored; a live connection is closed and its receive thread joined.
        ConnectionStatus oldStatus = _status;

        _status = ConnectionStatus.IsDisconnecting;
        if (oldStatus == ConnectionStatus.IsConnecting)
        {
            if (asyncResult != null)
            {
                asyncResult.AsyncWaitHandle.Close();
                asyncResult = null;
            }
            tcp = null;
            Debug.Log("WaitingForConnectOver in _syncToDisconnect");
            EventManager.GetInstance().SendEvent(EventSignal.WaitingForConnectOver, null);
        }
        else if (oldStatus == ConnectionStatus.IsDisconnecting)
        {
        }
        else
        {
            Debug.Log("[CONNECT] disconnect");
            if (tcp != null)
            {
                // The field is cleared before Close so the receive thread's handler sees its
                // socket is no longer current and records no error.
                TcpClient tcp1 = tcp;
                tcp = null;
                tcp1.Close();
            }

            if (receiveThread != null)
            {
                if (receiveThread.IsAlive)
                {
                    // Closing the socket makes the blocked Read throw, which ends the thread so
                    // Join can return.
                    receiveThread.Join();
                }
                receiveThread = null;
            }
        }

        // Drops unsent messages and any pending requests Disconnect did not already take, such as
        // on the path from Connect.
        Clear();

        _status = ConnectionStatus.Idle;
        if (oldStatus == ConnectionStatus.IsConnecting
            || oldStatus == ConnectionStatus.IsConnected)
        {
            // A reconnection manager whose cb_disconnect returns false suppresses the event.
            if (m_ReconnectionManager == null || m_ReconnectionManager.cb_disconnect())
            {
                EventManager.GetInstance().SendEvent(EventSignal.Disconnected, new SimpleObject<int>(connectID));
            }
            return true;
        }

        return false;
    }

    private void setLastError(string msg)
    {
        _lastError = msg;
        Debug.Log(_lastError);
    }

    #region tQueue Stuff

    private void ReceiveDataThread()
    {//Thread
        // The socket is captured once, so a later reconnect does not change which socket this
        // thread reads. Each pass reads up to one pooled buffer, parses it, returns the buffer and
        // sleeps 16 ms. Any exception ends the thread, and the error is recorded only if its
        // socket is still current.
        TcpClient tcp = this.tcp;
        bool threadShouldExit = false;
        Debug.LogWarning("test thread enter");
        try
        {
            while(!threadShouldExit)
            {
                int dataRead = 0;
                byte[] msg = GALVONEX.BufferPool<byte>.GetBuffer(1000);
                try
                {
                    // When the stream cannot be read, dataRead stays 0 and the thread exits as on
                    // a close.
                    if (tcp.GetStream().CanRead)
                    {
                        dataRead = tcp.GetStream().Read(msg, 0, msg.Length);
                    }
                    if (dataRead > 0)
                    {
                        receiveMsg(msg, dataRead);
                    }
                    else
                    {
                        // A read of 0 bytes means the server closed the connection; the thread
                        // ends, and Update then handles it as a dropped connection.
                        threadShouldExit = true;
                    }
                }
                finally
                {
                    GALVONEX.BufferPool<byte>.Release(msg, true);
                }
    
                Thread.Sleep(16);
            }
        }
        catch (Exception e)
        {
            if (tcp == this.tcp)
            {
                setLastError(e.Message);
            }
        }
    }

    void Update()
    {
        // While connecting, only the timeout runs. While connected, a dead receive thread means
        // disconnect; otherwise one queued request is sent, then the response timeout and
        // keep-alive are checked.
        if (IsConnecting())
        {
            waitingConnectTime += Time.deltaTime;
            if (waitingConnectTime >= CONNECT_TIMEOUT)
            {
                Disconnect(false);
            }
            return;
        }
    
        if (IsConnected())
        {
			if ((receiveThread == null || !receiveThread.IsAlive))
            {
                // 检测线程是否异常
                Disconnect(false);
                return;
            }
            else
            {
                if (!m_isLastConnected)
                {
                    // On the first connected frame, the keep-alive timer starts now and the host
                    // is saved under "lastServerHost".
                    m_lastKeepAliveSent = Time.time;

                    LocalInfo.SetString("lastServerHost", host);
                }

                TryToSendOneRequest();
                checkTimeout();
                SendIntervalKeepAlive();
            }
        }

        m_isLastConnected = IsConnected();
    }

    public bool shouldShowLongWaitingPanel
    {
        get
        {
            // Only the oldest pending request counts, and the threshold shrinks as more wait: with
            // 2 pending it is 30 / 3 = 10 seconds.
            if (m_msgsNeedResponse.Count == 0)
            {
                return false;
            }

            float sendTime = (float)BasicFunc.readAsDouble(m_msgsNeedResponse.First.Value, "__SEND_TIME__", 0);
            float duration = Time.time - sendTime;
			if(duration > RESPONSE_TIMEOUT / (1 + m_msgsNeedResponse.Count)) {
				return true;
			}
			return false;
        }

    }

    protected void checkTimeout()
    {
        // Example: oldest sent at 100, now 112, two pending; 12 is under 30 but over 10, so the
        // panel gets 18 seconds. At 131, Disconnect fails every pending request.
        if (m_msgsNeedResponse.Count == 0)
        {
            return;
        }

        // A request without "__SEND_TIME__" reads as sent at time 0.
        float sendTime = (float)BasicFunc.readAsDouble(m_msgsNeedResponse.First.Value, "__SEND_TIME__", 0);
        float duration = Time.time - sendTime;
        if (duration > RESPONSE_TIMEOUT)
        {
            Disconnect(false);
        }
        else if(shouldShowLongWaitingPanel) {
			EventManager.GetInstance().SendEvent(EventSignal.StartAutoCloseWaitingPanel, new SimpleObject<float>(RESPONSE_TIMEOUT - duration));
        }
    }

    protected virtual void Clear()
    {
        _clearMsgInQueue();
        _clearRequestData();
    }
    #endregion

    public void SendMsg(string rawMessageBody)
    {
        SendMsg(rawMessageBody, false);
    }

    public void SendMsg(string rawMessageBody, bool queueHead)
    {

        // When not connected, nothing is queued. A "not_connected" reply is queued instead, with
        // _rqid copied only if the request had one, and Disconnected is raised unless the
        // reconnection manager vetoes it.
        if (!IsConnected())
        {
            setLastError("SendMsg But Not connected");

            // append a error message to process queue
            JsonData req = JsonMapper.ToObject(rawMessageBody);
            JsonData resp = new JsonData();
            if (NeedResponse(req))
            {
                resp["_rqid"] = req["_rqid"];
            }
            resp["func"] = req["func"];

            resp["error"] = "not_connected";
            resp["message"] = "You should send message after connected";
            ThreadHelperBase.GetInstance().queueFunctionalEvent(ThreadFunctionEnum.SERVER_MESSAGE, resp, req);
            if (m_ReconnectionManager == null || m_ReconnectionManager.cb_disconnect())
            {
                EventManager.GetInstance().SendEvent(EventSignal.Disconnected, new SimpleObject<int>(connectID));
            }
            return;
        }

        // queueHead puts the message ahead of everything already waiting.
        _pushMsgInQueue(rawMessageBody, queueHead);
    }

    private void _pushMsgInQueue(string msg, bool queueHead = false)
    {
        lock (requestQueue)
        {
            if (queueHead)
            {
                requestQueue.AddFirst(msg);
            }
            else
            {
                requestQueue.AddLast(msg);
            }
        }
    }

    private string _popMsgInQueue()
    {
        // Returns null on an empty queue; _sendMessage ignores null.
        string result = null;
        lock (requestQueue)
        {
            if (requestQueue.Count > 0)
            {
                result = requestQueue.First.Value;
                requestQueue.RemoveFirst();
            }
        }
        return result;
    }

    private void _clearMsgInQueue()
    {
        lock (requestQueue)
        {
            requestQueue.Clear();
        }
    }

    /// <summary>
    /// 尝试从Request队列发送一个请求
    /// </summary>
    private void TryToSendOneRequest()
    {
        // With 10 or more requests awaiting replies, the whole queue waits, including messages
        // without _rqid.
        if (sendMsgEnabled())
        {
            _sendMessage(_popMsgInQueue());
        }
    }

    private void _sendMessage(string msg)
    {
        if (msg == null)
        {
            return;
        }

        // The request is registered before writing, so a reply parsed on the receive thread can
        // always find it.
        JsonData msgData = JsonMapper.ToObject(msg);
        if (NeedResponse(msgData))
        {
            _registerRequestData(msgData);
			
			float timeout = 0.1f;
			// The count includes this request. Up to 3 it gives 0.1 s each, e.g. 0.3 s for 3.
			// Above that the growth is triangular: 4 gives 0.1*4*5/2 = 1.0 s, and 10 gives 5.5 s.
			if(m_msgsNeedResponse.Count > 3) {
				timeout = 0.1f * m_msgsNeedResponse.Count * (m_msgsNeedResponse.Count + 1) / 2.0f;
			} else {
				timeout = 0.1f * m_msgsNeedResponse.Count;
			}
			
			EventManager.GetInstance().SendEvent(EventSignal.StartAutoCloseWaitingPanel, new SimpleObject<float>(timeout));
        }
		
		byte[] message = streamReader.makeReadableMessage(msg);
		// An exception while starting the write is logged and the message is dropped, while it
		// stays in the pending list.
		try
		{
			if (tcp != null && tcp.Connected)
			{
				
				tcp.GetStream().BeginWrite(message, 0, message.Length, null, null);
			}
			else
			{
				Debug.Log("SendMsg ERROR !!!");
			}
		}
        catch(Exception e)
        {
            Debug.LogWarning("SendMsg Exception !!! " + msg + " " + e.Message);
        }
    }

    protected bool NeedResponse(JsonData data)
    {
        // Any message with an "_rqid" key is tracked for a reply.
        return data.Keys.Contains("_rqid");
    }

    private void _registerRequestData(JsonData data)
    {
        // Stamps the same JsonData object that is later handed back as the matching request.
        data["__SEND_TIME__"] = (double)Time.time;
        lock(syncMsgNeedResponse)
        {
            m_msgsNeedResponse.AddLast(data);
        }
    }

    /// <summary>
    /// 检测收到的数据是什么以及处理
    /// </summary>
    protected JsonData _responseRequestedData(JsonData responseData)
    {
        // Notifications return null and leave the list untouched. Otherwise the list is searched
        // from the oldest entry for an equal _rqid, and that entry is removed and returned; null
        // when none matches, e.g. after Disconnect has already answered it.
        if (IsNotify(responseData))
        {
            return null;
        }

        JsonData req = null;

        lock (syncMsgNeedResponse)
        {
            for (LinkedListNode<JsonData> node = m_msgsNeedResponse.First; node != null; node = node.Next)
            {
                if ((int)node.Value["_rqid"] == (int)responseData["_rqid"])
                {
                    req = node.Value;
                    m_msgsNeedResponse.Remove(node);
                    break;
                }
            }
        }

        return req;
    }

    private bool IsNotify(JsonData dat)
    {
        // A "notifyNavigate" message counts as a notification even when it carries an _rqid.
        if (!dat.ContainsKey("_rqid"))
        {
            return true;
        }

        if (BasicFunc.readString(dat, "func", string.Empty) == "notifyNavigate")
        {
            return true;
        }

        return false;
    }

    private void _clearRequestData()
    {
        lock (syncMsgNeedResponse)
        {
            m_msgsNeedResponse.Clear();
        }
    }

    private string GetFunc(JsonData data)
    {
        return BasicFunc.readString(data, "func", string.Empty);
    }

    private bool sendMsgEnabled()
    {
        return m_msgsNeedResponse.Count < 10;
    }

    void receiveMsg(byte[] msg, int length)
    {

        // Runs on the receive thread. Example: the buffer holds a 25-byte frame plus 3 bytes of
        // the next. The first parse consumes 25, the second fails (3 < 5), and the 3 leftover
        // bytes move to the front with currentBufferSize 3.
        int idx = 0;
        MergeToCurrentBuffer(msg, length);
        while (idx < currentBufferSize)
        {
            int readLength;
            bool isSucc;
            string m = streamReader.messageParse(currentBuffer, idx, currentBufferSize, out readLength, out isSucc);
            // An incomplete frame stops parsing until more bytes arrive.
            if (!isSucc)
            {
                break;
            }
            idx += readLength;
            MessageDispatcher(m);
        }
        SetCurrentBuffer(currentBuffer, idx, currentBufferSize - idx);
    }

    protected void MergeToCurrentBuffer(byte[] _buffer, int length)
    {
        // Capacity doubles from its current length until it fits, e.g. from 1 to 1024 for 1000
        // bytes. Past 1,000,000,000 the chunk is logged and discarded.
        int newBufferSize = currentBufferSize + _buffer.Length;
        if (currentBuffer.Length < newBufferSize)
        {
            if (newBufferSize > 1000000000)
            {
                Debug.LogError("buffer size is " + currentBufferSize + length + ". That's impossible!");
                return;
            }
            int newLength = currentBuffer.Length * 2;
            while(newLength < newBufferSize) {
                newLength *= 2;
            }
            byte[] newBuffer = new byte[newLength];
            currentBuffer.CopyTo(newBuffer, 0);
            currentBuffer = newBuffer;
        }
        _buffer.CopyTo(currentBuffer, currentBufferSize);
        currentBufferSize += length;
    }

    protected void SetCurrentBuffer(byte[] buffer, int startIndex, int length)
    {
        // Array.Copy handles the overlapping move within currentBuffer correctly.
        Array.Copy(buffer, startIndex, currentBuffer, 0, length);
        currentBufferSize = length;
    }

    /// <summary>
    /// Messages from server
    /// </summary>
    /// <param name="msg"></param>
    protected virtual void MessageDispatcher(System.Object msg)
    { 

        // Runs on the receive thread. An empty string is logged and skipped. A message without
        // "func" throws, which ends ReceiveDataThread, so Update then disconnects. Each other
        // reply is matched to its request and queued with it.
        string me = (string)msg;

        if (me == string.Empty)
        {
            Debug.Log("message error!");
            return;
        }

        JsonData data = JsonMapper.ToObject(me);
        if (!data.Keys.Contains("func"))
        {
            Debug.LogError(data.ToJson());
            throw new Exception("received incorrect data");
        }

        if (BasicFunc.readString(data, "func", string.Empty) == FUNC_KEEP_ALIVE)
        {
            return;
        }

        JsonData req = _responseRequestedData(data);

        EventManager.GetInstance().SendEvent(EventSignal.StopAutoCloseWaitingPanel, null);

        ThreadHelperBase.GetInstance().queueFunctionalEvent(ThreadFunctionEnum.SERVER_MESSAGE, data, req);

    }

    #region static

    protected static int mainThreadId;

    /// <summary>
    /// Compares the calling thread with the thread recorded by the constructor.
    /// </summary>
    protected static bool IsMainThread
    {
        get
        {
            return (Thread.CurrentThread.ManagedThreadId == mainThreadId);
        }
    }

    #endregion

}
