/*
 * Checks the TV mode in two ways. Whole runs of a TV Player process are judged from its printed
 * output and the server log, while Phone clients talk to the same in-process server.
 * Protocol-level rules are tested with a Phone created with no name acting as the TV. The long
 * tests start the TV script on a task, drive phones from the test thread, and then read the task's
 * Result, which blocks until the Player exits. Output is split on "> scene ", so pages[0] is the
 * text before the first dump and pages[n] is the nth dump.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Game.Tests.Support;
using GameServer;
using Xunit;

namespace Game.Tests
{
    // The TV screen: the start screen, the room number, rooms and players, the coach room,
    // the playing page with live scores, the results, the song videos; then the rules they rest on.
    // A TV Player runs against the in-process stand-in; the phone beside it speaks the protocol.
    public class MonitorTests
    {
        // The test's phones may join before the link page is seen at a frame's end, so the scripts wait for the coach room.
        private const string ToCoachRoom = GameRun.OpenTvRoom + "until MONITOR_COACH_ROOM 60\n";

        /// <summary>A phone in the TV's room, the song chosen (the TV opens its coach room).</summary>
        private static Phone JoinWithSong(Server server, string name)
        {
            Phone phone = new Phone(server, name);
            // ScreenNumber blocks until the TV has said hello, so the phone joins only once the
            // TV's number exists.
            phone.Ask("connectScreen", new JsonObject { ["connectionID"] = GameRun.ScreenNumber(server), ["mode"] = "JDP", ["song"] = "" });
            // Choosing StadiumFlow is what ToCoachRoom's until line waits for on the TV.
            phone.Ask("navigateInRoom", new JsonObject { ["key"] = "songSelect", ["val"] = "StadiumFlow" });
            return phone;
        }

        private static string Tv(Server server, string script, string data = null)
        {
            // Kill limit of 120 s instead of GameRun's default 90, as these scripts hold long
            // waits.
            return GameRun.Player(server, script, 120, data);
        }

        // ---- the jobs ----

        [Fact]
        public void StartScreenAsksTheAgreementOpensSettingsAndQuitsOnlyAfterConfirming()
        {
            using (Server server = GameRun.StartServer())
            {
                // Accepts the agreement, opens settings and backs out, starts exit and cancels it,
                // then exits again and confirms with OK, dumping the pages after each stage.
                string output = Tv(server, GameRun.EnterTv + "pages\nclick m_buttonAceept\nclick setButton\nwait 1\npages\n"
                    + "click backButton\nclick exitButton\nwait 1\npages\nclick CancelButton(Clone)\nclick exitButton\nclick OKButton(Clone)\nwait 2\npages\nquit");
                string[] pages = output.Split("> scene ");
                Assert.Contains("current page MONITOR_START_GAME", pages[1]);
                Assert.Contains("m_buttonAceept", pages[1]);
                Assert.Contains("musicPlusButton", pages[2]);
                // The quit question must have been shown as a notify line before the cancel.
                Assert.Contains("[NOTIFY] 您确定要退出娱乐？", output);
                Assert.Contains("OKButton(Clone)", pages[3]);
                // Four parts means three scene dumps: the fourth pages, after OK, prints none.
                Assert.Equal(4, pages.Length);
                Assert.DoesNotContain("Application.Quit", output);
            }
        }

        [Fact]
        public void RoomNumberPairsPhonesWhoseOwnerTheTvChangesAndKicksThenRenewsTheNumber()
        {
            using (Server server = GameRun.StartServer())
            {
                // The TV runs on its own task so the phones can join while its script waits in the
                // coach room; it then gives control away, kicks, and reads textLinkID at the end.
                Task<string> tv = Task.Run(() => Tv(server, ToCoachRoom + "wait 3\npages\nclick menuButton\nclick playerListButton\nwait 1\npages\n"
                    + "click giveControlButton\nwait 1\nclick kickButton\nwait 5\npages\ntext textLinkID\nquit"));
                // Read before anyone joins, to compare with the number shown after the kick.
                int first = GameRun.ScreenNumber(server);
                using (Phone kim = JoinWithSong(server, "Kim"))
                using (Phone lee = new Phone(server, "Lee"))
                {
                    lee.Ask("connectScreen", new JsonObject { ["connectionID"] = GameRun.ScreenNumber(server), ["mode"] = "JDP", ["song"] = "" });
                    // giveControlButton made Lee, the second phone, the owner; the 60 s wait
                    // covers the TV's wait 3 and menu clicks.
                    Assert.Equal(lee.Id, (string)kim.WaitFor("notifyOwner", 60)["roomOwner"]);
                    // Kim is the one kicked, so both the kicked phone and the one staying hear
                    // Kim's leave.
                    Assert.Equal(kim.Id, (string)kim.WaitFor("notifyLeaveRoom")["sender"]);
                    Assert.Equal(kim.Id, (string)lee.WaitFor("notifyLeaveRoom")["sender"]);
                    // Lee leaves as well; by the TV's last pages it is back on LINK_ID_SHOW.
                    lee.Ask("leaveRoom");
                    string output = tv.Result;
                    string[] pages = output.Split("> scene ");
                    // The stack shows the coach room was reached through the start screen, the
                    // link page and the song choice.
                    Assert.Contains("stack [MONITOR_START_GAME, LINK_ID_SHOW, CHOOSE_SONG_WITH_PLAYERS, MONITOR_COACH_ROOM]", pages[1]);
                    Assert.Contains("giveControlButton", pages[2]);
                    Assert.Contains("current page LINK_ID_SHOW", pages[3]);
                    // Only the first matching log line is read; it must differ from the number the
                    // phones joined with and match the one the TV shows.
                    System.Text.RegularExpressions.Match renewed = System.Text.RegularExpressions.Regex.Match(GameRun.ServerLog(server), "screen \\d+ has the link number (\\d+)");
                    Assert.True(renewed.Success);
                    Assert.NotEqual(first.ToString(), renewed.Groups[1].Value);
                    Assert.Contains("> text textLinkID: " + renewed.Groups[1].Value, pages[3]);
                }
            }
        }

        [Fact]
        public void CoachRoomPlaysTheSongWithLiveScoresAndShowsTheResults()
        {
            using (Server server = GameRun.StartServer())
            {
                string output;
                // The TV waits in the coach room, presses start, dumps the playing page after 8 s
                // and the results 18 s later, then continues back to the song choice.
                Task<string> tv = Task.Run(() => Tv(server, ToCoachRoom + "wait 10\npages\nclick start\nwait 8\npages\nwait 18\npages\nclick continueButton\nwait 1\npages\nquit"));
                using (Phone phone = JoinWithSong(server, "Ann"))
                {
                    // The phone stays in the room until the TV is done.
                    phone.Ask("setCoach", new JsonObject { ["coach"] = 2 });
                    // The phone hears the song navigation before the start notice.
                    Assert.Equal("StadiumFlow", (string)phone.WaitFor("notifyNavigate", 30)["val"]);
                    JsonObject start = phone.WaitFor("notifyStartDance", 60);
                    // Sleeps until 3 s after the server's startTime, and Math.Max keeps the sleep
                    // from going negative; e.g. a startTime 5000 ms ahead gives 8000 ms.
                    Thread.Sleep((int)Math.Max(0, (long)start["startTime"] - Server.Now() + 3000));
                    for (int i = 0; i < 10; i++)
                    {
                        // Ten one-move perfects of 300 each, moves 0 to 9, summing to the 3000
                        // sent in danceEnd.
                        phone.Ask("score", new JsonObject { ["moves"] = new JsonArray(new JsonObject { ["moveNr"] = i, ["rating"] = "perfect", ["score"] = 300 }) });
                    }
                    // Waits until 20 s after startTime; e.g. with startTime 1500 ms in the past
                    // this sleeps 18500 ms.
                    Thread.Sleep((int)Math.Max(0, (long)start["startTime"] + 20000 - Server.Now()));
                    phone.Ask("danceEnd", new JsonObject { ["total"] = 3000 });
                    // The first leaderboard entry must carry the 3000 total.
                    Assert.Equal(3000, (int)phone.WaitFor("notifyDanceEnd")["leaderboard"][0]["totalScore"]);
                    output = tv.Result;
                }
                string[] pages = output.Split("> scene ");
                Assert.Contains("current page MONITOR_COACH_ROOM", pages[1]);
                // The coach room's video request must appear in the server log with status 200.
                Assert.Contains("GET /videos/StadiumFlow.mp4 200", GameRun.ServerLog(server));
                Assert.Contains("current page PLAYING", pages[2]);
                // At least one perfect rating shows on the TV as live feedback.
                Assert.Contains(" PERFECT", output);
                // Only the playing page ends the TV's game, when the song's time has run out.
                Assert.Contains("Game End!", output);
                // The third dump is the results page, holding addButton.
                Assert.Contains("addButton", pages[3]);
                Assert.Contains("current page MONITOR_PLAYER_RESULT", pages[3]);
                // continueButton on the results takes the TV back to the song choice.
                Assert.Contains("current page CHOOSE_SONG_WITH_PLAYERS", pages[4]);
            }
        }

        [Fact]
        public void TheControllersContinueOnItsResultsTakesTheTvAndThePhonesBackToTheSongChoice()
        {
            using (Server server = GameRun.StartServer())
            {
                // until lines make the dumps follow the TV's progress; the script never presses
                // continue, so only the phone's event can move it on.
                Task<string> tv = Task.Run(() => Tv(server, ToCoachRoom + "wait 10\nclick start\nuntil MONITOR_PLAYER_RESULT 60\nwait 1\npages\n"
                    + "until CHOOSE_SONG_WITH_PLAYERS 30\nwait 1\npages\nquit"));
                using (Phone phone = JoinWithSong(server, "Ann"))
                {
                    JsonObject start = phone.WaitFor("notifyStartDance", 60);
                    Thread.Sleep((int)Math.Max(0, (long)start["startTime"] + 20000 - Server.Now()));
                    // The dance ends 20 s after startTime with a total of 0.
                    phone.Ask("danceEnd", new JsonObject { ["total"] = 0 });
                    // Leaves time for the TV to reach its results page before the controller's
                    // continue.
                    Thread.Sleep(8000);
                    phone.Send("navigate", new JsonObject { ["key"] = "event", ["val"] = "ContinuePlay" });
                    JsonObject nav;
                    // Skips other navigate notices until the ContinuePlay one; a null from the 30
                    // s wait ends the loop and fails the next assertion.
                    do nav = phone.WaitFor("notifyNavigate", 30); while (nav != null && nav["val"]?.ToString() != "ContinuePlay");
                    Assert.NotNull(nav);
                    Assert.Equal("event", (string)nav["key"]);
                    string[] pages = tv.Result.Split("> scene ");
                    Assert.Contains("current page MONITOR_PLAYER_RESULT", pages[1]);
                    Assert.Contains("current page CHOOSE_SONG_WITH_PLAYERS", pages[2]);
                }
            }
        }

        [Fact]
        public void QcUserDownloadsAndDeletesSongVideos()
        {
            using (Server server = GameRun.StartServer())
            {
                // Both TV runs share this data folder, so the device and its downloads carry over
                // from the first run to the second.
                string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(data, "Persistent"));
                // The config flags the user as QC before the first run.
                File.WriteAllText(Path.Combine(data, "Persistent", "config.json"), "{\"userIsQC\": true}");
                // Where downloaded song videos land inside the data folder.
                string videos = Path.Combine(data, "Persistent", "DLC", "Monitor", "VideoHD");
                string output = Tv(server, GameRun.EnterTv + "click m_buttonAceept\nclick setButton\nclick qcButton\n"
                    + "click songManageButton\nwait 1\nclick allSongPageButton\nclick allDownloadButton\nwait 3\npages\nquit", data);
                Assert.Contains("current page SONG_MANAGE_PAGE", output);
                // Both songs must exist after the all-download; the output serves as the failure
                // message.
                Assert.True(File.Exists(Path.Combine(videos, "StadiumFlow")) && File.Exists(Path.Combine(videos, "Americano")), output);

                // The second run skips the agreement click, reads the local size, then deletes
                // every song.
                output = Tv(server, GameRun.EnterTv + "click setButton\nclick aboutButton\nwait 1\ntext localSize\n"
                    + "click qcButton\nclick songManageButton\nwait 1\nclick deleteButton\nclick allDeleteButton\nwait 1\nquit", data);
                Assert.Contains("> text localSize: 488 B", output);
                // After all-delete the video folder holds no files.
                Assert.Empty(Directory.GetFiles(videos));
                Directory.Delete(data, true);
            }
        }

        // ---- the rules ----

        [Fact]
        public void OnlyTheTvOrTheOwnerChangesTheOwnerKicksAndClosesAndEveryoneHearsOfIt()
        {
            // A Phone with a null name acts as the TV; its ConnectionId is the number the others
            // join with.
            using (Server server = GameRun.StartServer())
            using (Phone tv = new Phone(server, null))
            using (Phone kim = new Phone(server, "Kim"))
            using (Phone lee = new Phone(server, "Lee"))
            {
                kim.Ask("connectScreen", new JsonObject { ["connectionID"] = tv.ConnectionId, ["mode"] = "JDP" });
                lee.Ask("connectScreen", new JsonObject { ["connectionID"] = tv.ConnectionId, ["mode"] = "JDP" });
                // The TV hears the first phone's connect.
                Assert.Equal(kim.Id, (string)tv.WaitFor("notifyMobileConnect")["player"]);
                // Lee, not yet the owner, is refused both changing the owner and kicking.
                Assert.Equal("not_owner", (string)lee.Ask("changeRoomOwner", new JsonObject { ["owner"] = lee.Id })["error"]);
                Assert.Equal("not_owner", (string)lee.Ask("kickPlayer", new JsonObject { ["player"] = kim.Id })["error"]);

                // The TV may change the owner though it is not a player.
                Assert.Equal("OK", (string)tv.Ask("changeRoomOwner", new JsonObject { ["owner"] = lee.Id })["status"]);
                // All three, the TV included, hear the new owner.
                foreach (Phone device in new[] { tv, kim, lee }) Assert.Equal(lee.Id, (string)device.WaitFor("notifyOwner")["roomOwner"]);
                // Kim has lost ownership and is refused.
                Assert.Equal("not_owner", (string)kim.Ask("kickPlayer", new JsonObject { ["player"] = lee.Id })["error"]);
                // The owner kicking itself gets invalid.player, not not_owner.
                Assert.Equal("invalid.player", (string)lee.Ask("kickPlayer", new JsonObject { ["player"] = lee.Id })["error"]);

                Assert.Equal("OK", (string)lee.Ask("kickPlayer", new JsonObject { ["player"] = kim.Id })["status"]);
                Assert.Equal(kim.Id, (string)kim.WaitFor("notifyLeaveRoom")["sender"]);
                Assert.Equal(kim.Id, (string)tv.WaitFor("notifyLeaveRoom")["sender"]);
                // The TV closes the room; the remaining phone hears it, and a second close is
                // refused.
                Assert.Equal("OK", (string)tv.Ask("closeRoom")["status"]);
                Assert.NotNull(lee.WaitFor("notifyRoomClose"));
                Assert.Equal("not_owner", (string)tv.Ask("closeRoom")["error"]);
            }
        }

        [Fact]
        public void TheTvHearsOfTenPerfectsInARowTheStarsEveryoneReachedAndPhonesDropping()
        {
            using (Server server = GameRun.StartServer())
            using (Phone tv = new Phone(server, null))
            using (Phone kim = new Phone(server, "Kim"))
            {
                // Lee is outside a using block so the test can dispose it midway to drop its
                // connection.
                Phone lee = new Phone(server, "Lee");
                kim.Ask("connectScreen", new JsonObject { ["connectionID"] = tv.ConnectionId, ["mode"] = "JDP" });
                lee.Ask("connectScreen", new JsonObject { ["connectionID"] = tv.ConnectionId, ["mode"] = "JDP" });
                tv.Ask("startDance", new JsonObject { ["delay"] = 0 });
                // Nine perfects then a good: the run breaks before ten, so no notifyPerfects
                // comes.
                foreach (string rating in "perfect perfect perfect perfect perfect perfect perfect perfect perfect good".Split(' '))
                {
                    kim.Ask("score", new JsonObject { ["moves"] = new JsonArray(new JsonObject { ["rating"] = rating, ["score"] = 250 }) });
                }
                // A null after the one-second wait means no notice was sent.
                Assert.Null(tv.WaitFor("notifyPerfects", 1));
                JsonArray ten = new JsonArray();
                // Ten perfects in one call at 10 each; Kim's total is 9×250 + 250 + 10×10 = 2600.
                for (int i = 0; i < 10; i++) ten.Add(new JsonObject { ["rating"] = "perfect", ["score"] = 10 });
                kim.Ask("score", new JsonObject { ["moves"] = ten });
                Assert.Equal(kim.Id, (string)tv.WaitFor("notifyPerfects")["playerID"]);

                // Kim has 2600 points, a star, but Lee has none yet: the room's star comes with Lee's.
                Assert.Null(tv.WaitFor("notifyStar", 1));
                lee.Ask("score", new JsonObject { ["moves"] = new JsonArray(new JsonObject { ["rating"] = "yeah", ["score"] = 2000 }) });
                Assert.Equal(1, (int)tv.WaitFor("notifyStar")["star"]);
                // Kim leads the room board, 2600 against Lee's 2000.
                Assert.Equal(kim.Id, (string)tv.WaitFor("notifyRoomLB")["leaderboard"][0]["playerID"]);

                // Disposing closes Lee's connection, which the TV hears as a disconnect.
                lee.Dispose();
                Assert.Equal(lee.Id, (string)tv.WaitFor("notifyMobileDisconnect")["player"]);
            }
        }

        [Fact]
        public void TheTvLeaderIsTheTopScoreUntilTheServersBoardComes()
        {
            // No server here: the game object is driven directly.
            TelsaNor.PartyModeGame game = new TelsaNor.PartyModeGame();
            foreach (string id in new[] { "a", "b", "c" }) game.AddPlayer(new TelsaNor.PlayerGameInfo { id = id });
            game.SetScore("a", 1200);
            game.SetScore("b", 3400);
            game.AddScore("c", 800);
            // With no leaderboard set, ranks come from local scores: b 3400, a 1200, c 800.
            Assert.Equal(new[] { "b", "a", "c" }, new[] { game.GetMaxScorePlayer(1), game.GetMaxScorePlayer(2), game.GetMaxScorePlayer(3) });
            // AddScore accumulates: c goes from 800 to 3800, passing b.
            game.AddScore("c", 3000);
            Assert.Equal("c", game.GetMaxScorePlayer(1));
            Assert.Equal(3800, game.GetMaxScore(1));

            // Once the server's board is set it wins over local scores, so a leads with 5000.
            game.SetLeaderBoard(new List<LeaderBoardPlayerInfo> { new LeaderBoardPlayerInfo("a", 5000), new LeaderBoardPlayerInfo("c", 3800) });
            Assert.Equal("a", game.GetMaxScorePlayer(1));
            // Rank 3 with only two board entries gives an empty string.
            Assert.Equal(string.Empty, game.GetMaxScorePlayer(3));
        }

        [Fact]
        public void TheRoomNumbersQrCodeCarriesTheNumber()
        {
            // Round trip: the link ID becomes QR text, is encoded to a texture, read back from its
            // pixels, and turned back into the ID.
            UnityEngine.Texture2D code = QRCodeHelper.Encode(LinkIDScanHelper.GetQRCodeByLinkID("4321"));
            ZXing.Result read = QRCodeHelper.Decode(code.GetPixels32(), code.width, code.height);
            Assert.Equal("4321", LinkIDScanHelper.GetLinkIDByQRCode(read.Text));
        }
    }
}
