// Stand-in for Unity's input (Input, Touch, TouchPhase, KeyCode). There is no device here: the start
// program drives it between frames with the Set* methods. A change made between frames shows in the
// next frame (Time.frameCount + 1), and "Down"/"Up" and a touch's Began/Ended phase hold for exactly
// the one frame they belong to, so nothing needs clearing by hand.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        LeftShift = 304,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>A press: held from frame From (Never: not pressed) through frame To (-1 while still held).</summary>
        struct Span
        {
            public int From;
            public int To;
        }

        const int Never = int.MaxValue;

        static readonly Dictionary<KeyCode, Span> s_keys = new Dictionary<KeyCode, Span>();
        static Span s_mouse = new Span { From = Never, To = -1 };
        static Span s_touch = new Span { From = Never, To = -1 };
        static Vector2 s_touchPosition;
        static int s_touchMoved = Never;
        static Vector3 s_mousePosition;
        static Vector3 s_acceleration;

        static int Frame { get { return Time.frameCount; } }
        static int NextFrame { get { return Time.frameCount + 1; } }

        static bool IsHeld(Span p) { return p.From <= Frame && (p.To < 0 || Frame <= p.To); }
        static bool IsDown(Span p) { return p.From == Frame; }
        static bool IsUp(Span p) { return p.To >= 0 && p.To + 1 == Frame; }

        static Span Hold(Span p)
        {
            if (!IsHeldFromNextFrame(p))
            {
                p.From = NextFrame;
                p.To = -1;
            }
            return p;
        }

        static Span Let(Span p)
        {
            if (p.To < 0 && p.From != Never)
            {
                // Held through the frame that just ran (or, if pressed for the coming frame, through that one).
                p.To = p.From > Frame ? p.From : Frame;
            }
            return p;
        }

        static bool IsHeldFromNextFrame(Span p)
        {
            return p.From <= NextFrame && p.To < 0;
        }

        public static Vector3 mousePosition { get { return s_mousePosition; } }

        public static Vector3 acceleration { get { return s_acceleration; } }

        public static int touchCount
        {
            get { return IsHeld(s_touch) || IsUp(s_touch) ? 1 : 0; }
        }

        public static Touch[] touches
        {
            get
            {
                Touch[] result = new Touch[touchCount];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = GetTouch(i);
                }
                return result;
            }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount)
            {
                throw new System.ArgumentException("Index out of bounds.");
            }
            Touch t = new Touch();
            t.fingerId = 0;
            t.position = s_touchPosition;
            t.phase = IsDown(s_touch) ? TouchPhase.Began : IsUp(s_touch) ? TouchPhase.Ended : s_touchMoved == Frame ? TouchPhase.Moved : TouchPhase.Stationary;
            return t;
        }

        public static bool GetKey(KeyCode key)
        {
            Span p;
            return s_keys.TryGetValue(key, out p) && IsHeld(p);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            Span p;
            return s_keys.TryGetValue(key, out p) && IsDown(p);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            Span p;
            return s_keys.TryGetValue(key, out p) && IsUp(p);
        }

        public static bool GetMouseButton(int button) { return button == 0 && IsHeld(s_mouse); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && IsDown(s_mouse); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && IsUp(s_mouse); }

        // ---- driven by the start program, between frames ----

        /// <summary>Presses (true) or lets go of (false) a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            Span p;
            if (!s_keys.TryGetValue(key, out p))
            {
                p = new Span { From = Never, To = -1 };
            }
            s_keys[key] = held ? Hold(p) : Let(p);
        }

        /// <summary>Moves the mouse and presses or lets go of the left button from the next frame on.</summary>
        public static void SetMouse(Vector3 position, bool leftButtonHeld)
        {
            s_mousePosition = position;
            s_mouse = leftButtonHeld ? Hold(s_mouse) : Let(s_mouse);
        }

        /// <summary>
        /// A tap at a screen point: in the next frame one touch begins there and the left mouse button
        /// goes down there; in the frame after, both are let go (touch Ended, button Up).
        /// </summary>
        public static void SetTap(Vector2 position)
        {
            s_touchPosition = position;
            s_mousePosition = position;
            s_touch = new Span { From = NextFrame, To = NextFrame };
            s_mouse = new Span { From = NextFrame, To = NextFrame };
        }

        /// <summary>
        /// One finger, with the left mouse button, at a screen point from the next frame on: held (it
        /// begins if it was not; moved there if it was) or let go there (Ended, button Up).
        /// </summary>
        public static void SetTouch(Vector2 position, bool held)
        {
            if (held && IsHeldFromNextFrame(s_touch) && position != s_touchPosition) s_touchMoved = NextFrame;
            s_touchPosition = position;
            s_touch = held ? Hold(s_touch) : Let(s_touch);
            SetMouse(position, held);
        }

        public static void SetAcceleration(Vector3 value)
        {
            s_acceleration = value;
        }

        /// <summary>
        /// Lets go of everything still held (keys, mouse button, touch) after the frame that just ran;
        /// the releases show as Up/Ended in the next frame.
        /// </summary>
        public static void ClearFrame()
        {
            List<KeyCode> keys = new List<KeyCode>(s_keys.Keys);
            foreach (KeyCode k in keys)
            {
                s_keys[k] = Let(s_keys[k]);
            }
            s_mouse = Let(s_mouse);
            s_touch = Let(s_touch);
        }
    }
}
