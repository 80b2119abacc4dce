// Monitor: the TV screen's funcs and the pushes only the TV reads. findConnectionID gives the screen
// a fresh link number (with its ttl); getPlayerProp the names and avatars of players (unless
// another area answers it); getFinalScore answers the scores of the screen's room; track
// and reportSongStatus are taken and logged; changeRoomOwner, kickPlayer and closeRoom (from the TV
// or the room's owner) change the room and tell its devices (notifyOwner, notifyLeaveRoom,
// notifyRoomClose). Built from what the phones send (after Dance.cs has handled it): a phone that
// links to a TV gives notifyMobileConnect{player}, a linked phone that drops
// notifyMobileDisconnect{player}; scores give notifyPerfects{playerID} at each 10th PERFECT in a
// row, and notifyStar{star} when every dancer of the room has reached the next star.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        private const int PerfectsInARow = 10;

        partial void RegisterMonitor()
        {
            On("findConnectionID", FindConnectionId);
            On("getFinalScore", GetFinalScore);
            On("track", (s, r) => { Log("track " + r.ToJsonString()); return Ok(); });
            On("reportSongStatus", (s, r) => { Log("song status " + r.ToJsonString()); return Ok(); });
            On("changeRoomOwner", ChangeRoomOwner);
            On("kickPlayer", KickPlayer);
            On("closeRoom", CloseRoomFunc);
            if (!handlers.ContainsKey("getPlayerProp")) On("getPlayerProp", GetPlayerProp);
            After("connectScreen", (s, r) => Push(s.Room == null ? null : s.Room.Screen, "notifyMobileConnect", new JsonObject { ["player"] = IdOf(s) }));
            After("startDance", NewDanceNews);
            After("score", ScreenScoreNews);
            SessionClosed += s =>
            {
                foreach (Session other in s.Links)
                {
                    if (other.IsScreen && !s.IsScreen) Push(other, "notifyMobileDisconnect", new JsonObject { ["player"] = IdOf(s) });
                }
            };
        }

        /// <summary>Runs then after the func's own handler, when that one did not answer an error.</summary>
        private void After(string func, Action<Session, JsonObject> then)
        {
            Handler inner;
            if (!handlers.TryGetValue(func, out inner)) return;
            handlers[func] = (s, r) =>
            {
                JsonObject reply = inner(s, r);
                if (reply == null || !reply.ContainsKey("error")) then(s, r);
                return reply;
            };
        }

        private JsonObject FindConnectionId(Session s, JsonObject request)
        {
            if (!s.IsScreen)
            {
                return Error("invalid.screen", "only a screen has a link number");
            }
            int id;
            do
            {
                id = 1000 + NextRandom(9000);
            }
            while (id == s.ConnectionId || FindScreen(id) != null);
            s.ConnectionId = id;
            Log("screen " + s.Id + " has the link number " + id);
            return new JsonObject { ["connectionID"] = id, ["ttl"] = Now() + LinkTtlMs };
        }

        private JsonObject GetFinalScore(Session s, JsonObject request)
        {
            JsonArray players = new JsonArray();
            if (s.Room != null)
            {
                foreach (Session m in s.Room.Members)
                {
                    players.Add(new JsonObject { ["id"] = IdOf(m), ["total"] = DancerOf(m).Score, ["final"] = DancerOf(m).Score });
                }
            }
            return new JsonObject { ["players"] = players };
        }

        /// <summary>The names and avatars of the players asked for (player and players), as the TV
        /// shows them beside each phone.</summary>
        private JsonObject GetPlayerProp(Session s, JsonObject request)
        {
            List<string> ids = new List<string> { (string)request["player"] };
            if (request["players"] is JsonArray more) foreach (JsonNode id in more) ids.Add((string)id);
            JsonArray players = new JsonArray();
            foreach (string id in ids)
            {
                Player p = FindPlayer(id);
                if (p == null) continue;
                JsonObject profile = p.Profile ?? new JsonObject();
                long avatar = Num(profile["CurAvatar"]);
                JsonNode owned = profile["UnlockedAvatars"]?[avatar.ToString()];
                players.Add(new JsonObject
                {
                    ["_id"] = p.Id,
                    ["name"] = p.Name,
                    ["Sex"] = p.Sex,
                    ["CurAvatar"] = avatar,
                    ["CurSkin"] = Num(profile["CurSkin"] ?? owned?["CurSkin"]),
                    ["Level"] = Math.Max(1, Num(owned?["Level"])),
                    ["Rank"] = Math.Max(1, Num(owned?["Rank"])),
                });
            }
            if (players.Count == 0) return Error("invalid.player", "no player " + request["player"]);
            return new JsonObject { ["players"] = players };
        }

        /// <summary>The room the TV or the room's owner may manage, or null.</summary>
        private static Room ManagedRoom(Session s)
        {
            Room room = s.Room;
            if (room == null) return null;
            return s.IsScreen || (string)room.Data["roomOwner"] == IdOf(s) ? room : null;
        }

        private static Session Member(Room room, string id)
        {
            return room.Members.Find(m => IdOf(m) == id);
        }

        private JsonObject ChangeRoomOwner(Session s, JsonObject request)
        {
            Room room = ManagedRoom(s);
            if (room == null) return Error("not_owner", "only the TV or the owner manages the room");
            Session owner = Member(room, (string)request["owner"]);
            if (owner == null) return Error("invalid.player", "no player " + request["owner"] + " in the room");
            room.Data["roomOwner"] = IdOf(owner);
            PushRoom(room, "notifyOwner", new JsonObject { ["roomOwner"] = IdOf(owner), ["unlockedSongs"] = UnlockedSongs(room) });
            return Ok();
        }

        private JsonObject KickPlayer(Session s, JsonObject request)
        {
            Room room = ManagedRoom(s);
            if (room == null) return Error("not_owner", "only the TV or the owner manages the room");
            Session kicked = Member(room, (string)request["player"]);
            if (kicked == null || kicked == s) return Error("invalid.player", "no player " + request["player"] + " to kick");
            Push(kicked, "notifyLeaveRoom", new JsonObject { ["sender"] = IdOf(kicked), ["unlockedSongs"] = new JsonArray() });
            LeaveRoom(kicked);
            return Ok();
        }

        private JsonObject CloseRoomFunc(Session s, JsonObject request)
        {
            Room room = ManagedRoom(s);
            if (room == null) return Error("not_owner", "only the TV or the owner closes the room");
            PushRoom(room, "notifyRoomClose", new JsonObject { ["roomID"] = room.Id }, s);
            foreach (Session m in room.Members) DancerOf(m).Dancing = false;
            CloseRoom(room);
            return Ok();
        }

        private void NewDanceNews(Session s, JsonObject request)
        {
            if (s.Room == null) return;
            foreach (Session m in s.Room.Members) m.Data["perfects"] = 0;
            if (s.Room.Screen != null) s.Room.Screen.Data["star"] = 0;
        }

        /// <summary>The TV's news from a phone's scores: its 10th PERFECT in a row, and the star every
        /// dancer has reached.</summary>
        private void ScreenScoreNews(Session s, JsonObject request)
        {
            Room room = s.Room;
            if (room == null || room.Screen == null) return;
            int perfects = s.Data.ContainsKey("perfects") ? (int)s.Data["perfects"] : 0;
            foreach (JsonNode move in (JsonArray)request["moves"])
            {
                perfects = (string)move["rating"] == "perfect" ? perfects + 1 : 0;
                if (perfects > 0 && perfects % PerfectsInARow == 0)
                {
                    Push(room.Screen, "notifyPerfects", new JsonObject { ["playerID"] = IdOf(s) });
                }
            }
            s.Data["perfects"] = perfects;
            List<Session> dancers = room.Members.FindAll(m => DancerOf(m).Dancing);
            int star = int.MaxValue;
            foreach (Session m in dancers) star = Math.Min(star, Math.Min(5, DancerOf(m).Score / 2000));
            int shown = room.Screen.Data.ContainsKey("star") ? (int)room.Screen.Data["star"] : 0;
            if (dancers.Count > 0 && star > shown)
            {
                room.Screen.Data["star"] = star;
                Push(room.Screen, "notifyStar", new JsonObject { ["star"] = star });
            }
        }
    }
}
