/*
 * Keeps the preloaded Bink video, the lyrics and the picto panel in step with game time. Awake
 * takes the preloaded video object and parents it into the container. Each ForceUpdate(gameTimeMs)
 * reads the movie position. If that drifts more than 20 ms from game time, checked at most once
 * per 500 ms after the last correction, it shifts the game start time by the difference and sends
 * a sync message. Lyrics and pictos are driven by movie time. Init, Play, Stop and the
 * enable/disable hooks move the video between playing, paused and stopped, tracked by videoStart.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 号称是控制游戏内容的 视频 内容
/// </summary>
namespace SolnoNor
{
public class GameVideoController : MonoBehaviourExtend {

	private const long MAX_MOVIE_GAME_TIME_DIFFERENCE = 20;
	private const long SEEK_TIME_INTERVAL = 500;

	[SerializeField] GameObject videoContainer;
	[SerializeField] DancePictoPanel pictoPanel;
	[SerializeField] LyricsShow lyricsShow;
	[SerializeField] Text movieTime;
	[SerializeField] Text gameTime;
	[SerializeField] Button testButton;
	GameObject moviePanel;
	BinkWrapper binkWrapper;
	bool syncVideo = false;
	public BasicDelegateV onFinishDelegate = null;

	string songID;

	bool wantToPlay;
	bool videoStart;
	long lastVideoSeekTimeMs = -1;
	long lastAudioSeekTimeMs = -1;

	void Awake()
	{
		this.movieTime.horizontalOverflow = HorizontalWrapMode.Overflow;
		GetLoadedVideo();
	}

	private void GetLoadedVideo()
	{
		GameObject g = Singleton<VideoPreloadManager>.GetInstance().GetVideo();
		BasicFunc.SetParent(g, this.videoContainer);
		moviePanel = g;
		binkWrapper = g.GetComponent<BinkWrapper>();
	}

	// Use this for initialization
	void Start () {

		bool showGameTime = Config.Data.showDanceGameTime;
		this.movieTime.gameObject.SetActive(showGameTime);
		this.gameTime.gameObject.SetActive(showGameTime);
	}

	void OnPlayFinish()
	{
		if (onFinishDelegate != null)
		{
			onFinishDelegate();
		}
	}

	void OnEnable()
	{
		// Resetting to -1 allows a correction soon after re-enabling; the first check can happen
		// once game time exceeds 499.
		this.lastVideoSeekTimeMs = -1;
		this.lastAudioSeekTimeMs = -1;
		this.lyricsShow.gameObject.SetActive(false);
		// Lyrics and pictos stay hidden until Play turns them on.
		this.pictoPanel.gameObject.SetActive(false);
	}

	void OnDisable()
	{
		PauseVideo();
	}

	protected void OnDestroy()
	{
		StopVideo();
	}

	public void ForceUpdate(long gameTimeMs)
	{
		long vt = SyncVideoTime(gameTimeMs);

		movieTime.text = "Movie : " + ((long)(binkWrapper.CurrentMovieTime*1000)).ToString() + " cur " + Singleton<TimeManager>.GetInstance().GetCurrentTime();
		gameTime.text = "Game : " + gameTimeMs;

		lyricsShow.ForceUpdate(vt);
		pictoPanel.ForceUpdate(vt);
	}

	#region LogicSync 视频逻辑同步
	private long SyncVideoTime(long gameTimeMs)
	{
		if (gameTimeMs < 0)
		{
			gameTimeMs = 0;
		}

		long movieTime = (long)(binkWrapper.CurrentMovieTime*1000);
		// Corrections are rate-limited, e.g. after a seek at 1000 the next check waits until game
		// time exceeds 1500.
		if (lastVideoSeekTimeMs + SEEK_TIME_INTERVAL < gameTimeMs)
		{
			if (Mathf.Abs(movieTime - gameTimeMs) > MAX_MOVIE_GAME_TIME_DIFFERENCE)
			{
				// A positive offset means the movie is ahead, e.g. movie 5030 and game 5000 give
				// an offset of 30.
				long offset = movieTime - gameTimeMs;
				AdjustGameStartTime(offset);
				lastVideoSeekTimeMs = gameTimeMs;
			}
		}
		// Returns the movie time, not game time, so lyrics and pictos follow what is on screen.
		return movieTime;
	}

	private void AdjustGameStartTime(long offset)
	{
		Debug.Log("adjust game start time. offset : " + offset);
		GameManager.GetInstance().AdjustGameStartTime(offset);

		string sync = MessageHelper.GetInstance().createVideoSyncObject(offset);
		ConnectionManager.GetInstance().SendMsg(sync);
	}
	#endregion

	private void ShowVideo(bool val)
	{
		this.moviePanel.SetActive(val);
	}

	public void Init(string songID)
	{
		StopVideo();

		this.songID = songID;
		this.wantToPlay = false;
		pictoPanel.Init(songID);
		lyricsShow.Init(songID);
	}

	public void Stop()
	{
		StopVideo();
	}

	public void Play()
	{
		// A video that has already started is resumed; otherwise playback begins and videoStart is
		// set.
		if (videoStart)
		{
			ResumeVideo();
		}
		else
		{
			wantToPlay = true;
			PlayVideo();
		}

		bool hideLyrics = Config.Data.hideLyrics;
		if (!hideLyrics)
		{
			this.lyricsShow.gameObject.SetActive(true);
		}

		this.pictoPanel.gameObject.SetActive(true);
	}

	private void PlayVideo()
	{
		binkWrapper.continuePlay();
		SetVideoStart(true);
	}

	private void PauseVideo()
	{
		if (videoStart)
		{
			wantToPlay = false;
			binkWrapper.pause();
		}
	}

	private void ResumeVideo()
	{
		wantToPlay = true;
		binkWrapper.continuePlay();
	}
	private void StopVideo()
	{
		if (videoStart)
		{
			wantToPlay = false;
			binkWrapper.endPlay();
			SetVideoStart(false);
		}
	}

	private void SetVideoStart(bool val)
	{
		if (val == videoStart) return;
		videoStart = val;
	}
}
}
