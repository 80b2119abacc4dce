// The session funcs every device uses: getSettings (built from the shipped settings files), hello
// (phone: log in an account or create a player; TV: a screen with its link number), linkAccount,
// setPlayerProp (name, sex → the profile, tutorial), reconnect, afk, askUID, askAccountInfo, and the
// clock sync: after a phone's hello the server pushes sync{o}, the client's sync answer gives the
// latency and clock offset it pushes back as syncComplete.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        private const long LinkTtlMs = 24L * 3600 * 1000;

        private void RegisterCore()
        {
            On("getSettings", GetSettings);
            On("hello", Hello);
            On("linkAccount", LinkAccount);
            On("setPlayerProp", SetPlayerProp);
            On("reconnect", Reconnect);
            On("afk", (s, r) => { s.Afk = (bool?)r["enabled"] ?? false; return Ok(); });
            On("askUID", AskUid);
            On("askAccountInfo", (s, r) => new JsonObject { ["hasAccount"] = Accounts.ContainsKey(AccountKey(r)) });
            On("sync", SyncAnswer);
        }

        // ---- settings ----
        public JsonNode Setting(string name)
        {
            string path = Path.Combine(SettingsFolder, name + ".json");
            if (!File.Exists(path))
            {
                return null;
            }
            return JsonNode.Parse(File.ReadAllText(path).Replace("{http}", HttpBase));
        }

        private JsonObject GetSettings(Session s, JsonObject request)
        {
            JsonObject reply = new JsonObject
            {
                ["result"] = "success",
                ["appDownloadAddress"] = "",
                ["serverAddress"] = "",
                ["assetBundleURL"] = HttpBase + "/bundles/",
                ["songStreamURL"] = HttpBase + "/videos/",
                ["logUploadAddress"] = "",
            };
            if (!Directory.Exists(SettingsFolder))
            {
                return reply;
            }
            foreach (string path in Directory.GetFiles(SettingsFolder, "*.json"))
            {
                string name = Path.GetFileNameWithoutExtension(path);
                if (name == "settings")
                {
                    continue;
                }
                string text = File.ReadAllText(path).Replace("{http}", HttpBase);
                reply[name] = JsonNode.Parse(text);
                reply[name + "Hash"] = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 12).ToLowerInvariant();
            }
            return reply;
        }

        // ---- accounts and players ----
        private static string AccountKey(JsonObject request)
        {
            return ((string)request["accountType"] ?? "") + ":" + ((string)request["text"] ?? "");
        }

        public Player FindPlayer(string id)
        {
            Player p;
            return id != null && Players.TryGetValue(id, out p) ? p : null;
        }

        private bool NameTaken(string name, Player except)
        {
            foreach (Player p in Players.Values)
            {
                if (p != except && p.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        private Player NewPlayer(string name)
        {
            Player p = new Player { Id = Guid.NewGuid().ToString("N").Substring(0, 24), Name = name };
            Players[p.Id] = p;
            return p;
        }

        private void Attach(Session s, Player p)
        {
            Session old = p.Session;
            if (old != null && old != s && old.IsOpen)
            {
                Push(old, "multiDeviceLogin", new JsonObject());
            }
            TakeOver(old, s);
            p.Session = s;
            p.Satellite = Guid.NewGuid().ToString("N").Substring(0, 16);
            s.Player = p;
        }

        private JsonObject Hello(Session s, JsonObject request)
        {
            if (s.IsScreen)
            {
                return ScreenHello(s, request);
            }
            string account = (string)request["text"] ?? "";
            Player p;
            if (account.Length > 0)
            {
                if (!Accounts.TryGetValue(AccountKey(request), out p))
                {
                    return Error("invalid_id", "no account " + account);
                }
            }
            else
            {
                // No account: a new player, nameless until setPlayerProp when no name is given.
                string name = (string)request["name"] ?? "";
                if (name.Length > 0 && NameTaken(name, null))
                {
                    return Error("duplicate_name", "the name " + name + " is taken");
                }
                p = NewPlayer(name);
            }
            Attach(s, p);
            Log("player " + p.Id + " (" + p.Name + ") logged in on session " + s.Id);
            Push(s, "sync", new JsonObject { ["sync"] = new JsonObject { ["o"] = Now() } });
            return p.Hello();
        }

        private JsonObject ScreenHello(Session s, JsonObject request)
        {
            int preferred = (int?)request["preferredConnID"] ?? 0;
            int id = preferred;
            if (id <= 0 || FindScreen(id) != null)
            {
                do
                {
                    id = 1000 + NextRandom(9000);
                }
                while (FindScreen(id) != null);
            }
            s.ConnectionId = id;
            Push(s, "sync", new JsonObject { ["sync"] = new JsonObject { ["o"] = Now() } });
            return new JsonObject
            {
                ["_id"] = "screen" + s.Id,
                ["television"] = Guid.NewGuid().ToString("N").Substring(0, 16),
                ["connectionID"] = id,
                ["ttl"] = Now() + LinkTtlMs,
            };
        }

        private JsonObject LinkAccount(Session s, JsonObject request)
        {
            if (s.Player == null)
            {
                return Error("invalid.player", "not logged in");
            }
            Player owner;
            string key = AccountKey(request);
            if (Accounts.TryGetValue(key, out owner) && owner != s.Player)
            {
                return Error("duplicate_account", "the account is linked to another player");
            }
            Accounts[key] = s.Player;
            return new JsonObject();
        }

        private JsonObject SetPlayerProp(Session s, JsonObject request)
        {
            Player p = s.Player;
            if (p == null)
            {
                return Error("invalid.player", "not logged in");
            }
            if (request.ContainsKey("name"))
            {
                string name = (string)request["name"] ?? "";
                if (name.Length == 0 || NameTaken(name, p))
                {
                    return Error("duplicate_name", "the name " + name + " is taken");
                }
                p.Name = name;
            }
            if (request.ContainsKey("tutorial"))
            {
                p.Tutorial = request["tutorial"] == null ? null : request["tutorial"].DeepClone();
            }
            if (request.ContainsKey("sex"))
            {
                p.Sex = (int?)request["sex"] ?? 0;
                if (p.Profile == null)
                {
                    p.Profile = NewProfile(p.Sex);
                    if (ProfileCreated != null)
                    {
                        ProfileCreated(p);
                    }
                }
                return new JsonObject { ["profile"] = p.Profile.DeepClone() };
            }
            return new JsonObject();
        }

        /// <summary>A new player's profile with every key the client reads, empty; ProfileCreated
        /// handlers (Meta.cs) give the first avatar, currencies and energy.</summary>
        private static JsonObject NewProfile(int sex)
        {
            return new JsonObject
            {
                ["Coin"] = 0,
                ["Diamond"] = 0,
                ["Energy"] = 0,
                ["EnergyCap"] = 0,
                ["EnergyDanceReward"] = 0,
                ["EnergyUpdateTime"] = Now(),
                ["CurAvatar"] = 0,
                ["UnlockedAvatars"] = new JsonObject(),
                ["UnlockedDanceSongs"] = new JsonArray(),
                ["UnlockedTouchSongs"] = new JsonArray(),
                ["Items"] = new JsonObject(),
                ["Quests"] = new JsonObject(),
            };
        }

        private JsonObject Reconnect(Session s, JsonObject request)
        {
            Player p = FindPlayer((string)request["text"]);
            if (p == null || p.Satellite != (string)request["proxy"])
            {
                return Error("invalid.player", "no session to resume");
            }
            Attach(s, p);
            Log("player " + p.Id + " reconnected on session " + s.Id);
            JsonObject reply = p.Hello();
            if (s.Room != null)
            {
                reply["room"] = s.Room.Data.DeepClone();
            }
            return reply;
        }

        private JsonObject AskUid(Session s, JsonObject request)
        {
            string account = (string)request["text"] ?? "";
            return new JsonObject { ["sdkReturn"] = new JsonObject { ["username"] = account + "@stand-in" } };
        }

        private JsonObject SyncAnswer(Session s, JsonObject request)
        {
            long now = Now();
            long sent = (long?)request["o"] ?? now;
            long client = (long?)request["r"] ?? now;
            long latency = Math.Max(0, (now - sent) / 2);
            Log("clock sync session " + s.Id + ": latency " + latency + " ms");
            Push(s, "syncComplete", new JsonObject { ["latency"] = latency, ["clockOffset"] = sent + latency - client });
            return null;
        }
    }
}
