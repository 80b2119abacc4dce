/*
 * Runs one scripted client session against a fresh game server, then checks the touch game's rules
 * both through that session and by calling the scoring classes directly. TouchRun builds the
 * script, plays it through GameRun.Player, and keeps three things before the server is disposed:
 * the client output, the server log, and the new player's profile values. xUnit builds this
 * fixture once and shares it across every test in TouchTests, so all session tests read the same
 * run. The remaining tests build recognizers, boosters and statistics by hand. Some of them use
 * reflection to set private fields, including the static NotesManager instance, so the scoring
 * code can run without a scene.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Game.Tests.Support;
using GameServer;
using JalveVia;
using LitJson;
using TelbeLia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One phone from the start: a new player logs in, enters touch mode from home, skips the
    /// tutorial, looks at the song library, picks the song and easy, plays (six taps on their notes,
    /// fever, a swipe on the swipe note, misses) to the end, goes back, buys a booster, opens the
    /// leaderboard, plays again until HP runs out, revives with itemUse, ends with coins from
    /// touchDanceEnd and goes home.
    /// </summary>
    public class TouchRun
    {
        /// <summary>
        /// Output is the text GameRun.Player returns for the session, and ServerLog is the server's
        /// log read afterwards; the tests search both for fixed strings.
        /// </summary>
        public readonly string Output, ServerLog;
        /// <summary>The player's coins, energy and Item_Booster_01 at the end, and the new player's coins and energy.</summary>
        public readonly long Coin, Energy, Boosters, StartCoin, StartEnergy;

        /// <summary>
        /// Repeats the same tap-and-wait pair n times, so Taps(6) yields six taps spaced like the
        /// chart's one-second notes.
        /// </summary>
        private static string Taps(int n)
        {
            // A tap takes one frame (1/45 s) of its own; notes are one second apart.
            return string.Concat(System.Linq.Enumerable.Repeat("tap 100 100\nwait 0.965\n", n));
        }

        public TouchRun()
        {
            // A random eight-hex-digit name, so the profile loop below picks out this session's
            // player and no other.
            string name = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The script runs in this order: log in as a new player, pick an avatar and reach
            // HOME, enter touch mode, then play a first game with six taps, fever and a swipe.
            // Next it opens the leaderboard, plays a second game with a booster and only three
            // taps, revives, plays two more taps, and returns home to print jdcoinText.
            string script = GameRun.EnterDance + "click m_buttonAceept\nwait 1\n"
                + "call LoginPage.handleSwitchAccountMode\ntype inputUserName " + name + "\nclick loginButton\nuntil PLAYER_CREATE_PAGE 60\nwait 1\n"
                + "type inputPlayerName " + name + "\nclick buttonConfirmPlayerName\nwait 4\nclick avatar1\nwait 1\n"
                + "click buttonConfirmAvatar\nwait 2\nclick phase_FinalSuccess\nuntil HOME 60\nwait 2\n"
                + "click touchButton\nwait 4\npages\nclick skipTutorial\nwait 1\nclick OKButton(Clone)\nwait 2\nclick clickButton\nwait 3\n"
                + "click songManageButton\nwait 2\npages\nclick songManageBack\nwait 2\n"
                + "click touchSongItem(Clone)\nwait 2\nclick enter_easy\nwait 3\npages\nclick startTouchGame\nwait 3\npages\n"
                + "call AnimatorEventManager.StartGameTrigger\nwait 1.95\n" + Taps(6) + "call EnergyBar.onBonusBtnClick\nwait 5.5\ndrag 100 300 400 300 0.2\nwait 10\npages\n"
                + "click m_continueButton\nwait 3\nclick m_continueButton\nwait 3\n"
                + "click touchSongItem(Clone)\nwait 2\nclick enter_easy\nwait 3\nclick m_rankButton\nwait 2\nclick m_closeBtn\n"
                + "click selectBooster\nclick startTouchGame\nwait 3\n"
                + "call AnimatorEventManager.StartGameTrigger\nwait 1.95\n" + Taps(3) + "wait 13\npages\n"
                + "call GameOver.ContinueGame\nwait 1\ncall AnimatorEventManager.StartGameTrigger\nwait 0.95\n" + Taps(2) + "wait 6\npages\n"
                + "click m_continueButton\nwait 3\nclick m_continueButton\nwait 3\nclick touchBackButton\nuntil HOME\nwait 2\ntext jdcoinText\nquit";
            // Disposing the server ends the session, so every read of server state has to happen
            // inside this block.
            using (Server server = GameRun.StartServer())
            {
                Output = GameRun.Player(server, script, 240);
                ServerLog = GameRun.ServerLog(server);
                // Starting balances come from the server, so the coin and energy checks do not
                // depend on a fixed default.
                StartCoin = server.StartCoin;
                StartEnergy = server.StartEnergy;
                foreach (GameServer.Player p in server.Players.Values)
                {
                    if (p.Name != name) continue;
                    // Profile values are JSON nodes; their JSON text is parsed as a long. If no
                    // player matches the name, these fields stay 0.
                    Coin = long.Parse(p.Profile["Coin"].ToJsonString());
                    Energy = long.Parse(p.Profile["Energy"].ToJsonString());
                    // Reads the count of this one item under Items; the booster test expects it to
                    // be 0 after one purchase was used.
                    Boosters = long.Parse(p.Profile["Items"]["Item_Booster_01"].ToJsonString());
                }
            }
        }
    }

    // The touch rhythm game: each job through the Player, then the rules of its scoring,
    // boosters and grade.
    public class TouchTests : IClassFixture<TouchRun>
    {
        private readonly TouchRun run;

        /// <summary>
        /// xUnit passes in the shared TouchRun, so the long session runs once for the whole class.
        /// </summary>
        public TouchTests(TouchRun run) { this.run = run; }

        /// <summary>The lines of the output after the first one containing marker.</summary>
        private string After(string marker)
        {
            // Ordinal search finds the first occurrence only; if the marker is missing the assert
            // fails and prints the whole output.
            int i = run.Output.IndexOf(marker, StringComparison.Ordinal);
            Assert.True(i >= 0, "no " + marker + " in\n" + run.Output);
            // Keeps the marker line itself and everything after it, so later checks ignore
            // matching text from before that point.
            return run.Output.Substring(i);
        }

        private string[] Ends()
        {
            List<string> ends = new List<string>();
            // Trim drops a trailing carriage return, and the trailing space in the prefix skips
            // lines that only begin with touchDanceEnd.
            foreach (string line in run.ServerLog.Split('\n')) if (line.StartsWith("touchDanceEnd ")) ends.Add(line.Trim());
            // One line per game played; any other count fails and dumps both logs.
            Assert.True(ends.Count == 2, run.ServerLog + run.Output);
            return ends.ToArray();
        }

        [Fact]
        public void TutorialComesFirstAndCanBeSkipped()
        {
            // The tutorial page sits on top of the map-select page on the page stack.
            Assert.Contains("> current page TOUCH_TUTORIAL; stack [TOUCH_SELECT_MAP, TOUCH_TUTORIAL]", run.Output);
            Assert.Contains("[Tracking] TutorialSkip", run.Output);
        }

        [Fact]
        public void SongLibraryListsTheTouchSong()
        {
            Assert.Contains("song [StadiumFlow] in catalog [潮流] is selected", run.Output);
            Assert.Contains("> current page TOUCH_SONG_MANAGE", run.Output);
        }

        [Fact]
        public void DifficultyAsksTheRatingsAndOpensThePreGamePage()
        {
            // The rating request for the song is logged with an empty JSON body.
            Assert.Contains("touchGetRating StadiumFlow: {}", run.ServerLog);
            Assert.Contains("> current page TOUCH_CHOOSE_ITEM", run.Output);
        }

        [Fact]
        public void PreGameBuysTheBoosterAndStartsTheGame()
        {
            Assert.Contains("> current page TOUCH_DANCEROOM", run.Output);
            Assert.Contains("[Tracking] UseItem : Item_Booster_01", run.Output);
            // The single bought booster has been used, leaving none.
            Assert.Equal(0, run.Boosters);
            // Worked example: a start energy of 30 gives an expected 18, and a start of 5 gives 3.
            Assert.Equal(Math.Min(run.StartEnergy, 20) - 2, run.Energy);
        }

        [Fact]
        public void LeaderboardShowsTheFirstScore()
        {
            // The regex requires the first leaderboard entry to have some word-character id and
            // rank 1, for both the rank and the range calls.
            Assert.Matches("touchGetLBRank StadiumFlow/1: \\[\\{\"id\":\"\\w+\",\"rank\":1", run.ServerLog);
            Assert.Matches("touchGetLBRange StadiumFlow/1: \\[\\{\"id\":\"\\w+\",\"rank\":1", run.ServerLog);
        }

        [Fact]
        public void TapsOnTheirNotesScoreAndFeverTurnsTheNextIntoYeah()
        {
            // The text after "moves " (6 characters) is the game's comma-separated list of
            // per-note results.
            string[] moves = Ends()[0].Substring(Ends()[0].IndexOf("moves ", StringComparison.Ordinal) + 6).Split(',');
            Assert.Equal(15, moves.Length);
            // The first six moves are the six scripted taps.
            for (int i = 0; i < 6; i++) Assert.Contains(moves[i], new[] { "perfect", "good" });
            Assert.Equal("yeah", moves[6]);
            Assert.Contains("dead False", Ends()[0]);
        }

        [Fact]
        public void ASwipeOnTheSwipeNotesTimeScoresIt()
        {
            // The swipe right at 13500 ms is the 12th move; in fever's bonus time a hit shows as yeah, a miss stays miss.
            string first = Ends()[0];
            // Index 11 is the twelfth move, the swipe note.
            Assert.NotEqual("miss", first.Substring(first.IndexOf("moves ", StringComparison.Ordinal) + 6).Split(',')[11]);
        }

        [Fact]
        public void HomeShowsTheServersCoinsAfterTheGames()
        {
            Assert.Contains("> text jdcoinText: " + run.Coin + "\n", After("> clicked touchBackButton"));
        }

        [Fact]
        public void HpRunsOutAndItemUseRevives()
        {
            string second = Ends()[1];
            // The second game's moves end with eleven misses and then a yeah.
            Assert.EndsWith("miss,miss,miss,miss,miss,miss,miss,miss,miss,miss,miss,yeah", second);
            Assert.Contains("dead False", second);
            // Once the booster use appears in the output, the game must not finish again before
            // the revive.
            Assert.DoesNotContain("touch game finish", After("[Tracking] UseItem : Item_Booster_01"));
        }

        [Fact]
        public void EndGivesCoinsAndTheResult()
        {
            long coins = 0;
            foreach (string end in Ends())
            {
                // Adds up the "coins +N" amounts from both game-end lines.
                coins += long.Parse(System.Text.RegularExpressions.Regex.Match(end, "coins \\+(\\d+)").Groups[1].Value);
            }
            Assert.True(coins > 80, run.ServerLog);
            // The final balance is the start plus coins earned, minus fixed deductions of 50 and
            // 30; for example, a start of 100 and 95 earned gives 115.
            Assert.Equal(run.StartCoin + coins - 50 - 30, run.Coin);
            Assert.Contains("[Tracking] PlayMusicFinish : StadiumFlow, 1", run.Output);
            // Only the result page shown after the revive counts, not the first game's.
            Assert.Contains("> current page TOUCH_GAMERESULT", After("> called GameOver.ContinueGame"));
        }

        /// <summary>A NotesManager holding these params as the one the recognizers ask (no scene needed).</summary>
        private static ScoringParams UseParams(ScoringParams p = null)
        {
            p = p ?? new ScoringParams();
            // Creating the object without running its constructor avoids any scene setup; only the
            // two fields set below are meaningful.
            NotesManager notes = (NotesManager)RuntimeHelpers.GetUninitializedObject(typeof(NotesManager));
            typeof(NotesManager).GetField("scoreParams", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(notes, p);
            // Setting the static instance makes code that reads the NotesManager singleton see
            // these params; the last call wins for later tests.
            typeof(NotesManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, notes);
            return p;
        }

        private static int Rating(float score) { return BasicFunc.getTouchRatingbyScore(score); }

        [Fact]
        public void TapScoresByItsDistanceFromTheNoteWithinTheWindow()
        {
            // The chart's tap at 5000 ms, 120 bpm: the window ends a quarter beat (250 ms) later.
            int[] taps = { 5000, 5040, 5100, 4800, 5260, -1 };
            // Ratings traced against the note at 5000: an exact tap or one 40 ms late gives 1, 100
            // ms late gives 2, and 200 ms early gives 3. A tap at 5260, past the max of 5250,
            // gives 4, and so does no tap at all.
            int[] expected = { 1, 1, 2, 3, 4, 4 };
            for (int i = 0; i < taps.Length; i++)
            {
                ClickRecognizer tap = new ClickRecognizer();
                tap.setMaxTime(5250);
                // A value of -1 leaves the click time unset, which is the no-tap case.
                if (taps[i] >= 0) tap.setClickTime(taps[i]);
                Assert.Equal(expected[i], Rating(tap.calcScore(5000)));
            }
            // The miss boundary is inclusive: 5250 is still in the window and 5251 is missed.
            Assert.True(!Missed(5250) && Missed(5251));
        }

        private static bool Missed(int time)
        {
            ClickRecognizer tap = new ClickRecognizer();
            tap.setMaxTime(5250);
            return tap.isMissTime(time);
        }

        [Fact]
        public void SwipeMustGoTheNotesWayWithinHalfTheAngleRange()
        {
            UseParams();
            // Type 3 asks for a swipe to the right ((3 - 1) × 45° clockwise from up).
            DirectionRecognizer swipe = new DirectionRecognizer { StartTime = 13500, MaxTime = 13750, StartPosition = Vector2.zero };
            // Mostly rightward with a small vertical drift, so the swipe rates 1.
            swipe.EndPosition = new Vector2(100, 20);
            Assert.Equal(1, Rating(swipe.calcScore(13500, 3)));
            // Straight along y, 90° off the asked direction, so it scores nothing.
            swipe.EndPosition = new Vector2(0, 100);
            Assert.Equal(0f, swipe.calcScore(13500, 3));
            // The right direction but only 5 units long, so a swipe this short still scores 0.
            swipe.EndPosition = new Vector2(5, 0);
            Assert.Equal(0f, swipe.calcScore(13500, 3));
            swipe.EndPosition = new Vector2(100, 0);
            // Starting 150 ms after the 13500 note lowers the rating to 3.
            swipe.StartTime = 13650;
            Assert.Equal(3, Rating(swipe.calcScore(13500, 3)));
        }

        [Fact]
        public void GestureScoresTheShapeAgainstTheShippedTemplateAndItsTiming()
        {
            UseParams();
            GestureSamples.GetInstance().clearSamples();
            // Only this one template is registered, under the name the move asks for.
            GestureSamples.GetInstance().addSample(Resources.Load<TextAsset>("Touch/Gestures/12/12_t"), "move_12");
            MoveHintInfo move = new MoveHintInfo { name = "move_12", type = 0, start = 15000, end = 16500, duration = 1500 };
            // Points at i·π/16 for i from 0 to 32 trace a full circle of radius 90 around (300,
            // -300); the circle rates 1 against the template.
            Assert.Equal(1, Rating(Draw(move, i => new Vector3(300 + 90 * (float)System.Math.Sin(i * System.Math.PI / 16), -(300 + 90 * (float)System.Math.Cos(i * System.Math.PI / 16)), 0))));
            float line = Draw(move, i => new Vector3(300 + 10 * i, -300, 0));
            Assert.True(line < 0.5f, "a straight line is not the circle: " + line);
            // A recognizer that has only a single point.
            GestureRecognizer few = new GestureRecognizer { MaxTime = 16500 };
            few.addPoint(Vector3.zero, 0.1f);
            // Before MaxTime has passed, one point gives a negative result.
            Assert.True(few.recognize(move) < 0);
            Assert.True(few.isMissTime(16501));
            // Once 16501 has been reported past MaxTime, the same recognizer gives 0.
            Assert.Equal(0f, few.recognize(move));
        }

        private static float Draw(MoveHintInfo move, System.Func<int, Vector3> point)
        {
            GestureRecognizer g = new GestureRecognizer { StartTime = 15000, MaxTime = 16500 };
            // 33 points, each 1.5/33 s, add up to 1.5 s, which matches the move's 1500 ms
            // duration.
            for (int i = 0; i <= 32; i++) g.addPoint(point(i), 1.5f / 33);
            return g.recognize(move);
        }

        [Fact]
        public void ComboMultipliesByATenthPerTenMovesUpToTwo()
        {
            // Below ten moves there is no bonus; 10 adds 0.1, 57 counts as five tens for 1.5, and
            // 500 is capped at 2.
            Assert.Equal(1f, BasicFunc.getComboMultiply(9));
            Assert.Equal(1.1f, BasicFunc.getComboMultiply(10), 3);
            Assert.Equal(1.5f, BasicFunc.getComboMultiply(57), 3);
            Assert.Equal(2f, BasicFunc.getComboMultiply(500));
        }

        private static T Booster<T>(string values, params BuffTriggerEvent[] events) where T : BoosterBase, new()
        {
            T b = new T();
            // Init takes the parsed JSON values and the list of events that trigger the booster.
            b.Init(JsonMapper.ToObject(values), new List<BuffTriggerEvent>(events));
            return b;
        }

        private static bool Fire(BoosterBase b, BuffTriggerEvent e, object info)
        {
            // The priority is a throwaway local that CheckEvent can write to.
            int priority = 0;
            return b.CheckEvent(e, info, ref priority);
        }

        [Fact]
        public void BoostersChangeTheirTargetOnlyOnTheirTrigger()
        {
            ScoringParams p = new ScoringParams();
            BoosterImp1 score = Booster<BoosterImp1>("{\"Addition\":0.5}", BuffTriggerEvent.GameStart);
            // A CalcRating event is not this booster's trigger, so the multiplier stays at 1.
            Fire(score, BuffTriggerEvent.CalcRating, p);
            Assert.Equal(1f, p.BaseScoreMultiply);
            Fire(score, BuffTriggerEvent.GameStart, p);
            // GameStart adds the 0.5 Addition: 1 + 0.5 = 1.5.
            Assert.Equal(1.5f, p.BaseScoreMultiply);

            BoosterImp3 missToGood = Booster<BoosterImp3>("{\"Count\":2}", BuffTriggerEvent.CalcRating);
            int[] ratings = { 4, 1, 4, 4 };
            // Count 2 turns the first two 4s into 2; the 1 is left alone, and the last 4 stays
            // because both uses are spent.
            int[] after = { 2, 1, 2, 4 };
            for (int i = 0; i < ratings.Length; i++)
            {
                RatingInfo r = new RatingInfo(ratings[i]);
                Fire(missToGood, BuffTriggerEvent.CalcRating, r);
                Assert.Equal(after[i], r.rating);
            }

            BoosterImp11 refill = Booster<BoosterImp11>("{\"TriggerBorder\":0.3,\"Count\":1}", BuffTriggerEvent.HpChange);
            HpInfo high = new HpInfo(50, 100), low = new HpInfo(20, 100), again = new HpInfo(10, 100);
            Fire(refill, BuffTriggerEvent.HpChange, high);
            Fire(refill, BuffTriggerEvent.HpChange, low);
            Fire(refill, BuffTriggerEvent.HpChange, again);
            // The border is 0.3 × 100 = 30. An hp of 50 is above it, 20 falls below and is
            // refilled to 100, and 10 stays because the single use is gone.
            Assert.Equal(new[] { 50f, 100f, 10f }, new[] { high.hp, low.hp, again.hp });

            BoosterImp18 reborn = Booster<BoosterImp18>("{\"Count\":1}", BuffTriggerEvent.Reborn);
            RebornInfo first = new RebornInfo(), second = new RebornInfo();
            Fire(reborn, BuffTriggerEvent.Reborn, first);
            // With a count of 1, only the first revive is granted.
            Fire(reborn, BuffTriggerEvent.Reborn, second);
            Assert.True(first.reborn);
            Assert.False(second.reborn);
        }

        [Fact]
        public void FinalGradeFollowsTheRatingsAverageAndDeathGivesF()
        {
            // Grades depend only on the ratings passed in: three results including a 0 still give
            // sss, and nine 1s with one 2 give ss.
            Assert.Equal("sss", Grade(false, 1, 1, 0));
            Assert.Equal("ss", Grade(false, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2));
            Assert.Equal("b", Grade(false, 1, 1, 1, 1, 1, 1, 1, 2, 2, 3));
            Assert.Equal("d", Grade(false, 1, 4));
            // Death gives f even with top ratings.
            Assert.Equal("f", Grade(true, 1, 1));
        }

        private static string Grade(bool dead, params int[] ratings)
        {
            // Both objects are created without constructors; the hp bar is set to 100 of 100 so it
            // is not empty.
            TouchGameStatisticManager manager = (TouchGameStatisticManager)RuntimeHelpers.GetUninitializedObject(typeof(TouchGameStatisticManager));
            HpBar hp = (HpBar)RuntimeHelpers.GetUninitializedObject(typeof(HpBar));
            typeof(HpBar).GetField("m_hp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hp, 100f);
            typeof(HpBar).GetField("m_maxHp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hp, 100f);
            manager.hp = hp;
            TouchGameStatistic stats = new TouchGameStatistic();
            // The statistics are sized to the number of ratings recorded next.
            stats.Init(ratings.Length);
            // Each int is cast straight to ScoreResult, with the other arguments fixed at 0, 0 and
            // 1f.
            foreach (int r in ratings) stats.UpdateScore((Scores.ScoreResult)r, 0, 0, 1f);
            if (dead) stats.SetDead(true);
            // The private field is swapped for these statistics, so GetStatistics grades the
            // ratings given here.
            typeof(TouchGameStatisticManager).GetField("gameStatistics", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, stats);
            return manager.GetStatistics().finalRating;
        }
    }
}
