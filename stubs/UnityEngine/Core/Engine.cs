// The frame loop of the Unity stand-in: it keeps the scene objects, sends the MonoBehaviour messages
// found by reflection in Unity's order, steps coroutines and Invoke calls, destroys objects at the end
// of a frame and loads scenes through the builders the start program registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> liveObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> pendingScenes = new List<KeyValuePair<string, AsyncOperation>>();
        private static bool inFrame;

        private class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        internal static string ActiveSceneName = "";
        internal static int ActiveSceneIndex;
        internal static readonly List<string> SceneOrder = new List<string>();

        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Creates a prefab template: an object outside every scene that gets no messages.</summary>
        public static GameObject CreateAsset(string name)
        {
            GameObject go = new GameObject(name, true);
            go.isAsset = true;
            return go;
        }

        /// <summary>Registers the builder that creates a scene's objects when the scene is loaded.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            sceneBuilders[name] = builder;
            if (!SceneOrder.Contains(name)) SceneOrder.Add(name);
        }

        internal static object CreateInstance(Type t)
        {
            return Activator.CreateInstance(t, true);
        }

        internal static void Register(GameObject go) { liveObjects.Add(go); }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject g in liveObjects.ToArray())
                if (!g.destroyed) yield return g;
        }

        internal static IEnumerable<Object> FindLiveObjects(Type type, bool includeInactive)
        {
            foreach (GameObject g in LiveGameObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.ComponentList.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        /// <summary>Every scene object, active or not (for stand-in code such as Resources.FindObjectsOfTypeAll).</summary>
        public static IEnumerable<Object> AllLiveObjects(Type type) { return FindLiveObjects(type, true); }

        // ---- messages ----
        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "|" + name + "|" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static object InvokeMethod(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg == null ? 0 : 1) ?? FindMethod(target.GetType(), name, arg == null ? 1 : 0);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Calls a message method by name if the object has one; true if it did.</summary>
        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo m = arg == null ? FindMethod(target.GetType(), name, 0) : FindMethod(target.GetType(), name, 1) ?? FindMethod(target.GetType(), name, 0);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                object r = m.Invoke(target, args);
                IEnumerator routine = r as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && mb != null) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        private static bool HasMessage(Behaviour b, string name)
        {
            return FindMethod(b.GetType(), name, 0) != null;
        }

        internal static void Activate(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                if (!behaviours.Contains(b)) behaviours.Add(b);
                Send(b, "Awake", null);
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabledRaw && !b.onEnableSent)
            {
                b.onEnableSent = true;
                Send(b, "OnEnable", null);
            }
        }

        internal static void Deactivate(Behaviour b, bool stopCoroutines = true)
        {
            if (b.onEnableSent)
            {
                b.onEnableSent = false;
                Send(b, "OnDisable", null);
            }
            MonoBehaviour mb = b as MonoBehaviour;
            if (stopCoroutines && mb != null) StopCoroutines(mb, c => true);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
            c.Stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Owner == (object)owner && !c.Done && match(c)) c.Done = true;
            coroutines.RemoveAll(c => c.Done);
        }

        private static void Step(Coroutine c)
        {
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Done = true;
                    break;
                }
                if (c.Done) break;
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) c.Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    c.Stack.Push((IEnumerator)y);
                    continue;
                }
                c.Waiting = y;
                c.YieldFrame = Time.frameCount;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) c.WaitUntilTime = Time.time + ws.m_Seconds;
                break;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.YieldFrame >= Time.frameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= c.WaitUntilTime;
            CustomYieldInstruction cy = w as CustomYieldInstruction;
            if (cy != null) return !cy.keepWaiting;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            Coroutine other = w as Coroutine;
            if (other != null) return other.Done;
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Done) continue;
                if (c.Owner == null)
                {
                    c.Done = true;
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c, endOfFrame);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Done = true;
                    continue;
                }
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.Done);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = UnityEngine.Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e)) continue;
                if (e.Owner == null)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (Time.time < e.Time) continue;
                if (e.Repeat > 0) e.Time += e.Repeat;
                else invokes.Remove(e);
                if (e.Owner.isActiveAndEnabled || e.Repeat <= 0) InvokeMethod(e.Owner, e.Method, null);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>(go.Tree());
                foreach (GameObject g in tree)
                    foreach (Component c in g.ComponentList.ToArray())
                        if (c is Behaviour && g.isLive) Deactivate((Behaviour)c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.ComponentList.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b.awoken) Send(b, "OnDestroy", null);
                    }
                go.transform.DetachFromParent();
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.ComponentList) c.destroyed = true;
                    g.destroyed = true;
                    liveObjects.Remove(g);
                }
                behaviours.RemoveAll(b => b.destroyed);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                Behaviour b = comp as Behaviour;
                if (b != null)
                {
                    Deactivate(b);
                    if (b.awoken) Send(b, "OnDestroy", null);
                    behaviours.Remove(b);
                }
                comp.destroyed = true;
                if (comp.gameObject != null) comp.gameObject.RemoveComponent(comp);
                return;
            }
            obj.destroyed = true;
        }

        private static void RunDestroys(bool all)
        {
            foreach (KeyValuePair<Object, float> p in pendingDestroys.ToArray())
            {
                if (!all && Time.time < p.Value) continue;
                pendingDestroys.Remove(p);
                DestroyNow(p.Key);
            }
        }

        // ---- scenes ----
        internal static void RequestScene(string name, AsyncOperation op)
        {
            if (inFrame) pendingScenes.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            else LoadSceneNow(name, op);
        }

        private static void LoadSceneNow(string name, AsyncOperation op)
        {
            Action builder;
            if (!sceneBuilders.TryGetValue(name, out builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            // The old scene's root objects are destroyed and the new scene is built within this
            // one call, so a load finishes in a single step rather than over several frames as in
            // Unity. A load requested during a frame is done before the next frame begins.
            foreach (GameObject g in LiveGameObjects())
            {
                if (g.transform.parent == null && !g.dontDestroyOnLoad) DestroyNow(g);
            }
            ActiveSceneName = name;
            ActiveSceneIndex = SceneOrder.IndexOf(name);
            Time.levelLoadTime = Time.time;
            try
            {
                builder();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            SceneManagement.SceneManager.RaiseLoaded();
            if (op != null) op.SetDone();
        }

        // ---- the frame ----
        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                // FixedUpdate runs exactly once per frame whatever fixedDeltaTime is, where Unity
                // runs it zero or more times to keep a fixed step. Because this pass starts
                // nothing, a behaviour gets no FixedUpdate in the frame of its Start, while Unity
                // calls Start before the first FixedUpdate.
                RunPass("FixedUpdate", false);
                RunPass("Update", true);
                RunInvokes();
                RunCoroutines(false);
                RunPass("LateUpdate", false);
                RunCoroutines(true);
                RunDestroys(false);
            }
            finally
            {
                inFrame = false;
            }
            while (pendingScenes.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> p = pendingScenes[0];
                pendingScenes.RemoveAt(0);
                // Every timed Destroy still waiting is carried out now, before the scene switch,
                // including ones on DontDestroyOnLoad objects, whereas Unity lets such a timer run
                // on.
                RunDestroys(true);
                LoadSceneNow(p.Key, p.Value);
            }
        }

        private static void RunPass(string message, bool startFirst)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.isActiveAndEnabled || !b.gameObject.isLive) continue;
                if (!b.started)
                {
                    if (!startFirst) continue;
                    b.started = true;
                    Send(b, "Start", null);
                    if (b.destroyed || !b.isActiveAndEnabled) continue;
                }
                if (HasMessage(b, message)) Send(b, message, null);
            }
        }

        /// <summary>Sends a message with one argument to every scene MonoBehaviour (OnApplicationPause, OnApplicationFocus).</summary>
        public static void Broadcast(string message, object arg)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b is MonoBehaviour && b.isActiveAndEnabled) Send(b, message, arg);
        }

        internal static void Quit()
        {
            if (QuitRequested) return;
            // Nothing is destroyed and later frames still run; only QuitRequested records the
            // request, whereas Unity ends the player after sending OnApplicationQuit.
            QuitRequested = true;
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b is MonoBehaviour) Send(b, "OnApplicationQuit", null);
        }
    }
}
