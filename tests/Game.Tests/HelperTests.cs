/*
 * Tests small helpers used across the game in the test process: ActionThread and TickThread with a
 * Dispatcher, the range decoder, the order apply call, the ban list and the robot receive thread.
 * WaitFor polls a condition so tests wait on worker threads without a fixed sleep.
 * PanelHelperTests covers components on GameObjects and sits in the Engine collection, so it
 * doesn't run in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SevenZip.Compression.RangeCoder;
using UnityEngine;
using UnityEngine.UI;
using UnityThreading;
using Xunit;

namespace Game.Tests
{
    // Threads, the range coder, the order and ban-list helpers.
    public class HelperTests
    {
        /// <summary>
        /// Polls every 10 ms for ms / 10 rounds (300 for the default 3000 ms), then checks once
        /// more and returns that result.
        /// </summary>
        private static bool WaitFor(Func<bool> done, int ms = 3000)
        {
            for (int i = 0; i < ms / 10 && !done(); i++) Thread.Sleep(10);
            return done();
        }

        [Fact]
        public void ActionThreadRunsOnAWorkerAndPostsBack()
        {
            // Reuses the dispatcher CurrentNoThrow returns when there is one, otherwise creates
            // one.
            Dispatcher main = Dispatcher.CurrentNoThrow ?? new Dispatcher();
            int worker = 0, result = 0;
            ActionThread thread = new ActionThread(t => { worker = Thread.CurrentThread.ManagedThreadId; main.Dispatch(() => result = 5050); });
            Assert.True(WaitFor(() => thread.HasStopped));
            // The worker has stopped, but its dispatched action is only queued; it runs when
            // ProcessTasks is called here.
            Assert.Equal(0, result);
            main.ProcessTasks();
            Assert.Equal(5050, result);
            // The recorded thread id differs from the test's, so the body ran on another thread.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, worker);
        }

        [Fact]
        public void TickThreadStopsOnItsExitEvent()
        {
            int ticks = 0;
            // Interlocked is used because the tick action runs on the thread's own thread while
            // the test reads the count.
            TickThread thread = new TickThread(() => Interlocked.Increment(ref ticks), 5);
            Assert.True(WaitFor(() => ticks >= 3));
            Assert.False(thread.HasStopped);
            thread.Exit();
            Assert.True(WaitFor(() => thread.HasStopped));
            // The count is taken after Exit and checked again 50 ms later, so no tick ran after
            // the thread stopped.
            int after = ticks;
            Thread.Sleep(50);
            Assert.Equal(after, ticks);
        }

        [Fact]
        public void RangeDecoderReadsTheLiteralsAnLzmaEncoderWrote()
        {
            // lzma.compress(b"Hi", format=lzma.FORMAT_ALONE)[13:]: each first literal is an is-match
            // bit 0 and an 8-bit tree of fresh probabilities.
            Decoder decoder = new Decoder();
            decoder.Init(new MemoryStream(Convert.FromHexString("00241a5cfffffffff0000000")));
            foreach (char expected in "Hi")
            {
                BitDecoder isMatch = new BitDecoder();
                isMatch.Init();
                BitTreeDecoder literal = new BitTreeDecoder(8);
                literal.Init();
                // An is-match bit of 0 means a literal follows, and the 8-bit tree then returns
                // its code, for example 72 for 'H'.
                Assert.Equal(0u, isMatch.Decode(decoder));
                Assert.Equal((uint)expected, literal.Decode(decoder));
            }
        }

        [Fact]
        public void AnOrderIsNeverSentToThePaymentService()
        {
            // The apply call returns a payment that failed and has no order id.
            BrivoRix.Unity3d.Payment payment = BrivoRix.Unity3d.OrderApply.apply("uid", "diamond", "6");
            Assert.False(payment.success);
            Assert.Null(payment.order_id);
        }

        [Fact]
        public void TheShippedBanListBansWordsInsideANickname()
        {
            TextAsset list = Resources.Load<TextAsset>("Base/Settings/banlist");
            // Splitting on both CR and LF with empty entries removed keeps CRLF line ends from
            // adding blank words.
            BanListManager.loadBanList(list.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            // The first name holds a listed word inside a longer nickname and is banned; a plain
            // word is not.
            Assert.True(BanListManager.isBan("我是管理员"));
            Assert.False(BanListManager.isBan("dancer"));
        }

        [Fact]
        public void TheRobotsReceiveThreadEndsWhenStoppedAndAfterAFailedRead()
        {
            int over = 0;
            // Counts "thread over" log messages with Interlocked, because they may be logged from
            // the robot thread.
            Application.LogCallback count = (condition, stack, type) => { if (condition == "thread over") Interlocked.Increment(ref over); };
            Application.logMessageReceived += count;
            try
            {
                RobotConnectionThreadManager manager = Singleton<RobotConnectionThreadManager>.GetInstance();
                RobotConnection idle = new RobotConnection();
                manager.AddRobot(idle);
                // StopThread runs on a task with a 5-second limit, so a hang fails the test
                // instead of blocking it.
                Assert.True(System.Threading.Tasks.Task.Run(() => manager.StopThread()).Wait(5000));
                Assert.Equal(1, over);
                manager.RemoveRobot(idle);

                // A robot whose read throws: the thread stops itself, and the next robot gets a new one.
                manager.AddRobot(null);
                Assert.True(WaitFor(() => over == 2));
                manager.RemoveRobot(null);
                // A third "thread over" after the next add and stop shows that a new thread was
                // started for it.
                manager.AddRobot(idle);
                Assert.True(System.Threading.Tasks.Task.Run(() => manager.StopThread()).Wait(5000));
                Assert.Equal(3, over);
                manager.RemoveRobot(idle);
            }
            finally
            {
                // Removed in finally so logs from later tests don't reach this counter.
                Application.logMessageReceived -= count;
            }
        }
    }

    // Helpers that live on GameObjects.
    [Collection("Engine")]
    public class PanelHelperTests
    {
        [Fact]
        public void DeveloperToggleWritesTheConfigKeyItIsNamedAfter()
        {
            // The toggle is named after the config key and is parented before the panel component
            // is added, so the panel finds it as a child.
            GameObject panel = new GameObject("DeveloperSettingPanel");
            GameObject toggleObject = new GameObject("hideLyrics", typeof(Toggle));
            toggleObject.transform.SetParent(panel.transform, false);
            panel.AddComponent<DeveloperSettingPanel>();
            try
            {
                // Turning the toggle on must set Config.Data.hideLyrics and write it to
                // config.json in the persistent folder.
                toggleObject.GetComponent<Toggle>().isOn = true;
                Assert.True(Config.Data.hideLyrics);
                Assert.Contains("\"hideLyrics\":true", File.ReadAllText(Application.persistentDataPath + "/config.json"));
            }
            finally
            {
                // Turned back off before the panel is destroyed, so the stored value returns to
                // false.
                toggleObject.GetComponent<Toggle>().isOn = false;
                UnityEngine.Object.DestroyImmediate(panel);
            }
        }

        [Fact]
        public void APausedFrameAnimationStillEndsOnceWhenRemoved()
        {
            GameObject parent = new GameObject("frames");
            int ended = 0;
            // Frame paths come from the format string with indexes from 0 to 3, and the last
            // argument is the end callback.
            FrameAnimation anim = parent.AddFrameAnimation("frames/f{0}", 0, 3, () => ended++);
            anim.Pause();
            parent.RemoveFrameAnimation();
            // A second remove must not call the end callback again, so ended stays at 1.
            parent.RemoveFrameAnimation();
            Assert.Equal(1, ended);
            UnityEngine.Object.DestroyImmediate(parent);
        }

        [Fact]
        public void AHorizontalListWithoutAParentTakesTheWheelWithoutFailing()
        {
            GameObject list = new GameObject("list", typeof(RectTransform));
            list.AddComponent<ScrollRect>().vertical = false;
            ScrollView view = list.AddComponent<ScrollView>();
            // The list has no parent and the event data no event system, and the call must not
            // throw.
            view.OnScroll(new UnityEngine.EventSystems.PointerEventData(null));
            UnityEngine.Object.DestroyImmediate(list);
        }

        [Fact]
        public void PeriodCallbacksRunOnceTheirStageHasCome()
        {
            GameObject go = new GameObject("period");
            CallBackOnUnityPeriod period = go.AddComponent<CallBackOnUnityPeriod>();
            List<string> calls = new List<string>();
            // The component has already passed Awake, so an AWAKE callback added now runs at once.
            period.Add(() => calls.Add("awake"), CallBackOnUnityPeriod.TYPE.AWAKE);
            period.Add(() => calls.Add("destroy"), CallBackOnUnityPeriod.TYPE.ON_DESTROY);
            // The ON_DESTROY callback waits until the object is destroyed.
            Assert.Equal(new[] { "awake" }, calls);
            UnityEngine.Object.DestroyImmediate(go);
            Assert.Equal(new[] { "awake", "destroy" }, calls);
        }
    }
}
