using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class StartTest
    {
        [Fact]
        public void StartReachesTheEntryPage()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-start-" + System.Guid.NewGuid().ToString("N"));
            // No server listens: the start goes on to the Entry page, as it does offline.
            System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            Config.Data.phonePort = ((System.Net.IPEndPoint)free.LocalEndpoint).Port.ToString();
            free.Stop();
            Player.Scenes.RegisterAll();
            Player.Scenes.LoadFirst();
            // Frames at the game's rate in real time, as the connect attempt answers from its own thread.
            for (int i = 0; i < 30 * 30 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "JDC_Entry"; i++)
            {
                Engine.Frame(1f / 30);
                System.Threading.Thread.Sleep(33);
            }
            for (int i = 0; i < 10; i++) Engine.Frame(1f / 30);

            Assert.Equal("JDC_Entry", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(PageEnum.GAME_MODE_SELECT, PageController.GetInstance().GetCurrentPage());
            Assert.NotNull(PageController.GetInstance().GetCurrentPageObject().GetComponent<Entry>());
        }
    }
}
