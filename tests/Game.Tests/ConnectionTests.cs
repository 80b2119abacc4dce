using Game.Tests.Support;
using GameServer;
using Xunit;

namespace Game.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void StartConnectsTakesSettingsAndReachesEntry()
        {
            using (Server server = GameRun.StartServer())
            {
                string output = GameRun.Player(server, "wait 6\npages\nquit");
                Assert.Contains("Connect Success", output);
                Assert.Contains("> current page GAME_MODE_SELECT", output);
                Assert.Contains("GET /bundles/assetbundleusage 200", GameRun.ServerLog(server));
            }
        }
    }
}
