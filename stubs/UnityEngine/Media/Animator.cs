// Stand-in for Unity's Animator: a state holder with no animation controller behind it.
// It records its parameters and reports one current state on layer 0 whose normalizedTime grows by
// Time.deltaTime * speed / StateLength each frame (Update, called by the frame loop while enabled):
// - when enabled it starts in its entry state; once that has played through (normalizedTime 1) it
//   goes on to a looping "Idle" state, as a controller's exit-time transition would;
// - SetTrigger(name) and Play(name) switch to the state named like the trigger (shortNameHash =
//   StringToHash(name)) with normalizedTime from 0; such a state is held after its end, its
//   normalizedTime passing 1, so code waiting for an animation to finish goes on.
// StringToHash is Unity's (CRC-32 of the UTF-8 name). No transitions blend: IsInTransition is false.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal float m_NormalizedTime;

        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    public class Animator : Behaviour
    {
        /// <summary>Seconds each state takes to play through once.</summary>
        internal const float StateLength = 0.5f;
        private const string EntryState = "Entry";
        private const string IdleState = "Idle";

        // A list, not a dictionary, so Instantiate's member copy gives each copy its own values.
        [Serializable]
        private class Parameter
        {
            public int Hash;
            public int Int;
            public bool Bool;
            public bool Trigger;
        }

        private List<Parameter> m_Parameters = new List<Parameter>();
        private int m_State = StringToHash(EntryState);
        private float m_Time;

        public float speed { get; set; } = 1f;

        private void OnEnable()
        {
            EnterState(EntryState, 0f);
        }

        private void Update()
        {
            m_Time += Time.deltaTime * speed / StateLength;
            if (m_State == s_Entry && m_Time >= 1f) EnterState(IdleState, 0f);
        }

        private void EnterState(string state, float normalizedTime)
        {
            EnterState(StringToHash(state), normalizedTime);
        }

        private void EnterState(int hash, float normalizedTime)
        {
            m_State = hash;
            m_Time = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = m_State;
            info.m_NormalizedTime = m_Time;
            return info;
        }

        public bool IsInTransition(int layerIndex) { return false; }

        public void Play(string stateName) { EnterState(stateName, 0f); }

        private Parameter Param(int id)
        {
            foreach (Parameter p in m_Parameters)
                if (p.Hash == id) return p;
            Parameter n = new Parameter { Hash = id };
            m_Parameters.Add(n);
            return n;
        }

        public void SetTrigger(string name)
        {
            Param(StringToHash(name)).Trigger = true;
            EnterState(name, 0f);
        }

        public void SetTrigger(int id)
        {
            Param(id).Trigger = true;
            EnterState(id, 0f);
        }

        public void SetBool(string name, bool value) { Param(StringToHash(name)).Bool = value; }

        public void SetInteger(int id, int value) { Param(id).Int = value; }

        // ---- StringToHash: CRC-32 of the UTF-8 bytes, as Unity computes it ----
        private static readonly uint[] s_Crc = MakeCrcTable();
        private static readonly int s_Entry = StringToHash(EntryState);

        private static uint[] MakeCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty)) c = s_Crc[(c ^ b) & 0xFF] ^ (c >> 8);
            return (int)(c ^ 0xFFFFFFFFu);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
