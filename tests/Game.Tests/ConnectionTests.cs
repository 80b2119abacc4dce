/*
 * Tests the client's connection flow from end to end. Each test starts a server with
 * GameRun.StartServer and runs the Player on a script of newline-separated commands such as until,
 * wait, call, click, type, text, pages and quit. It then asserts on the Player's printed output,
 * on the server log and on the server's account and player tables. ToLogin, Login and CreatePlayer
 * are script pieces that reach the login page, submit an account and create a character, and tests
 * join them in the order the pages appear. Reads of server.Players go through server.Sync, the
 * lock the helpers and tests hold while reading the server's tables.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Game.Tests.Support;
using GameServer;
using Xunit;

namespace Game.Tests
{
    // The connection, login, reconnect, announcements and ping against the stand-in,
    // through the Player; then the framing, the timeout reply, the unknown account and no server.
    public class ConnectionTests
    {
        /// <summary>
        /// Script from the start to the login form: it waits for the mode page, enters dance,
        /// accepts on the server page and switches to account mode.
        /// </summary>
        private const string ToLogin = "until GAME_MODE_SELECT\nwait 1\ncall Entry.OnDanceButtonClick\nuntil CHOOSE_SERVER\nwait 2\nclick m_buttonAceept\n"
            + "call LoginPage.handleSwitchAccountMode\n";

        /// <summary>
        /// The text after "until" is copied in unchanged, so a caller can pass a page name plus
        /// more, as "NONE 35" does. The default is the create page, because a first login has no
        /// profile yet.
        /// </summary>
        private static string Login(string account, string page = "PLAYER_CREATE_PAGE")
        {
            // The account goes into inputUserName before loginButton is clicked, and the script
            // then waits one second on the target page.
            return ToLogin + "type inputUserName " + account + "\nclick loginButton\nuntil " + page + "\nwait 1\n";
        }

        /// <summary>
        /// Creates a character named Alice with avatar1 and waits for HOME.
        /// NewNameCreatesPlayerAndReachesHome checks the name "Alice" against this script.
        /// </summary>
        private const string CreatePlayer = "type inputPlayerName Alice\nclick buttonConfirmPlayerName\nwait 1\n"
            + "click avatar1\nclick buttonConfirmAvatar\nwait 2\nclick phase_FinalSuccess\nuntil HOME\nwait 2\n";

        /// <summary>Asserts that the text holds the part, showing the end of the text if not.</summary>
        private static void Has(string text, string part)
        {
            // Only the last 3000 characters go into the failure message. Math.Max clamps the start
            // to 0 for short output, so a 1200-character text is shown whole.
            Assert.True(text.Contains(part), "missing [" + part + "] in:\n" + text.Substring(System.Math.Max(0, text.Length - 3000)));
        }

        private static GameServer.Player Only(Server server)
        {
            // Single throws on zero players or on more than one, so every caller also asserts that
            // exactly one player exists.
            lock (server.Sync) return server.Players.Values.Single();
        }

        [Fact]
        public void StartConnectsTakesSettingsAndReachesEntry()
        {
            using (Server server = GameRun.StartServer())
            {
                // "pages" prints the current page, which the second assertion matches.
                string output = GameRun.Player(server, "until GAME_MODE_SELECT\npages\nquit");
                Has(output, "Connect Success");
                Has(output, "> current page GAME_MODE_SELECT");
                // The log line shows that the client fetched the asset bundle usage settings
                // during startup.
                Has(GameRun.ServerLog(server), "GET /bundles/assetbundleusage 200");
            }
        }

        [Fact]
        public void NewNameCreatesPlayerAndReachesHome()
        {
            using (Server server = GameRun.StartServer())
            {
                // Login, then character creation, then the page stack and two label texts are
                // printed.
                string output = GameRun.Player(server, Login("alice") + CreatePlayer + "pages\ntext jdcoinText\ntext text\nquit");
                Has(output, "> current page HOME; stack [CHOOSE_SERVER, HOME]");
                GameServer.Player player = Only(server);
                Assert.Equal("Alice", player.Name);
                // The coin label must show the same number the server stored as Coin in the
                // profile.
                Has(output, "> text jdcoinText: " + player.Profile["Coin"]);   // the profile filled UserManager
                // Any number of milliseconds passes; only the label's format is fixed.
                Assert.Matches(@"> text text: \d+ ms", output);                              // the ping label
                // The hello reply and the sync push go out in one write; the client read both.
                Has(GameRun.ServerLog(server), "clock sync session");
            }
        }

        [Fact]
        public void DefaultLoginSignsInTheDeviceGuestAndReachesHome()
        {
            using (Server server = GameRun.StartServer())
            {
                // The SDK login path is slower, so the page wait is 60 seconds and the whole run
                // may take 120.
                string output = GameRun.Player(server, GameRun.SdkLogin + "until PLAYER_CREATE_PAGE 60\nwait 1\n" + CreatePlayer + "pages\nquit", 120);
                Has(output, "> current page HOME");
                // Any exception printed by the client fails the test, even when the page was
                // reached.
                Assert.DoesNotContain("Exception", output);
                // The SDK's guest (uid "0") took its platform uid from askUID and logged in as that guest.
                Assert.Same(Only(server), server.Accounts.Single(a => a.Key.StartsWith("ZENVALOR_GUEST:guest_")).Value);
            }
        }

        [Fact]
        public void UnknownAccountIsCreatedAndLinked()
        {
            using (Server server = GameRun.StartServer())
            {
                // A new account has no profile, so the client gets invalid_id and stays on the
                // create page.
                string output = GameRun.Player(server, Login("bob") + "pages\nquit");
                Has(output, "Error[invalid_id]");
                Has(output, "> current page PLAYER_CREATE_PAGE");
                GameServer.Player player = Only(server);
                // The server has already made a player and stored it under the NAME_BASIC key for
                // the typed name.
                Assert.Same(player, server.Accounts["NAME_BASIC:bob"]);
                Assert.Null(player.Profile);
                Assert.True(JalveVia.LoginManager.is_guest_name(player.Name));
            }
        }

        [Fact]
        public void KnownAccountLogsInAndShowsAnnouncement()
        {
            using (Server server = GameRun.StartServer())
            {
                // Both runs share this data folder, so the second run finds the account the first
                // one stored.
                string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
                GameRun.Player(server, Login("carol") + CreatePlayer + "click skipTutorialButton\nclick OKButton(Clone)\nwait 2\nquit", dataFolder: data);
                // No name is typed here: the login form reuses the stored account.
                string output = GameRun.Player(server, ToLogin + "click loginButton\nuntil HOME\nwait 4\npages\nquit", dataFolder: data);
                Has(output, "[NOTIFY] 欢迎来到舞蹈大厅！");
                Has(output, "> current page HOME");
                Has(GameRun.ServerLog(server), "GET /notice/welcome.txt 200");
                // Still one player, so the second login reused the player instead of creating a
                // new one.
                Assert.Single(server.Players);
            }
        }

        [Fact]
        public void LoginPageListsTheServersAndConnectsToTheOneChosen()
        {
            using (Server server = GameRun.StartServer())
            {
                // The config gives the server's ports and a two-entry server list, and the Player
                // reads it from a temp file.
                string config = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N") + ".json");
                System.IO.File.WriteAllText(config, "{\"phonePort\":\"" + server.PhonePort + "\",\"monitorPort\":\"" + server.ScreenPort
                    + "\",\"ServerList\":[{\"name\":\"Here\",\"server\":\"localhost\"},{\"name\":\"Far\",\"server\":\"127.0.0.2\"}]}");
                // The last --config given is the one the Player reads.
                string output = GameRun.Player(server, ToLogin + "text buttonText\ntext text\nclick button\nwait 2\ntype inputUserName grace\nclick loginButton\n"
                    + "until PLAYER_CREATE_PAGE\npages\nquit", 90, null, 0, 0, "--config", config);
                // The labels come out in list order, one per server button.
                Has(output, "> text buttonText: Here\n> text buttonText: Far");
                Has(output, "> text text: localhost:" + server.PhonePort);
                Has(output, "> current page PLAYER_CREATE_PAGE");
                // Only the last "Start connect" line is checked, so earlier connects don't matter;
                // the clicked first button leads to localhost on the phone port.
                Assert.Equal("Start connect localhost:" + server.PhonePort, output.Split('\n').Last(l => l.StartsWith("Start connect")).Trim());
            }
        }

        [Fact]
        public void DroppedConnectionReconnects()
        {
            using (Server server = GameRun.StartServer())
            {
                // The Player runs on a background task so the test can close its session while the
                // script is still going.
                Task<string> run = Task.Run(() => GameRun.Player(server, Login("dave") + CreatePlayer + "wait 12\npages\nquit"));
                // Polls every 100 ms, up to 600 times (60 seconds), until some player has a
                // profile, meaning creation finished, or until the run ends.
                for (int i = 0; i < 600 && !run.IsCompleted; i++)
                {
                    lock (server.Sync)
                    {
                        if (server.Players.Values.Any(p => p.Profile != null)) break;
                    }
                    Thread.Sleep(100);
                }
                // The script's "wait 12" keeps the client alive after this pause, leaving time for
                // the reconnect before quit.
                Thread.Sleep(4000);
                Only(server).Session.Close();
                string output = run.Result;
                Has(output, "> current page HOME");
                Has(GameRun.ServerLog(server) + output, "reconnected on session");
                // This notice must not appear, so the reconnect was accepted and not treated as
                // expired.
                Assert.DoesNotContain("账号重连已过期", output);
            }
        }

        [Fact]
        public void FramesSplitOverTwoReadsAreJoined()
        {
            // SplitDelayMs makes the server send each frame in two writes 40 ms apart, and the
            // client must join them.
            using (Server server = GameRun.StartServer(s => s.SplitDelayMs = 40))
            {
                string output = GameRun.Player(server, Login("erin") + "pages\nquit");
                Has(output, "> current page PLAYER_CREATE_PAGE");
                Assert.DoesNotContain("message error", output);
            }
        }

        [Fact]
        public void UnansweredRequestGetsTimeoutReply()
        {
            // Returning null from the hello handler sends no reply, so the client has to time the
            // request out itself.
            using (Server server = GameRun.StartServer(s => s.On("hello", (session, request) => null)))
            {
                string output = GameRun.Player(server, Login("frank", "NONE 35") + "pages\nquit", 120);
                // The timeout arrives as an error on Func hello, and the client stays on the
                // server page.
                Has(output, "Func[hello] Error[__timeout]");
                Has(output, "> current page CHOOSE_SERVER");
            }
        }

        [Fact]
        public void NoServerEndsInFailureNoticeButTheAppHomeStillOpens()
        {
            // The server is disposed at once, so its port is closed when the Player connects; the
            // Player gets no server and explicit ports instead.
            int port;
            using (Server probe = GameRun.StartServer()) port = probe.PhonePort;   // a port nobody listens on now
            string output = GameRun.Player(null, "until GAME_MODE_SELECT\nwait 1\ncall Entry.OnDanceButtonClick\nwait 6\npages\ntext txtInfo\n"
                + "call Entry.OnAppButtonClick\nwait 6\npages\nquit", phonePort: port, screenPort: port);
            // The dance button fails to connect and shows the failure label, but the app button
            // still loads JDC_App and its HOME page.
            Has(output, "Connect failed");
            Has(output, "> text txtInfo: 连接服务器失败！");
            Has(output, "> current page GAME_MODE_SELECT");
            Has(output, "> scene JDC_App");
            Has(output, "> current page HOME");
        }
    }
}
