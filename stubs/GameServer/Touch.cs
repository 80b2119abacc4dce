// The touch game's funcs: touchDanceStart (stamina, and the boosters of useItems: an owned one is
// consumed, one not owned is paid for at its items.json price), touchDanceEnd (coins for the score,
// the player's best rating and score per song level, pushed back as notifyTouchRating),
// touchGetRating, and the leaderboard (touchGetLBRank, touchGetLBRange: best scores of one song
// level, highest first). itemBuy and itemUse are answered here too unless the meta area
// (Meta.cs, registered after this file) answers them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Coins given per point of the final score.</summary>
        public const int TouchScorePerCoin = 10;

        private static readonly string[] touchRatings = { "f", "d", "c", "b", "a", "s", "ss", "sss" };

        /// <summary>Best score per "songID_level", per player id.</summary>
        private readonly Dictionary<string, Dictionary<string, int>> touchBoards = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>songLevels objects ({"1": {rating, allCombo, allPerfect}, ...}) per player id, then song.</summary>
        private readonly Dictionary<string, JsonObject> touchRatingsOf = new Dictionary<string, JsonObject>();

        partial void RegisterTouch()
        {
            On("touchDanceStart", TouchDanceStart);
            On("touchDanceEnd", TouchDanceEnd);
            On("touchGetRating", (s, r) => new JsonObject { ["songID"] = (string)r["songID"], ["songLevels"] = TouchSongLevels(s, (string)r["songID"]).DeepClone() });
            On("touchGetLBRank", TouchGetLBRank);
            On("touchGetLBRange", TouchGetLBRange);
            On("itemBuy", ItemBuy);
            On("itemUse", ItemUse);
        }

        private static int Int(JsonNode n, int def = 0)
        {
            try { return n == null ? def : (int)Math.Round(n.GetValue<double>()); }
            catch (Exception) { return def; }
        }

        /// <summary>The items.json entry of an item, or null.</summary>
        private JsonObject ItemSettingOf(string itemID)
        {
            return itemID == null ? null : Setting("items")?["Items"]?[itemID] as JsonObject;
        }

        /// <summary>Takes an item's price from the profile into changed ({Coin|Diamond: -cost}); false when short.</summary>
        private bool Pay(JsonObject profile, JsonObject item, int count, JsonObject changed)
        {
            string currency = Int(item["Price"]?["Currency"]) == 2 ? "Diamond" : "Coin";
            int cost = Int(item["Price"]?["Cost"]) * count;
            int balance = Int(profile[currency]);
            if (balance < cost) return false;
            profile[currency] = balance - cost;
            changed[currency] = Int(changed[currency]) - cost;
            return true;
        }

        private static void AddItem(JsonObject profile, string itemID, int count, JsonObject changed)
        {
            JsonObject items = profile["Items"] as JsonObject;
            if (items == null) profile["Items"] = items = new JsonObject();
            items[itemID] = Int(items[itemID]) + count;
            JsonObject delta = changed["Items"] as JsonObject;
            if (delta == null) changed["Items"] = delta = new JsonObject();
            delta[itemID] = Int(delta[itemID]) + count;
        }

        private JsonObject TouchDanceStart(Session s, JsonObject r)
        {
            JsonObject profile = s.Player == null ? null : s.Player.Profile;
            if (profile == null) return Error("invalid.player", "no player");
            bool tutorial = (bool?)r["isTutorial"] ?? false;
            int stamina = tutorial ? 0 : Int(Setting("energy")?["TouchCost"], 1);
            if (Int(profile["Energy"]) < stamina) return Error("not_enough_energy", "touch costs " + stamina + " energy");
            JsonObject trial = (JsonObject)profile.DeepClone();
            JsonObject changed = new JsonObject();
            foreach (JsonNode use in r["useItems"] as JsonArray ?? new JsonArray())
            {
                string id = (string)use?["itemID"];
                int count = Math.Max(1, Int(use?["count"], 1));
                JsonObject item = ItemSettingOf(id);
                if (item == null) return Error("invalid.item", "no item " + id);
                int owned = Int(trial["Items"]?[id]);
                if (owned < count && !Pay(trial, item, count - owned, changed)) return Error("not_enough_currency", "can't pay for " + id);
                if (owned < count) AddItem(trial, id, count - owned, changed);
                AddItem(trial, id, -count, changed);
            }
            trial["Energy"] = Int(trial["Energy"]) - stamina;
            trial["EnergyUpdateTime"] = Now();
            s.Player.Profile = trial;
            JsonObject reply = new JsonObject { ["changedData"] = changed };
            foreach (string k in new[] { "Energy", "EnergyDanceReward", "EnergyUpdateTime" }) reply[k] = trial[k]?.DeepClone();
            return reply;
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
            JsonObject profile = s.Player == null ? null : s.Player.Profile;
            if (profile == null) return Error("invalid.player", "no player");
            string song = (string)r["songID"] ?? "";
            string level = Int(r["songLevel"]).ToString();
            int score = Math.Max(0, Int(r["songScore"]));
            int reward = score / TouchScorePerCoin;
            profile["Coin"] = Int(profile["Coin"]) + reward;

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

        private static JsonObject TouchPlayers(IEnumerable<Tuple<string, int, int>> rows)
        {
            JsonArray players = new JsonArray();
            foreach (Tuple<string, int, int> row in rows)
            {
                players.Add(new JsonObject { ["id"] = row.Item1, ["rank"] = row.Item3, ["score"] = row.Item2 });
            }
            return new JsonObject { ["players"] = players };
        }

        private JsonObject TouchGetLBRank(Session s, JsonObject r)
        {
            HashSet<string> ids = new HashSet<string>();
            foreach (JsonNode id in r["playerIDs"] as JsonArray ?? new JsonArray()) ids.Add((string)id);
            return TouchPlayers(TouchBoard(r).Where(row => ids.Contains(row.Item1)));
        }

        private JsonObject TouchGetLBRange(Session s, JsonObject r)
        {
            int from = Math.Max(1, Int(r["from"], 1)), to = Int(r["to"], 50);
            return TouchPlayers(TouchBoard(r).Where(row => row.Item3 >= from && row.Item3 <= to));
        }

        /// <summary>itemBuy{itemID, count}: pays the price and adds the items.</summary>
        private JsonObject ItemBuy(Session s, JsonObject r)
        {
            JsonObject profile = s.Player == null ? null : s.Player.Profile;
            string id = (string)r["itemID"];
            JsonObject item = ItemSettingOf(id);
            if (profile == null || item == null) return Error("invalid.item", "no item " + id);
            int count = Math.Max(1, Int(r["count"], 1));
            JsonObject changed = new JsonObject();
            if (!Pay(profile, item, count, changed)) return Error("not_enough_currency", "can't pay for " + id);
            AddItem(profile, id, count, changed);
            return new JsonObject { ["changedData"] = changed };
        }

        /// <summary>itemUse{itemID}: uses an owned item, or pays its price for one used at once.</summary>
        private JsonObject ItemUse(Session s, JsonObject r)
        {
            JsonObject profile = s.Player == null ? null : s.Player.Profile;
            string id = (string)r["itemID"];
            JsonObject item = ItemSettingOf(id);
            if (profile == null || item == null) return Error("invalid.item", "no item " + id);
            JsonObject changed = new JsonObject();
            if (Int(profile["Items"]?[id]) > 0) AddItem(profile, id, -1, changed);
            else if (!Pay(profile, item, 1, changed)) return Error("not_enough_currency", "can't pay for " + id);
            return new JsonObject { ["changedData"] = changed };
        }
    }
}
