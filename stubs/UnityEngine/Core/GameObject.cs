// Stand-in for Unity's GameObject: components, hierarchy through Transform, tags, active state,
// and the life-cycle messages (Awake/OnEnable/OnDisable) that activation and AddComponent send.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        internal bool activeSelfRaw = true;
        internal bool isAsset;
        internal bool isLive;
        internal bool dontDestroyOnLoad;
        private readonly Transform m_Transform;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }

        internal GameObject(string name, bool notLiveYet)
        {
            this.name = name;
            // Every object here is built with a RectTransform. In Unity, a new GameObject gets a
            // plain Transform unless a component that requires RectTransform is added.
            m_Transform = new RectTransform();
            AttachComponent(m_Transform);
        }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { GoLive(); }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponentRaw(t);
            GoLive();
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfRaw; } }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfRaw) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// This stub always reports the currently active scene. Unity returns the scene the object
        /// itself belongs to.
        /// </summary>
        public Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public bool CompareTag(string t) { return tag == t; }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            ComponentList.Add(c);
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            for (int i = 0; i < m_Transform.childCount; i++)
                foreach (GameObject g in m_Transform.GetChild(i).gameObject.Tree())
                    yield return g;
        }

        /// <summary>Turns a freshly built tree into scene objects and sends Awake/OnEnable to the active ones.</summary>
        internal void GoLive()
        {
            if (isAsset) return;
            List<GameObject> tree = new List<GameObject>(Tree());
            foreach (GameObject g in tree)
            {
                if (g.isLive || g.isAsset) continue;
                g.isLive = true;
                Engine.Register(g);
            }
            foreach (GameObject g in tree)
                if (g.activeInHierarchy) g.SendActivation();
        }

        internal void SendActivation()
        {
            foreach (Component c in ComponentList.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed || c.m_GameObject != this) continue;
                Engine.Activate(b);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            if (!isLive)
            {
                activeSelfRaw = value;
                return;
            }
            List<GameObject> tree = new List<GameObject>(Tree());
            Dictionary<GameObject, bool> before = new Dictionary<GameObject, bool>();
            foreach (GameObject g in tree) before[g] = g.activeInHierarchy;
            activeSelfRaw = value;
            foreach (GameObject g in tree)
            {
                bool now = g.activeInHierarchy;
                if (now == before[g] || g.destroyed) continue;
                if (now) g.SendActivation();
                else
                {
                    foreach (Component c in g.ComponentList.ToArray())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null) Engine.Deactivate(b);
                    }
                }
            }
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentRaw(componentType);
            if (isLive && activeInHierarchy && c is Behaviour) Engine.Activate((Behaviour)c);
            return c;
        }

        private Component AddComponentRaw(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            }
            Component c = (Component)Engine.CreateInstance(componentType);
            AttachComponent(c);
            return c;
        }

        internal void RemoveComponent(Component c) { ComponentList.Remove(c); }

        public T GetComponent<T>()
        {
            foreach (Component c in ComponentList)
                if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in ComponentList)
                if ((c.GetType().Name == type || c.GetType().FullName == type) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in ComponentList)
                if (c is T && !c.destroyed) results.Add((T)(object)c);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in ComponentList)
                if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (T t in ChildrenComponents<T>(includeInactive)) return t;
            return default(T);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (Component c in ChildrenComponents<Component>(includeInactive))
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return new List<T>(ChildrenComponents<T>(includeInactive)).ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(ChildrenComponents<T>(includeInactive));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in ChildrenComponents<Component>(includeInactive))
                if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        private IEnumerable<T> ChildrenComponents<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && isLive) yield break;
            foreach (Component c in ComponentList.ToArray())
                if (c is T && !c.destroyed) yield return (T)(object)c;
            for (int i = 0; i < m_Transform.childCount; i++)
            {
                GameObject child = m_Transform.GetChild(i).gameObject;
                if (!includeInactive && !child.activeSelfRaw) continue;
                foreach (T t in child.ChildrenComponents<T>(includeInactive)) yield return t;
            }
        }

        /// <summary>
        /// This stub also searches inactive objects on the parent chain. Unity's parameterless
        /// GetComponentInParent skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>
        /// includeInactive is ignored here, so components on inactive parents are always collected.
        /// Unity skips inactive GameObjects when it is false.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent)
                list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in ComponentList.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && Engine.Send(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// options is ignored in this stub, so no error is logged when nothing in the tree receives
        /// the message. Unity logs one under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject g in new List<GameObject>(Tree()))
                if (g.activeInHierarchy) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// As in BroadcastMessage, options is ignored and a missing receiver is never reported.
        /// Unity reports it under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
                t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject g in Engine.LiveGameObjects())
                {
                    if (g.transform.parent != null || g.name != parts[0] || !g.activeInHierarchy) continue;
                    Transform t = g.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                    if (parts.Length == 1) return g;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject g in Engine.LiveGameObjects())
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in Engine.LiveGameObjects())
                if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in Engine.LiveGameObjects())
                if (g.tag == tag && g.activeInHierarchy) list.Add(g);
            return list.ToArray();
        }
    }
}
