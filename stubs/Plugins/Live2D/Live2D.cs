// Stand-in for the Live2D Cubism 2 runtime and its Unity sample framework (LAppModel,
// LAppLive2DManager, LAppDefine, Live2DFileManager, MotionPriority, live2d.Live2DModelUnity), without
// the game's own LAppModelProxy. Nothing is drawn. A model reads its model.json from StreamingAssets
// for the motion groups, and a motion runs for the length of its .mtn file (frames / $fps), with the
// sample's priority rule: a motion starts only at a priority above the one playing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace live2d
{
    /// <summary>The runtime model's render settings; mode 0 draws in OnRenderObject, mode 1 in Update.</summary>
    public class Live2DModelUnity
    {
        private int renderMode;
        private bool culling = true;

        public int getRenderMode()
        {
            return renderMode;
        }

        public void setCulling(bool value)
        {
            culling = value;
        }
    }
}

public enum MotionPriority
{
    PRIORITY_NONE = 0,
    PRIORITY_IDLE = 1,
    PRIORITY_NORMAL = 2,
    PRIORITY_FORCE = 3
}

public static class LAppDefine
{
    public static bool DEBUG_LOG = false;
    public static bool DEBUG_DRAW_HIT_AREA = false;
}

public static class Live2DFileManager
{
    public static string getFilename(string path)
    {
        int i = path.LastIndexOf('/');
        return i < 0 ? path : path.Substring(i + 1);
    }

    /// <summary>The folder part with its trailing slash, or empty.</summary>
    public static string getDirName(string path)
    {
        int i = path.LastIndexOf('/');
        return i < 0 ? string.Empty : path.Substring(0, i + 1);
    }
}

public class LAppModel
{
    private readonly MonoBehaviour proxy;
    private readonly live2d.Live2DModelUnity live2DModel = new live2d.Live2DModelUnity();
    private readonly Dictionary<string, List<string>> motionGroups = new Dictionary<string, List<string>>();
    private readonly System.Random random = new System.Random();
    private string modelDir = string.Empty;
    private bool loaded;
    private bool blockTouchAction;

    private string currentMotion;
    private int currentPriority;
    private float motionTime;
    private float motionLength;

    public LAppModel(MonoBehaviour proxy)
    {
        this.proxy = proxy;
    }

    public live2d.Live2DModelUnity GetLive2DModelUnity()
    {
        return live2DModel;
    }

    /// <summary>Reads dir + filename (a model.json) under StreamingAssets and keeps its motion groups.</summary>
    public void LoadFromStreamingAssets(string dir, string filename)
    {
        modelDir = dir;
        motionGroups.Clear();
        loaded = false;
        string path = Path.Combine(Application.streamingAssetsPath, dir + filename);
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement motions;
                if (doc.RootElement.TryGetProperty("motions", out motions) && motions.ValueKind == JsonValueKind.Object)
                {
                    foreach (JsonProperty group in motions.EnumerateObject())
                    {
                        List<string> files = new List<string>();
                        if (group.Value.ValueKind == JsonValueKind.Array)
                        {
                            foreach (JsonElement m in group.Value.EnumerateArray())
                            {
                                JsonElement file;
                                if (m.ValueKind == JsonValueKind.Object && m.TryGetProperty("file", out file))
                                {
                                    files.Add(file.GetString());
                                }
                            }
                        }
                        motionGroups[group.Name] = files;
                    }
                }
            }
            loaded = true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Live2D: cannot load model " + path + ": " + e.Message);
        }
        if (LAppDefine.DEBUG_LOG) Debug.Log("Live2D: model " + path + " loaded=" + loaded);
    }

    public void Update()
    {
        if (currentMotion == null)
        {
            return;
        }
        motionTime += Time.deltaTime;
        if (motionTime >= motionLength)
        {
            currentMotion = null;
            currentPriority = (int)MotionPriority.PRIORITY_NONE;
        }
    }

    public void Draw()
    {
    }

    public void DrawHitArea()
    {
    }

    /// <summary>Starts a random motion of the group; refused while a motion of equal or higher priority plays.</summary>
    public void StartRandomMotion(string name, int priority)
    {
        if (priority != (int)MotionPriority.PRIORITY_FORCE && priority <= currentPriority)
        {
            if (LAppDefine.DEBUG_LOG) Debug.Log("Live2D: motion " + name + " refused, priority " + priority + " <= " + currentPriority);
            return;
        }
        List<string> files;
        if (!motionGroups.TryGetValue(name, out files) || files.Count == 0)
        {
            if (LAppDefine.DEBUG_LOG) Debug.Log("Live2D: no motion group " + name);
            return;
        }
        string file = files[random.Next(files.Count)];
        currentMotion = name;
        currentPriority = priority;
        motionTime = 0f;
        motionLength = ReadMotionLength(Path.Combine(Application.streamingAssetsPath, modelDir + file));
    }

    public void PlayTheHelloAnimation()
    {
        StartRandomMotion("hello", (int)MotionPriority.PRIORITY_NORMAL);
    }

    public void SetBlockTouchAction(bool block)
    {
        blockTouchAction = block;
    }

    /// <summary>Seconds of a .mtn motion: its longest parameter curve (comma separated frames) over $fps.</summary>
    private static float ReadMotionLength(string path)
    {
        try
        {
            float fps = 30f;
            int frames = 0;
            foreach (string raw in File.ReadLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0)
                {
                    continue;
                }
                if (line[0] == '$')
                {
                    float value;
                    if (line.Substring(1, eq - 1).Trim() == "fps"
                        && float.TryParse(line.Substring(eq + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)
                        && value > 0)
                    {
                        fps = value;
                    }
                    continue;
                }
                frames = Math.Max(frames, line.Substring(eq + 1).Split(',').Length);
            }
            return frames / fps;
        }
        catch (Exception)
        {
            return 0f;
        }
    }
}

/// <summary>The sample's registry of the models on screen; ChangeModel moves on to the next scene number.</summary>
public class LAppLive2DManager
{
    private static LAppLive2DManager instance;
    private readonly List<MonoBehaviour> models = new List<MonoBehaviour>();
    private int sceneIndex;

    public static LAppLive2DManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LAppLive2DManager();
            }
            return instance;
        }
    }

    public void AddModel(MonoBehaviour model)
    {
        if (!models.Contains(model))
        {
            models.Add(model);
        }
    }

    public void RemoveModel(MonoBehaviour model)
    {
        models.Remove(model);
    }

    public void ChangeModel()
    {
        sceneIndex++;
    }
}
