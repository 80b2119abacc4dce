/*
 * MetaTests runs Player scripts against the server, reads the labels the client prints, and checks
 * the profile the server stores through Profile. MetaRuleTests calls the game's managers
 * in-process with the settings files under StreamingAssets/Setting and with hand-built JSON, and
 * sits in the Engine collection. NewPlayer builds the shared opening script, and most tests then
 * append clicks and text reads. Tests that need state across runs pass one data folder to several
 * Player runs. Reads of server state take server.Sync.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Game.Tests.Support;
using GameServer;
using JalveVia;
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The meta layer: agreements, energy, shop, quests, mail, avatars, buffs, cash
    /// goods, each from the start through the Player against the server stand-in; then its rules.</summary>
    public class MetaTests
    {
        /// <summary>
        /// Starts from GameRun.EnterDance and then accepts the agreement and switches to account
        /// mode, so the login form comes next.
        /// </summary>
        private const string ToLogin = GameRun.EnterDance + "click m_buttonAceept\ncall LoginPage.handleSwitchAccountMode\n";

        /// <summary>From the start to the home page of a new player (500 coins, 50 diamonds, 5/20 energy).</summary>
        private static string NewPlayer(string name, string login = null)
        {
            // By default it types the name as the account; a caller can pass another login such as
            // GameRun.SdkLogin. The name is also the character name, which is how Profile finds
            // the player.
            return (login ?? ToLogin + "type inputUserName " + name + "\nclick loginButton\n") + "until PLAYER_CREATE_PAGE 60\nwait 1\ntype inputPlayerName " + name
                + "\nclick buttonConfirmPlayerName\nwait 2\nclick avatar1\nclick buttonConfirmAvatar\nwait 4\nclick phase_FinalSuccess\nuntil HOME 60\nwait 4\n";
        }

        /// <summary>Asserts the Player printed this, showing the whole output when it did not.</summary>
        private static void Has(string output, string expected)
        {
            // The whole output goes into the failure message, unlike the shorter helper in
            // ConnectionTests.
            Assert.True(output.Contains(expected), "missing [" + expected + "] in:\n" + output);
        }

        private static JsonObject Profile(Server server, string name)
        {
            // First throws when no player has that name. DeepClone gives a copy that later server
            // changes can't alter.
            lock (server.Sync) return (JsonObject)server.Players.Values.First(p => p.Name == name).Profile.DeepClone();
        }

        [Fact]
        public void AgreementDeclineQuitsAndAcceptIsStored()
        {
            using (Server server = GameRun.StartServer())
            {
                // All three runs share this folder, so the agreement answer outlives each run.
                string data = Path.Combine(Path.GetTempPath(), "meta-agree-" + Guid.NewGuid().ToString("N"));
                string declined = GameRun.Player(server, GameRun.EnterDance + "text m_content\nclick m_buttonDecline\nwait 2\npages\nquit", dataFolder: data);
                Has(declined, "> text m_content: 用户协议");
                // Declining quits the app before the pages command runs, so no page line is
                // printed.
                Assert.DoesNotContain("> current page", declined);

                GameRun.Player(server, GameRun.EnterDance + "click m_buttonAceept\nquit", dataFolder: data);
                // After the accept in the second run, the third run goes straight to the server
                // page and no accept button appears.
                string again = GameRun.Player(server, GameRun.EnterDance + "pages\nquit", dataFolder: data);
                Has(again, "current page CHOOSE_SERVER");
                Assert.DoesNotContain("m_buttonAceept", again);
            }
        }

        [Fact]
        public void BuyEnergyWithDiamondsFinishesTheQuestWhichIsClaimed()
        {
            using (Server server = GameRun.StartServer())
            {
                // From 5 energy and 50 diamonds, buying adds 10 energy for 10 diamonds (5→15,
                // 50→40). Claiming the quest then raises coins from 500 to 600.
                string output = GameRun.Player(server, NewPlayer("nrg") + "text energyText\ntext playerPointTimer\ncall TopBar.AddPlayPoint\nwait 1\n"
                    + "click m_buyBtn\nwait 10\ntext energyText\ntext diamondText\nclick questButton\nwait 2\nclick receiveButton\nwait 10\ntext jdcoinText\nquit", 150);
                Has(output, "> text energyText: 5/20");
                // The refill timer must read 04:xx or 05:xx.
                Assert.Matches(@"> text playerPointTimer: 0[45]:\d\d", output);
                Has(output, "> text energyText: 15/20");
                Has(output, "> text diamondText: 40");
                Has(output, "> text jdcoinText: 600");
                JsonObject profile = Profile(server, "nrg");
                // buy_energy sits first in the Reward list, so its reward was claimed.
                Assert.Equal("buy_energy", (string)profile["Quests"]["Reward"][0]);
            }
        }

        [Fact]
        public void ShopBuysAndUsesAnItem()
        {
            using (Server server = GameRun.StartServer())
            {
                // The coin pack costs 10 diamonds (50→40) and adds 1000 coins (500→1500).
                string output = GameRun.Player(server, NewPlayer("shopper") + "click shopButton\nwait 2\nclick BuyButton\nwait 1\nclick OKButton(Clone)\nwait 10\n"
                    + "text jdcoinText\ntext diamondText\nquit", 150);
                Has(output, "[NOTIFY] 确定使用 10 钻石购买 金币包吗?");
                Has(output, "> text jdcoinText: 1500");
                Has(output, "> text diamondText: 40");
            }
        }

        [Fact]
        public void QuestsCountTheirOwnEventsABoosterAtATouchGamesStartNotACoinPack()
        {
            using (Server server = GameRun.StartServer())
            {
                string data = Path.Combine(Path.GetTempPath(), "meta-quests-" + Guid.NewGuid().ToString("N"));
                // The first run buys a coin pack; the second logs in with the saved account, opens
                // quests, then plays a touch song with a booster selected.
                GameRun.Player(server, NewPlayer("quester") + "click shopButton\nwait 2\nclick BuyButton\nwait 1\nclick OKButton(Clone)\nwait 8\nquit", 150, data);
                string output = GameRun.Player(server, ToLogin + "click loginButton\nuntil HOME 60\nwait 3\nclick questButton\nwait 2\npages\nclick backButton\nwait 1\n"
                    + "click touchButton\nwait 4\nclick skipTutorial\nwait 1\nclick OKButton(Clone)\nwait 2\nclick clickButton\nwait 3\n"
                    + "click touchSongItem(Clone)\nwait 2\nclick enter_easy\nwait 3\nclick selectBooster\nclick startTouchGame\nwait 4\nquit", 150, data);
                Has(output, "current page QUEST_PAGE");
                // No claim button appears, so the coin pack purchase finished no quest.
                Assert.DoesNotContain("receiveButton", output);
                Has(output, "[Tracking] UseItem : Item_Booster_01");
                // Only use_booster is complete, counted when the game started with the booster.
                Assert.Equal(new[] { "use_booster" }, Profile(server, "quester")["Quests"]["Complete"].AsArray().Select(q => (string)q).ToArray());
            }
        }

        [Fact]
        public void MailIsReadAndItsRewardTaken()
        {
            using (Server server = GameRun.StartServer())
            {
                // The welcome mail's reward brings coins from 500 to 800 and diamonds from 50 to
                // 70.
                string output = GameRun.Player(server, NewPlayer("reader") + "click mailButton\nwait 2\nclick m_showDetailButton\nwait 2\ntext m_contentText\n"
                    + "click m_rewardButton\nwait 10\ntext jdcoinText\ntext diamondText\nquit", 150);
                Has(output, "> text m_contentText: 欢迎来到游戏，请收下礼物。");
                Has(output, "> text jdcoinText: 800");
                Has(output, "> text diamondText: 70");
                // The server marks the first mail as read (1).
                lock (server.Sync) Assert.Equal(1, (int)server.Players.Values.First(p => p.Name == "reader").Mails[0]["read"]);
            }
        }

        [Fact]
        public void AvatarLevelsUpAndASkinIsBoughtThenEquipped()
        {
            using (Server server = GameRun.StartServer())
            {
                string data = Path.Combine(Path.GetTempPath(), "meta-avatar-" + Guid.NewGuid().ToString("N"));
                // Shared by the second and third runs, which log in with the saved account and
                // open the avatar page.
                string again = ToLogin + "click loginButton\nuntil HOME 60\nwait 4\nclick avatarButton\nwait 3\n";
                string output = GameRun.Player(server, NewPlayer("posh") + "click avatarButton\nwait 3\nclick buttonLevelUp\nwait 1\nclick LevelUpButton\nwait 3\n"
                    + "text Level_Current\nclick LevelUpButton\nwait 3\npages\nquit", 150, data);
                // Level 2/2 after one level up; the second LevelUpButton press leads to the unlock
                // page.
                Has(output, "> text Level_Current: 2/2");
                Has(output, "current page AVATAR_UNLOCK_PAGE");

                string skin = GameRun.Player(server, again + "click buttonSkin\nwait 1\nclick AvatarSkinBox(Clone)\nwait 1\ntext skinName\ntext skinDesc\n"
                    + "click buySkinButton\nwait 3\npages\nquit", 120, data);
                Has(skin, "> text skinName: 舞会装");
                // The bonus is formatted with P1 at run time so the expected text matches the
                // current culture's percent format.
                Has(skin, "> text skinDesc: 体力加成：<size=44><color=#A6CD38FF>+" + string.Format("{0:P1}", 0.03));
                Has(skin, "current page AVATAR_UNLOCK_PAGE");

                string equip = GameRun.Player(server, again + "click buttonSkin\nwait 1\nclick AvatarSkinBox(Clone)\nwait 1\nclick equipSkinButton\nwait 2\n"
                    + "text skinNotifyText\ntext jdcoinText\ntext diamondText\nquit", 120, data);
                Has(equip, "> text skinNotifyText: 使用中");
                // The level up, rank up and skin purchase together leave 300 of 500 coins and 0 of
                // 50 diamonds.
                Has(equip, "> text jdcoinText: 300");
                Has(equip, "> text diamondText: 0");
                // The stored avatar 1 has level 2, rank 2 and skin 1 equipped.
                JsonObject avatar = (JsonObject)Profile(server, "posh")["UnlockedAvatars"]["1"];
                Assert.Equal(2, (int)avatar["Level"]);
                Assert.Equal(2, (int)avatar["Rank"]);
                Assert.Equal(1, (int)avatar["CurSkin"]);
            }
        }

        [Fact]
        public void LiveAndTvShowPagesOpenFromHomeAndSwitchToEachOther()
        {
            using (Server server = GameRun.StartServer())
            {
                string output = GameRun.Player(server, NewPlayer("viewer") + "click m_liveBtn\nwait 2\npages\nclick m_starBtn\nwait 2\npages\n"
                    + "click m_liveBtn\nwait 2\npages\nclick m_GameBtn\nwait 2\npages\nquit", 120);
                // Collects every printed page line in order; "." stops at the line end, so each
                // match is one line.
                string[] pages = System.Text.RegularExpressions.Regex.Matches(output, @"> current page .*").Select(m => m.Value).ToArray();
                // LIVE and TV replace each other on top of HOME instead of stacking, and the game
                // button returns to HOME alone.
                Assert.Equal(new[] { "> current page LIVE_SHOW_PAGE; stack [CHOOSE_SERVER, HOME, LIVE_SHOW_PAGE]",
                    "> current page TV_SHOW_PAGE; stack [CHOOSE_SERVER, HOME, TV_SHOW_PAGE]",
                    "> current page LIVE_SHOW_PAGE; stack [CHOOSE_SERVER, HOME, LIVE_SHOW_PAGE]",
                    "> current page HOME; stack [CHOOSE_SERVER, HOME]" }, pages);
            }
        }

        [Fact]
        public void AppHomeEntersAsAGuestWhomTheAccountPanelLinksToThePlatformAccount()
        {
            using (Server server = GameRun.StartServer())
            {
                string data = Path.Combine(Path.GetTempPath(), "meta-app-" + Guid.NewGuid().ToString("N"));
                // The app entry reaches its HOME without any login step.
                const string app = "until GAME_MODE_SELECT\nwait 1\ncall Entry.OnAppButtonClick\nuntil HOME 60\nwait 2\n";
                string output = GameRun.Player(server, app + "pages\nclick m_gameButton\nwait 10\npages\nquit", dataFolder: data);
                Has(output, "scene JDC_App");
                Has(output, "current page PLAYER_CREATE_PAGE");
                GameServer.Player guest;
                // Single shows that the app visit created exactly one account, kept here as the
                // guest.
                lock (server.Sync) guest = server.Accounts.Values.Single();

                string link = GameRun.Player(server, app + "click m_accountButton\nwait 1\nclick m_loginButton\nwait 8\nclick OKButton(Clone) 2\nwait 8\npages\nquit", dataFolder: data);
                Has(link, "[NOTIFY] 关联已有娱乐进度，还是创建全新娱乐？");
                Has(link, "m_logoutButton");
                // The same guest player is now also stored under one social account key that
                // starts and ends as matched.
                lock (server.Sync) Assert.Same(guest, server.Accounts.Single(a => a.Key.StartsWith("SOCIAL_ACCOUNT_START:guest_") && a.Key.EndsWith("@stand-in")).Value);
            }
        }

        [Fact]
        public void CashBuyMakesAnOrderThatStaysUnpaid()
        {
            using (Server server = GameRun.StartServer())
            {
                // Diamonds stay at 50 and the one stored order keeps status pay_init, because the
                // order is never paid.
                string output = GameRun.Player(server, NewPlayer("cash", GameRun.SdkLogin) + "call TopBar.AddDiamond\nwait 2\nclick BuyButton\nwait 3\ntext diamondText\nquit", 120);
                Has(output, "> text diamondText: 50");
                JsonArray orders = Profile(server, "cash")["CashOrders"] as JsonArray;
                Assert.Single(orders);
                Assert.Equal("pay_init", (string)orders[0]["status"]);
            }
        }

        // ---- rules, through the program ----

        [Fact]
        public void TooLittleCurrencyGivesTheNoticeAndSendsNothing()
        {
            // Five diamonds is less than the 10 that buying energy costs in the energy test.
            using (Server server = GameRun.StartServer(s => s.StartDiamond = 5))
            {
                string output = GameRun.Player(server, NewPlayer("poor") + "call TopBar.AddPlayPoint\nwait 2\npages\nquit", 120);
                Has(output, "[NOTIFY] 没有足够的钻石\n是否要购买");
                // The buy button never appears and the stored Diamond stays at 5, so no purchase
                // was sent.
                Assert.DoesNotContain("m_buyBtn", output);
                Assert.Equal(5, (int)Profile(server, "poor")["Diamond"]);
            }
        }

        [Fact]
        public void EnergyComesBackOverTimeUpToTheCap()
        {
            // Settings are copied to a temp folder so editing energy.json leaves the shared files
            // unchanged.
            string settings = Path.Combine(Path.GetTempPath(), "meta-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(settings);
            foreach (string f in Directory.GetFiles(Path.Combine(GameRun.Root(), "StreamingAssets", "Setting")))
                File.Copy(f, Path.Combine(settings, Path.GetFileName(f)));
            JsonObject energy = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(settings, "energy.json")));
            // A 4-second interval and a start of 10 energy make the climb to 20 quick enough to
            // watch in one run.
            energy["DeltaIntervalSec"] = 4;
            File.WriteAllText(Path.Combine(settings, "energy.json"), energy.ToJsonString());
            using (Server server = GameRun.StartServer(s => { s.SettingsFolder = settings; s.StartEnergy = 10; }))
            {
                string output = GameRun.Player(server, NewPlayer("rest") + "text energyText\nwait 5\ntext energyText\nwait 30\ntext energyText\nquit", 150);
                int[] seen = System.Text.RegularExpressions.Regex.Matches(output, @"> text energyText: (\d+)/20").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                Assert.Equal(3, seen.Length);
                // Login and creation take time, so the first read is already above 10 but below
                // the cap, and it rises after 5 seconds. Thirty more seconds reach the cap of 20
                // and it goes no higher.
                Assert.True(seen[0] > 10 && seen[0] < 20 && seen[1] > seen[0], output);
                Assert.Equal(20, seen[2]);
            }
        }

    }

    /// <summary>Rules of the meta layer checked on the game's own classes in-process.</summary>
    [Collection("Engine")]
    public class MetaRuleTests
    {
        [Fact]
        public void BuffsOfOneIdAreMerged()
        {
            // BuffManager is loaded from buffs.json first, so readBuffs can resolve each ID to the
            // text used in Summary.
            Singleton<BuffManager>.GetInstance().Init(JsonMapper.ToObject(File.ReadAllText(Path.Combine(GameRun.Root(), "StreamingAssets", "Setting", "buffs.json"))));
            BuffList list = BuffData.readBuffs(JsonMapper.ToObject("[{\"ID\":\"Buff_Score_Addition\",\"Values\":{\"Addition\":0.02}},"
                + "{\"ID\":\"Buff_Hp_Addition\",\"Values\":{\"Addition\":0.01}},{\"ID\":\"Buff_Score_Addition\",\"Values\":{\"Addition\":0.03}}]"));
            // Before merging, Summary lists all three buffs in input order, the repeated score
            // buff included.
            Assert.Equal(string.Format("得分提高{0:P0}\n生命提高{1:P0}\n得分提高{2:P0}", 0.02, 0.01, 0.03), list.Summary);

            // Merging sums buffs that share an ID: 0.02 + 0.03 = 0.05, leaving 2 entries. The sum
            // is compared to 6 decimal places.
            list.coalition();

            Assert.Equal(2, list.Count);
            Assert.Equal(0.05, list.getBuffByID("Buff_Score_Addition").FirstValue(), 6);
            Assert.Equal(string.Format("得分提高{0:P0}\n生命提高{1:P0}", 0.05, 0.01), list.Summary);
        }

        [Fact]
        public void QuestsCountBoosterUseAndStartAfreshOnANewDay()
        {
            string settings = Path.Combine(GameRun.Root(), "StreamingAssets", "Setting");
            Singleton<ItemManager>.GetInstance().Init(JsonMapper.ToObject(File.ReadAllText(Path.Combine(settings, "items.json"))));
            Singleton<QuestConfig>.GetInstance().InitConfigInfo(JsonMapper.ToObject(File.ReadAllText(Path.Combine(settings, "quests.json"))));
            // The daily refresh time is set to 04:00, and LastUpdate two days back in UTC is older
            // than the last refresh.
            Singleton<GamePlayConfig>.GetInstance().Init(JsonMapper.ToObject("{\"QuestRefreshTime\":\"04:00\"}"));
            QuestManager quests = Singleton<QuestManager>.GetInstance();
            quests.InitUserInfo(JsonMapper.ToObject("{\"LastUpdate\":\"" + DateTime.UtcNow.AddDays(-2).ToString("yyyy-MM-ddTHH:mm:ssZ")
                + "\",\"Complete\":[\"buy_energy\"],\"Reward\":[],\"Public\":{},\"Touch\":{},\"Dance\":{}}"));
            // buy_energy is restored as FINISHED from the Complete list.
            Assert.Equal(QuestState.FINISHED, quests.GetQuestInfo("buy_energy").State);

            // A coin pack change and a booster change whose second value is 1 leave use_booster at
            // 0; only the booster change with -1 counts.
            EventManager.GetInstance().SendEvent(EventSignal.ItemCountChanged, new SimpleObject<string, DataChangedObject<int>>("coin_pack", new DataChangedObject<int>(0, -1)), true);
            EventManager.GetInstance().SendEvent(EventSignal.ItemCountChanged, new SimpleObject<string, DataChangedObject<int>>("score_booster", new DataChangedObject<int>(1, 1)), true);
            Assert.Equal(0, quests.GetQuestInfo("use_booster").Process);
            EventManager.GetInstance().SendEvent(EventSignal.ItemCountChanged, new SimpleObject<string, DataChangedObject<int>>("score_booster", new DataChangedObject<int>(0, -1)), true);
            Assert.Equal(1, quests.GetQuestInfo("use_booster").Process);
            Assert.Equal(QuestState.ACCPETED, quests.GetQuestInfo("use_booster").State);

            // The Minute event finds the refresh time passed since LastUpdate, so quests start
            // afresh: buy_energy is accepted again and use_booster is back at 0.
            EventManager.GetInstance().SendEvent(EventSignal.Minute, null, true);
            Assert.Equal(QuestState.ACCPETED, quests.GetQuestInfo("buy_energy").State);
            Assert.Equal(0, quests.GetQuestInfo("use_booster").Process);
        }

        [Fact]
        public void MailsExpiredOrDroppedAreLeftOutAndUnreadComeFirstNewestFirst()
        {
            long now = Singleton<TimeManager>.GetInstance().GetServerTime();
            // Builds one mail's JSON from an id, send time, expiry, read flag and an empty item
            // list.
            string Mail(string id, long time, long expire, int read)
            {
                return "{\"_id\":\"" + id + "\",\"time\":" + time + ",\"expire\":" + expire + ",\"read\":" + read + ",\"items\":[]}";
            }
            // Six mails; "expired" has an expiry one unit before now, and "dropped" has read set
            // to -1.
            JsonData reply = JsonMapper.ToObject("{\"mails\":[" + string.Join(",", Mail("old-read", now - 9000, now + 60000, 1), Mail("expired", now - 5000, now - 1, 0),
                Mail("old-unread", now - 8000, now + 60000, 0), Mail("dropped", now - 100, now + 60000, -1), Mail("new-unread", now - 10, now + 60000, 0),
                Mail("new-read", now - 20, now + 60000, 1)) + "]}");
            // OnGetMails is non-public, so it is called through reflection with success true, the
            // reply and null.
            typeof(MailManager).GetMethod("OnGetMails", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Singleton<MailManager>.GetInstance(), new object[] { true, reply, null });

            // Expired and dropped mails are left out, unread ones come first, and each group is
            // sorted newest first by time.
            Assert.Equal(new[] { "new-unread", "old-unread", "new-read", "old-read" }, Singleton<MailManager>.GetInstance().MailList.Select(m => m._id).ToArray());
            Assert.True(Singleton<MailManager>.GetInstance().HasUnReadMail());
        }

        [Fact]
        public void DecliningAnAgreementThatNeedNotQuitClosesItsPopup()
        {
            GameObject panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Meta/AgreementsPanel"));
            // quitOnDecline false means declining closes the popup and does not quit.
            panel.GetComponent<AgreementsPanel>().SendArg(new SimpleObject<AgreementInfo>(new AgreementInfo
            {
                title = "t", content = "", accept = true, decline = true, agreementID = "agreement_test_1", quitOnDecline = false
            }));
            // A stored answer is set first so the test can see the decline remove it.
            LocalInfo.SetBool("agreement_test_1", true);
            panel.transform.Find("m_buttonDecline").GetComponent<UnityEngine.UI.Button>().Press();
            // One frame lets the destroy finish; Unity's equality then reports the destroyed panel
            // as null.
            Engine.Frame(0.1f);

            Assert.False(Engine.QuitRequested);
            Assert.True(panel == null);
            Assert.False(LocalInfo.HasKey("agreement_test_1"));
        }

        [Fact]
        public void AProfileWhoseCurrentAvatarIsNeitherOwnedNorUnlockedLoads()
        {
            // Boot supplies GlobalBehaviour, which holds the AvatarManager loaded below.
            DownloadTests.Boot();
            string settings = Path.Combine(GameRun.Root(), "StreamingAssets", "Setting");
            Singleton<BuffManager>.GetInstance().Init(JsonMapper.ToObject(File.ReadAllText(Path.Combine(settings, "buffs.json"))));
            GlobalBehaviour.AvatarManager.initSettings(JsonMapper.ToObject(File.ReadAllText(Path.Combine(settings, "avatars.json"))));
            UserPlayer player = new UserPlayer();
            // CurAvatar 99 is not in the empty UnlockedAvatars, and the profile has no items.
            player.InitByJson(JsonMapper.ToObject("{\"_id\":\"p1\",\"name\":\"P\",\"profile\":{\"CurAvatar\":99,\"UnlockedAvatars\":{},"
                + "\"UnlockedDanceSongs\":[],\"UnlockedTouchSongs\":[],\"Items\":{}}}"));

            // Loading still yields a current avatar, and it is marked in use.
            Assert.NotNull(player.CurrentAvatar);
            Assert.True(player.CurrentAvatar.IsInUse);
        }
    }
}
