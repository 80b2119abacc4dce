// Stand-in for Unity's AssetBundle: a bundle file is a zip archive.
// - An asset is found by its entry path or its file name, without regard to case, the extension
//   optional ("ui/LoadingPage.prefab", "loadingpage.prefab" and "LoadingPage" all find the entry
//   "assets/ui/loadingpage.prefab").
// - LoadAsset<TextAsset> gives the entry's bytes; LoadAsset<GameObject> gives a prefab built by the
//   prefab rule (Prefabs.Create, named like the asset) when the entry exists, whatever it holds (an
//   empty entry is enough); Sprite/Texture2D/AudioClip/Material/Font entries give blank placeholders
//   (a PNG or JPEG entry gives its size to the texture).
// - The manifest is the entry "AssetBundleManifest" (".json" allowed), loaded as
//   LoadAsset<AssetBundleManifest>("AssetBundleManifest"). Its JSON:
//     { "bundles": [ { "name": "ui/common", "variant": "", "hash": "<32 hex digits>",
//                      "dependencies": ["fonts"] }, ... ] }
//   "variant" and "hash" are optional; a bundle with a variant is named "name.variant" everywhere.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // Entry paths (lower case, '/') and their bytes.
        private readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        private bool m_Unloaded;

        private AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Open(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            return Open(binary, string.Empty);
        }

        private static AssetBundle Open(byte[] data, string name)
        {
            AssetBundle b = new AssetBundle();
            b.name = name;
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (Stream s = e.Open())
                        using (MemoryStream ms = new MemoryStream())
                        {
                            s.CopyTo(ms);
                            b.m_Entries[Normalize(e.FullName)] = ms.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + name + "'.");
                return null;
            }
            return b;
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', '/').Trim('/').ToLowerInvariant();
        }

        private static string WithoutExtension(string path)
        {
            int slash = path.LastIndexOf('/');
            int dot = path.LastIndexOf('.');
            return dot > slash ? path.Substring(0, dot) : path;
        }

        private static string FileName(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>The entry path for an asset name, or null.</summary>
        private string FindEntry(string assetName)
        {
            if (m_Unloaded || string.IsNullOrEmpty(assetName)) return null;
            string q = Normalize(assetName);
            if (m_Entries.ContainsKey(q)) return q;
            string qFile = FileName(q);
            string byFile = null, byStem = null;
            foreach (string e in m_Entries.Keys)
            {
                if (WithoutExtension(e) == q) return e;
                string f = FileName(e);
                if (byFile == null && (f == qFile || e.EndsWith("/" + q))) byFile = e;
                if (byStem == null && (WithoutExtension(f) == qFile || WithoutExtension(e).EndsWith("/" + q))) byStem = e;
            }
            return byFile ?? byStem;
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        private Object LoadAsset(string name, Type type)
        {
            string entry = FindEntry(name);
            if (entry == null) return null;
            string key = type.FullName + "|" + entry;
            Object cached;
            if (m_Loaded.TryGetValue(key, out cached) && cached != null) return cached;

            byte[] data = m_Entries[entry];
            string assetName = WithoutExtension(FileName(name.Replace('\\', '/')));
            string ext = Path.GetExtension(entry);
            Object result = null;
            // Loaded as Object, an entry whose extension matches none of the lists below keeps the
            // type Object and gives null, whereas Unity returns the asset of that name whatever
            // its type.
            if (type == typeof(Object))
            {
                if (ext == ".prefab") type = typeof(GameObject);
                else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".tga" || ext == ".psd") type = typeof(Texture2D);
                else if (ext == ".mp3" || ext == ".ogg" || ext == ".wav") type = typeof(AudioClip);
                else if (ext == ".mat") type = typeof(Material);
                else if (ext == ".ttf" || ext == ".otf") type = typeof(Font);
                else if (Array.IndexOf(Resources.TextExtensions, ext) >= 0) type = typeof(TextAsset);
            }
            // Only the requested type chooses the result, not what the entry holds: asking for a
            // Texture2D by the name of a .prefab entry gives a blank texture here, whereas Unity
            // returns null when the named asset is of another type.
            if (type == typeof(TextAsset)) result = new TextAsset(assetName, data);
            else if (type == typeof(GameObject)) result = Prefabs.Create(assetName);
            else if (type == typeof(AssetBundleManifest)) result = AssetBundleManifest.Parse(data);
            else if (Placeholder.Supports(type)) result = Placeholder.Create(type, assetName, data);
            if (result == null) return null;
            m_Loaded[key] = result;
            Resources.Track(result);
            return result;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            // The asset is loaded synchronously, before the request is created and returned,
            // rather than over later frames as in Unity.
            return AssetBundleRequest.Done(LoadAsset(name, typeof(T)));
        }

        /// <summary>Closes the bundle; with unloadAllLoadedObjects its loaded assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Unloaded) return;
            m_Unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Loaded.Values)
                {
                    Resources.UnloadAsset(o);
                    DestroyImmediate(o, true);
                }
            }
            m_Loaded.Clear();
            m_Entries.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private Object m_Asset;

        public Object asset { get { return m_Asset; } }

        internal static AssetBundleRequest Done(Object asset)
        {
            AssetBundleRequest r = new AssetBundleRequest();
            r.m_Asset = asset;
            r.SetDone();
            return r;
        }
    }

    /// <summary>The bundle list and dependencies read from the manifest's JSON entry (see the file's top comment).</summary>
    public class AssetBundleManifest : Object
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly List<string> m_WithVariant = new List<string>();
        private readonly Dictionary<string, string[]> m_Deps = new Dictionary<string, string[]>();
        private readonly Dictionary<string, Hash128> m_Hashes = new Dictionary<string, Hash128>();

        private AssetBundleManifest() { }

        internal static AssetBundleManifest Parse(byte[] json)
        {
            AssetBundleManifest m = new AssetBundleManifest();
            m.name = "AssetBundleManifest";
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    JsonElement bundles;
                    if (!doc.RootElement.TryGetProperty("bundles", out bundles)) return m;
                    foreach (JsonElement b in bundles.EnumerateArray())
                    {
                        string n = Str(b, "name");
                        if (string.IsNullOrEmpty(n)) continue;
                        string variant = Str(b, "variant");
                        if (!string.IsNullOrEmpty(variant))
                        {
                            n = n + "." + variant;
                            m.m_WithVariant.Add(n);
                        }
                        m.m_Names.Add(n);
                        m.m_Hashes[n] = Hash128.Parse(Str(b, "hash"));
                        List<string> deps = new List<string>();
                        JsonElement d;
                        if (b.TryGetProperty("dependencies", out d) && d.ValueKind == JsonValueKind.Array)
                            foreach (JsonElement x in d.EnumerateArray())
                                if (x.ValueKind == JsonValueKind.String) deps.Add(x.GetString());
                        m.m_Deps[n] = deps.ToArray();
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("AssetBundleManifest: bad JSON: " + e.Message);
                return null;
            }
            return m;
        }

        private static string Str(JsonElement e, string key)
        {
            JsonElement v;
            return e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        public string[] GetAllAssetBundles() { return m_Names.ToArray(); }

        public string[] GetAllAssetBundlesWithVariant() { return m_WithVariant.ToArray(); }

        private string[] GetDirectDependencies(string assetBundleName)
        {
            string[] d;
            return assetBundleName != null && m_Deps.TryGetValue(assetBundleName, out d) ? (string[])d.Clone() : new string[0];
        }

        /// <summary>Every bundle this one needs, directly or not, dependencies before the bundles needing them.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> result = new List<string>();
            HashSet<string> seen = new HashSet<string> { assetBundleName };
            Collect(assetBundleName, seen, result);
            return result.ToArray();
        }

        private void Collect(string n, HashSet<string> seen, List<string> result)
        {
            foreach (string d in GetDirectDependencies(n))
            {
                if (!seen.Add(d)) continue;
                Collect(d, seen, result);
                result.Add(d);
            }
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 h;
            return assetBundleName != null && m_Hashes.TryGetValue(assetBundleName, out h) ? h : new Hash128();
        }
    }
}
