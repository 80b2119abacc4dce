// The dance funcs of the stand-in: a phone links to a TV by its number (connectScreen), which opens
// the TV's room or seats the phone in it; rooms by number (createRoom, joinRoom, leaveRoom); the song
// (selectSong: status 1, coach choice), coaches and readiness; the dance (startDance: status 2 and a
// start time on the server clock; score: each move added to the player's total, echoed to the
// sender and pushed to the TV; danceEnd: once every dancer has ended, the leaderboard and the coin
// and energy rewards go to the whole room, status 0, and the play-games quests count); cancelDance; navigate (to the linked devices) and
// navigateInRoom (to the rest of the room) as notifyNavigate; unlockSong (a PAY song of
// songs.json for coins or diamonds of the profile, then the room's unlocked songs); afk. Room
// members are the phones, Room.Screen the TV; Room.Data holds the room object the clients read,
// completed per reader with its coach and the players.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        private const string PartyMode = "JDP";
        private const int CoinPerScore = 100;

        private class Dancer
        {
            public int Coach = 1;
            public bool Ready;
            public int Score;
            public bool Dancing;
            public bool Ended;
        }

        partial void RegisterDance()
        {
            On("connectScreen", ConnectScreen);
            On("createRoom", CreateRoom);
            On("joinRoom", JoinRoom);
            On("leaveRoom", (s, r) => { LeaveRoom(s); return Ok(); });
            On("selectSong", SelectSong);
            On("setCoach", SetCoach);
            On("setReady", SetReady);
            On("startDance", StartDance);
            On("cancelDance", CancelDance);
            On("score", Score);
            On("danceEnd", DanceEnd);
            On("navigate", (s, r) => { PushLinked(s, "notifyNavigate", Navigation(s, r)); return new JsonObject(); });
            On("navigateInRoom", NavigateInRoom);
            On("unlockSong", UnlockSong);
            On("afk", Afk);
            SessionClosed += OnDanceSessionClosed;
        }

        private static Dancer DancerOf(Session s)
        {
            object d;
            if (!s.Data.TryGetValue("dancer", out d))
            {
                d = new Dancer();
                s.Data["dancer"] = d;
            }
            return (Dancer)d;
        }

        /// <summary>A number of the profile, whichever way it was stored (0 when absent).</summary>
        private static long Num(JsonNode n)
        {
            double v;
            return n != null && double.TryParse(n.ToJsonString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? (long)v : 0;
        }

        private static string IdOf(Session s)
        {
            return s.Player == null ? "session" + s.Id : s.Player.Id;
        }

        // ---- rooms ----
        private JsonObject ConnectScreen(Session s, JsonObject r)
        {
            Session screen = FindScreen((int?)r["connectionID"] ?? -1);
            if (screen == null)
            {
                return Error("invalid.connection_id", "no screen with the number " + r["connectionID"]);
            }
            Link(s, screen);
            Room room = screen.Room;
            if (room == null)
            {
                room = OpenDanceRoom(s, (string)r["mode"], (string)r["song"]);
                room.Screen = screen;
                room.Data["screenID"] = screen.Player == null ? "screen" + screen.Id : screen.Player.Id;
                room.Data["television"] = screen.ConnectionId.ToString();
                screen.Room = room;
                Push(screen, "notifyCreateRoom", new JsonObject { ["room"] = RoomView(room, screen) });
                Seat(s, room);
            }
            else if (s.Room != room)
            {
                Seat(s, room);
            }
            return RoomView(room, s);
        }

        private JsonObject CreateRoom(Session s, JsonObject r)
        {
            Room room = OpenDanceRoom(s, (string)r["mode"], (string)r["song"]);
            Seat(s, room);
            return RoomView(room, s);
        }

        private JsonObject JoinRoom(Session s, JsonObject r)
        {
            string mode = string.IsNullOrEmpty((string)r["mode"]) ? PartyMode : (string)r["mode"];
            Room room = null;
            if (r["roomID"] != null)
            {
                Rooms.TryGetValue((int?)r["roomID"] ?? -1, out room);
                if (room == null) return Error("invalid.room", "no room " + r["roomID"]);
            }
            else
            {
                foreach (Room open in Rooms.Values)
                {
                    if ((string)open.Data["mode"] == mode && (int?)open.Data["status"] == 0) room = open;
                }
            }
            if (room == null) room = OpenDanceRoom(s, mode, (string)r["song"]);
            if (s.Room != room) Seat(s, room);
            return RoomView(room, s);
        }

        private Room OpenDanceRoom(Session owner, string mode, string song)
        {
            if (owner.Room != null) LeaveRoom(owner);
            Room room = NewRoom();
            JsonArray songs = Setting("songs") as JsonArray;
            if (string.IsNullOrEmpty(song) && songs != null && songs.Count > 0) song = (string)songs[0]["songId"];
            room.Data["mode"] = string.IsNullOrEmpty(mode) ? PartyMode : mode;
            room.Data["song"] = song ?? string.Empty;
            room.Data["region"] = "local";
            room.Data["serviceID"] = "local";
            room.Data["roomOwner"] = IdOf(owner);
            room.Data["roomCreator"] = IdOf(owner);
            room.Data["screenID"] = string.Empty;
            room.Data["television"] = string.Empty;
            room.Data["startTime"] = 0;
            room.Data["threshold"] = 0;
            room.Data["showLeaderboard"] = true;
            room.Data["status"] = 0;
            room.Data["private"] = false;
            return room;
        }

        /// <summary>Adds a phone to a room; the others hear of it (notifyJoinRoom).</summary>
        private void Seat(Session s, Room room)
        {
            if (s.Room != null) LeaveRoom(s);
            Dancer d = DancerOf(s);
            d.Coach = 1;
            d.Ready = false;
            d.Dancing = false;
            room.Members.Add(s);
            s.Room = room;
            if (room.Members.Count == 1) room.Data["roomOwner"] = IdOf(s);
            JsonObject view = RoomView(room, null);
            PushRoom(room, "notifyJoinRoom", new JsonObject
            {
                ["mode"] = view["mode"].DeepClone(),
                ["sender"] = IdOf(s),
                ["players"] = view["players"].DeepClone(),
                ["unlockedSongs"] = view["unlockedSongs"].DeepClone(),
                ["dancerCount"] = room.Members.Count,
                ["room"] = view,
            }, s);
        }

        /// <summary>Takes a phone out of its room: the others hear of it, a new owner is named, and
        /// a room without phones closes (notifyRoomClose to its TV).</summary>
        private void LeaveRoom(Session s)
        {
            Room room = s.Room;
            if (room == null) return;
            room.Members.Remove(s);
            s.Room = null;
            DancerOf(s).Dancing = false;
            if (room.Members.Count == 0)
            {
                if (room.Screen != null) Push(room.Screen, "notifyRoomClose", new JsonObject { ["roomID"] = room.Id });
                CloseRoom(room);
                return;
            }
            JsonArray unlocked = UnlockedSongs(room);
            PushRoom(room, "notifyLeaveRoom", new JsonObject { ["sender"] = IdOf(s), ["unlockedSongs"] = unlocked });
            if ((string)room.Data["roomOwner"] == IdOf(s))
            {
                room.Data["roomOwner"] = IdOf(room.Members[0]);
                PushRoom(room, "notifyOwner", new JsonObject { ["roomOwner"] = room.Data["roomOwner"].DeepClone(), ["unlockedSongs"] = unlocked.DeepClone() });
            }
            FinishDanceIfAllEnded(room);
        }

        /// <summary>The room object as a reader sees it: its own coach, the players and the songs
        /// unlocked by any of them.</summary>
        private JsonObject RoomView(Room room, Session reader)
        {
            JsonObject view = (JsonObject)room.Data.DeepClone();
            JsonArray players = new JsonArray();
            for (int i = 0; i < room.Members.Count; i++)
            {
                Dancer d = DancerOf(room.Members[i]);
                players.Add(new JsonObject { ["id"] = IdOf(room.Members[i]), ["coach"] = d.Coach, ["ready"] = d.Ready, ["slot"] = i });
            }
            view["players"] = players;
            view["unlockedSongs"] = UnlockedSongs(room);
            if (reader != null && !reader.IsScreen) view["coach"] = DancerOf(reader).Coach;
            return view;
        }

        private static JsonArray UnlockedSongs(Room room)
        {
            HashSet<string> seen = new HashSet<string>();
            JsonArray list = new JsonArray();
            foreach (Session m in room.Members)
            {
                JsonArray songs = m.Player == null || m.Player.Profile == null ? null : m.Player.Profile["UnlockedDanceSongs"] as JsonArray;
                if (songs == null) continue;
                foreach (JsonNode song in songs)
                {
                    if (seen.Add((string)song)) list.Add((string)song);
                }
            }
            return list;
        }

        private static JsonObject SongSetting(JsonArray songs, string id)
        {
            if (songs == null) return null;
            foreach (JsonNode song in songs)
            {
                if ((string)song["songId"] == id) return (JsonObject)song;
            }
            return null;
        }

        private bool IsSongUnlocked(Room room, string song)
        {
            JsonObject setting = SongSetting(Setting("songs") as JsonArray, song);
            string condition = setting == null ? null : (string)setting["unlockCondition"]?["dance"]?["condition"];
            if (!string.Equals(condition, "PAY", StringComparison.OrdinalIgnoreCase)) return true;
            foreach (JsonNode id in UnlockedSongs(room))
            {
                if ((string)id == song) return true;
            }
            return false;
        }

        // ---- song, coach, readiness ----
        private JsonObject SelectSong(Session s, JsonObject r)
        {
            Room room = s.Room;
            if (room == null) return Error("not_in_room", "select a song in a room");
            string song = (string)r["song"] ?? string.Empty;
            if (song != string.Empty) room.Data["song"] = song;
            room.Data["status"] = song == string.Empty ? 0 : 1;
            int coaches = (int?)SongSetting(Setting("songs") as JsonArray, song)?["coaches"] ?? 1;
            foreach (Session m in room.Members)
            {
                Dancer d = DancerOf(m);
                if (d.Coach > coaches) d.Coach = 1;
            }
            List<Session> targets = new List<Session>(room.Members);
            if (room.Screen != null) targets.Add(room.Screen);
            foreach (Session t in targets)
            {
                if (t != s) Push(t, "notifySelectSong", new JsonObject { ["song"] = song, ["coach"] = t.IsScreen ? 1 : DancerOf(t).Coach });
            }
            JsonObject reply = Ok();
            reply["coach"] = s.IsScreen ? 1 : DancerOf(s).Coach;
            return reply;
        }

        private JsonObject SetCoach(Session s, JsonObject r)
        {
            if (s.Room == null) return Error("not_in_room", "set a coach in a room");
            DancerOf(s).Coach = (int?)r["coach"] ?? 1;
            PushRoom(s.Room, "notifySetCoach", new JsonObject { ["sender"] = IdOf(s), ["coach"] = DancerOf(s).Coach }, s);
            return Ok();
        }

        private JsonObject SetReady(Session s, JsonObject r)
        {
            if (s.Room == null) return Error("not_in_room", "get ready in a room");
            Dancer d = DancerOf(s);
            d.Coach = (int?)r["coach"] ?? d.Coach;
            d.Ready = (bool?)r["ready"] ?? true;
            PushRoom(s.Room, "notifyPlayerReady", new JsonObject { ["sender"] = IdOf(s), ["coach"] = d.Coach, ["ready"] = d.Ready }, s);
            return Ok();
        }

        // ---- the dance ----
        private JsonObject StartDance(Session s, JsonObject r)
        {
            Room room = s.Room;
            if (room == null) return Error("not_in_room", "start a dance in a room");
            string song = (string)room.Data["song"];
            if (!IsSongUnlocked(room, song)) return Error("condition_mismatch", "song " + song + " is not unlocked");
            long startTime = Now() + ((long?)r["delay"] ?? 2000);
            room.Data["startTime"] = startTime;
            room.Data["status"] = 2;
            JsonArray players = new JsonArray();
            for (int i = 0; i < room.Members.Count; i++)
            {
                Dancer d = DancerOf(room.Members[i]);
                d.Score = 0;
                d.Dancing = true;
                d.Ended = false;
                players.Add(new JsonObject { ["id"] = IdOf(room.Members[i]), ["slot"] = i, ["coach"] = d.Coach });
            }
            PushRoom(room, "notifyStartDance", new JsonObject { ["startTime"] = startTime, ["song"] = song, ["players"] = players });
            return Ok();
        }

        private JsonObject CancelDance(Session s, JsonObject r)
        {
            Room room = s.Room;
            if (room == null) return Error("not_in_room", "cancel a dance in a room");
            room.Data["status"] = 1;
            foreach (Session m in room.Members) DancerOf(m).Dancing = false;
            PushRoom(room, "notifyCancelDance", new JsonObject { ["sender"] = IdOf(s) }, s);
            return Ok();
        }

        private JsonObject Score(Session s, JsonObject r)
        {
            Dancer d = DancerOf(s);
            JsonArray moves = r["moves"] as JsonArray;
            if (s.Room == null || !d.Dancing || moves == null) return Error("not_dancing", "no dance to score");
            JsonObject reply = new JsonObject { ["sender"] = IdOf(s), ["totalScore"] = d.Score };
            foreach (JsonNode move in moves)
            {
                d.Score += (int?)move["score"] ?? 0;
                reply = new JsonObject
                {
                    ["sender"] = IdOf(s),
                    ["moveNr"] = (int?)move["moveNr"] ?? 0,
                    ["score"] = (int?)move["score"] ?? 0,
                    ["rating"] = (string)move["rating"] ?? string.Empty,
                    ["totalScore"] = d.Score,
                };
                Log("score of " + IdOf(s) + ": move " + reply["moveNr"] + " " + reply["rating"] + ", total " + d.Score);
                if (s.Room.Screen != null) Push(s.Room.Screen, "notifyScore", reply);
            }
            if (s.Room.Screen != null) Push(s.Room.Screen, "notifyRoomLB", new JsonObject { ["leaderboard"] = Leaderboard(s.Room) });
            return reply;
        }

        private JsonObject DanceEnd(Session s, JsonObject r)
        {
            Dancer d = DancerOf(s);
            if (s.Room == null || !d.Dancing) return Error("not_dancing", "no dance to end");
            d.Score = (int?)r["total"] ?? d.Score;
            d.Ended = true;
            Log("dance end of " + IdOf(s) + ": total " + d.Score);
            JsonObject reply = new JsonObject { ["total"] = d.Score, ["final"] = d.Score };
            FinishDanceIfAllEnded(s.Room);
            return reply;
        }

        private JsonArray Leaderboard(Room room)
        {
            List<Session> dancers = room.Members.FindAll(m => DancerOf(m).Dancing);
            dancers.Sort((a, b) => DancerOf(b).Score.CompareTo(DancerOf(a).Score));
            JsonArray board = new JsonArray();
            foreach (Session m in dancers) board.Add(new JsonObject { ["playerID"] = IdOf(m), ["totalScore"] = DancerOf(m).Score });
            return board;
        }

        /// <summary>When every dancer of the room has ended, each phone gets the leaderboard with its
        /// coin reward (a coin per 100 points) and energy (energy.json's DanceReward while the
        /// player's EnergyDanceReward stays within DanceRewardCap), both added to its profile, and
        /// counts its play-games quests; the TV gets the leaderboard.</summary>
        private void FinishDanceIfAllEnded(Room room)
        {
            List<Session> dancers = room.Members.FindAll(m => DancerOf(m).Dancing);
            if (dancers.Count == 0 || dancers.Exists(m => !DancerOf(m).Ended)) return;
            JsonArray board = Leaderboard(room);
            room.Data["status"] = 0;
            foreach (Session m in dancers)
            {
                Dancer d = DancerOf(m);
                d.Dancing = false;
                int coin = d.Score / CoinPerScore;
                JsonObject profile = m.Player == null ? null : m.Player.Profile;
                long energy = 0;
                if (profile != null)
                {
                    profile["Coin"] = Num(profile["Coin"]) + coin;
                    JsonObject e = EnergySetting();
                    energy = Math.Max(0, Math.Min(Num(e["DanceReward"]), Num(e["DanceRewardCap"]) - Num(profile["EnergyDanceReward"])));
                    GiveEnergy(profile, (int)energy);
                    profile["EnergyDanceReward"] = Num(profile["EnergyDanceReward"]) + energy;
                    QuestEvent(m, "PLAY_GAMES", 1, "dance");
                }
                Push(m, "notifyDanceEnd", new JsonObject
                {
                    ["leaderboard"] = board.DeepClone(),
                    ["rewardCoin"] = coin,
                    ["Energy"] = profile == null ? 0 : Num(profile["Energy"]),
                    ["EnergyDanceReward"] = profile == null ? 0 : Num(profile["EnergyDanceReward"]),
                    ["EnergyAdded"] = energy,
                    ["EnergyUpdateTime"] = profile == null ? Now() : Num(profile["EnergyUpdateTime"]),
                });
            }
            if (room.Screen != null) Push(room.Screen, "notifyDanceEnd", new JsonObject { ["leaderboard"] = board });
        }

        // ---- navigation, unlocking, afk ----
        private static JsonObject Navigation(Session s, JsonObject r)
        {
            JsonObject body = (JsonObject)r.DeepClone();
            body.Remove("func");
            body.Remove("_rqid");
            body["sender"] = IdOf(s);
            return body;
        }

        private JsonObject NavigateInRoom(Session s, JsonObject r)
        {
            if (s.Room != null) PushRoom(s.Room, "notifyNavigate", Navigation(s, r), s);
            return new JsonObject();
        }

        private JsonObject UnlockSong(Session s, JsonObject r)
        {
            JsonObject profile = s.Player == null ? null : s.Player.Profile;
            string song = (string)r["song"];
            string mode = (string)r["mode"] == "touch" ? "touch" : "dance";
            string currency = (string)r["currency"] == "Diamond" ? "Diamond" : "Coin";
            JsonObject condition = SongSetting(Setting("songs") as JsonArray, song)?["unlockCondition"]?[mode] as JsonObject;
            if (profile == null || condition == null) return Error("invalid.song", "no song " + song + " to unlock");
            string listName = mode == "touch" ? "UnlockedTouchSongs" : "UnlockedDanceSongs";
            JsonArray unlocked = profile[listName] as JsonArray;
            if (unlocked == null) profile[listName] = unlocked = new JsonArray();
            int cost = (int?)condition[currency.ToLowerInvariant()] ?? 0;
            long balance = Num(profile[currency]);
            if (!string.Equals((string)condition["condition"], "PAY", StringComparison.OrdinalIgnoreCase) || cost <= 0)
            {
                return Error("condition_mismatch", "song " + song + " can't be bought with " + currency);
            }
            if (balance < cost) return Error("not_enough_" + currency.ToLowerInvariant(), "song " + song + " costs " + cost + " " + currency);
            profile[currency] = balance - cost;
            bool owned = false;
            foreach (JsonNode id in unlocked) owned |= (string)id == song;
            if (!owned) unlocked.Add(song);
            if (s.Room != null) PushRoom(s.Room, "notifyUnlockedSongs", new JsonObject { ["unlockedSongs"] = UnlockedSongs(s.Room) });
            return new JsonObject { ["changedData"] = new JsonObject { [currency] = -cost, [listName] = unlocked.DeepClone() } };
        }

        private JsonObject Afk(Session s, JsonObject r)
        {
            s.Afk = (bool?)r["enabled"] ?? false;
            if (s.Room != null) PushRoom(s.Room, "notifyAfk", new JsonObject { ["sender"] = IdOf(s), ["enabled"] = s.Afk }, s);
            return Ok();
        }

        /// <summary>A phone that drops leaves its room; a TV that drops closes its room and tells the
        /// phones linked to it (notifyScreenDisconnect).</summary>
        private void OnDanceSessionClosed(Session s)
        {
            if (!s.IsScreen)
            {
                LeaveRoom(s);
                return;
            }
            foreach (Session phone in s.Links) Push(phone, "notifyScreenDisconnect", new JsonObject());
            Room room = s.Room;
            if (room == null) return;
            room.Screen = null;
            foreach (Session m in room.Members.ToArray()) Push(m, "notifyRoomClose", new JsonObject { ["roomID"] = room.Id });
            CloseRoom(room);
        }
    }
}
