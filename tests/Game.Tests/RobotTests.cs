/*
 * Runs the Player in its Robot scene against an in-process server and watches the robots from the
 * server's side. The server's player table and rooms are read under server.Sync, and a raw TV
 * client records each framed message the server sends it. RunRobot starts the Player on a task
 * while the test thread polls with Until. Tv.Hello must come first, since its room number is typed
 * into the robot script. Each run ends with the script's quit, and its output comes from the
 * task's Result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Game.Tests.Support;
using GameServer;
using ServerPlayer = GameServer.Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>The load-test robot (scene Robot) run by the Player against the stand-in; a raw TV
    /// client on the TV port gives the room number and plays the TV's part in the room.</summary>
    public class RobotTests
    {
        // Logs on (the robot starts with them off), the listed server chosen, count robots created.
        private static string Create(int count)
        {
            // Ends with a newline so callers can append their own commands.
            return "wait 2\ncall Toggle.set_isOn true\nclick button\ntype robotCountText " + count + "\nclick button\n";
        }

        private static Task<string> RunRobot(Server server, string script, int phonePort = 0)
        {
            // 90 s kill limit; the TV port stays 0, and phonePort is used only when server is
            // null.
            return Task.Run(() => GameRun.Player(server, script, 90, null, phonePort, 0, "--scene", "Robot"));
        }

        private static List<ServerPlayer> Robots(Server server)
        {
            lock (server.Sync)
            {
                // A robot counts once its name ends in RoBoTN and it has a profile; the list is
                // built under the lock and returned as a copy.
                return new List<ServerPlayer>(server.Players.Values).FindAll(p => p.Name.EndsWith("RoBoTN") && p.Profile != null);
            }
        }

        private static int Members(Server server, int connectionId)
        {
            lock (server.Sync)
            {
                Session screen = server.FindScreen(connectionId);
                // Zero while the screen is unknown or has no room, so Until keeps polling.
                return screen == null || screen.Room == null ? 0 : screen.Room.Members.Count;
            }
        }

        private static void Until(Func<bool> done, string what, int seconds = 60)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // Polls every 100 ms and fails with the description once the seconds have run out.
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void ChoosingTheListedServerReachesTheConfiguredPortAndDropsRobotsThatCannotConnect()
        {
            // Port 0 makes the OS pick a free port, and listening stops at once, so nothing
            // answers there and every connect fails.
            TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int deadPort = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            // With a null server, the Player's config gets deadPort as its phone port.
            string output = RunRobot(null, Create(2) + "wait 3\ntype linkIDText 1234\nquit", deadPort).Result;

            Assert.Contains("Start connect 127.0.0.1:" + deadPort, output);
            Assert.Contains("Connect failed", output);
            Assert.DoesNotContain("10.192.1.135", output);
            // Both robots were dropped, so the create step ended and the enter-room page shows.
            Assert.Contains("> typed into linkIDText", output);
        }

        [Fact]
        public void CreatedRobotsLogInWithNewAccountsAndAvatars()
        {
            using (Server server = GameRun.StartServer())
            {
                string output = RunRobot(server, Create(3) + "wait 5\ntype linkIDText 1234\nquit").Result;

                List<ServerPlayer> robots = Robots(server);
                // Exactly three robot players with profiles.
                Assert.Equal(3, robots.Count);
                lock (server.Sync)
                {
                    foreach (ServerPlayer p in robots)
                    {
                        // Each robot is registered under a NAME_BASIC account keyed by its name
                        // without the last character.
                        Assert.Same(p, server.Accounts["NAME_BASIC:" + p.Name.Substring(0, p.Name.Length - 1)]);
                    }
                }
                Assert.Contains("> typed into linkIDText", output);
            }
        }

        [Fact]
        public void RobotsEnterTheTvRoomSetACoachScoreAndStopOnCancel()
        {
            using (Server server = GameRun.StartServer())
            using (Tv tv = new Tv(server))
            {
                // The room number exists only after the TV's hello reply, so it comes before the
                // robot script is built.
                int room = tv.Hello();
                Task<string> run = RunRobot(server, Create(2) + "wait 6\ntype linkIDText " + room + "\nclick button\nwait 20\nquit");

                Until(() => Members(server, room) == 2, "two robots in the TV's room");
                // The TV chooses the song; the robots then each set a coach.
                tv.Send("selectSong", new JsonObject { ["song"] = "StadiumFlow" });
                Until(() => tv.Count("notifySetCoach") == 2, "both robots to set a coach");
                tv.Send("startDance", new JsonObject { ["delay"] = 0 });
                // Both robots must have scored, with at least four scores in all.
                Until(() => tv.Senders("notifyScore").Count == 2 && tv.Count("notifyScore") >= 4, "scores of both robots");
                tv.Send("cancelDance", new JsonObject());
                // Leaves 1.5 s for scores already on their way, then expects no new notifyScore in
                // the next 2.5 s.
                Thread.Sleep(1500);
                int scores = tv.Count("notifyScore");
                Thread.Sleep(2500);
                Assert.Equal(scores, tv.Count("notifyScore"));
                // run.Result blocks until the robot Player quits after its wait 20.
                Assert.Contains("receive notify [notifyStartDance]", run.Result);
            }
        }

        [Fact]
        public void ResetTakesTheRobotsOutOfTheRoom()
        {
            using (Server server = GameRun.StartServer())
            using (Tv tv = new Tv(server))
            {
                int room = tv.Hello();
                Task<string> run = RunRobot(server, Create(2) + "wait 6\ntype linkIDText " + room + "\nclick button\nwait 3\nclick resetButton\nwait 2\nquit");

                // Two distinct senders of notifyJoinRoom.
                Until(() => tv.Senders("notifyJoinRoom").Count == 2, "two robots in the TV's room");
                // After resetButton the robots leave and the TV hears the room close once.
                Until(() => tv.Count("notifyRoomClose") == 1, "the room to close as the robots leave");
                Assert.Contains("> clicked resetButton", run.Result);
            }
        }

        [Fact]
        public void ARobotWhoseConnectionFailsIsDroppedAndTheOthersGoOn()
        {
            using (Server server = GameRun.StartServer())
            using (Tv tv = new Tv(server))
            {
                int room = tv.Hello();
                Task<string> run = RunRobot(server, Create(3) + "wait 6\ntype linkIDText " + room + "\nclick button\nwait 4\nquit");

                Until(() => Robots(server).Count == 3, "three robots to log in");
                // Robots takes server.Sync again inside this lock, which Monitor allows on the
                // same thread.
                Session lost;
                lock (server.Sync)
                {
                    lost = Robots(server)[0].Session;
                }
                // Closes one logged-in robot's session on the server side.
                lost.Close();

                Until(() => tv.Senders("notifyJoinRoom").Count == 2, "the other two robots in the TV's room");
                Assert.Contains("connection closed by the server", run.Result);
                // The closed robot must never join: only the other two appear as senders.
                Assert.DoesNotContain(lost.Player.Id, tv.Senders("notifyJoinRoom"));
            }
        }

        [Fact]
        public void ThreeRobotsShowOnTheTvPlayersTopBarAndTheirScoresReachIt()
        {
            using (Server server = GameRun.StartServer())
            {
                // The TV gets 240 s, longer than the robots' 90 s run.
                Task<string> tv = Task.Run(() => GameRun.Player(server, GameRun.OpenTvRoom
                    + "until MONITOR_COACH_ROOM 120\nwait 10\n"
                    + "text playerName\nclick start\nuntil PLAYING 30\nwait 8\nquit", 240));
                // Blocks until the TV's hello, giving the room number for the robot script.
                int room = GameRun.ScreenNumber(server);
                // wait 50 keeps the robots running through the TV's coach room and playing page.
                Task<string> robots = RunRobot(server, Create(3) + "wait 6\ntype linkIDText " + room + "\nclick button\nwait 50\nquit");
                Until(() => Members(server, room) == 3, "three robots in the TV's room");

                // A phone picks the song (robots never do); the TV opens its coach room and starts it.
                using (Phone phone = new Phone(server, "Fan"))
                {
                    phone.Ask("connectScreen", new JsonObject { ["connectionID"] = room, ["mode"] = "JDP", ["song"] = "" });
                    phone.Send("selectSong", new JsonObject { ["song"] = "StadiumFlow" });
                    string output = tv.Result;

                    // Three player names ending in RoBoTN must show in the TV's top bar.
                    Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(output, "> text playerName: \\w+RoBoTN").Count);
                    Assert.Contains("> reached PLAYING", output);
                    foreach (ServerPlayer robot in Robots(server))
                    {
                        // The server logs a score for each robot found.
                        Assert.Contains("score of " + robot.Id, GameRun.ServerLog(server));
                    }
                    Assert.Matches(" (PERFECT|GOOD|OK)", output);
                    Assert.Contains("receive notify [notifyStartDance]", robots.Result);
                }
            }
        }

        /// <summary>A TV on the TV port, speaking the framing; it keeps every message it receives.</summary>
        private sealed class Tv : IDisposable
        {
            private readonly TcpClient tcp;
            /// <summary>
            /// Filled by the reader thread and read by the test thread; every access locks on this
            /// list.
            /// </summary>
            private readonly List<JsonObject> received = new List<JsonObject>();
            /// <summary>
            /// Increases with each Send, so each request carries its own id.
            /// </summary>
            private int rqid;

            public Tv(Server server)
            {
                tcp = new TcpClient("127.0.0.1", server.ScreenPort);
                // A background thread, so it does not keep the test process alive.
                Thread reader = new Thread(Read) { IsBackground = true };
                reader.Start();
            }

            /// <summary>The TV's hello; gives its room number.</summary>
            public int Hello()
            {
                Send("hello", new JsonObject { ["text"] = "" });
                Until(() => Count("hello") == 1, "the TV's hello reply");
                lock (received) return (int)received.Find(m => (string)m["func"] == "hello")["connectionID"];
            }

            public void Send(string func, JsonObject body)
            {
                // func and _rqid are written into the caller's body object.
                body["func"] = func;
                body["_rqid"] = ++rqid;
                byte[] frame = Framing.Encode(body.ToJsonString());
                tcp.GetStream().Write(frame, 0, frame.Length);
            }

            public int Count(string func)
            {
                lock (received) return received.FindAll(m => (string)m["func"] == func).Count;
            }

            public HashSet<string> Senders(string func)
            {
                HashSet<string> senders = new HashSet<string>();
                lock (received)
                {
                    // A set, so several messages from one sender count once.
                    foreach (JsonObject m in received.FindAll(m => (string)m["func"] == func)) senders.Add((string)m["sender"]);
                }
                return senders;
            }

            private void Read()
            {
                byte[] buffer = new byte[1 << 16];
                int length = 0;
                try
                {
                    int n;
                    // Each read appends after the bytes already held, since a frame can arrive
                    // split across reads.
                    while ((n = tcp.GetStream().Read(buffer, length, buffer.Length - length)) > 0)
                    {
                        length += n;
                        int used;
                        string json;
                        // Takes out complete frames until Decode returns null, which leaves a
                        // partial frame waiting for more bytes.
                        while ((json = Framing.Decode(buffer, 0, length, out used)) != null)
                        {
                            lock (received) received.Add((JsonObject)JsonNode.Parse(json));
                            // Moves leftover bytes to the front; e.g. 100 held and 60 used moves
                            // the last 40 to index 0 and sets length to 40.
                            Array.Copy(buffer, used, buffer, 0, length - used);
                            length -= used;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            public void Dispose()
            {
                // Closing the client makes the reader's pending Read fail, and the empty catch
                // ends the thread.
                tcp.Close();
            }
        }
    }
}
