// Unity's input for the start program, one typed line at a time:
//   click NAME [N] | type NAME TEXT | call TYPE.METHOD [ARG] | tap X Y | drag X1 Y1 X2 Y2 ... SECONDS |
//   shake G | pages | text NAME | wait SECONDS | until PAGE [SECONDS] | quit
//   (click N presses the Nth active button of that name, the first without N; drag presses at the first
//   point, moves through the others over SECONDS and lifts at the last; shake swings the phone's
//   acceleration by G (in g) every frame until shake 0; text NAME prints what the active Text objects of
//   that name show; until runs frames until PAGE is the current page, at most SECONDS, default 30)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class Commands
    {
        private float waitLeft;
        private string untilPage;
        private bool tapDown;
        private bool settle;
        private float shake;
        private bool shakeUp;
        private List<Vector2> dragPath;
        private float dragSeconds, dragDone;

        public bool Ready { get { return waitLeft <= 0f && !tapDown && !settle && dragPath == null; } }

        private static void Say(string text) { Console.WriteLine("> " + text); }

        public void AfterFrame(float dt)
        {
            // A page that was just reached gets one whole frame (its Start) before the next command.
            settle = false;
            if (waitLeft > 0f) waitLeft -= dt;
            if (untilPage != null && (waitLeft <= 0f || PageController.GetInstance().GetCurrentPage().ToString() == untilPage))
            {
                Say(waitLeft > 0f ? "reached " + untilPage : "did not reach " + untilPage);
                untilPage = null;
                waitLeft = 0f;
                settle = true;
            }
            tapDown = false;
            if (shake != 0f) Input.SetAcceleration(new Vector3((shakeUp = !shakeUp) ? shake / 2f : -shake / 2f, 0f, 0f));
            if (dragPath != null) DragStep(dt);
        }

        public void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (parts[0])
                {
                    case "click": Click(parts.Length > 1 ? line.Substring(6).Trim() : ""); break;
                    case "type": Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
                    case "call": Call(parts[1], parts.Length > 2 ? parts[2] : null); break;
                    case "tap": Tap(float.Parse(parts[1]), float.Parse(parts[2])); break;
                    case "drag": Drag(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); break;
                    case "shake": Shake(Number(parts[1])); break;
                    case "pages": Pages(); break;
                    case "text": Text(parts[1]); break;
                    case "until": untilPage = parts[1]; waitLeft = parts.Length > 2 ? Number(parts[2]) : 30f; break;
                    case "wait": waitLeft = Number(parts[1]); break;
                    case "quit": Application.Quit(); break;
                    default: Say("unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e)
            {
                Say("command failed: " + e.Message);
            }
        }

        private static IEnumerable<T> Active<T>() where T : Component
        {
            foreach (T c in UnityEngine.Object.FindObjectsOfType<T>())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.isActiveAndEnabled) yield return c;
            }
        }

        private static float Number(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

        private void Click(string name)
        {
            string given = name;
            int space = name.LastIndexOf(' '), n;
            if (space < 0 || !int.TryParse(name.Substring(space + 1), out n)) n = 1;
            else name = name.Substring(0, space);
            foreach (Button b in Active<Button>())
            {
                if (b.name != name || !b.IsInteractable() || --n > 0) continue;
                b.Press();
                Say("clicked " + given);
                return;
            }
            Say("no active button " + given);
        }

        private void Type(string name, string text)
        {
            foreach (InputField f in Active<InputField>())
            {
                if (f.name != name) continue;
                f.text = text;
                f.EndEdit();
                Say("typed into " + name);
                return;
            }
            Say("no active input field " + name);
        }

        private void Call(string target, string arg)
        {
            int dot = target.LastIndexOf('.');
            string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
            foreach (MonoBehaviour mb in Active<MonoBehaviour>())
            {
                if (mb.GetType().Name != typeName && mb.GetType().FullName != typeName) continue;
                foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != method || ps.Length != (arg == null ? 0 : 1)) continue;
                    object[] args = arg == null ? null : new[] { Convert(arg, ps[0].ParameterType) };
                    m.Invoke(mb, args);
                    Say("called " + target);
                    return;
                }
            }
            Say("no active " + typeName + " with " + method);
        }

        private static object Convert(string s, System.Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        private void Tap(float x, float y)
        {
            Input.SetTap(new Vector2(x, y));
            tapDown = true;
            Say("tapped " + x + " " + y);
        }

        /// <summary>drag X1 Y1 X2 Y2 ... SECONDS: the touch begins at the first point in the next frame.</summary>
        private void Drag(string[] parts)
        {
            dragPath = new List<Vector2>();
            for (int i = 1; i + 2 < parts.Length; i += 2) dragPath.Add(new Vector2(Number(parts[i]), Number(parts[i + 1])));
            if (dragPath.Count == 1) dragPath.Add(dragPath[0]);
            dragSeconds = Number(parts[parts.Length - 1]);
            dragDone = 0f;
            Input.SetTouch(dragPath[0], true);
            Say("dragging from " + dragPath[0].x + " " + dragPath[0].y);
        }

        /// <summary>After each frame of a drag: the point its time has reached; after the frame at the last
        /// point, the lift there.</summary>
        private void DragStep(float dt)
        {
            Vector2 last = dragPath[dragPath.Count - 1];
            if (dragDone >= dragSeconds)
            {
                Input.SetTouch(last, false);
                Say("dragged to " + last.x + " " + last.y);
                dragPath = null;
                return;
            }
            dragDone += dt;
            float along = Mathf.Clamp01(dragDone / dragSeconds) * (dragPath.Count - 1);
            int i = Math.Min((int)along, dragPath.Count - 2);
            Input.SetTouch(Vector3.Lerp(dragPath[i], dragPath[i + 1], along - i), true);
        }

        private void Shake(float g)
        {
            shake = g;
            if (g == 0f) Input.SetAcceleration(Vector3.zero);
            Say("shaking by " + g + " g");
        }

        private void Text(string name)
        {
            foreach (Text t in Active<Text>())
            {
                if (t.name == name) Say("text " + name + ": " + t.text);
            }
        }

        private void Pages()
        {
            PageController pc = PageController.GetInstance();
            IList stack = (IList)typeof(PageController).GetField("pageStack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pc);
            List<string> names = new List<string>();
            foreach (object info in stack) names.Add(info.GetType().GetField("page").GetValue(info).ToString());
            Say("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Say("current page " + pc.GetCurrentPage() + "; stack [" + string.Join(", ", names) + "]");
            List<string> buttons = new List<string>();
            foreach (Button b in Active<Button>()) if (b.IsInteractable()) buttons.Add(b.name);
            buttons.Sort();
            Say("buttons [" + string.Join(", ", buttons) + "]");
        }
    }
}
