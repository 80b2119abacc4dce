// The meta funcs of the stand-in: a new profile gets the first avatar of avatars.json, starting
// coins, diamonds and energy (energy.json's EnergyCap), a new player the mails of mails.json; energy comes back over time
// by energy.json (DeltaIntervalSec, DeltaAmount, up to the cap) and is bought (energyBuy); items
// are bought (itemBuy) and used (itemUse: an owned one, else bought and used at once, giving its
// "Contains"); daily quests count the events (BUY_ENERGY; ITEM_USE of a booster, here or at a touch
// game's start; PLAY_GAMES of a dance or touch game in the quest's Mode), push notifyQuestComplete
// and give their rewards once (questReward); mails (getMails, readMails with their items,
// deleteMails); avatars (avatarBuy, avatarLevelUp up to the rank's MaxLevel, avatarRankUp up to
// rank 3, avatarEquipt, avatarBuySkin); cash goods (cashBuyOrders, cashBuyInit, cashBuyPayCallback,
// cashBuyResult, cashBuyCancel) stay unpaid; addCurrency and addEnergy. Each change is answered with
// changedData as the client applies it: Coin and Diamond as the amount added, Energy absolute with
// EnergyUpdateTime, Item {itemID, count added}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        public int StartCoin = 500;
        public int StartDiamond = 50;
        public int StartEnergy = 5;
        private const int MaxRank = 3;
        private const int BoosterType = 1;

        /// <summary>Whether an item of items.json is a booster (Type 1), which the booster quests count.</summary>
        private static bool IsBooster(JsonNode item) { return Num(item["Type"], 0) == BoosterType; }
        private int nextMailId = 1;
        private int nextOrderId = 1;
        private readonly HashSet<string> welcomed = new HashSet<string>();

        partial void RegisterMeta()
        {
            ProfileCreated += NewMetaProfile;
            On("energyBuy", EnergyBuy);
            On("addEnergy", (s, r) => MetaCall(s, p => { GiveEnergy(p, (int)Num(r["amount"], 0)); return new JsonObject { ["Energy"] = Num(p["Energy"]) }; }));
            On("addCurrency", (s, r) => MetaCall(s, p => Changed(Charge(p, (string)r["currency"], -((int)Num(r["amount"], 0))))));
            On("itemBuy", MetaItemBuy);
            On("itemUse", MetaItemUse);
            On("questReward", QuestReward);
            On("getMails", GetMails);
            On("readMails", ReadMails);
            On("deleteMails", DeleteMails);
            On("avatarBuy", AvatarBuy);
            On("avatarLevelUp", AvatarLevelUp);
            On("avatarRankUp", AvatarRankUp);
            On("avatarEquipt", AvatarEquip);
            On("avatarBuySkin", AvatarBuySkin);
            On("cashBuyOrders", (s, r) => MetaCall(s, p => new JsonObject { ["orders"] = Orders(p).DeepClone() }));
            On("cashBuyInit", CashBuyInit);
            On("cashBuyPayCallback", (s, r) => MetaCall(s, p => Ok()));
            On("cashBuyResult", CashBuyResult);
            On("cashBuyCancel", (s, r) => MetaCall(s, p => { RemoveOrder(p, (string)r["orderID"]); return Ok(); }));
        }

        private void NewMetaProfile(Player player)
        {
            JsonObject p = player.Profile;
            JsonObject energy = Setting("energy") as JsonObject;
            int cap = energy == null ? 0 : ((int)Num(energy["EnergyCap"], 0));
            p["Coin"] = StartCoin;
            p["Diamond"] = StartDiamond;
            p["EnergyCap"] = cap;
            p["Energy"] = Math.Min(StartEnergy, cap);
            p["EnergyUpdateTime"] = Now();
            JsonObject avatars = new JsonObject();
            JsonArray list = Setting("avatars")?["Avatars"] as JsonArray;
            int first = list == null || list.Count == 0 ? 0 : ((int)Num(list[0]["AvatarID"], 0));
            if (first != 0)
            {
                avatars[first.ToString()] = new JsonObject { ["Level"] = 1, ["Rank"] = 1, ["CurSkin"] = 0, ["UnlockedSkins"] = new JsonArray(0) };
            }
            p["CurAvatar"] = first;
            p["UnlockedAvatars"] = avatars;
            p["Quests"] = NewQuests();
        }

        /// <summary>Runs a meta func for a logged-in player with a profile, whose energy and daily
        /// quests are brought up to date first.</summary>
        private JsonObject MetaCall(Session s, Func<JsonObject, JsonObject> body)
        {
            if (s.Player == null || s.Player.Profile == null)
            {
                return Error("invalid.player", "not logged in");
            }
            JsonObject p = s.Player.Profile;
            Regenerate(p);
            if (QuestDay(Now()) != QuestDay(Num(p["Quests"]?["LastUpdateMs"], 0)))
            {
                p["Quests"] = NewQuests();
            }
            JsonObject reply = body(p);
            JsonObject changed = reply == null ? null : reply["changedData"] as JsonObject;
            if (changed != null && changed.ContainsKey("Energy"))
            {
                changed["EnergyUpdateTime"] = Num(p["EnergyUpdateTime"]);
                changed["EnergyDanceReward"] = (int)Num(p["EnergyDanceReward"], 0);
            }
            return reply;
        }

        /// <summary>A number of the JSON (parsed, or put there as int or long), or def when absent.</summary>
        private static long Num(JsonNode n, long def = 0)
        {
            return n == null ? def : long.Parse(n.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        private static long? Opt(JsonNode n)
        {
            return n == null ? (long?)null : Num(n);
        }

        private static JsonObject Changed(JsonObject changedData)
        {
            return changedData.ContainsKey("error") ? changedData : new JsonObject { ["changedData"] = changedData };
        }

        // ---- currencies and energy ----
        /// <summary>Takes cost of the currency (a name or the settings' number) from the profile; a
        /// negative cost adds. Gives the changedData, or an error when the balance is too small.</summary>
        private static JsonObject Charge(JsonObject p, JsonNode currency, int cost, JsonObject changed = null)
        {
            string name = CurrencyName(currency);
            changed = changed ?? new JsonObject();
            if (name == null || cost == 0)
            {
                return changed;
            }
            long have = Num(p[name], 0);
            if (have < cost)
            {
                return Error("no_currency_" + name.ToLowerInvariant(), "not enough " + name);
            }
            p[name] = have - cost;
            changed[name] = ((int)Num(changed[name], 0)) - cost;
            return changed;
        }

        private static string CurrencyName(JsonNode currency)
        {
            if (currency == null) return null;
            string s = currency.ToString();
            if (s == "1" || s == "Coin") return "Coin";
            if (s == "2" || s == "Diamond") return "Diamond";
            return null;
        }

        private JsonObject EnergySetting()
        {
            return Setting("energy") as JsonObject ?? new JsonObject();
        }

        /// <summary>Adds the energy that came back since EnergyUpdateTime, one DeltaAmount per
        /// DeltaIntervalSec up to the cap; a full bar keeps its clock at now.</summary>
        private void Regenerate(JsonObject p)
        {
            JsonObject e = EnergySetting();
            long interval = ((int)Num(e["DeltaIntervalSec"], 0)) * 1000L;
            long energy = Num(p["Energy"], 0), cap = Num(p["EnergyCap"], 0), since = Num(p["EnergyUpdateTime"], Now());
            long now = Now();
            if (interval <= 0 || energy >= cap)
            {
                p["EnergyUpdateTime"] = now;
                return;
            }
            long steps = (now - since) / interval;
            long added = Math.Min(steps * ((int)Num(e["DeltaAmount"], 1)), cap - energy);
            p["Energy"] = energy + added;
            p["EnergyUpdateTime"] = energy + added >= cap ? now : since + steps * interval;
        }

        private static void GiveEnergy(JsonObject p, int amount)
        {
            p["Energy"] = Math.Max(0, (Num(p["Energy"], 0)) + amount);
        }

        private JsonObject EnergyBuy(Session s, JsonObject r)
        {
            return MetaCall(s, p =>
            {
                JsonObject e = EnergySetting();
                JsonObject changed = Charge(p, e["Price"]?["Currency"], (int)Num(e["Price"]?["Cost"], 0));
                if (changed.ContainsKey("error")) return changed;
                GiveEnergy(p, (int)Num(e["BuyAmount"], 1));
                changed["Energy"] = Num(p["Energy"]);
                QuestEvent(s, "BUY_ENERGY", 1);
                return Changed(changed);
            });
        }

        // ---- items ----
        private JsonObject MetaItem(string id)
        {
            return id == null ? null : Setting("items")?["Items"]?[id] as JsonObject;
        }

        private static void GiveItem(JsonObject p, string id, int count, JsonObject changed)
        {
            JsonObject items = p["Items"] as JsonObject;
            if (items == null) p["Items"] = items = new JsonObject();
            items[id] = ((int)Num(items[id], 0)) + count;
            changed["Item"] = new JsonObject { ["itemID"] = id, ["count"] = count };
        }

        private JsonObject MetaItemBuy(Session s, JsonObject r)
        {
            return MetaCall(s, p =>
            {
                string id = (string)r["itemID"];
                int count = Math.Max(1, (int)Num(r["count"], 1));
                JsonObject item = MetaItem(id);
                if (item == null) return Error("invalid.item", "no item " + id);
                JsonObject changed = Charge(p, item["Price"]?["Currency"], ((int)Num(item["Price"]?["Cost"], 0)) * count);
                if (changed.ContainsKey("error")) return changed;
                GiveItem(p, id, count, changed);
                return Changed(changed);
            });
        }

        /// <summary>Uses one owned item, or buys and uses one at once (the shop's immediate goods);
        /// its "Contains" currencies and energy go to the profile.</summary>
        private JsonObject MetaItemUse(Session s, JsonObject r)
        {
            return MetaCall(s, p =>
            {
                string id = (string)r["itemID"];
                JsonObject item = MetaItem(id);
                if (item == null) return Error("invalid.item", "no item " + id);
                JsonObject changed;
                if (((int)Num(p["Items"]?[id], 0)) > 0)
                {
                    changed = new JsonObject();
                    GiveItem(p, id, -1, changed);
                }
                else
                {
                    changed = Charge(p, item["Price"]?["Currency"], (int)Num(item["Price"]?["Cost"], 0));
                    if (changed.ContainsKey("error")) return changed;
                }
                JsonObject contains = item["Contains"] as JsonObject;
                if (contains != null)
                {
                    foreach (KeyValuePair<string, JsonNode> c in contains)
                    {
                        if (c.Key == "Energy")
                        {
                            GiveEnergy(p, (int)Num(c.Value));
                            changed["Energy"] = Num(p["Energy"]);
                        }
                        else Charge(p, c.Key, -(int)Num(c.Value), changed);
                    }
                }
                if (IsBooster(item)) QuestEvent(s, "ITEM_USE", 1);
                return Changed(changed);
            });
        }

        // ---- daily quests ----
        /// <summary>The quest day of a time: days counted from gameplay.json's QuestRefreshTime (UTC).</summary>
        private long QuestDay(long ms)
        {
            long offset = 0;
            string refresh = Setting("gameplay")?["QuestRefreshTime"]?.ToString();
            TimeSpan t;
            if (refresh != null && TimeSpan.TryParse(refresh, System.Globalization.CultureInfo.InvariantCulture, out t)) offset = (long)t.TotalMilliseconds;
            return (ms - offset) / (24L * 3600 * 1000);
        }

        private JsonObject NewQuests()
        {
            JsonObject stats = new JsonObject { ["playGamesCount"] = 0, ["win"] = 0, ["lose"] = 0, ["starMax"] = 0, ["scoreCount"] = 0, ["perfectCount"] = 0, ["itemUseCount"] = 0, ["feverCount"] = 0 };
            return new JsonObject
            {
                ["LastUpdate"] = DateTimeOffset.FromUnixTimeMilliseconds(Now()).UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                ["LastUpdateMs"] = Now(),
                ["Complete"] = new JsonArray(), ["Reward"] = new JsonArray(), ["Progress"] = new JsonObject(),
                ["Public"] = new JsonObject(), ["Touch"] = stats.DeepClone(), ["Dance"] = stats,
            };
        }

        /// <summary>Counts an event for the quests that ask for it (quests.json's TriggerEvents name
        /// it; with a game mode, only those whose Mode lists it) and pushes notifyQuestComplete for
        /// each one it finishes.</summary>
        private void QuestEvent(Session s, string eventName, int amount, string mode = null)
        {
            JsonObject config = Setting("quests") as JsonObject;
            JsonObject quests = s.Player.Profile["Quests"] as JsonObject;
            long? trigger = Opt(config?["TriggerEvents"]?[eventName]);
            if (config == null || quests == null || trigger == null || !(config["Quests"] is JsonObject all)) return;
            JsonArray complete = (JsonArray)quests["Complete"];
            JsonObject progress = (JsonObject)quests["Progress"];
            foreach (KeyValuePair<string, JsonNode> q in all)
            {
                if (Opt(q.Value["Requirement"]?["Event"]) != trigger || Listed(complete, q.Key)
                    || (mode != null && q.Value["Mode"] is JsonArray modes && !Listed(modes, mode))) continue;
                int done = ((int)Num(progress[q.Key], 0)) + amount;
                progress[q.Key] = done;
                if (done < ((int)Num(q.Value["Requirement"]?["EventValue"], 1))) continue;
                complete.Add(q.Key);
                Push(s, "notifyQuestComplete", new JsonObject { ["questID"] = q.Key });
            }
        }

        private static bool Listed(JsonArray list, string value)
        {
            foreach (JsonNode n in list) if ((string)n == value) return true;
            return false;
        }

        private JsonObject QuestReward(Session s, JsonObject r)
        {
            return MetaCall(s, p =>
            {
                string id = (string)r["questID"];
                JsonObject quest = Setting("quests")?["Quests"]?[id] as JsonObject;
                JsonObject quests = (JsonObject)p["Quests"];
                if (quest == null) return Error("invalid.quest", "no quest " + id);
                if (!Listed((JsonArray)quests["Complete"], id)) return Error("quest.unfinished", "quest " + id + " is not finished");
                if (Listed((JsonArray)quests["Reward"], id)) return Error("quest.rewarded", "quest " + id + " was rewarded");
                ((JsonArray)quests["Reward"]).Add(id);
                JsonObject changed = new JsonObject();
                if (quest["Rewards"] is JsonObject rewards)
                {
                    foreach (KeyValuePair<string, JsonNode> c in rewards) Charge(p, c.Key, -(int)Num(c.Value), changed);
                }
                return Changed(changed);
            });
        }

        /// <summary>The player's mails; a new player finds those of mails.json (beside FilesFolder),
        /// each with its items, the first the newest.</summary>
        private JsonObject GetMails(Session s, JsonObject r)
        {
            if (s.Player == null) return Error("invalid.player", "not logged in");
            string path = Path.Combine(Path.GetDirectoryName(FilesFolder), "mails.json");
            if (welcomed.Add(s.Player.Id) && File.Exists(path))
            {
                JsonArray mails = (JsonArray)JsonNode.Parse(File.ReadAllText(path));
                for (int i = 0; i < mails.Count; i++)
                {
                    JsonObject m = (JsonObject)mails[i].DeepClone();
                    m["_id"] = "mail" + nextMailId++;
                    m["time"] = Now() - i * 1000L;
                    m["expire"] = Now() + Num(m["expireDays"], 7) * 24 * 3600 * 1000;
                    m["read"] = 0;
                    m.Remove("expireDays");
                    s.Player.Mails.Add(m);
                }
            }
            return new JsonObject { ["mails"] = MailList(s.Player) };
        }

        // ---- mail ----
        /// <summary>The player's mails that have not expired, as the client reads them.</summary>
        private static JsonArray MailList(Player player)
        {
            player.Mails.RemoveAll(m => (Num(m["expire"], 0)) < Now());
            JsonArray list = new JsonArray();
            foreach (JsonObject m in player.Mails) list.Add(m.DeepClone());
            return list;
        }

        private List<JsonObject> Mails(Player player, JsonObject r)
        {
            List<JsonObject> found = new List<JsonObject>();
            if (!(r["ids"] is JsonArray ids)) return found;
            foreach (JsonObject m in player.Mails)
                if (Listed(ids, (string)m["_id"])) found.Add(m);
            return found;
        }

        /// <summary>Marks the mails read and gives their items (once: a read mail gives nothing more).</summary>
        private JsonObject ReadMails(Session s, JsonObject r)
        {
            return MetaCall(s, p =>
            {
                JsonObject changed = new JsonObject();
                foreach (JsonObject m in Mails(s.Player, r))
                {
                    if (Opt(m["read"]) != 0) continue;
                    m["read"] = 1;
                    if (!(m["items"] is JsonArray items)) continue;
                    foreach (JsonNode item in items)
                    {
                        string type = (string)item["itemType"];
                        int count = (int)Num(item["count"], 0);
                        if (type == "Energy")
                        {
                            GiveEnergy(p, count);
                            changed["Energy"] = Num(p["Energy"]);
                        }
                        else if (type == "Booster") GiveItem(p, (string)item["itemID"], count, changed);
                        else Charge(p, type, -count, changed);
                    }
                }
                return Changed(changed);
            });
        }

        private JsonObject DeleteMails(Session s, JsonObject r)
        {
            return MetaCall(s, p =>
            {
                foreach (JsonObject m in Mails(s.Player, r))
                {
                    if (Opt(m["read"]) == 0 && m["items"] is JsonArray items && items.Count > 0) return Error("mail.unclaimed", "take the mail's items first");
                }
                foreach (JsonObject m in Mails(s.Player, r)) s.Player.Mails.Remove(m);
                return Changed(new JsonObject());
            });
        }

        // ---- avatars ----
        private JsonObject AvatarSetting(int id)
        {
            if (Setting("avatars")?["Avatars"] is JsonArray list)
                foreach (JsonNode a in list) if (Opt(a["AvatarID"]) == id) return (JsonObject)a;
            return null;
        }

        /// <summary>Runs an avatar change on an owned avatar (or, with own false, one not owned yet).</summary>
        private JsonObject AvatarCall(Session s, JsonObject r, bool own, Func<JsonObject, JsonObject, JsonObject, JsonObject> body)
        {
            return MetaCall(s, p =>
            {
                int id = (int)Num(r["avatarID"], 0);
                JsonObject setting = AvatarSetting(id);
                JsonObject owned = p["UnlockedAvatars"]?[id.ToString()] as JsonObject;
                if (setting == null) return Error("invalid.avatar", "no avatar " + id);
                if (own != (owned != null)) return Error(own ? "avatar.locked" : "avatar.owned", "avatar " + id);
                return body(p, setting, owned);
            });
        }

        private JsonObject AvatarBuy(Session s, JsonObject r)
        {
            return AvatarCall(s, r, false, (p, setting, owned) =>
            {
                JsonObject changed = Charge(p, setting["UnlockRequirement"]?["Currency"], (int)Num(setting["UnlockRequirement"]?["Cost"], 0));
                if (changed.ContainsKey("error")) return changed;
                p["UnlockedAvatars"][setting["AvatarID"].ToString()] = new JsonObject { ["Level"] = 1, ["Rank"] = 1, ["CurSkin"] = 0, ["UnlockedSkins"] = new JsonArray(0) };
                return Changed(changed);
            });
        }

        private JsonObject AvatarLevelUp(Session s, JsonObject r)
        {
            return AvatarCall(s, r, true, (p, setting, owned) =>
            {
                int level = (int)Num(owned["Level"]), rank = (int)Num(owned["Rank"]);
                int max = (int)Num(setting["Ranks"]?[rank.ToString()]?["MaxLevel"], 0);
                if (level >= max) return Error("avatar.max_level", "level " + level + " is the most for rank " + rank);
                JsonNode cost = setting["Levels"]?[(level + 1).ToString()]?["LevelUpRequirement"];
                JsonObject changed = Charge(p, cost?["Currency"], (int)Num(cost?["Cost"], 0));
                if (changed.ContainsKey("error")) return changed;
                owned["Level"] = level + 1;
                return Changed(changed);
            });
        }

        private JsonObject AvatarRankUp(Session s, JsonObject r)
        {
            return AvatarCall(s, r, true, (p, setting, owned) =>
            {
                int level = (int)Num(owned["Level"]), rank = (int)Num(owned["Rank"]);
                if (rank >= MaxRank) return Error("avatar.max_rank", "rank " + rank + " is the highest");
                if (level < ((int)Num(setting["Ranks"]?[rank.ToString()]?["MaxLevel"], 0))) return Error("avatar.level_low", "reach the rank's top level first");
                JsonNode cost = setting["Ranks"]?[(rank + 1).ToString()]?["RankUpRequirement"];
                JsonObject changed = Charge(p, cost?["Currency"], (int)Num(cost?["Cost"], 0));
                if (changed.ContainsKey("error")) return changed;
                owned["Rank"] = rank + 1;
                return Changed(changed);
            });
        }

        private static JsonObject SkinSetting(JsonObject avatar, int skin)
        {
            if (avatar["Skins"] is JsonArray skins)
                foreach (JsonNode k in skins) if (Opt(k["SkinID"]) == skin) return (JsonObject)k;
            return null;
        }

        private JsonObject AvatarBuySkin(Session s, JsonObject r)
        {
            return AvatarCall(s, r, true, (p, setting, owned) =>
            {
                int skin = (int)Num(r["skinID"], -1);
                JsonObject skinSetting = SkinSetting(setting, skin);
                JsonArray unlocked = (JsonArray)owned["UnlockedSkins"];
                if (skinSetting == null) return Error("invalid.skin", "no skin " + skin);
                foreach (JsonNode k in unlocked) if ((int)Num(k) == skin) return Error("skin.owned", "skin " + skin);
                JsonObject changed = Charge(p, skinSetting["UnlockRequirement"]?["Currency"], (int)Num(skinSetting["UnlockRequirement"]?["Cost"], 0));
                if (changed.ContainsKey("error")) return changed;
                unlocked.Add(skin);
                changed["UnlockedSkin"] = skin;
                return Changed(changed);
            });
        }

        /// <summary>Equips an owned avatar with one of its unlocked skins (onlySkin: the skin alone).</summary>
        private JsonObject AvatarEquip(Session s, JsonObject r)
        {
            return AvatarCall(s, r, true, (p, setting, owned) =>
            {
                int skin = (int)Num(r["skinID"], Num(owned["CurSkin"]));
                bool skinOk = skin == 0;
                foreach (JsonNode k in (JsonArray)owned["UnlockedSkins"]) skinOk |= (int)Num(k) == skin;
                if (!skinOk) return Error("skin.locked", "skin " + skin);
                owned["CurSkin"] = skin;
                JsonObject changed = new JsonObject { ["CurSkin"] = skin };
                if (!((bool?)r["onlySkin"] ?? false))
                {
                    p["CurAvatar"] = (int)Num(setting["AvatarID"]);
                    changed["CurAvatar"] = (int)Num(setting["AvatarID"]);
                }
                return Changed(changed);
            });
        }

        // ---- cash goods: orders are made but never paid here ----
        private static JsonArray Orders(JsonObject p)
        {
            if (!(p["CashOrders"] is JsonArray orders)) p["CashOrders"] = orders = new JsonArray();
            return orders;
        }

        private static void RemoveOrder(JsonObject p, string orderID)
        {
            JsonArray orders = Orders(p);
            for (int i = orders.Count - 1; i >= 0; i--) if ((string)orders[i]["orderID"] == orderID) orders.RemoveAt(i);
        }

        private JsonObject CashBuyInit(Session s, JsonObject r)
        {
            return MetaCall(s, p =>
            {
                string item = (string)r["itemID"];
                if (Setting("cashItems")?["Items"]?[item] == null) return Error("invalid.item", "no cash item " + item);
                string id = "order" + nextOrderId++;
                Orders(p).Add(new JsonObject { ["orderID"] = id, ["sn"] = "sn" + id, ["itemID"] = item, ["status"] = "pay_init" });
                return new JsonObject { ["sdkReturn"] = new JsonObject { ["orderID"] = id, ["sn"] = "sn" + id } };
            });
        }

        /// <summary>No payment ever arrives here: the order stays unpaid and nothing is given.</summary>
        private JsonObject CashBuyResult(Session s, JsonObject r)
        {
            return MetaCall(s, p =>
            {
                JsonObject reply = Error("unpaid", "order " + (string)r["orderID"] + " is not paid");
                reply["retry"] = false;
                return reply;
            });
        }
    }
}
