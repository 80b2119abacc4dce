// Stand-in for Unity's UnityEngine.Object: identity, names, Unity-style null after Destroy,
// Instantiate as a deep copy that remaps references inside the copied tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int nextId = 1;
        private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextId);
        internal bool destroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }

        public override int GetHashCode() { return instanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return this == o;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is never checked or passed on in this stub. Unity refuses to
        /// destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindLiveObjects(type, false)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindLiveObjects(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Engine.FindLiveObjects(type, false)).ToArray();
        }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneInto(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)CloneInto(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)CloneInto(original, parent, true, position, rotation); }
        public static Object Instantiate(Object original) { return CloneInto(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return CloneInto(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return CloneInto(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneInto(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return CloneInto(original, parent, true, position, rotation); }

        private static Object CloneInto(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)CloneMembers(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            if (parent != null) clone.transform.SetParent(parent, worldStays);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            clone.GoLive();
            if (original is Component) return map[original];
            return clone;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, true);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfRaw = src.activeSelfRaw;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (Component c in src.ComponentList)
            {
                if (c is Transform) continue;
                Component nc = (Component)Engine.CreateInstance(c.GetType());
                go.AttachComponent(nc);
                map[c] = nc;
            }
            for (int i = 0; i < src.transform.childCount; i++)
            {
                GameObject child = CloneTree(src.transform.GetChild(i).gameObject, map);
                child.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (f.IsPublic) return true;
            return f.IsDefined(typeof(SerializeField), true);
        }

        internal static IEnumerable<FieldInfo> AllFields(Type t, Type stop)
        {
            for (; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in AllFields(src.GetType(), typeof(Component)))
            {
                if (f.IsStatic || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour)) continue;
                bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                if (!engine && !IsSerialized(f)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
            }
            Behaviour sb = src as Behaviour;
            if (sb != null) ((Behaviour)dst).enabledRaw = sb.enabledRaw;
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, bool engineField)
        {
            if (v == null) return null;
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && !HasObjectFields(t)) return v;
            if (v is Delegate) return null;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, false), i);
                return na;
            }
            if (v is IList && t.IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, false));
                return nl;
            }
            if (t.IsSerializable || engineField) return CloneMembers(v, map);
            return v;
        }

        private static bool HasObjectFields(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(Object).IsAssignableFrom(f.FieldType) || !f.FieldType.IsValueType) return true;
            return false;
        }

        private static object CloneMembers(object v, Dictionary<Object, Object> map)
        {
            Type t = v.GetType();
            object copy = Engine.CreateInstance(t);
            if (map == null) map = new Dictionary<Object, Object>();
            foreach (FieldInfo f in AllFields(t, null))
            {
                if (f.IsStatic || f.Name == "instanceId" || f.Name == "destroyed") continue;
                f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
            }
            return copy;
        }
    }
}
