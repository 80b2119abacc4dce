// Test support: the game-server stand-in started in-process on free ports, and the Player run as a
// child process (its own game state and data folder) with a script of commands, reaching that
// server through its --config option.
//   using (Server server = GameRun.StartServer()) { string output = GameRun.Player(server, "wait 8\npages\nquit"); }
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using GameServer;

// Each job test runs a Player process; two at a time keep a small machine's frames near real time.
[assembly: Xunit.CollectionBehavior(MaxParallelThreads = 2)]

namespace Game.Tests.Support
{
    public static class GameRun
    {
        /// <summary>A stand-in on free ports; its log lines go to ServerLog(server).</summary>
        public static Server StartServer(Action<Server> setup = null)
        {
            Server server = new Server { PhonePort = 0, ScreenPort = 0, HttpPort = 0 };
            StringBuilder log = new StringBuilder();
            server.Log = line => { lock (log) log.AppendLine(line); };
            logs.Add(server, log);
            if (setup != null) setup(server);
            server.Start();
            return server;
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Server, StringBuilder> logs =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Server, StringBuilder>();

        public static string ServerLog(Server server)
        {
            StringBuilder log;
            if (!logs.TryGetValue(server, out log)) return string.Empty;
            lock (log) return log.ToString();
        }

        /// <summary>From the start into Dance mode, at its first page (the agreement still open for a new device).</summary>
        public const string EnterDance = "until GAME_MODE_SELECT\nwait 1\ncall Entry.OnDanceButtonClick\nuntil CHOOSE_SERVER 60\nwait 2\n";

        /// <summary>From the start into Dance mode and its default login: the vendor SDK signs in the device's guest.</summary>
        public const string SdkLogin = EnterDance + "click m_buttonAceept\nclick loginButton\n";

        /// <summary>From the start into the TV mode, at its start screen.</summary>
        public const string EnterTv = "until GAME_MODE_SELECT\nwait 1\ncall Entry.OnMonitorButtonClick\nuntil MONITOR_START_GAME 60\nwait 2\n";

        /// <summary>From the start into the TV mode and on to its room: the TV asks the server for its link number.</summary>
        public const string OpenTvRoom = EnterTv + "click m_buttonAceept\nwait 1\nclick startButton\n";

        /// <summary>The link number of the server's TV once it has said hello (waits up to 120 s).</summary>
        public static int ScreenNumber(Server server)
        {
            for (int i = 0; i < 1200; i++)
            {
                lock (server.Sync)
                {
                    Session screen = server.Sessions.Find(s => s.IsScreen && s.ConnectionId > 0);
                    if (screen != null) return screen.ConnectionId;
                }
                System.Threading.Thread.Sleep(100);
            }
            throw new TimeoutException("no TV said hello");
        }

        /// <summary>Runs the Player with these commands (one a line) against the server (or, with
        /// null, against the given ports where nothing need listen), and returns its output. The run
        /// is killed after timeoutSeconds. A data folder given keeps the device between runs; args are
        /// more Player options (e.g. "--scene", "Robot").</summary>
        public static string Player(Server server, string script, int timeoutSeconds = 90, string dataFolder = null,
            int phonePort = 0, int screenPort = 0, params string[] args)
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string config = Path.Combine(dir, "config.json");
            File.WriteAllText(config, "{\"phonePort\":\"" + (server != null ? server.PhonePort : phonePort)
                + "\",\"monitorPort\":\"" + (server != null ? server.ScreenPort : screenPort) + "\"}");
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Root(),
            };
            start.ArgumentList.Add(PlayerDll());
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(dataFolder ?? Path.Combine(dir, "data"));
            start.ArgumentList.Add("--config");
            start.ArgumentList.Add(config);
            foreach (string a in args) start.ArgumentList.Add(a);
            StringBuilder output = new StringBuilder();
            using (Process p = new Process { StartInfo = start })
            {
                p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                p.StandardInput.Write(script.Replace("\r", "") + "\n");
                p.StandardInput.Close();
                if (!p.WaitForExit(timeoutSeconds * 1000))
                {
                    p.Kill(true);
                    lock (output) output.AppendLine("[test] killed after " + timeoutSeconds + " s");
                }
                p.WaitForExit();
            }
            try { Directory.Delete(dir, true); } catch (IOException) { }
            lock (output) return output.ToString();
        }

        /// <summary>The repository root (the folder holding StreamingAssets).</summary>
        public static string Root()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "StreamingAssets"))) return d.FullName;
            }
            throw new DirectoryNotFoundException("StreamingAssets");
        }

        /// <summary>The Player built beside the tests (same configuration).</summary>
        private static string PlayerDll()
        {
            string config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            string path = Path.Combine(Root(), "examples", "Player", "bin", config, "net10.0", "Player.dll");
            if (!File.Exists(path)) path = Path.Combine(Root(), "examples", "Player", "bin", "Debug", "net10.0", "Player.dll");
            return path;
        }
    }
}
