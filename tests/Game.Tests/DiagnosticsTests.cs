/*
 * Runs the Player through the debug panel and checks the result in three places. The panel sends
 * one add-currency request, which the in-process server's addCurrency handler records. The panel
 * then switches to the Robot scene. After the run, the log file the Player left under its data
 * folder is checked.
 */
using System.Collections.Generic;
using System.IO;
using Game.Tests.Support;
using GameServer;
using Xunit;

namespace Game.Tests
{
    // The log file of a run, and the debug panel (in the common panel) from the Player.
    public class DiagnosticsTests
    {
        [Fact]
        public void DebugPanelRequestsReachTheServerAndTheRunIsLogged()
        {
            List<string> received = new List<string>();
            // A fresh data folder per run, so the Log_ directory searched at the end can only hold
            // this run's log.
            string data = Path.Combine(Path.GetTempPath(), "game-tests-diag-" + System.Guid.NewGuid().ToString("N"));
            using (Server server = GameRun.StartServer(s => s.On("addCurrency", (session, request) =>
            {
                received.Add(request.ToJsonString());
                return Server.Ok();
            })))
            {
                string output = GameRun.Player(server, GameRun.EnterDance + "click button\nwait 4\ncall DebugPanel.Switch\n"
                    + "type addCurrencyInputField 100\nclick addCurrencyButton\nwait 1\ncall DebugPanel.EnterMultiClientMode\nwait 2\npages\nquit", dataFolder: data);

                Assert.Contains("> clicked addCurrencyButton", output);
                // Assert.Single fails on zero or several requests, so exactly one click must reach
                // the server.
                string request = Assert.Single(received);
                Assert.Contains("\"amount\":100", request);
                Assert.Contains("> scene Robot", output);
            }
            // Read after the using block, when GameRun.Player has already waited for the Player
            // process to exit.
            string[] logs = Directory.GetFiles(Path.Combine(data, "Persistent"), "*.txt", SearchOption.AllDirectories);
            // Only a .txt file whose parent directory name starts with Log_ counts, and exactly
            // one such file must exist.
            string log = File.ReadAllText(Assert.Single(logs, f => Path.GetFileName(Path.GetDirectoryName(f)).StartsWith("Log_")));
            Assert.Contains("Connect Success", log);
        }
    }
}
