/*
 * Drives the native moviecomposer library to merge the recorded segment files into one movie,
 * showing its progress on a slider. DoCompose registers a log callback and sets a temp folder. It
 * then writes the song's replay JSON from resources into a config file, falling back to a
 * StreamingAssets JSON when that resource is missing. Finally it sets the audio path, adds each
 * path from CamCapture.GetVideoList in order, and calls BeginCompose. While isStart is set, Update
 * copies GetProgress into the slider, and once progress reaches 1 it clears isStart and raises
 * onEndCompseMovie with true.
 */
using System;
using System.Runtime.InteropServices;
using TelsaNor;
using MidiJack;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public class MovieComposer : MonoBehaviour {

    private const string PLATFORM_IMPORT = "moviecomposer";

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void BeginCompose();

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void AddSource(string path);

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void SetJsonPath(string path);

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void SetTempPath(string path);

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void SetAudioPath(string path);

    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern float GetProgress();

    //--------------------------------------------------------------
    //for log print
    [DllImport(PLATFORM_IMPORT, CallingConvention = CallingConvention.Cdecl)]
    private static extern void setDebugFunction(IntPtr fp);

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t)
        {
        }
    }

    public delegate void DebugDelegate(string str);

    /// <summary>
    /// Holds the delegate in a static field because native code keeps only its function pointer,
    /// which a garbage-collected delegate would leave dangling.
    /// </summary>
    private static MovieComposer.DebugDelegate debugDelegate;

    [MonoPInvokeCallback(typeof(MovieComposer.DebugDelegate))]
    private static void onDebug(string str)
    {
        Debug.Log("Log In Cpp : " + str);
    }

     private static float _video_compose_debug = 0;
    private int count;

    public GameObject progressBar;

    void Start () {
        _video_compose_debug = 0;
    }

    /// <summary>
    /// Returns false when the resource or its bytes are missing; otherwise it writes the bytes to
    /// the destination, replacing any previous content.
    /// </summary>
    private bool createComposingConfigJson(string json_path, string path_config_dst)
    {
        TextAsset textAsset = ResourceManager.GetInstance().LoadResource<TextAsset>(json_path);

        if (textAsset == null)
        {
            Debug.LogError("file [" + json_path + "] doesn't exist");
            return false;
        }

        byte[] bys = textAsset.bytes;

        if (bys == null)
        {
            return false;
        }

        FileManager.CreateFile(path_config_dst);
        System.IO.File.WriteAllBytes(path_config_dst, bys); 

        return true;
    }

    public delegate void onEndCompse(bool result);
    public event onEndCompse onEndCompseMovie;
    

	public void DoCompose() {
        // Setting this flag makes Update start polling progress on the next frame.
        isStart = true;
        MovieComposer.DebugDelegate fp = new MovieComposer.DebugDelegate(onDebug);
        debugDelegate = fp;
        setDebugFunction(Marshal.GetFunctionPointerForDelegate(fp));


        string path_json = "AutoDance/song_1.json";

        path_json = Application.streamingAssetsPath + "/" + path_json;

        var temp_storage_path = Application.persistentDataPath + "/";
        SetTempPath(temp_storage_path);


        // The latest game must be a Game, because the as-cast yields null otherwise and SongID is
        // read below.
        Game game = (SolnoNor.GameManager.GetInstance().GetLatestGame() as Game);

        // For example, SongID 12 gives "SongData/Dance/dancesong_12/main/12_replay.json".
        string songJsonPath = "SongData/Dance/dancesong_"+ game.SongID + "/main/"+ game.SongID+"_replay.json";
        string path_json_dst = Application.persistentDataPath + "/composeConfig.json";
        // The old config is deleted first, so a failed copy cannot leave a stale file in use; the
        // StreamingAssets JSON is used instead.
        FileManager.DeleteFile(path_json_dst);

        if(createComposingConfigJson(songJsonPath, path_json_dst))
        {
            SetJsonPath(path_json_dst);
        }
        else
        {
            SetJsonPath(path_json);
        }
        

        string audioPath = VideoDownloadHelper.GetInstance().GetVideoAbsolutePlayPath(game.SongID, GameType.DANCE);
        SetAudioPath(audioPath);
                
        
        var names = CamCapture.GetVideoList();
        for (int i = 0; i < names.Count; ++i)
        {
            AddSource(names[i]);
        }

		BeginCompose ();
	}

    /// <summary>
    /// !!! 关于计时的说明 !!!
    ///   unity 在pc平台上， If WaitForFixedUpdate is called within a coroutine, it will resume after the next fixed step and before calling FixedUpdate.
    ///   故放弃使用 WaitForFixedUpdate 去控制流程。此方法会出现转场时间错误！
    ///  笔者建议使用 Time.time 变量
    /// </summary>

    public bool isStart;
	void Update ()
    {
        if (!isStart) return;

        _video_compose_debug += 0.01f;

        progressBar.GetComponent<Slider>().value = GetProgress();

        if(GetProgress() >= 1)
        {
            // isStart is cleared before the event is raised, so completion is reported only once
            // for each DoCompose call.
            isStart = false;
            if (onEndCompseMovie != null)
            {
                onEndCompseMovie(true);
            }
        }
    }
}
