/*
 * Runs DownloadManager inside the test process against a server that serves files from a temp
 * folder. Boot sets up the global engine objects once per process, and StartServer writes a
 * 300000-byte seeded random video for the server to serve. Each test starts downloads with a
 * callback that collects DownloadState values, then pumps Engine frames through Frames until End
 * or Error shows up. The Engine collection keeps xUnit from running these in parallel with other
 * tests in that collection, which share the singletons and the download root. DanceDownloadTests
 * instead runs the Player in its own process and checks the files it leaves in its data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.Tests.Support;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Downloads through DownloadManager in this process, from a server stand-in serving a temp folder.
    [Collection("Engine")]
    public class DownloadTests
    {
        /// <summary>
        /// Relative target folder; each download's mark is appended to it, so every test writes its
        /// own file.
        /// </summary>
        private const string Target = "Monitor/VideoHD/";

        private static Server StartServer(out byte[] video)
        {
            string files = Path.Combine(Path.GetTempPath(), "game-tests-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(files, "videos"));
            // Seed 9 makes the bytes the same on every run, and the size 300000 is the total the
            // range log line reports.
            video = new byte[300000];
            new System.Random(9).NextBytes(video);
            File.WriteAllBytes(Path.Combine(files, "videos", "song.mp4"), video);
            return GameRun.StartServer(s => s.FilesFolder = files);
        }

        internal static void Boot()
        {
            // Only the first call sets DataFolder, registers scenes and creates GlobalManager;
            // later calls reuse that instance.
            if (GlobalBehaviour.GetInstance() == null)
            {
                Application.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-dl-" + Guid.NewGuid().ToString("N"));
                Player.Scenes.RegisterAll();
                new GameObject("GlobalManager", typeof(GlobalBehaviour));
            }
            // Runs on every call, so each test gets the common panel set up on the existing
            // GlobalBehaviour.
            GlobalBehaviour.GetInstance().InstancialCommonPanelFake(Resources.Load<GameObject>("UI/Common/CommonPanel"));
        }

        /// <summary>
        /// Each round runs one 1/30-second engine frame and sleeps 10 ms, up to seconds × 100
        /// rounds (1000 by default). The final done() lets a finish on the last round count.
        /// </summary>
        private static bool Frames(Func<bool> done, int seconds = 10)
        {
            for (int i = 0; i < seconds * 100 && !done(); i++)
            {
                Engine.Frame(1f / 30);
                System.Threading.Thread.Sleep(10);
            }
            return done();
        }

        private static List<DownloadState> Download(Server server, string mark)
        {
            List<DownloadState> states = new List<DownloadState>();
            // The callback only appends, so the list fills while the caller pumps frames; nothing
            // reaches it before then.
            DownloadManager.GetInstance().Download(server.HttpBase + "/videos/song.mp4", mark, Target + mark, d => states.Add(d.state));
            return states;
        }

        private static Button Labelled(string label)
        {
            // Returns the first active, enabled button whose child Text equals the label, or null,
            // which lets Frames wait for a prompt to appear.
            foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                Text t = b.GetComponentInChildren<Text>();
                if (b.isActiveAndEnabled && t != null && t.text == label) return b;
            }
            return null;
        }

        [Fact]
        public void VideoDownloadResumesAfterACut()
        {
            Boot();
            byte[] video;
            using (Server server = StartServer(out video))
            {
                // What a cut run leaves: the first bytes in the download folder, beside DLC/.
                string dlc = DownloadManager.GetInstance().GetAbsolutePath("");
                // Removes the trailing "DLC/" from the DLC root and appends Download/ plus the
                // target, so "<root>/DLC/" becomes "<root>/Download/Monitor/VideoHD/cut".
                string partial = dlc.Substring(0, dlc.Length - "DLC/".Length) + "Download/" + Target + "cut";
                Directory.CreateDirectory(Path.GetDirectoryName(partial));
                // Writes the first 120000 of the 300000 bytes, and the server log at the end
                // checks that the request began at exactly that byte.
                File.WriteAllBytes(partial, video.AsSpan(0, 120000).ToArray());

                List<DownloadState> states = Download(server, "cut");
                // Waits for either final state, then requires End to be the last one reported.
                Assert.True(Frames(() => states.Contains(DownloadState.End) || states.Contains(DownloadState.Error)));

                Assert.Equal(DownloadState.End, states[states.Count - 1]);
                Assert.Contains(DownloadState.Downloading, states);
                // The finished file must equal the whole video, so the kept 120000 bytes and the
                // fetched rest were joined in order.
                Assert.Equal(video, File.ReadAllBytes(DownloadManager.GetInstance().GetAbsolutePath(Target + "cut")));
                Assert.Contains("http range from byte 120000 of 300000", GameRun.ServerLog(server));
            }
        }

        [Fact]
        public void AZipIsUnpackedIntoItsTarget()
        {
            Boot();
            byte[] video;
            using (Server server = StartServer(out video))
            {
                // The stand-in serves a folder as a zip.
                Directory.CreateDirectory(Path.Combine(server.FilesFolder, "pack.zip", "sub"));
                File.WriteAllText(Path.Combine(server.FilesFolder, "pack.zip", "sub", "a.txt"), "packed");
                List<DownloadState> states = new List<DownloadState>();
                // The last argument true asks for the download to be unpacked into the target
                // folder.
                DownloadManager.GetInstance().Download(server.HttpBase + "/pack.zip", "pack", "Packs/pack", d => states.Add(d.state), true);
                Assert.True(Frames(() => states.Contains(DownloadState.End) || states.Contains(DownloadState.Error)));

                // With Downloading states filtered out, exactly UnzipStart then End must remain.
                Assert.Equal(new[] { DownloadState.UnzipStart, DownloadState.End }, states.FindAll(st => st != DownloadState.Downloading));
                Assert.Equal("packed", File.ReadAllText(DownloadManager.GetInstance().GetAbsolutePath("Packs/pack/sub/a.txt")));

                // A test id's folders are made when it is set, so the zip lands there too.
                DownloadManager.GetInstance().SetDownloadPath("7");
                try
                {
                    List<DownloadState> underId = new List<DownloadState>();
                    DownloadManager.GetInstance().Download(server.HttpBase + "/pack.zip", "pack", "Packs/pack", d => underId.Add(d.state), true);
                    Assert.True(Frames(() => underId.Contains(DownloadState.End) || underId.Contains(DownloadState.Error)));
                    Assert.Equal(DownloadState.End, underId[underId.Count - 1]);
                    // The DLC root now sits under /id7/, and the unpacked file is read through
                    // that root.
                    Assert.Contains("/id7/DLC/", DownloadManager.GetInstance().GetAbsolutePath(""));
                    Assert.Equal("packed", File.ReadAllText(DownloadManager.GetInstance().GetAbsolutePath("Packs/pack/sub/a.txt")));
                }
                finally
                {
                    DownloadManager.GetInstance().SetDownloadPath(null);
                }
            }
        }

        [Fact]
        public void AZipThatCannotBeUnpackedEndsInAnErrorOnBothPaths()
        {
            Boot();
            byte[] video;
            using (Server server = StartServer(out video))
            {
                // Random video bytes saved under a .zip name, which the unpacking step must fail
                // on.
                File.WriteAllBytes(Path.Combine(server.FilesFolder, "broken.zip"), video);
                List<DownloadState> whole = new List<DownloadState>();
                DownloadManager.GetInstance().Download(server.HttpBase + "/broken.zip", "broken", "Packs/broken", d => whole.Add(d.state), true);
                List<DownloadState> resumed = new List<DownloadState>();
                // The second download goes under Target, like the resumed video, while the first
                // goes under Packs, so both targets must fail the same way.
                DownloadManager.GetInstance().Download(server.HttpBase + "/broken.zip", "broken-bp", Target + "broken", d => resumed.Add(d.state), true);
                // Frames returns only when both lists have reached End or Error.
                Assert.True(Frames(() => (whole.Contains(DownloadState.End) || whole.Contains(DownloadState.Error))
                    && (resumed.Contains(DownloadState.End) || resumed.Contains(DownloadState.Error))));

                // Both lists must show exactly UnzipStart then Error once Downloading states are
                // filtered out.
                Assert.Equal(new[] { DownloadState.UnzipStart, DownloadState.Error }, whole.FindAll(st => st != DownloadState.Downloading));
                Assert.Equal(new[] { DownloadState.UnzipStart, DownloadState.Error }, resumed.FindAll(st => st != DownloadState.Downloading));
            }
        }

        [Fact]
        public void OnMobileDataAVideoDownloadWaitsForThePrompt()
        {
            Boot();
            byte[] video;
            using (Server server = StartServer(out video))
            {
                // Reports a carrier data network, and resetting the asked flag makes the prompt
                // appear even if an earlier download answered it.
                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                DownloadNoWifiWarningHelper.GetInstance().resetAlreadyAsked();
                try
                {
                    // Refused: the queued video is dropped, nothing is fetched.
                    List<DownloadState> refused = Download(server, "wifi-no");
                    // Waits until the prompt shows the refusing button, presses it, then allows
                    // only one second of frames for the Canceled state.
                    Assert.True(Frames(() => Labelled("取消") != null));
                    Labelled("取消").Press();
                    Assert.True(Frames(() => refused.Contains(DownloadState.Canceled), 1));
                    // No request under /videos/ reached the server, so the refused download was
                    // never fetched.
                    Assert.DoesNotContain("/videos/", GameRun.ServerLog(server));

                    // Accepted: it goes on, and the answer is kept for the next download.
                    List<DownloadState> accepted = Download(server, "wifi-yes");
                    // This time the continuing button is pressed, and the download must reach End.
                    Assert.True(Frames(() => Labelled("继续") != null));
                    Labelled("继续").Press();
                    Assert.True(Frames(() => accepted.Contains(DownloadState.End)));
                    List<DownloadState> again = Download(server, "wifi-again");
                    Assert.True(Frames(() => again.Contains(DownloadState.End)));
                    // The third download ran with no prompt, because the earlier answer was kept.
                    Assert.Null(Labelled("继续"));
                }
                finally
                {
                    // Restored in finally so later tests in the collection see a local network
                    // again.
                    Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                }
            }
        }
    }
}

namespace Game.Tests
{
    /// <summary>
    /// Runs a Player process with its own data folder and checks the bundles it downloads on
    /// entering dance.
    /// </summary>
    public class DanceDownloadTests
    {
        [Fact]
        public void EnteringDanceFetchesItsSongBundles()
        {
            string data = Path.Combine(Path.GetTempPath(), "game-tests-dance-dl-" + Guid.NewGuid().ToString("N"));
            using (Server server = GameRun.StartServer())
            {
                string output = GameRun.Player(server, GameRun.EnterDance + "pages\nquit", timeoutSeconds: 90, dataFolder: data);

                Assert.Contains("> scene JDC_Dance", output);
                // The server log shows this dance song's common bundle was served.
                Assert.Contains("GET /bundles/songdata/dance/dancesong_stadiumflow/common 200", GameRun.ServerLog(server));
            }
            // Checked after the server is disposed: the files stay in the
            // Persistent/DLC/AssetBundles folder under the run's data folder.
            string downloaded = Path.Combine(data, "Persistent", "DLC", "AssetBundles");
            Assert.True(File.Exists(Path.Combine(downloaded, "songdata", "dance", "dancesong_americano", "common")));
            // downloadedBundleHash records each fetched bundle path with its hash, and the test
            // expects this exact entry.
            Assert.Contains("\"songdata/dance/dancesong_stadiumflow/common\":\"29cdf5f07800aa10ca6c075f574977db\"", File.ReadAllText(Path.Combine(data, "Persistent", "downloadedBundleHash")));
        }
    }
}
