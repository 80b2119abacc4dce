// One device's connection to the stand-in: reads frames on its own thread and hands each message to
// Server.Handle; writes frames under its own lock (frames for a session whose request is being
// handled wait until the reply is ready and go out in one write).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class Session
    {
        public readonly Server Server;
        public readonly int Id;
        public readonly bool IsScreen;
        public Player Player;
        public int ConnectionId;
        public Room Room;
        public bool Afk;
        public readonly List<Session> Links = new List<Session>();
        public readonly Dictionary<string, object> Data = new Dictionary<string, object>();

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object writeLock = new object();
        private readonly MemoryStream held = new MemoryStream();
        private volatile bool closed;
        internal bool Holding;

        internal Session(Server server, TcpClient client, bool screen, int id)
        {
            Server = server;
            this.client = client;
            stream = client.GetStream();
            IsScreen = screen;
            Id = id;
        }

        public bool IsOpen { get { return !closed; } }

        internal void Start()
        {
            Thread t = new Thread(ReadLoop);
            t.IsBackground = true;
            t.Start();
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            int count = 0;
            try
            {
                while (!closed)
                {
                    if (count == buffer.Length)
                    {
                        Array.Resize(ref buffer, buffer.Length * 2);
                    }
                    int n = stream.Read(buffer, count, buffer.Length - count);
                    if (n <= 0)
                    {
                        break;
                    }
                    count += n;
                    int start = 0, used;
                    string json;
                    while ((json = Framing.Decode(buffer, start, count - start, out used)) != null)
                    {
                        start += used;
                        JsonObject request = JsonNode.Parse(json) as JsonObject;
                        if (request != null)
                        {
                            Server.Handle(this, request);
                        }
                    }
                    Array.Copy(buffer, start, buffer, 0, count - start);
                    count -= start;
                }
            }
            catch (Exception e)
            {
                if (!closed) Server.Log("session " + Id + ": " + e.Message);
            }
            Close();
        }

        /// <summary>Sends one message; while this session's own request is handled, it is held
        /// until the handler is done.</summary>
        internal void Send(JsonObject message, bool isReply)
        {
            if (closed)
            {
                return;
            }
            message["_serverTime"] = Server.Now();
            byte[] frame = Framing.Encode(message.ToJsonString());
            lock (writeLock)
            {
                if (Holding && System.Threading.Monitor.IsEntered(Server.Sync))
                {
                    held.Write(frame, 0, frame.Length);
                    return;
                }
                Write(frame);
            }
        }

        internal void Flush()
        {
            lock (writeLock)
            {
                if (held.Length == 0)
                {
                    return;
                }
                byte[] all = held.ToArray();
                held.SetLength(0);
                Write(all);
            }
        }

        private void Write(byte[] bytes)
        {
            try
            {
                if (Server.SplitDelayMs > 0 && bytes.Length > 1)
                {
                    int half = bytes.Length / 2;
                    stream.Write(bytes, 0, half);
                    stream.Flush();
                    Thread.Sleep(Server.SplitDelayMs);
                    stream.Write(bytes, half, bytes.Length - half);
                }
                else
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
                closed = true;
            }
        }

        public void Close()
        {
            if (!closed)
            {
                closed = true;
                try
                {
                    client.Close();
                }
                catch (Exception)
                {
                }
            }
            Server.Closed(this);
        }
    }
}
