// Stand-in for Unity's yield instructions and AsyncOperation, stepped by the Engine frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal int YieldFrame;
        internal float WaitUntilTime;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Engine handles this like a null yield, so the coroutine resumes after the next frame's
    /// Update rather than after FixedUpdate as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        /// <summary>
        /// The wait is timed against realtimeSinceStartup, which here sums frame times instead of
        /// reading the real clock Unity uses.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private float prog;
        private Action<AsyncOperation> completedHandlers;

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } protected internal set { prog = value; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done) value(this);
                else completedHandlers += value;
            }
            remove { completedHandlers -= value; }
        }

        /// <summary>Marks the operation finished and raises completed (called by stand-in code).</summary>
        protected internal void SetDone()
        {
            if (done) return;
            done = true;
            prog = 1f;
            Action<AsyncOperation> h = completedHandlers;
            completedHandlers = null;
            if (h != null) h(this);
        }
    }
}
