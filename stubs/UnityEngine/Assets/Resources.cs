// Stand-in for Unity's Resources and the prefab rule shared with AssetBundle.
// - TextAsset loads read the file under Resources.RootPath (path without extension, matched
//   without regard to case; .txt .json .bytes .xml .csv .html .htm .yaml .fnt count as text).
// - GameObject loads give a prefab (Prefabs.Create): a template root named like the file, carrying the
//   Component type of the game's code named like the file when there is one.
// - Sprite, Texture, AudioClip, Material, Font and Mesh loads give blank placeholders named after the
//   path, never files.
// Loaded assets are cached per path and type, as Unity hands out the same asset each time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    public static class Resources
    {
        private static string s_RootPath;
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<Object> s_Assets = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        internal static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        /// <summary>
        /// The folder that plays Unity's Resources folder. Default: the first folder named Resources
        /// found walking up from the working folder, then from the program's folder.
        /// </summary>
        public static string RootPath
        {
            get
            {
                if (s_RootPath == null) s_RootPath = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? "Resources";
                return s_RootPath;
            }
            set
            {
                s_RootPath = value;
                s_Cache.Clear();
            }
        }

        private static string FindRoot(string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "Resources");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// <summary>Makes an asset the start program built (such as a prefab of several parts) loadable under a path.</summary>
        public static void Add<T>(string path, T asset) where T : Object
        {
            s_Cache[typeof(T).FullName + "|" + path.Replace('\\', '/').Trim('/')] = asset;
            Track(asset);
        }

        private static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            string key = systemTypeInstance.FullName + "|" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;

            Object result = null;
            string name = Path.GetFileName(path);
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                string file = FindFile(path, TextExtensions);
                if (file != null) result = new TextAsset(name, File.ReadAllBytes(file));
            }
            else if (systemTypeInstance == typeof(GameObject))
            {
                result = Prefabs.Create(name);
            }
            else if (Placeholder.Supports(systemTypeInstance))
            {
                result = Placeholder.Create(systemTypeInstance, name);
            }
            if (result != null)
            {
                s_Cache[key] = result;
                Track(result);
            }
            return result;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest r = new ResourceRequest();
            r.m_Asset = Load(path, typeof(T));
            r.SetDone();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            ResourceRequest r = new ResourceRequest();
            r.SetDone();
            return r;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (ReferenceEquals(assetToUnload, null)) return;
            s_Assets.Remove(assetToUnload);
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, Object> p in s_Cache)
                if (ReferenceEquals(p.Value, assetToUnload)) keys.Add(p.Key);
            foreach (string k in keys) s_Cache.Remove(k);
        }

        /// <summary>Loaded assets (from Resources and bundles) and scene objects, active or not.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in s_Assets)
            {
                T t = o as T;
                if (t != null && !list.Contains(t)) list.Add(t);
            }
            foreach (Object o in Engine.AllLiveObjects(typeof(T)))
            {
                T t = o as T;
                if (t != null && !list.Contains(t)) list.Add(t);
            }
            return list.ToArray();
        }

        internal static void Track(Object o)
        {
            s_Assets.Add(o);
        }

        /// <summary>
        /// The file for a Resources path: folders and the file name matched without regard to case, the
        /// extension one of extensions (or, with the extension given in the path, that file).
        /// </summary>
        private static string FindFile(string path, string[] extensions)
        {
            string dir = RootPath;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = FindEntry(dir, parts[i], true);
                if (dir == null) return null;
            }
            string last = parts[parts.Length - 1];
            if (!Directory.Exists(dir)) return null;
            string best = null;
            foreach (string f in Directory.GetFiles(dir))
            {
                string fileName = Path.GetFileName(f);
                string ext = Path.GetExtension(f).ToLowerInvariant();
                bool match = string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase) && Array.IndexOf(extensions, ext) >= 0
                    || string.Equals(fileName, last, StringComparison.OrdinalIgnoreCase);
                if (!match) continue;
                if (best == null || fileName.StartsWith(last, StringComparison.Ordinal)) best = f;
            }
            return best;
        }

        private static string FindEntry(string dir, string name, bool directory)
        {
            string exact = Path.Combine(dir, name);
            if (Directory.Exists(exact)) return exact;
            if (!Directory.Exists(dir)) return null;
            foreach (string d in Directory.GetDirectories(dir))
                if (string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase)) return d;
            return null;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset { get { return m_Asset; } }
    }

    /// <summary>
    /// Builds the prefab templates that stand in for the scenes' and bundles' prefabs (not a Unity
    /// API; the start program may use it for its scene objects too: build, then Object.Instantiate).
    /// The root carries the game's Component type named like the prefab, when there is one. Each of
    /// the game's components on the template gets:
    /// - the animation, sound and rendering parts (Animator, AudioSource, renderers, ParticleSystem,
    ///   MeshFilter) that its own code asks for with GetComponent&lt;T&gt;(), on its own object, as the
    ///   real prefabs carry them next to the scripts that fetch them;
    /// - for each serialized field (public, or [SerializeField]) of a Component type, a child object
    ///   named after the field carrying that component (none for an abstract type or a bare
    ///   Component/Behaviour/MonoBehaviour), filled the same
    ///   way a few levels deep; a field of one of the parts above takes such a part added for code on
    ///   this template if one is still unclaimed (fields of the game's types are filled first);
    /// - for a GameObject field a bare child; for Sprite/Texture/AudioClip/Material fields blank
    ///   placeholders; null arrays and lists become empty, null strings empty, null [Serializable]
    ///   class fields new instances, as Unity's serialization leaves them.
    /// </summary>
    public static class Prefabs
    {
        private const int Depth = 3;
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        private static int s_TypesScanned;
        private static readonly Dictionary<Type, List<Type>> s_Requested = new Dictionary<Type, List<Type>>();
        private static readonly Type[] s_Parts = { typeof(Animator), typeof(AudioSource), typeof(Renderer), typeof(ParticleSystem), typeof(MeshFilter) };

        public static GameObject Create(string name)
        {
            GameObject root = Engine.CreateAsset(name);
            Type t = FindComponentType(name);
            if (t != null)
            {
                Component c = root.GetComponent(t) ?? root.AddComponent(t);
                Fill(c, Depth, new List<Component>());
            }
            return root;
        }

        /// <summary>The game's non-abstract Component type with this simple name, or null.</summary>
        public static Type FindComponentType(string name)
        {
            lock (s_Types)
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                Type found;
                if (s_Types.TryGetValue(name, out found) && (found != null || s_TypesScanned == assemblies.Length)) return found;
                Type exact = null, other = null;
                foreach (Assembly a in assemblies)
                {
                    if (a.IsDynamic || a == typeof(Object).Assembly) continue;
                    foreach (Type t in Types(a))
                    {
                        if (t == null || t.IsAbstract || t.IsGenericTypeDefinition || !typeof(Component).IsAssignableFrom(t)) continue;
                        if (t.Name == name && exact == null) exact = t;
                        else if (other == null && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)) other = t;
                    }
                }
                found = exact ?? other;
                s_Types[name] = found;
                s_TypesScanned = assemblies.Length;
                return found;
            }
        }

        private static Type[] Types(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        /// <summary>Fills a component on a prefab template (see the class comment).</summary>
        public static void FillSerializedFields(Component c, int depth)
        {
            Fill(c, depth, new List<Component>());
        }

        private static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        private static void Fill(Component c, int depth, List<Component> unclaimed)
        {
            if (!IsEngine(c.GetType()))
            {
                foreach (Type part in RequestedParts(c.GetType()))
                {
                    if (c.gameObject.GetComponent(part) != null) continue;
                    unclaimed.Add(c.gameObject.AddComponent(part));
                }
            }
            List<FieldInfo> later = new List<FieldInfo>();
            foreach (FieldInfo f in Object.AllFields(c.GetType(), typeof(MonoBehaviour)))
            {
                if (!Object.IsSerialized(f) || IsEngine(f.DeclaringType)) continue;
                Type ft = f.FieldType;
                object value = f.GetValue(c);
                if (!typeof(Object).IsAssignableFrom(ft))
                {
                    if (value == null) f.SetValue(c, MakePlain(ft, depth));
                }
                else if (ReferenceEquals(value, null))
                {
                    if (typeof(Component).IsAssignableFrom(ft) && IsEngine(ft)) later.Add(f);
                    else
                    {
                        object made = MakeObject(c, f.Name, ft, depth, unclaimed);
                        if (made != null) f.SetValue(c, made);
                    }
                }
            }
            foreach (FieldInfo f in later)
            {
                Component part = unclaimed.Find(u => f.FieldType.IsInstanceOfType(u) && u.gameObject == c.gameObject) ?? unclaimed.Find(u => f.FieldType.IsInstanceOfType(u));
                if (part != null) unclaimed.Remove(part);
                object made = (object)part ?? MakeObject(c, f.Name, f.FieldType, depth, unclaimed);
                if (made != null) f.SetValue(c, made);
            }
        }

        private static object MakeObject(Component owner, string fieldName, Type ft, int depth, List<Component> unclaimed)
        {
            if (Placeholder.Supports(ft)) return Placeholder.Create(ft, fieldName);
            if (depth <= 0) return null;
            if (ft == typeof(GameObject)) return Child(owner, fieldName);
            if (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft.IsGenericTypeDefinition
                || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
            GameObject child = Child(owner, fieldName);
            Component comp = child.GetComponent(ft) ?? child.AddComponent(ft);
            if (!IsEngine(ft)) Fill(comp, depth - 1, unclaimed);
            return comp;
        }

        /// <summary>The parts (s_Parts) that the type's own code fetches with GetComponent&lt;T&gt;(), read from its IL.</summary>
        private static List<Type> RequestedParts(Type type)
        {
            lock (s_Requested)
            {
                List<Type> found;
                if (s_Requested.TryGetValue(type, out found)) return found;
                found = new List<Type>();
                for (Type t = type; t != null && !IsEngine(t); t = t.BaseType)
                {
                    List<Type> types = new List<Type> { t };
                    types.AddRange(t.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public));
                    foreach (Type owner in types)
                    {
                        foreach (MethodBase m in owner.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            ScanCalls(m, found);
                        foreach (MethodBase m in owner.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            ScanCalls(m, found);
                    }
                }
                s_Requested[type] = found;
                return found;
            }
        }

        private static OpCode[] s_OneByte;
        private static OpCode[] s_TwoByte;

        private static void ScanCalls(MethodBase m, List<Type> found)
        {
            byte[] il;
            try
            {
                MethodBody body = m.GetMethodBody();
                il = body != null ? body.GetILAsByteArray() : null;
            }
            catch (Exception)
            {
                return;
            }
            if (il == null) return;
            if (s_OneByte == null)
            {
                OpCode[] one = new OpCode[256], two = new OpCode[256];
                foreach (FieldInfo f in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    OpCode op = (OpCode)f.GetValue(null);
                    ushort v = (ushort)op.Value;
                    if (v < 0x100) one[v] = op;
                    else if ((v & 0xFF00) == 0xFE00) two[v & 0xFF] = op;
                }
                s_TwoByte = two;
                s_OneByte = one;
            }
            int i = 0;
            while (i < il.Length)
            {
                OpCode op;
                if (il[i] == 0xFE && i + 1 < il.Length)
                {
                    op = s_TwoByte[il[i + 1]];
                    i += 2;
                }
                else op = s_OneByte[il[i++]];
                if ((op == OpCodes.Call || op == OpCodes.Callvirt) && i + 4 <= il.Length)
                {
                    Type part = GetComponentArgument(m, BitConverter.ToInt32(il, i));
                    if (part != null && !found.Contains(part)) found.Add(part);
                }
                switch (op.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar: i += 1; break;
                    case OperandType.InlineVar: i += 2; break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR: i += 8; break;
                    case OperandType.InlineSwitch: i += 4 + 4 * (i + 4 <= il.Length ? BitConverter.ToInt32(il, i) : 0); break;
                    default: i += 4; break;
                }
            }
        }

        private static Type GetComponentArgument(MethodBase caller, int token)
        {
            MethodBase target;
            try
            {
                Type[] typeArgs = caller.DeclaringType != null && caller.DeclaringType.IsGenericType ? caller.DeclaringType.GetGenericArguments() : null;
                Type[] methodArgs = caller.IsGenericMethod ? caller.GetGenericArguments() : null;
                target = caller.Module.ResolveMethod(token, typeArgs, methodArgs);
            }
            catch (Exception)
            {
                return null;
            }
            MethodInfo mi = target as MethodInfo;
            if (mi == null || !mi.IsGenericMethod || mi.Name != "GetComponent" || mi.GetParameters().Length != 0) return null;
            if (mi.DeclaringType != typeof(Component) && mi.DeclaringType != typeof(GameObject)) return null;
            Type t = mi.GetGenericArguments()[0];
            if (t.IsGenericParameter || t.IsAbstract) return null;
            foreach (Type p in s_Parts)
                if (p.IsAssignableFrom(t)) return t;
            return null;
        }

        private static GameObject Child(Component owner, string name)
        {
            GameObject child = Engine.CreateAsset(name);
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        private static object MakePlain(Type ft, int depth)
        {
            if (ft == typeof(string)) return string.Empty;
            if (ft.IsArray) return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (depth <= 0 || ft.IsValueType || ft.IsAbstract || ft.IsInterface || !ft.IsSerializable || typeof(Delegate).IsAssignableFrom(ft)
                || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(Dictionary<,>) || ft.GetConstructor(Type.EmptyTypes) == null)
                return null;
            object o = Activator.CreateInstance(ft);
            foreach (FieldInfo f in Object.AllFields(ft, null))
            {
                if (!Object.IsSerialized(f) || typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(o) != null) continue;
                f.SetValue(o, MakePlain(f.FieldType, depth - 1));
            }
            return o;
        }
    }
}
