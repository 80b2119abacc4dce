// Test support: a phone (or, with no name, a TV) at the protocol level against the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;

namespace Game.Tests.Support
{
    /// <summary>A phone at the protocol level: sends funcs, keeps what the server sends it.</summary>
public sealed class Phone : IDisposable
    {
        private readonly TcpClient tcp;
        private readonly List<JsonObject> got = new List<JsonObject>();
        public string Id;

        public int ConnectionId;

        /// <summary>A phone logged in as a new player with this name, or (null name) a TV.</summary>
        public Phone(Server server, string name)
        {
            tcp = new TcpClient("127.0.0.1", name == null ? server.ScreenPort : server.PhonePort);
            new Thread(Read) { IsBackground = true }.Start();
            JsonObject hello = Ask("hello", new JsonObject { ["name"] = name, ["text"] = "" });
            Id = (string)hello["_id"];
            ConnectionId = (int?)hello["connectionID"] ?? 0;
            if (name != null) Ask("setPlayerProp", new JsonObject { ["sex"] = 1 });
        }

        private void Read()
        {
            byte[] buffer = new byte[1 << 16];
            int count = 0, n, used;
            string json;
            try
            {
                while ((n = tcp.GetStream().Read(buffer, count, buffer.Length - count)) > 0)
                {
                    count += n;
                    int start = 0;
                    while ((json = Framing.Decode(buffer, start, count - start, out used)) != null)
                    {
                        start += used;
                        lock (got) { got.Add((JsonObject)JsonNode.Parse(json)); Monitor.PulseAll(got); }
                    }
                    Array.Copy(buffer, start, buffer, 0, count - start);
                    count -= start;
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public void Send(string func, JsonObject body = null)
        {
            body = body ?? new JsonObject();
            body["func"] = func;
            body["_rqid"] = Environment.TickCount;
            byte[] frame = Framing.Encode(body.ToJsonString());
            tcp.GetStream().Write(frame, 0, frame.Length);
        }

        public JsonObject Ask(string func, JsonObject body = null)
        {
            Send(func, body);
            return WaitFor(func);
        }

        /// <summary>The first message of that func not taken yet (waits up to 20 s), or null.</summary>
        public JsonObject WaitFor(string func, int seconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            lock (got)
            {
                while (true)
                {
                    JsonObject m = got.Find(o => (string)o["func"] == func);
                    if (m != null) { got.Remove(m); return m; }
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return null;
                    Monitor.Wait(got, left);
                }
            }
        }

        public void Dispose() { tcp.Close(); }
    }
}
