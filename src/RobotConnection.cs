/*
 * Keeps one TCP connection to a server that exchanges JSON messages, and matches each reply to the
 * request that asked for it. Connect resolves the host and starts an asynchronous connect, and the
 * callback moves the status on. Messages sent through SendMsg wait in a queue, and each Update
 * writes at most one of them. A message carrying "_rqid" is kept until its reply arrives, with at
 * most 10 kept at once. Read runs on the receive thread: it gathers bytes into a buffer, cuts them
 * into messages with streamReader, and dispatches each. Disconnect answers every waiting request
 * with a "timeout" reply, and status changes are made under syncStatus.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using UnityEngine;

public class RobotConnection : IMessageSender
{
    /// <summary>
    /// Status moves from Idle to IsConnecting in _syncToConnecting, then to IsConnected in
    /// _connectCallback; _syncToDisconnect passes through IsDisconnecting back to Idle.
    /// </summary>
    protected enum ConnectionStatus
    {
        Idle,
        IsConnecting,
        IsConnected,
        IsDisconnecting,
    }

    private object syncStatus = new object();
    protected ConnectionStatus _status = ConnectionStatus.Idle;
    private bool appQuiting = false;

    const int KEEP_ALIVE_INTERVAL = 50000;
    const long CONNECT_TIMEOUT = 30;

    const float RESPONSE_TIMEOUT = 30;

    protected IReconnectionManager m_ReconnectionManager;

    /// <summary>
    /// Holds received bytes that do not yet form a whole message; only the first currentBufferSize
    /// bytes are valid, and the capacity starts at 1 and doubles as needed.
    /// </summary>
    protected byte[] currentBuffer = new byte[1];
    protected int currentBufferSize = 0;

    /// <summary>
    /// Requests that carry "_rqid" and still wait for a reply, kept in send order and each stamped
    /// with "__SEND_TIME__"; Disconnect swaps in a new list rather than clearing this one.
    /// </summary>
    private LinkedList<JsonData> m_msgsNeedResponse = new LinkedList<JsonData>();
    private object syncMsgNeedResponse = new object();

    System.Net.Sockets.TcpClient tcp;

    /// <summary>
    /// Result of the pending BeginConnect; _connectCallback compares against it so that a callback
    /// from an abandoned attempt changes nothing.
    /// </summary>
    IAsyncResult asyncResult;

    protected GALVONEXStreamReader streamReader = new GALVONEXStreamReader();

    public delegate void NotifyDelegate(JsonData content, JsonData sendContent);
    public NotifyDelegate notifyDelegate;

    public BasicDelegateV<bool> connectCallbackDelegate;

    public bool IsConnecting()
    {
        return _status == ConnectionStatus.IsConnecting;
    }

    public bool IsConnected()
    {
        return _status == ConnectionStatus.IsConnected;
    }

    public string host { get; protected set; }

    public string port { get; protected set; }

    public long Latency { get; set; }

    private LinkedList<string> requestQueue = new LinkedList<string>();

    private object tcpLock = new object();

    private float waitingConnectTime;//从发起一个connect之后等待该connect被处理的时间

    private int connectID = 0;//防止disconnect后connected又被触发

    private bool m_isLastConnected;


    public RobotConnection()
    {
        streamReader.init();
    }

    ~RobotConnection()
    {
        SetManageReconnection(null);
        appQuiting = true;
    }

    public void SetManageReconnection(IReconnectionManager rec)
    {
        m_ReconnectionManager = rec;
    }

    public void Update()
    {
        TryToSendOneRequest();
    }

    public string GetServerID()
    {
        return host;
    }

    /// <summary>
    /// Returns the new connectID, or 0 when no attempt started. While already connecting with
    /// allowDisconnectFromConnecting false, it returns 0 and leaves that attempt running; any other
    /// non-Idle state is torn down first.
    /// </summary>
    public int Connect(string host, string port, bool allowDisconnectFromConnecting = false)
    {
        UnityEngine.Debug.Log("Start connect " + host + ":" + port);
        lock (syncStatus)
        {
            if (!allowDisconnectFromConnecting && _status == ConnectionStatus.IsConnecting)
                return 0;
            else if (_status != ConnectionStatus.Idle)
            {
                UnityEngine.Debug.Log("disconnect before connect");
                _syncToDisconnect();
            }
        }

        // The lock was released between the two blocks, so the status is checked again before
        // starting.
        lock (syncStatus)
        {
            if (_status == ConnectionStatus.Idle)
            {
                if (_syncToConnecting(host, port))
                {
                    return connectID;
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }
    }

    private bool _syncToConnecting(string host, string port)
    {
        ++connectID;
        this._status = ConnectionStatus.IsConnecting;
        this.host = host;
        this.port = port;

        try
        {
            IPAddress ip;
            // The host may be a literal address or a name; a name is resolved synchronously and
            // its first address is used.
            if (!IPAddress.TryParse(host, out ip))
            {
                IPHostEntry INFO = Dns.GetHostEntry(host);
                ip = INFO.AddressList[0];
            }
            // The client is created for the resolved address family, so IPv6 addresses can connect
            // too.
            tcp = new TcpClient(ip.AddressFamily);
            // int.Parse throws on a non-numeric port; the catch below returns the status to Idle
            // and reports false.
            asyncResult = tcp.BeginConnect(ip, int.Parse(port), _connectCallback, tcp);
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.WaitingForConnect, null, true);
            waitingConnectTime = 0;
        }
        catch (System.Exception e)
        {
            if (tcp != null) tcp.Close();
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
        bool connected = false;

        // The client comes from AsyncState, not from the field, because the field may already be
        // replaced or set to null.
        var tcp = (TcpClient)ar.AsyncState;
        try
        {
            // Errors from EndConnect are ignored; tcp.Connected below decides the outcome.
            tcp.EndConnect(ar);
        }
        catch
        {
        }

        lock (syncStatus)
        {
            if (asyncResult != ar)
                return;

            asyncResult = null;
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.WaitingForConnectOver, null, false);

            if (tcp.Connected == true)
            {
                this._status = ConnectionStatus.IsConnected;
                UnityEngine.Debug.Log("Connect Success");
                connected = true;
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.Connected, new SimpleObject<int>(connectID));
            }
            else
            {
                this._status = ConnectionStatus.IsConnected;
                UnityEngine.Debug.Log("Connect failed");
            }
        }

        // The delegate is called outside the lock, on the thread that runs the connect callback.
        if (connectCallbackDelegate != null)
        {
            connectCallbackDelegate(connected);
        }
    }

    /// <summary>
    /// Returns true when a connecting or connected link was ended. Pending requests are taken under
    /// their own lock and answered only after both locks are released.
    /// </summary>
    public bool Disconnect(bool forceSendEvent = false)
    {
        bool should_invoke_disconnect = false;

        LinkedList<JsonData> messages;
        lock (syncMsgNeedResponse)
        {
            messages = m_msgsNeedResponse;
            m_msgsNeedResponse = new LinkedList<JsonData>();
            //因为调用SendEvent被外部的lock(EventManager)，容易产生死锁，所以move下来 （参照checkTimeout）
        }

        lock (syncStatus)
        {
            var ret = _syncToDisconnect();
            if (forceSendEvent && ret == false)
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.Disconnected, new SimpleObject<int>(connectID));
                should_invoke_disconnect = true;
            }

            should_invoke_disconnect = ret;
        }

        // Each pending request gets a made-up reply with its own "_rqid" and "func" and error
        // "timeout", delivered the same way as a server message.
        foreach (JsonData request in messages)
        {
            JsonData responseData = new JsonData();
            responseData["_rqid"] = request["_rqid"];
            responseData["func"] = request["func"];
            responseData["error"] = "timeout";
            responseData["message"] = "timeout";
            OnReceiveData(responseData);
            Singleton<ThreadHelperBase>.GetInstance().queueFunctionalEvent(ThreadFunctionEnum.SERVER_MESSAGE, responseData, request);
        }

        return should_invoke_disconnect;
    }

    /// <summary>
    /// Callers hold syncStatus. Returns true only when the previous state was IsConnecting or
    /// IsConnected; the Disconnected event is then sent unless the reconnection manager's
    /// cb_disconnect returns false.
    /// </summary>
    private bool _syncToDisconnect()
    {
        ConnectionStatus _last_status = _status;
        this._status = ConnectionStatus.IsDisconnecting;

        if (_last_status == ConnectionStatus.IsConnecting)
        {
            if (asyncResult != null)
            {
                // With asyncResult set to null, the callback of this abandoned attempt finds no
                // match and returns.
                asyncResult.AsyncWaitHandle.Close();
                asyncResult = null;
            }
            tcp = null;

            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.WaitingForConnectOver, null, false);
        }
        else if (_last_status != ConnectionStatus.IsDisconnecting)
        {
            UnityEngine.Debug.Log("[CONNECT] disconnect");
            if (tcp != null)
            {
                // The field is set to null before Close, so code that checks tcp sees it gone.
                var tmp = tcp;
                tcp = null;
                tmp.Close();
            }
        }

        // Drops queued unsent messages and all pending request records.
        this.Clear();

        this._status = ConnectionStatus.Idle;


        if(_last_status == RobotConnection.ConnectionStatus.IsConnecting || _last_status == RobotConnection.ConnectionStatus.IsConnected)
        {
            if (m_ReconnectionManager == null || m_ReconnectionManager.cb_disconnect())
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.Disconnected, new SimpleObject<int>(connectID));
            }

            return true;
        }
        return false;
    }


    string _lastError;

    private void setLastError(string msg)
    {
        _lastError = msg;
        UnityEngine.Debug.Log(_lastError);
    }

    /// <summary>
    /// Only the oldest pending request is checked, since the list is in send order. Example: sent
    /// at Time.time 100.0 and checked at 130.5 gives 30.5 &gt; 30, so the connection is dropped.
    /// </summary>
    protected void checkTimeout()
    {
        if (m_msgsNeedResponse.Count == 0)
        {
            return;
        }

        float sendTime =  (float)BasicFunc.readAsDouble(m_msgsNeedResponse.First.Value,"__SEND_TIME__",0);
        if (Time.time - sendTime > RESPONSE_TIMEOUT)
        {
            Disconnect();
        }
    }

    protected virtual void Clear()
    {
        _clearMsgInQueue();
        _clearRequestData();
    }

    private void CheckWaitingConnectTime()
    {
    }
    public void SendMsg(string rawMessageBody)
    {
        SendMsg(rawMessageBody, false);
    }

    /// <summary>
    /// When not connected, nothing is queued: the message is answered at once with a
    /// "not_connected" reply, and a Disconnected event may follow. queueHead puts the message in
    /// front of those already waiting.
    /// </summary>
    public void SendMsg(string rawMessageBody, bool queueHead)
    {
        if (!IsConnected())
        {
            setLastError("SendMsg But Not connected");
            JsonData request = JsonMapper.ToObject(rawMessageBody);
            JsonData responseData = new JsonData();
            if (NeedResponse(request))
            {
                responseData["_rqid"] = request["_rqid"];
            }
            responseData["func"] = request["func"];
            responseData["error"] = "not_connected";
            responseData["message"] = "You should send message after connected";
            OnReceiveData(responseData);
            Singleton<ThreadHelperBase>.GetInstance().queueFunctionalEvent(ThreadFunctionEnum.SERVER_MESSAGE, responseData, request);
            if (m_ReconnectionManager == null || m_ReconnectionManager.cb_disconnect())
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.Disconnected, new SimpleObject<int>(connectID));
            }
            return;
        }
        _pushMsgInQueue(rawMessageBody, queueHead);
    }

    void _pushMsgInQueue(string msg, bool queueHead = false)
    {
        lock (requestQueue)
        {
            if (queueHead)
                requestQueue.AddFirst(msg);
            else
                requestQueue.AddLast(msg);
        }
    }

    /// <summary>
    /// Returns null when the queue is empty; _sendMessage ignores null.
    /// </summary>
    string _popMsgInQueue()
    {
        string ret = null;

        lock (requestQueue)
        {
            if(requestQueue.Count > 0)
            {
                ret = requestQueue.First.Value;
                requestQueue.RemoveFirst();
            }
        }

        return ret;
    }

    void _clearMsgInQueue()
    {
        lock (requestQueue)
        {
            requestQueue.Clear();
        }
    }

    /// <summary>
    /// Sends one message per call, and only while fewer than 10 replies are pending. Example: with
    /// 10 pending, queued messages wait until a reply or a Disconnect removes one.
    /// </summary>
    void TryToSendOneRequest()
    {
        if (sendMsgEnabled())
        {
            _sendMessage(_popMsgInQueue());
        }
    }

    void _sendMessage(string msg)
    {
        if (msg == null)
            return;

        JsonData data = JsonMapper.ToObject(msg);
        // The request is registered before its bytes are written, so a fast reply always finds it.
        if (NeedResponse(data))
        {
            _registerRequestData(data);
            OnSendNeedResponseData(data);
        }

        byte[] data_bytes = streamReader.makeReadableMessage(msg);

        try
        {
            if (tcp != null && tcp.Connected)
            {
                // The write is asynchronous with no callback, so a failure after it starts is not
                // seen here.
                tcp.GetStream().BeginWrite(data_bytes, 0, data_bytes.Length, null, null);
            }
            else
            {
                UnityEngine.Debug.Log("SendMsg ERROR !!!");
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e.Message + " " + msg);
        }
    }

    /// <summary>
    /// Runs on the receive thread with no lock on tcp, so the field can be nulled or closed
    /// concurrently; the resulting exceptions are caught and logged, and the robot disconnected.
    /// </summary>
    public bool Read()//不在main thread中跑
    {
        //由Singleton<RobotConnectionThreadManager>.GetInstance().ReceiveDataThread调用，和Disconnect还可能没有什么顺序

        bool receive_bytes = false;

        if (tcp != null)
        {
            int readed = 0;
            // The pooled buffer is handed back to the pool after the read, whether or not it
            // failed.
            byte[] buffer = GALVONEX.BufferPool<byte>.GetBuffer(1000);
            try
            {
                if (tcp.GetStream().CanRead)
                {
                    readed = tcp.GetStream().Read(buffer, 0, buffer.Length);
                    // A blocking read gives 0 bytes only when the server has closed the connection.
                    if (readed == 0)
                    {
                        throw new Exception("connection closed by the server");
                    }
                }

                if (readed > 0)
                {
                    receiveMsg(buffer, readed);
                    receive_bytes = true;
                }
            }
            catch (System.Exception e)
            {
                // A failed read or a malformed message ends this robot's connection, so its pending
                // requests are answered with "timeout" instead of waiting for ever.
                UnityEngine.Debug.LogException(e);
                Disconnect();
            }

            GALVONEX.BufferPool<byte>.Release(buffer, true);
        }

        return receive_bytes;
    }


    protected bool NeedResponse(JsonData data)
    {
        return data.Keys.Contains("_rqid");
    }

    void _registerRequestData(JsonData data)
    {
        // The send time is stored in the message as a double, so checkTimeout can read back its
        // age.
        data["__SEND_TIME__"] = (double)Time.time;
        lock(syncMsgNeedResponse)
        {
            m_msgsNeedResponse.AddLast(data);
        }
    }

    /// <summary>
    /// Removes and returns the first pending request whose "_rqid" equals the reply's, compared as
    /// int. Returns null when the reply has no "_rqid" or nothing matches, for example after
    /// Disconnect emptied the list.
    /// </summary>
    protected JsonData _responseRequestedData(JsonData responseData)
    {
        if(responseData.ContainsKey("_rqid") == false)
        {
            return null;
        }

        JsonData ret = null;
        lock (syncMsgNeedResponse)
        {
            for(LinkedListNode<JsonData> node = m_msgsNeedResponse.First;node != null;node = node.Next)
            {
                if ((int)node.Value["_rqid"] == (int)responseData["_rqid"])
                {
                    ret = node.Value;
                    m_msgsNeedResponse.Remove(node);
                    break;
                }
            }
        }
        return ret;
    }

    void _clearRequestData()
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

    protected void OnSendNeedResponseData(JsonData data)
    {
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.StartWaitingPanel, new SimpleObject<string>(GetFunc(data)));
    }

    protected void OnReceiveData(JsonData data)
    {
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.StopWaitingPanel, new SimpleObject<string>(GetFunc(data)));
    }

    /// <summary>
    /// At most 10 requests may be waiting for replies before sending pauses.
    /// </summary>
    private bool sendMsgEnabled()
    {
        return m_msgsNeedResponse.Count < 10;
    }

    /// <summary>
    /// Parses as many whole messages as the buffer holds, dispatching each in order, then moves the
    /// leftover part to the front. Example: 150 bytes holding one 100-byte message and 50 partial
    /// bytes dispatches one message and keeps 50 bytes at index 0.
    /// </summary>
    public void receiveMsg(byte[] msg, int length)
    {
        int bufferStart = 0;
        MergeToCurrentBuffer(msg, length);
        while (bufferStart < currentBufferSize)
        {
            int readedAmount;
            bool haveMessage;
            var message = streamReader.messageParse(currentBuffer, bufferStart, currentBufferSize, out readedAmount, out haveMessage);
            if (!haveMessage)
                break;
            bufferStart += readedAmount;
            MessageDispatcher(message);
        }
        SetCurrentBuffer(currentBuffer, bufferStart, currentBufferSize - bufferStart);
    }

    /// <summary>
    /// Capacity doubles until it fits the need; for example, capacity 1 and a need of 1000 grow to
    /// 1024. A need above 1,000,000,000 is logged and the bytes are dropped.
    /// </summary>
    protected void MergeToCurrentBuffer(byte[] _buffer, int length)
    {
        int need_size = currentBufferSize + _buffer.Length; 
        if(currentBuffer.Length < need_size)
        {
            //因为每次Read2个长度的数据当作buffer，所以长度可能不同
            if(need_size > 1000000000)//1G
            {
                UnityEngine.Debug.LogError("buffer size is " + currentBufferSize + length + ". That's impossible!");
                return;
            }
            int new_length = currentBuffer.Length*2;
            while(new_length < need_size)
            {
                new_length *= 2;
            }
            byte[] new_buffer = new byte[new_length];
            currentBuffer.CopyTo(new_buffer, 0);
            currentBuffer = new_buffer;
        }
        _buffer.CopyTo(currentBuffer, currentBufferSize);
        currentBufferSize += length;
    }

    protected void SetCurrentBuffer(byte[] buffer, int startIndex, int length)
    {
        // Source and target can be the same array, and Array.Copy handles overlapping ranges
        // correctly.
        Array.Copy(buffer, startIndex, currentBuffer, 0, length);
        currentBufferSize = length;
    }

    protected void MessageDispatcher(object msg)
    {
        var data = (string)msg;
        // Empty messages are logged and dropped.
        if (data == string.Empty)
        {
            UnityEngine.Debug.Log("message error!");
            return;
        }
        JsonData _data = JsonMapper.ToObject(data);
        // A reply without "func" throws; Read catches it and disconnects this robot.
        if (!_data.Keys.Contains("func"))//从返回数据中判断是否正确，如果不正确视为这个connection异常，disconnect
        {
            UnityEngine.Debug.LogError(_data.ToJson());
            throw new Exception("received incorrect data");
        }


        // The reply is matched to its request first, so handlers get both; sendContent is null for
        // messages that no request asked for.
        JsonData sendContent = _responseRequestedData(_data);
        OnReceiveData(_data);
        Singleton<ThreadHelperBase>.GetInstance().queueFunctionalEvent(ThreadFunctionEnum.SERVER_MESSAGE, _data, sendContent);

        if(notifyDelegate != null)
        {
            notifyDelegate(_data, sendContent);
        }
    }
}
