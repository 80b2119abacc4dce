/*
 * Drives scripted phone and TV clients against a test server that each server test starts and
 * disposes, then checks the page stacks the scripts print, the server log and the stored player
 * profile. Every phone script is a string that starts with PhoneLogin, which ends on
 * GET_MONITOR_HELP, then Link, which continues from there to the room's pages, and then
 * test-specific commands. The TV is either another scripted client from Tv, whose number the test
 * gets from ScreenNumber, or a Phone connection through which the test waits for notifications and
 * sends requests itself, as ChooseThePhonesSong does. Server collections are read only under
 * server.Sync. The last tests call the scoring wrapper, result ranking and cost check directly,
 * without a server.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using AlleRio;
using Game.Tests.Support;
using GameServer;
using JalveVia;
using LitJson;
using Xunit;

namespace Game.Tests
{
    // The phone's party dance: linking to the TV, song and coach, the dance with its
    // motion scoring, the results; then the rules these rest on.
    public class DanceTests
    {
        /// <summary>From the start to the phone's home page as a new player (login).</summary>
        private static string PhoneLogin
        {
            get
            {
                // Guid "N" gives 32 hex digits and the first six are kept, so each call logs in
                // under a fresh name such as dancer3f9a0c rather than one an earlier test created.
                string name = "dancer" + Guid.NewGuid().ToString("N").Substring(0, 6);
                // The script stops on GET_MONITOR_HELP, the page whose button Link's first command
                // calls, so PhoneLogin must always come right before Link.
                return "until GAME_MODE_SELECT\nwait 1\ncall Entry.OnDanceButtonClick\nuntil CHOOSE_SERVER\nwait 2\nclick m_buttonAceept\n"
                    + "call LoginPage.handleSwitchAccountMode\ntype inputUserName " + name + "\nclick loginButton\nuntil PLAYER_CREATE_PAGE\nwait 1\n"
                    + "type inputPlayerName " + name + "\nclick buttonConfirmPlayerName\nwait 1\nclick avatar1\nclick buttonConfirmAvatar\nwait 2\n"
                    + "click phase_FinalSuccess\nuntil HOME\nwait 2\nclick danceButton\nuntil GET_MONITOR_HELP\nwait 1\n";
            }
        }

        /// <summary>The TV from the start to its link number page, then it stays for the seconds given.</summary>
        private static Task<string> Tv(Server server, int seconds)
        {
            // The script waits the given seconds on the link page before printing its pages and
            // quitting. The limit passed to Player is those seconds plus 60, so Tv(server, 90)
            // passes 150.
            return Task.Run(() => GameRun.Player(server, "until GAME_MODE_SELECT\nwait 1\ncall Entry.OnMonitorButtonClick\nuntil MONITOR_START_GAME\nwait 2\nclick startButton\nwait "
                + seconds + "\npages\nquit", seconds + 60));
        }


        /// <summary>Types a number on the link page's key pad and sends it.</summary>
        private static string Link(int number)
        {
            // Each digit becomes one key click, so 4321 clicks Key4, Key3, Key2 and Key1 before
            // okButton. The closing pages command prints the page and stack that the tests assert
            // on. AWrongRoomNumberGetsTheCodesNotice checks that output after a link that fails.
            string keys = "call GetMonitorHelpPage.OnIKnowButtonClick\nuntil LINK_ID_INPUT\nwait 1\n";
            foreach (char c in number.ToString()) keys += "click Key" + c + "\n";
            return keys + "click okButton\nuntil CHOOSE_AVATAR 5\nwait 1\npages\n";
        }

        [Fact]
        public void PhoneLinksToTheTvChoosesDancesAndSeesItsResult()
        {
            using (Server server = GameRun.StartServer())
            {
                // The TV runs in the background because its script blocks for 90 s. The phone then
                // types the number ScreenNumber returns, so it joins that TV's room.
                Task<string> tv = Tv(server, 90);
                int number = GameRun.ScreenNumber(server);
                // songItem(Clone) is clicked twice, a second apart, before CHOOSE_COACH is
                // awaited. shake 0.3 during PLAYING supplies the motion that the log line checked
                // below reports as perfect.
                string phone = GameRun.Player(server, PhoneLogin + Link(number)
                    + "click songItem(Clone)\nwait 1\nclick songItem(Clone)\nuntil CHOOSE_COACH\nwait 1\npages\nclick selectButton\nclick startButton\n"
                    + "until PLAYING\nshake 0.3\nwait 1\npages\nuntil DANCE_PLAYER_RESULT 40\nwait 2\npages\nquit", 150);
                string log = GameRun.ServerLog(server);
                // Each stack lists every page from CHOOSE_SERVER, so a check pins both the page
                // reached and the path taken to it.
                Assert.Contains("current page CHOOSE_AVATAR; stack [CHOOSE_SERVER, HOME, LINK_ID_INPUT, CHOOSE_AVATAR]", phone);
                Assert.Contains("current page CHOOSE_COACH; stack [CHOOSE_SERVER, HOME, LINK_ID_INPUT, CHOOSE_AVATAR, CHOOSE_COACH]", phone);
                Assert.Contains("current page PLAYING; stack [CHOOSE_SERVER, HOME, LINK_ID_INPUT, CHOOSE_AVATAR, CHOOSE_COACH, PLAYING]", phone);
                Assert.Contains("current page DANCE_PLAYER_RESULT", phone);
                // The shaken phone's moves swing twice their target: perfect.
                Assert.Contains("move 1 perfect", log);
                // Reading tv.Result blocks until the TV's script has quit after its 90 s wait.
                Assert.Contains("Game End!", tv.Result);
            }
        }

        [Fact]
        public void UnlockingASongWithCoinsTakesItsPriceFromTheBalance()
        {
            // The TV here is a Phone connection the test drives itself, and its ConnectionId is
            // the number typed on the key pad.
            using (Server server = GameRun.StartServer())
            using (Phone tv = new Phone(server, null))
            {
                // The list shows Americano (200 coins), the second song, on arrival; a click on it opens its unlock panel.
                string phone = GameRun.Player(server, PhoneLogin + Link(tv.ConnectionId) + "text jdcoinText\nclick songItem(Clone) 2\nwait 1\n"
                    + "click jdcoinUnlockButton\nwait 8\ntext jdcoinText\nquit", 150);
                // The first reading, 500, is the balance on arrival and the second, 300, is the
                // balance after the unlock. The wait 8 before the second reading leaves time for
                // the purchase to reach the balance.
                Assert.Contains("> text jdcoinText: 500", phone);
                Assert.Contains("> text jdcoinText: 300", phone);
            }
        }

        [Fact]
        public void ADanceEndGivesTheEnergyOfEnergyJsonAndFinishesThePlayGamesQuest()
        {
            using (Server server = GameRun.StartServer())
            using (Phone tv = new Phone(server, null))
            {
                // The phone runs in the background because its script waits for the TV's choices,
                // which ChooseThePhonesSong makes on this thread.
                Task<string> phone = Task.Run(() => GameRun.Player(server, PhoneLogin + Link(tv.ConnectionId) + ToDance + "wait 3\ntext vpText\nquit", 200));
                ChooseThePhonesSong(tv);
                string output = phone.Result;
                // The expected reward is read from DanceReward in energy.json under the game root,
                // not written into the test.
                int reward = (int)JsonNode.Parse(File.ReadAllText(Path.Combine(GameRun.Root(), "StreamingAssets", "Setting", "energy.json")))["DanceReward"];
                // Passing output as the message shows the whole phone log when the reward text is
                // missing.
                Assert.True(output.Contains("> text vpText: " + reward), output);
                lock (server.Sync)
                {
                    // Only one phone logs in on this server, so the first player with a profile is
                    // the dancer.
                    JsonObject profile = server.Players.Values.First(p => p.Profile != null).Profile;
                    // ToJsonString renders the stored number so long.Parse can read it. With a
                    // start energy of 100 and a reward of 10, Energy must be 110.
                    Assert.Equal(server.StartEnergy + reward, long.Parse(profile["Energy"].ToJsonString()));
                    Assert.Contains("play_dance", profile["Quests"]["Complete"].AsArray().Select(q => (string)q));
                }
            }
        }

        /// <summary>The phone picks the first song and a coach and starts; its script then waits for the results.</summary>
        private const string ToDance = "click songItem(Clone)\nwait 1\nclick songItem(Clone)\n"
            + "until CHOOSE_COACH 20\nwait 5\nclick selectButton\nclick startButton\nuntil DANCE_PLAYER_RESULT 60\n";

        /// <summary>The TV's part: the song the phone confirms is chosen for the room and its video is there.</summary>
        private static void ChooseThePhonesSong(Phone tv)
        {
            JsonObject nav;
            // Navigations are read one after another until one has key songSelect, and the 150 is
            // passed again on each try. That message's val is the song the phone confirmed.
            do nav = tv.WaitFor("notifyNavigate", 150); while ((string)nav["key"] != "songSelect");
            tv.Ask("selectSong", new JsonObject { ["song"] = (string)nav["val"] });
            // The 3 s pause separates the selectSong request from the videoDownload navigation for
            // the same song.
            Thread.Sleep(3000);
            tv.Ask("navigateInRoom", new JsonObject { ["key"] = "videoDownload", ["val"] = (string)nav["val"] });
        }

        [Fact]
        public void AfterTheTvContinuesTheNextDanceEndsOnItsResultsToo()
        {
            using (Server server = GameRun.StartServer())
            using (Phone tv = new Phone(server, null))
            {
                // This script covers two dances. After the first results it waits for
                // MOBILE_AUTO_DANCE, PLAYING and a second DANCE_PLAYER_RESULT, each limited to 60,
                // under an overall 300.
                Task<string> phone = Task.Run(() => GameRun.Player(server, PhoneLogin + Link(tv.ConnectionId) + ToDance
                    + "until MOBILE_AUTO_DANCE 60\nuntil PLAYING 60\nuntil DANCE_PLAYER_RESULT 60\nquit", 300));
                ChooseThePhonesSong(tv);
                // notifyDanceEnd marks the first dance's end. Then, 3 s apart, the TV sends
                // ContinuePlay:true as a room event and startDance to begin the second dance.
                Assert.NotNull(tv.WaitFor("notifyDanceEnd", 150));
                Thread.Sleep(3000);
                tv.Ask("navigateInRoom", new JsonObject { ["key"] = "event", ["val"] = "ContinuePlay:true" });
                Thread.Sleep(3000);
                tv.Ask("startDance");
                string output = phone.Result;
                Assert.Contains("> reached MOBILE_AUTO_DANCE", output);
                // Splitting on the marker gives one more piece than there are matches, so two
                // result pages give three pieces.
                Assert.Equal(2, output.Split("> reached DANCE_PLAYER_RESULT").Length - 1);
            }
        }

        [Fact]
        public void AResultsRankFollowsTheScoresWhateverOrderThePlayersJoinedIn()
        {
            GameShowResultData result = new GameShowResultData();
            result.GetPlayer("first");
            result.GetPlayer("second");
            // Both players exist before any score is set. SetPlayer then gives first 500 and
            // second 300, and the higher score must rank 1.
            result.SetPlayer("first", 500);
            result.SetPlayer("second", 300);
            Assert.Equal(1, result.GetPlayer("first").rank);
            Assert.Equal(2, result.GetPlayer("second").rank);
        }

        /// <summary>Waits until a room of the server has this status (0 avatars, 1 coaches, 2 dancing).</summary>
        private static void WaitForRoomStatus(Server server, int status)
        {
            // 1200 polls 100 ms apart allow about 120 s before the TimeoutException.
            for (int i = 0; i < 1200; i++)
            {
                lock (server.Sync)
                {
                    foreach (Room room in server.Rooms.Values)
                    {
                        if ((int?)room.Data["status"] == status) return;
                    }
                }
                // The lock is held only while reading the rooms, not across the sleep.
                Thread.Sleep(100);
            }
            throw new TimeoutException("no room reached status " + status);
        }

        [Fact]
        public void APhoneJoiningARoomOpensThePagesOfItsStatus()
        {
            using (Server server = GameRun.StartServer())
            {
                // The TV stays 120 s and the owner's script waits 70 s on CHOOSE_COACH, which
                // keeps the room choosing coaches while the guest joins.
                Task<string> tv = Tv(server, 120);
                int number = GameRun.ScreenNumber(server);
                Task<string> owner = Task.Run(() => GameRun.Player(server, PhoneLogin + Link(number)
                    + "click songItem(Clone)\nwait 1\nclick songItem(Clone)\nuntil CHOOSE_COACH\nwait 70\nquit", 200));
                // The guest is started only after a room reaches status 1, so it joins a room
                // already past song choice.
                WaitForRoomStatus(server, 1);
                // The guest types the same number and lands on CHOOSE_COACH without picking a
                // song.
                string guest = GameRun.Player(server, PhoneLogin + Link(number)
                    + "click backButton\nwait 1\nclick OKButton(Clone)\nuntil HOME 5\nwait 1\npages\nquit");
                Assert.Contains("current page CHOOSE_COACH; stack [CHOOSE_SERVER, HOME, LINK_ID_INPUT, CHOOSE_AVATAR, CHOOSE_COACH]", guest);
                string coachPage = guest.Substring(guest.IndexOf("current page CHOOSE_COACH"));
                // The guest's coach page, up to its first click, must not list startButton.
                Assert.DoesNotContain("startButton", coachPage.Substring(0, coachPage.IndexOf("\n> clicked")));

                // A guest's back leaves the room (leaveRoom) and goes home.
                Assert.Contains("current page HOME; stack [CHOOSE_SERVER, HOME]", coachPage);
                // Both background scripts are awaited before the server is disposed.
                owner.Wait();
                tv.Wait();
            }
        }

        [Fact]
        public void AWrongRoomNumberGetsTheCodesNotice()
        {
            using (Server server = GameRun.StartServer())
            {
                // No TV is started on this server, so the number 4321 names no room. The phone
                // must get the notice quoting it and stay on LINK_ID_INPUT.
                string phone = GameRun.Player(server, PhoneLogin + Link(4321) + "quit");
                Assert.Contains("[NOTIFY] 房间[4321]不存在", phone);
                Assert.Contains("current page LINK_ID_INPUT", phone);
            }
        }

        /// <summary>Feeds 90 samples, 20 ms apart from the given second (one move's 1800 ms), whose
        /// x swings by swing g; true when one of them rated a move.</summary>
        private static bool Dance(GALVONEXScoringWrapper scoring, float from, float swing)
        {
            bool rated = false;
            for (int i = 0; i < 90; i++)
            {
                // Even i gives x = 0 and odd i gives x = swing, so x alternates; y stays 0 and z
                // stays -1. Sample times run from from to from + 1.78 s, and rated keeps true once
                // any sample returns true.
                rated |= scoring.addSampleWrapper(from + i * 0.02f, i % 2 == 0 ? 0f : swing, 0f, -1f);
            }
            return rated;
        }

        [Fact]
        public void ScoringRatesEachMoveByItsMotionAgainstItsTarget()
        {
            GALVONEXScoringWrapper scoring = new GALVONEXScoringWrapper();
            for (int i = 0; i < 4; i++)
            {
                // Moves start at 2000, 4000, 6000 and 8000 ms and last 1800 ms each. Only move3
                // gets true for both boolean arguments.
                scoring.loadMoveWrapper("move" + i, 2000 + i * 2000, 1800, i == 3, i == 3);
            }

            // A move is rated by the first sample after it: a still phone misses.
            Assert.False(Dance(scoring, 2.01f, 0f));
            // The sample at 4.01 s is the first after move0 ends at 3.8 s, so it rates move0 from
            // the still samples fed before. The 0.5 swing fed here lands in move1 and is rated by
            // the next call.
            Assert.True(Dance(scoring, 4.01f, 0.5f));
            ScoreResult still = scoring.getLastScoreWrapper();
            Assert.Equal((int)DanceRatingType.MISS, still.rating);
            Assert.Equal(0, still.moveNum);
            Assert.Equal(0f, still.totalScore);

            // Motion that reaches the target (0.1 g a sample without a classifier) is perfect: a fifth of
            // 10000, as the gold move counts double.
            Assert.True(Dance(scoring, 6.01f, 0.05f));
            // This call rates move1 from its 0.5 swing, which is above the 0.1 target. Its own
            // 0.05 swing goes to move2.
            ScoreResult shake = scoring.getLastScoreWrapper();
            Assert.Equal((int)DanceRatingType.PERFECT, shake.rating);
            Assert.Equal(1, shake.moveNum);
            Assert.Equal(2000f, shake.totalScore, 1);

            // Half the target is OK, a third of the points; the gold move's perfect is YEAH.
            Assert.True(Dance(scoring, 8.01f, 0.5f));
            ScoreResult half = scoring.getLastScoreWrapper();
            Assert.Equal((int)DanceRatingType.OK, half.rating);
            // move2's 0.05 swing is half the 0.1 target, so OK adds 2000 / 3, about 666.7, to the
            // 2000 already scored.
            Assert.Equal(2000f + 2000f / 3f, half.totalScore, 1);
            // One sample at 10.01 s, after move3 ends at 9.8 s, is enough to rate move3 from the
            // 0.5 swing fed before.
            Assert.True(scoring.addSampleWrapper(10.01f, 0f, 0f, -1f));
            ScoreResult gold = scoring.getLastScoreWrapper();
            Assert.Equal((int)DanceRatingType.YEAH, gold.rating);
            Assert.Equal(3, gold.moveNum);
            // The gold move's perfect is worth 4000, so the total is 2000 + 666.7 + 4000 = 6666.7.
            Assert.Equal(6000f + 2000f / 3f, gold.totalScore, 1);
            Assert.True(scoring.endScoreWrapper());
        }

        [Fact]
        public void ALockedSongIsUnlockedOnlyWithItsPriceAtHand()
        {
            string settings = System.IO.Path.Combine(GameRun.Root(), "StreamingAssets", "Setting");
            // Both settings files are parsed with JsonMapper.ToObject and handed to the SongData
            // singleton before any song is looked up.
            Singleton<SongData>.GetInstance().Init(JsonMapper.ToObject(System.IO.File.ReadAllText(System.IO.Path.Combine(settings, "songs.json"))),
                JsonMapper.ToObject(System.IO.File.ReadAllText(System.IO.Path.Combine(settings, "catalog.json"))));
            SongUnlockCondition price = Singleton<SongData>.GetInstance().GetSong("Americano").unlockCondition;
            // Americano must require payment, while StadiumFlow must be free.
            Assert.Equal(PayCondition.PAY, price.payCondition);
            Assert.True(Singleton<SongData>.GetInstance().IsFreeSong("StadiumFlow"));

            Singleton<UserManager>.GetInstance().Reset();
            PlayerDetailInfo wallet = Singleton<UserManager>.GetInstance().GetPlayerInfo();
            // Coins are set one below the price, so a 200 coin price leaves 199, and diamonds are
            // set exactly to the price.
            wallet.JDCoin = price.coin - 1;
            wallet.Diamand = price.diamond;
            // A coin balance one short must fail, while a diamond balance equal to the price must
            // pass.
            Assert.False(MonoBaseManager.staticCheckCost(new CostData(CurrencyType.Coin, price.coin), false));
            Assert.True(MonoBaseManager.staticCheckCost(new CostData(CurrencyType.Diamond, price.diamond), false));
        }
    }
}
