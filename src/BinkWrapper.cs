/*
 * Plays video through a MediaPlayerCtrl component on the same GameObject and keeps its own running
 * and playing flags alongside it. Awake makes the newest instance the current one, first stopping
 * the previous instance's playback, then reuses or adds the player and hands it the RawImage
 * objects after clearing their materials. A load ends any running video, subscribes onStartMovie
 * to the player, raises OnVideoReady and then opens the formatted path. When the player reports a
 * start, isPlaying becomes true, the result goes to OnStartPlayResult subscribers, and half a
 * second later every RawImage is tinted white. Pause, resume and seek pass straight to the player,
 * and quit or destroy end playback.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class BinkWrapper : MonoBehaviour
{
    public delegate void DebugDelegate(string str);
    public delegate void RenderDelegate(int e);
    public delegate void PlayFinishDelegate();
    public delegate float GetCurrentTimeDelegate();

    public delegate void OnStartPlay(bool result);
    public delegate void OnVideoReadyEvent();
    public delegate void PlaySoundDelegate(IntPtr buffer, int length, int offset);

    private const int CHANNELS = 4;

    private Texture2D[] channelTextures = new Texture2D[4];
    /// <summary>
    /// Most recently awoken wrapper; Awake ends its playback before replacing it, so a new wrapper
    /// takes over from an older one.
    /// </summary>
    private static BinkWrapper curInstance;

    private static BinkWrapper.PlayFinishDelegate playFinish;

    [SerializeField]
    private GameObject[] movieMaterials;

    [SerializeField]
    private bool isAutoDance;

    private bool isRunning;

    private bool isPlaying;

    private string videoPath;
    private double lastTime;

    public bool loop;

    private BinkWrapper.OnStartPlay onStartPlayResult;
    private BinkWrapper.OnVideoReadyEvent onVideoReady;

    public event BinkWrapper.OnStartPlay OnStartPlayResult
    {
        // Synchronized accessors lock on this instance, so concurrent add and remove calls cannot
        // overwrite each other's combined delegate.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.onStartPlayResult = (BinkWrapper.OnStartPlay)Delegate.Combine(this.onStartPlayResult, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.onStartPlayResult = (BinkWrapper.OnStartPlay)Delegate.Remove(this.onStartPlayResult, value);
        }
    }

    public event BinkWrapper.OnVideoReadyEvent OnVideoReady
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            this.onVideoReady = (BinkWrapper.OnVideoReadyEvent)Delegate.Combine(this.onVideoReady, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            this.onVideoReady = (BinkWrapper.OnVideoReadyEvent)Delegate.Remove(this.onVideoReady, value);
        }
    }

    [NonSerialized]
    public MediaPlayerCtrl EasyMoviePlayer;
	private Coroutine decodeCoroutine;

    private static float startTime;
    private static AudioClip audioClip;
    private static AudioSource audioSource;
    private static float[] fAudioData;
    private static int audioDataOffset;
    private static float CurrentTime;

    public int Width
    {
        get
        {
            return EasyMoviePlayer.GetVideoWidth();
        }
    }

    public int Height
    {
        get
        {
            return EasyMoviePlayer.GetVideoHeight();
        }
    }

    public double TotalTime
    {
        get
        {
			// Divides by 1000 to turn the player's milliseconds into seconds; for example, 90500
			// becomes 90.5.
			return EasyMoviePlayer.GetDuration() / 1000.0;
		}
    }

    public double CurrentMovieTime
    {
        get
        {
			return EasyMoviePlayer.GetSeekPosition() / 1000.0;
        }
    }

    public bool IsPlaying
    {
        get
        {
            return isPlaying;
        }
    }

    public bool IsRunning
    {
        get
        {
            return this.isRunning;
        }
    }

    private void Awake()
    {
        // Stops the previous wrapper before this one becomes current, so two wrappers never both
        // hold the running state.
        if (BinkWrapper.curInstance != null)
        {
            BinkWrapper.curInstance.endPlay();
        }

        BinkWrapper.curInstance = this;
		// Reuses a MediaPlayerCtrl already on this object and adds one only when none is present.
		EasyMoviePlayer=gameObject.GetComponent<MediaPlayerCtrl>();

		if (EasyMoviePlayer==null)
			EasyMoviePlayer=gameObject.AddComponent<MediaPlayerCtrl>();

		for (int i=0; i<movieMaterials.Length;i++) {
			// Every entry in movieMaterials must carry a RawImage, or GetComponent returns null
			// and this line throws.
			movieMaterials [i].GetComponent<RawImage> ().material = null;
		}
		EasyMoviePlayer.m_TargetMaterial=movieMaterials;

		EasyMoviePlayer.Call_Reverse ();
    }

	[MonoPInvokeCallback(typeof(BinkWrapper.DebugDelegate))]
	private static void onDebug(string str)
	{
		Debug.Log("Log In Cpp : " + str);
	}

    [MonoPInvokeCallback(typeof(BinkWrapper.PlayFinishDelegate))]
    private static void onPlayFinish()
    {
        if (BinkWrapper.playFinish != null)
        {
            BinkWrapper.playFinish();
        }
    }

	[MonoPInvokeCallback(typeof(BinkWrapper.PlaySoundDelegate))]
    private static void PlaySound(IntPtr buffer, int length, int offset)
    {
    }

	[MonoPInvokeCallback(typeof(BinkWrapper.GetCurrentTimeDelegate))]
	public static float GetCurrentTime()
	{
		return 0;
	}

	/// <summary>
	/// Logs the call and defers all work to load with the same arguments.
	/// </summary>
	public void play(string path,bool playAfterLoad = false) {
		Debug.Log ("call play movie");
		load (path,playAfterLoad);
	}

    public void endPlay()
    {
        // Returns early when nothing is running, so repeated calls, such as OnApplicationQuit
        // followed by OnDestroy, stop the player only once.
        if (!IsRunning)
        {
            return;
        }
        isRunning = false;
		isPlaying=false;

		EasyMoviePlayer.Stop ();
    }
		
	public bool isFirstFrameFinish=false;

	public delegate void Call_PlayDelegate(int iSeek);

	/// <summary>
	/// Must run before pause, continuePlay or seekToTime have anything to act on; a running video
	/// is ended first so the player is stopped before the new path loads.
	/// </summary>
	public void load(string path,bool playAfterLoad)
	{
		if (isRunning) {
			endPlay ();
		}

		var p=FilePathHelper.FormatPath (path, true);
		// Removing before adding keeps a single onStartMovie subscription however many times load
		// is called.
		EasyMoviePlayer.OnStartPlayResult -= onStartMovie;
		EasyMoviePlayer.OnStartPlayResult += onStartMovie;
		EasyMoviePlayer.m_bAutoPlay = playAfterLoad;
		Debug.Log ("set playing true");

		// Raised before Load is called, so subscribers hear about the video before the player has
		// opened the file.
		if (onVideoReady != null) {
			onVideoReady ();
		}

		if (playAfterLoad) {
            // The start time is recorded only when autoplay is requested.
            BinkWrapper.startTime = Time.time;
		}

		EasyMoviePlayer.Load (p);
        // isRunning is set once Load has been issued, while isPlaying stays false until the player
        // reports a start through onStartMovie.
        isRunning = true;

		Debug.Log ("easy load "+p);
	}

	private void onStartMovie(bool result)
	{

		Debug.Log ("On start movie");
		// isPlaying is set to true whatever the result is, and the result itself is passed on to
		// subscribers unchanged.
		isPlaying = true;
		if (onStartPlayResult != null) {
			onStartPlayResult (result);
		}

		StartCoroutine (SetRawImageDefaultColor ());

	}


	private IEnumerator SetRawImageDefaultColor()
	{
		// After a 0.5 second delay, each RawImage is set to white; the delay runs on this
		// component, so it stops if the object is disabled first.
		yield return new WaitForSeconds (0.5f);
		Debug.Log ("set raw image. material count : " + movieMaterials.Length);

		for (int i = 0; i < movieMaterials.Length; i++) {
			movieMaterials [i].GetComponent<RawImage> ().color = Color.white;
		}
	}

	private void Update () {
	}

    void Call_SetVolume(float fVolume)
    {
        EasyMoviePlayer.SetVolume(fVolume);
    }
		
	public void pause()
	{
		EasyMoviePlayer.Pause ();
		Debug.Log ("set playing false");
		// VideoController reads IsPlaying to decide between pause and continuePlay, so these flags
		// must stay in step with the player.
		isPlaying = false;
	}

	public void continuePlay()
	{
		EasyMoviePlayer.Play ();
		Debug.Log ("set playing true");
		isPlaying = true;
	}

    public void seekToTime(long timeMs)
    {
        // Narrows to int without a range check, so millisecond values beyond the int range, about
        // 24.8 days, wrap.
        EasyMoviePlayer.SeekTo((int)timeMs);
    }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		/// <summary>
		/// The attribute stores nothing; its constructor ignores the delegate type that the
		/// callbacks above pass to it.
		/// </summary>
		public MonoPInvokeCallbackAttribute(Type t)
		{
		}
	}
    private void OnApplicationQuit()
    {

        // Ends playback on quit; the IsRunning guard in endPlay turns the later OnDestroy call
        // into a no-op.
        this.endPlay();
    }

    private void OnDestroy()
    {
        endPlay();
    }
}
