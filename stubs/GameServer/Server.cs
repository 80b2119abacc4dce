// The game-server stand-in (stubs/GameServer): a plain server on 127.0.0.1 that speaks the game's
// framing (Framing.cs), keeps sessions, players, accounts, links, rooms and mail in memory, answers
// each func the client sends with the fields it reads (echoing func and _rqid), pushes to the other
// devices, answers getSettings from the settings files the client ships (StreamingAssets/Setting)
// and serves a folder over HTTP (Http.cs). Start: `dotnet run --project stubs/GameServer [-- options]`
// (Program.cs); tests make a Server, set the ports to 0 (a free port) and call Start().
//
// API for the area files (Dance.cs, Monitor.cs, Touch.cs, Meta.cs, Robot.cs, Downloads.cs):
//   Each area file is `public partial class Server` and implements its own start-up hook, e.g.
//       partial void RegisterDance() { On("createRoom", CreateRoom); }
//   (RegisterDance, RegisterMonitor, RegisterTouch, RegisterMeta, RegisterRobot, RegisterDownloads
//   are called once by the constructor.) It may keep its own fields/classes for its state.
//   Handler: JsonObject Handler(Session session, JsonObject request): returns the reply's fields;
//     the server adds func, _rqid (when the request had one) and _serverTime. Return
//     Error(type, message) for a failed reply ({error, message}), Ok() for {status:"OK"}, or null
//     for no reply. A func nobody registered gets the error "unknown_func".
//   Threads: every handler, SessionClosed and ProfileCreated runs under lock(Sync), one at a time, so
//     state needs no locking of its own; code on other threads (timers) must take lock(Sync) itself.
//   Pushes (messages without _rqid): Push(session, func, body), PushLinked(session, func, body) to
//     the devices linked to that session, PushRoom(room, func, body, except) to a room's members and
//     its screen. Frames for the requesting session that a handler produces (its reply and pushes)
//     are written together after the handler returns.
//   Sessions: Session.IsScreen (came in on the TV port), Player (after hello/reconnect),
//     ConnectionId (a screen's link number, from its hello), Links (linked devices), Room, Data
//     (a dictionary for areas' per-session values). FindScreen(connectionId), Link(a, b), Unlink(s).
//   Players: Players (by _id), Accounts ("<accountType>:<name>" → Player), Player.Profile (the
//     profile object the client reads; null until the avatar is created), Player.Mails,
//     Player.Tutorial; ProfileCreated (event) lets areas fill a new profile.
//   Rooms: Rooms (by int id), NewRoom() (a free id, registered), CloseRoom(room); Room.Data is the
//     room object the client reads (the area fills it), Room.Members, Room.Screen.
//   Settings: Setting(name) is the parsed StreamingAssets/Setting/<name>.json (null when absent);
//     HttpBase is "http://127.0.0.1:<HttpPort>"; the token {http} in setting strings is replaced by
//     it in the getSettings reply. FilesFolder is the folder served over HTTP (default
//     stubs/GameServer/files; assetBundleURL is HttpBase/bundles/, songStreamURL HttpBase/videos/).
//   Now() is the server clock in ms (Unix time). SessionClosed (event) runs when a device drops,
//     before its links are removed (Session.Close() drops a device). A reconnect moves the player's
//     links and room seat still held by its old session to the new one.
//   HTTP: Http.cs serves FilesFolder (a folder is sent as a zip); Downloads.cs's Range() answers
//     byte ranges.
//   Test knob: SplitDelayMs > 0 writes every frame in two parts that far apart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public delegate JsonObject Handler(Session session, JsonObject request);

    public partial class Server : IDisposable
    {
        public int PhonePort = 4001;
        public int ScreenPort = 3001;
        public int HttpPort = 8001;
        public string SettingsFolder;
        public string FilesFolder;
        public int SplitDelayMs;
        public Action<string> Log = Console.WriteLine;

        public readonly object Sync = new object();
        public readonly List<Session> Sessions = new List<Session>();
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public readonly Dictionary<string, Player> Accounts = new Dictionary<string, Player>();
        public readonly Dictionary<int, Room> Rooms = new Dictionary<int, Room>();
        public event Action<Session> SessionClosed;
        public event Action<Player> ProfileCreated;

        private readonly Dictionary<string, Handler> handlers = new Dictionary<string, Handler>();
        private readonly List<TcpListener> listeners = new List<TcpListener>();
        private readonly Random random = new Random();
        private int nextSessionId;
        private volatile bool stopped;

        public Server()
        {
            string assets = FindUp("StreamingAssets");
            SettingsFolder = assets == null ? "Setting" : Path.Combine(assets, "Setting");
            string root = assets == null ? "." : Path.GetDirectoryName(assets);
            FilesFolder = Path.Combine(root, "stubs", "GameServer", "files");
            RegisterCore();
            RegisterDance();
            RegisterMonitor();
            RegisterTouch();
            RegisterMeta();
            RegisterRobot();
            RegisterDownloads();
        }

        partial void RegisterDance();
        partial void RegisterMonitor();
        partial void RegisterTouch();
        partial void RegisterMeta();
        partial void RegisterRobot();
        partial void RegisterDownloads();

        public string HttpBase { get { return "http://127.0.0.1:" + HttpPort; } }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public int NextRandom(int max)
        {
            lock (random)
            {
                return random.Next(max);
            }
        }

        public void On(string func, Handler handler)
        {
            handlers[func] = handler;
        }

        public static JsonObject Error(string type, string message)
        {
            return new JsonObject { ["error"] = type, ["message"] = message };
        }

        public static JsonObject Ok()
        {
            return new JsonObject { ["status"] = "OK" };
        }

        // ---- start / stop ----
        public void Start()
        {
            PhonePort = Listen(PhonePort, false);
            ScreenPort = Listen(ScreenPort, true);
            HttpPort = StartHttp(HttpPort);
            Log("game server: phone port " + PhonePort + ", TV port " + ScreenPort + ", http " + HttpBase
                + ", settings " + SettingsFolder + ", files " + FilesFolder);
        }

        private int Listen(int port, bool screen)
        {
            return Accept(port, client =>
            {
                Session s = new Session(this, client, screen, Interlocked.Increment(ref nextSessionId));
                lock (Sync)
                {
                    Sessions.Add(s);
                }
                s.Start();
            });
        }

        /// <summary>Listens on 127.0.0.1:port (0 = a free one) and hands each connection on; returns the port.</summary>
        private int Accept(int port, Action<TcpClient> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            listeners.Add(listener);
            Thread t = new Thread(() =>
            {
                while (!stopped)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    serve(client);
                }
            });
            t.IsBackground = true;
            t.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Dispose()
        {
            stopped = true;
            foreach (TcpListener l in listeners)
            {
                l.Stop();
            }
            List<Session> all;
            lock (Sync)
            {
                all = new List<Session>(Sessions);
            }
            foreach (Session s in all)
            {
                s.Close();
            }
        }

        // ---- messages ----
        internal void Handle(Session session, JsonObject request)
        {
            string func = (string)request["func"];
            if (func == "keepAlive")
            {
                return;
            }
            JsonObject reply;
            lock (Sync)
            {
                session.Holding = true;
                try
                {
                    Handler handler;
                    if (handlers.TryGetValue(func ?? "", out handler))
                    {
                        reply = handler(session, request);
                    }
                    else
                    {
                        reply = Error("unknown_func", "the stand-in has no func " + func);
                    }
                }
                catch (Exception e)
                {
                    Log("error in " + func + ": " + e);
                    reply = Error("server", e.Message);
                }
                if (reply != null)
                {
                    reply["func"] = func;
                    if (request.ContainsKey("_rqid"))
                    {
                        reply["_rqid"] = request["_rqid"].DeepClone();
                    }
                    session.Send(reply, true);
                }
                session.Holding = false;
            }
            session.Flush();
        }

        public void Push(Session session, string func, JsonObject body)
        {
            if (session == null)
            {
                return;
            }
            JsonObject message = body == null ? new JsonObject() : (JsonObject)body.DeepClone();
            message["func"] = func;
            session.Send(message, false);
        }

        public void PushLinked(Session session, string func, JsonObject body)
        {
            foreach (Session other in session.Links.ToArray())
            {
                Push(other, func, body);
            }
        }

        public void PushRoom(Room room, string func, JsonObject body, Session except = null)
        {
            List<Session> targets = new List<Session>(room.Members);
            if (room.Screen != null && !targets.Contains(room.Screen))
            {
                targets.Add(room.Screen);
            }
            foreach (Session s in targets)
            {
                if (s != except)
                {
                    Push(s, func, body);
                }
            }
        }

        internal void Closed(Session session)
        {
            lock (Sync)
            {
                if (!Sessions.Remove(session))
                {
                    return;
                }
                Log("session " + session.Id + " closed");
                try
                {
                    if (SessionClosed != null)
                    {
                        SessionClosed(session);
                    }
                }
                catch (Exception e)
                {
                    Log("error on close: " + e);
                }
                Unlink(session);
            }
        }

        // ---- links, screens, rooms ----
        public Session FindScreen(int connectionId)
        {
            foreach (Session s in Sessions)
            {
                if (s.IsScreen && s.ConnectionId == connectionId)
                {
                    return s;
                }
            }
            return null;
        }

        public void Link(Session a, Session b)
        {
            if (!a.Links.Contains(b)) a.Links.Add(b);
            if (!b.Links.Contains(a)) b.Links.Add(a);
        }

        public void Unlink(Session s)
        {
            foreach (Session other in s.Links)
            {
                other.Links.Remove(s);
            }
            s.Links.Clear();
        }

        public Room NewRoom()
        {
            int id;
            do
            {
                id = 1000 + NextRandom(9000);
            }
            while (Rooms.ContainsKey(id));
            Room room = new Room(id);
            Rooms[id] = room;
            return room;
        }

        public void CloseRoom(Room room)
        {
            Rooms.Remove(room.Id);
            foreach (Session s in room.Members)
            {
                if (s.Room == room) s.Room = null;
            }
            if (room.Screen != null && room.Screen.Room == room)
            {
                room.Screen.Room = null;
            }
        }

        /// <summary>Moves a reconnected player's links and room seat from its old session to the new one.</summary>
        private void TakeOver(Session old, Session now)
        {
            if (old == null || old == now)
            {
                return;
            }
            foreach (Session other in old.Links.ToArray())
            {
                Link(now, other);
            }
            Unlink(old);
            if (old.Room != null)
            {
                int seat = old.Room.Members.IndexOf(old);
                if (seat >= 0) old.Room.Members[seat] = now;
                now.Room = old.Room;
                old.Room = null;
            }
            foreach (KeyValuePair<string, object> kv in old.Data)
            {
                now.Data[kv.Key] = kv.Value;
            }
        }

        internal static string FindUp(string name)
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, name);
                    if (Directory.Exists(p)) return p;
                }
            }
            return null;
        }
    }

    public class Player
    {
        public string Id;
        public string Name = string.Empty;
        public string Satellite;
        public int Sex = -1;
        public JsonObject Profile;
        public JsonNode Tutorial = new JsonObject();
        public readonly List<JsonObject> Mails = new List<JsonObject>();
        public Session Session;

        /// <summary>The player as hello and reconnect replies carry it.</summary>
        public JsonObject Hello()
        {
            JsonObject o = new JsonObject
            {
                ["_id"] = Id,
                ["satellite"] = Satellite,
                ["name"] = Name,
                ["tutorial"] = Tutorial == null ? null : Tutorial.DeepClone(),
            };
            if (Profile != null)
            {
                o["profile"] = Profile.DeepClone();
            }
            return o;
        }
    }

    public class Room
    {
        public readonly int Id;
        public JsonObject Data = new JsonObject();
        public readonly List<Session> Members = new List<Session>();
        public Session Screen;

        public Room(int id)
        {
            Id = id;
            Data["_id"] = id;
        }
    }
}
