// The touch game's funcs: touchDanceStart (stamina, and the boosters of useItems: an owned one is
// consumed, one not owned is paid for at its items.json price; they count for the booster quests),
// touchDanceEnd (coins for the score, the player's best rating and score per song level, pushed back
// as notifyTouchRating; a game but the tutorial counts for the play-games quests),
// touchGetRating, and the leaderboard (touchGetLBRank, touchGetLBRange: best scores of one song
// level, highest first). Energy, currencies and items go through the meta area's helpers (Meta.cs:
// MetaCall, Charge, GiveItem), which also answers the revive's itemUse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Coins given per point of the final score.</summary>
        public const int TouchScorePerCoin = 5;

        private static readonly string[] touchRatings = { "f", "d", "c", "b", "a", "s", "ss", "sss" };

        /// <summary>Best score per "songID_level", per player id.</summary>
        private readonly Dictionary<string, Dictionary<string, int>> touchBoards = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>songLevels objects ({"1": {rating, allCombo, allPerfect}, ...}) per player id, then song.</summary>
        private readonly Dictionary<string, JsonObject> touchRatingsOf = new Dictionary<string, JsonObject>();

        partial void RegisterTouch()
        {
            On("touchDanceStart", TouchDanceStart);
            On("touchDanceEnd", TouchDanceEnd);
            On("touchGetRating", (s, r) =>
            {
                JsonObject levels = TouchSongLevels(s, (string)r["songID"]);
                Log("touchGetRating " + (string)r["songID"] + ": " + levels.ToJsonString());
                return new JsonObject { ["songID"] = (string)r["songID"], ["songLevels"] = levels.DeepClone() };
            });
            On("touchGetLBRank", TouchGetLBRank);
            On("touchGetLBRange", TouchGetLBRange);
        }

        private static int Int(JsonNode n, int def = 0)
        {
            double v;
            return n != null && double.TryParse(n.ToJsonString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? (int)Math.Round(v) : def;
        }

        /// <summary>Takes the stamina and the boosters of useItems (an owned one is used, one not owned
        /// is bought at its price and used); all or nothing.</summary>
        private JsonObject TouchDanceStart(Session s, JsonObject r)
        {
            return MetaCall(s, profile =>
            {
                bool tutorial = (bool?)r["isTutorial"] ?? false;
                int stamina = tutorial ? 0 : Int(Setting("energy")?["TouchCost"], 1);
                if (Int(profile["Energy"]) < stamina) return Error("not_enough_energy", "touch costs " + stamina + " energy");
                JsonObject trial = (JsonObject)profile.DeepClone();
                JsonObject changed = new JsonObject(), items = new JsonObject();
                int boosters = 0;
                foreach (JsonNode use in r["useItems"] as JsonArray ?? new JsonArray())
                {
                    string id = (string)use?["itemID"];
                    int count = Math.Max(1, Int(use?["count"], 1));
                    JsonObject item = MetaItem(id);
                    if (item == null) return Error("invalid.item", "no item " + id);
                    int missing = count - Int(trial["Items"]?[id]);
                    if (missing > 0 && Charge(trial, item["Price"]?["Currency"], Int(item["Price"]?["Cost"]) * missing, changed).ContainsKey("error"))
                    {
                        return Error("not_enough_currency", "can't pay for " + id);
                    }
                    JsonObject one = new JsonObject();
                    GiveItem(trial, id, Math.Max(0, missing) - count, one);
                    items[id] = Int(items[id]) + Math.Max(0, missing) - count;
                    if (IsBooster(item)) boosters += count;
                }
                if (items.Count > 0) changed["Items"] = items;
                trial["Energy"] = Int(trial["Energy"]) - stamina;
                foreach (KeyValuePair<string, JsonNode> e in trial) profile[e.Key] = e.Value?.DeepClone();
                if (boosters > 0) QuestEvent(s, "ITEM_USE", boosters, "touch");
                JsonObject reply = new JsonObject { ["changedData"] = changed };
                foreach (string k in new[] { "Energy", "EnergyDanceReward", "EnergyUpdateTime" }) reply[k] = profile[k]?.DeepClone();
                return reply;
            });
        }

        private JsonObject TouchSongLevels(Session s, string songID)
        {
            string id = s.Player == null ? "" : s.Player.Id;
            JsonObject songs;
            if (!touchRatingsOf.TryGetValue(id, out songs)) touchRatingsOf[id] = songs = new JsonObject();
            JsonObject levels = songs[songID ?? ""] as JsonObject;
            if (levels == null) songs[songID ?? ""] = levels = new JsonObject();
            return levels;
        }

        private JsonObject TouchDanceEnd(Session s, JsonObject r)
        {
            return MetaCall(s, profile => TouchEnd(s, profile, r));
        }

        private JsonObject TouchEnd(Session s, JsonObject profile, JsonObject r)
        {
            string song = (string)r["songID"] ?? "";
            string level = Int(r["songLevel"]).ToString();
            int score = Math.Max(0, Int(r["songScore"]));
            int reward = score / TouchScorePerCoin;
            Charge(profile, "Coin", -reward);

            Dictionary<string, int> board;
            if (!touchBoards.TryGetValue(song + "_" + level, out board)) touchBoards[song + "_" + level] = board = new Dictionary<string, int>();
            int best;
            if (!board.TryGetValue(s.Player.Id, out best) || score > best) board[s.Player.Id] = score;

            JsonObject levels = TouchSongLevels(s, song);
            JsonObject old = levels[level] as JsonObject ?? new JsonObject { ["rating"] = "", ["allCombo"] = false, ["allPerfect"] = false };
            string rating = (string)r["rating"] ?? "f";
            if (Array.IndexOf(touchRatings, rating) < Array.IndexOf(touchRatings, (string)old["rating"])) rating = (string)old["rating"];
            levels[level] = new JsonObject
            {
                ["rating"] = rating,
                ["allCombo"] = ((bool?)old["allCombo"] ?? false) || ((bool?)r["allCombo"] ?? false),
                ["allPerfect"] = ((bool?)old["allPerfect"] ?? false) || ((bool?)r["allPerfect"] ?? false),
            };
            Push(s, "notifyTouchRating", new JsonObject { ["songID"] = song, ["songLevels"] = levels.DeepClone() });
            if (!((bool?)r["isTutorial"] ?? false)) QuestEvent(s, "PLAY_GAMES", 1, "touch");
            List<string> moves = new List<string>();
            foreach (JsonNode m in r["validateData"]?["moves"] as JsonArray ?? new JsonArray()) moves.Add((string)m?["rating"]);
            Log("touchDanceEnd " + song + "/" + level + " by " + s.Player.Id + ": score " + score + ", rating " + (string)r["rating"]
                + ", dead " + !((bool?)r["isWin"] ?? true) + ", coins +" + reward + ", moves " + string.Join(",", moves));
            return new JsonObject { ["rewardCoin"] = reward };
        }

        /// <summary>A song level's board, best first: (player id, score, rank from 1).</summary>
        private List<Tuple<string, int, int>> TouchBoard(JsonObject r)
        {
            Dictionary<string, int> board;
            touchBoards.TryGetValue((string)r["songID"] + "_" + Int(r["songLevel"]), out board);
            List<Tuple<string, int, int>> list = new List<Tuple<string, int, int>>();
            if (board == null) return list;
            int rank = 0;
            foreach (KeyValuePair<string, int> e in board.OrderByDescending(e => e.Value).ThenBy(e => e.Key, StringComparer.Ordinal))
            {
                list.Add(Tuple.Create(e.Key, e.Value, ++rank));
            }
            return list;
        }

        private JsonObject TouchPlayers(string func, JsonObject r, IEnumerable<Tuple<string, int, int>> rows)
        {
            JsonArray players = new JsonArray();
            foreach (Tuple<string, int, int> row in rows)
            {
                players.Add(new JsonObject { ["id"] = row.Item1, ["rank"] = row.Item3, ["score"] = row.Item2 });
            }
            Log(func + " " + (string)r["songID"] + "/" + Int(r["songLevel"]) + ": " + players.ToJsonString());
            return new JsonObject { ["players"] = players };
        }

        private JsonObject TouchGetLBRank(Session s, JsonObject r)
        {
            HashSet<string> ids = new HashSet<string>();
            foreach (JsonNode id in r["playerIDs"] as JsonArray ?? new JsonArray()) ids.Add((string)id);
            return TouchPlayers("touchGetLBRank", r, TouchBoard(r).Where(row => ids.Contains(row.Item1)));
        }

        private JsonObject TouchGetLBRange(Session s, JsonObject r)
        {
            int from = Math.Max(1, Int(r["from"], 1)), to = Int(r["to"], 50);
            return TouchPlayers("touchGetLBRange", r, TouchBoard(r).Where(row => row.Item3 >= from && row.Item3 <= to));
        }
    }
}
