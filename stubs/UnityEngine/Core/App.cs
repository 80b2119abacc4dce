// Stand-in for Unity's Time, Application, Debug and PlayerPrefs. Time follows the frame loop; the
// application paths lie under one data folder; PlayerPrefs are kept in a JSON file there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// fixedTime and smoothDeltaTime simply mirror time and deltaTime here. In Unity, fixedTime
        /// is the time the latest FixedUpdate began, and smoothDeltaTime is smoothed over several
        /// frames.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// This sums the frame times handed to Engine.Frame rather than reading the real clock as
        /// Unity does, so it stands still between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        internal static float levelLoadTime;
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
        }
    }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "Data");
        private static string streamingFolder;

        /// <summary>The one folder under which persistentDataPath, temporaryCachePath and dataPath lie.</summary>
        public static string DataFolder
        {
            get { return dataFolder; }
            set { dataFolder = Path.GetFullPath(value); PlayerPrefs.Reload(); }
        }

        /// <summary>The shipped StreamingAssets folder (default: the nearest one above the working folder or the program).</summary>
        public static string StreamingAssetsFolder
        {
            get { return streamingFolder ?? (streamingFolder = FindUp("StreamingAssets") ?? Path.Combine(dataFolder, "StreamingAssets")); }
            set { streamingFolder = Path.GetFullPath(value); }
        }

        internal static string FindUp(string name)
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, name);
                    if (Directory.Exists(p)) return p;
                }
            }
            return null;
        }

        private static string Sub(string name)
        {
            string p = Path.Combine(dataFolder, name);
            Directory.CreateDirectory(p);
            return p.Replace('\\', '/');
        }

        /// <summary>
        /// All three are folders under DataFolder, created on every read, rather than the platform
        /// locations Unity reports.
        /// </summary>
        public static string persistentDataPath { get { return Sub("Persistent"); } }
        public static string temporaryCachePath { get { return Sub("Cache"); } }
        public static string dataPath { get { return Sub("Game_Data"); } }
        public static string streamingAssetsPath { get { return StreamingAssetsFolder.Replace('\\', '/'); } }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = 30;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.game.player";
        public static string unityVersion { get { return "5.6.0f3"; } }
        /// <summary>
        /// This is fixed whatever the operating system's language is, while Unity reads the
        /// language from the system.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.ChineseSimplified; } }
        /// <summary>A LAN here; tests set mobile data to reach the no-Wi-Fi prompt.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        private static LogCallback legacyCallback;

        public static void RegisterLogCallback(LogCallback handler) { legacyCallback = handler; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback h = logMessageReceived;
            if (h != null) h(condition, stackTrace, type);
            h = logMessageReceivedThreaded;
            if (h != null) h(condition, stackTrace, type);
            h = legacyCallback;
            if (h != null) h(condition, stackTrace, type);
        }

        private static readonly HashSet<UserAuthorization> granted = new HashSet<UserAuthorization>();

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            // Every mode is granted at once and the operation comes back already finished, with
            // none of the user prompts Unity may show.
            granted.Add(mode);
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        public static bool HasUserAuthorization(UserAuthorization mode) { return granted.Contains(mode); }

        /// <summary>
        /// This only logs the address and opens nothing, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // The process keeps running: Engine.Quit only records the request and sends
            // OnApplicationQuit, whereas Unity ends the player.
            Engine.Quit();
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
    }

    public static class Debug
    {
        private static readonly object sync = new object();
        private static readonly Logger theLogger = new Logger();

        public static Logger logger { get { return theLogger; } }
        public static Logger unityLogger { get { return theLogger; } }
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        private static void Write(LogType type, object message, string stack)
        {
            // filterLogType is never checked, so every log type is written while logEnabled is
            // true. The context arguments of the overloads below are also ignored.
            if (!theLogger.logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            lock (sync)
            {
                string prefix = type == LogType.Log ? "" : "[" + type + "] ";
                Console.WriteLine(prefix + text + (stack != null && type == LogType.Exception ? "\n" + stack : ""));
            }
            Application.RaiseLog(text, stack ?? "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }

        /// <summary>
        /// DrawLine and Break do nothing here, while Unity draws the line in the Scene view and
        /// pauses the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static readonly object sync = new object();

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Reload()
        {
            lock (sync) values = null;
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, JsonElement>();
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
                        }
                        catch (Exception)
                        {
                            values = new Dictionary<string, JsonElement>();
                        }
                    }
                }
                return values;
            }
        }

        private static void Put(string key, object value)
        {
            lock (sync)
            {
                Values[key] = JsonSerializer.SerializeToElement(value);
                // Each change is written to the file at once, whereas Unity may keep changes in
                // memory until Save is called or the application quits.
                Save();
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                if (values != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            lock (sync)
            {
                JsonElement e;
                int v;
                return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
            }
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            lock (sync)
            {
                JsonElement e;
                return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
            }
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            lock (sync)
            {
                JsonElement e;
                return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (sync) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                Values.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
                Save();
            }
        }
    }
}
