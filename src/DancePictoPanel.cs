/*
 * Schedules and drives the move pictograms and autodance markers for a song. Init loads the song
 * JSON's picto list (only when pictos are not hidden by config) and its autodance periods, resets
 * both cursors and clears previously spawned children. Each ForceUpdate(t) first forwards t to the
 * subscribed DancePicto and AutoDanceRedPoint objects through forceUpdateDelegate. It then spawns
 * at most one picto and one marker per call, once t is within MAX_MOVE_TIME of their target time.
 * Spawned objects unsubscribe and destroy themselves when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;


/// 绘制动作图标
/// 1.生成图标list，随着时间更新进度
/// 2.渲染
public class DancePictoPanel : MonoBehaviour {

	private const float PICTO_WIDTH = 256;
	private const float PICTO_HEIGHT = 256;
	/// <summary>
	/// Lead time in milliseconds: an item is launched this long before its target time, and that is
	/// how long it travels.
	/// </summary>
	private const long MAX_MOVE_TIME = 3000;

	[SerializeField] private GameObject pictoView;
	[SerializeField] private GameObject pictoPrefab;
	[SerializeField] private GameObject pictoStartPosition;
	[SerializeField] private GameObject pictoEndPosition;
	[SerializeField] private GameObject pictoShow;
	[SerializeField] private GameObject beatImage;

	[SerializeField] private GameObject autoDanceRedPointStartPosition;
	[SerializeField] private GameObject autoDanceRedPointEndPosition;
	[SerializeField] private GameObject autoDanceRedPointPrefab;

	private SongBeatController beatController;

	/// <summary>
	/// Multicast delegate that spawned items add themselves to; Init sets it to null, dropping
	/// every subscriber from a previous song.
	/// </summary>
	public BasicDelegateV<long> forceUpdateDelegate = null;

	public class Move
	{
		/// <summary>
		/// Time in milliseconds at which the picto reaches its end position.
		/// </summary>
		public long t;
		public string pictoName;
	}

	public class AutoDancePeriod
	{
		/// <summary>
		/// time is when the marker arrives at its end position; duration is how long after that it
		/// stays before removing itself.
		/// </summary>
		public long time;
		public long duration;
	}

	List<Move> pictoList = new List<Move>();
	List<AutoDancePeriod> autoDancePeriods = new List<AutoDancePeriod>();


	string pictoImagePath;

	/// <summary>
	/// Indexes of the next picto and autodance period to spawn; they only move forward, and Init
	/// resets them to 0.
	/// </summary>
	int currentPicto;
	int currentAutoDance;

	string songID = string.Empty;

	// Use this for initialization
	void Start () {
	}

	public void ForceUpdate(long t)
	{
		if (forceUpdateDelegate != null)
		{
			forceUpdateDelegate(t);
		}

		if (IsPictoShown())
		{
			if (beatController != null)
			{
				beatController.ForceUpdate(t);
			}

			if (currentPicto < pictoList.Count)
			{
				long pt = pictoList[currentPicto].t;

				// Only one picto is launched per call, so if several fall due in one update the
				// rest launch on following calls. E.g. pt 10000 is launched once t reaches 7000.
				if (t >= pt - MAX_MOVE_TIME)
				{
					LaunchCurrentPicto();
				}
			}
		}

		if (currentAutoDance < autoDancePeriods.Count)
		{
			long time = autoDancePeriods[currentAutoDance].time;
			if (t >= time - MAX_MOVE_TIME)
			{
				// While the camera is disabled the cursor does not advance, so the period waits
				// here until the camera is enabled.
				if (CameraPanel.isCameraEnabled())
				{
					LaunchCurrentAutoDance();
				}
			}
		}
	}

	public void Init(string songID)
	{
		this.songID = songID;
		LoadJsonData(songID);
		currentPicto = 0;
		currentAutoDance = 0;
		// Clearing the delegate and children removes items still on screen from an earlier song.
		forceUpdateDelegate = null;
		BasicFunc.ClearChildren(pictoShow);

		pictoView.SetActive(IsPictoShown());
	}

	private void CheckPicto()
	{
		string pictoImagePath = Singleton<SongData>.GetInstance().GetSongPictoImage(songID);
		for (int i=0; i<pictoList.Count; i++)
		{
			string pictoName = pictoList[i].pictoName;
			string imageName = string.Format(pictoImagePath, pictoName);
			string path = "Assets/ABTest/" + imageName;
			if (!FileManager.FileExist(path))
			{
				Debug.LogError("song [" + songID + "] picto not exist : " + pictoName);
			}
		}
	}

	private void LoadJsonData(string songID)
	{
		//得到需要Json文件
		JsonData main = Singleton<SongData>.GetInstance().GetSongDataJson(songID);
		if (main == null)
		{
			Debug.LogError("song [" + songID + "] has no main json file");
			return;
		}
		//得到pictos
		if (IsPictoShown())
		{
			JsonData pictoData = main["pictos"];

			pictoList.Clear();
			for (int i=0, j=pictoData.Count; i<j; i++)
			{
				JsonData p = pictoData[i];
				Move move = new Move();
				move.pictoName = p["name"].ToString();

				// Times are read as text and parsed, so a non-numeric value makes long.Parse
				// throw.
				long t = long.Parse(p["time"].ToString());
				long duration = long.Parse(p["duration"].ToString());
				move.t = t;
				pictoList.Add(move);
			}

			beatController = new SongBeatController();
			beatController.Init(main["beats"], OnBeat);
			BasicFunc.SetAlpha(beatImage, 0);
		}

		string autodancesName = "autodances";
		autoDancePeriods.Clear();

		//fake autodancePeroid

		if (JDCDebug.IsEasyAutodanceDebug())
		{
			// The debug mode replaces the JSON data with four 16000 ms periods starting at 4000,
			// 20000, 36000 and 52000 ms.
			int c = 4;
			for (int i=0, j=c; i<j; i++){
				long duration = 16000;
				long time = (duration * i) + 4000;
				AutoDancePeriod t = new AutoDancePeriod();
				t.time = time;
				t.duration = duration;
				autoDancePeriods.Add(t);
			}
		}else
		{
			// Songs without an "autodances" key end loading here with an empty period list.
			if (!main.Keys.Contains(autodancesName))
			{
				return;
			}
			if (main.Keys.Contains(autodancesName))
			{
				JsonData autodainceData = main[autodancesName];
				for (int i=0; i<autodainceData.Count; i++)
				{
					AutoDancePeriod a = new AutoDancePeriod();
					a.time = long.Parse(BasicFunc.readAsString(autodainceData[i], "time", string.Empty));
					a.duration = long.Parse(BasicFunc.readAsString(autodainceData[i], "duration", string.Empty));
					autoDancePeriods.Add(a);
				}
			}
		}
	}

	void OnBeat(int index)
	{
		// StartCoroutine cannot run on an inactive GameObject, so beats that arrive while the
		// panel is hidden are ignored.
		if (gameObject.activeSelf)
		{
			StartCoroutine(Beat());
		}
	}

	IEnumerator Beat()
	{
		// Earlier beat animations are removed first so overlapping beats do not fight. The flash
		// fades to full over 0.08 s, waits for that, and then fades back to 0 over 0.12 s.
		AnimationManager.RemoveAllAnimations(beatImage);
		AnimationManager.AddAnimation<JDAnimationFadeTo>(beatImage, 0.08f, null).SetData(1).m_fEase = 2;
		yield return new WaitForSeconds(0.08f);
		AnimationManager.AddAnimation<JDAnimationFadeTo>(beatImage, 0.12f, null).SetData(0);
	}

	private void LaunchCurrentPicto()
	{
		var pictoInfo = this.pictoList[this.currentPicto];
		string pictoName = pictoInfo.pictoName;
		long endTime = pictoInfo.t;
		// E.g. a picto with t 10000 travels from 7000 to 10000.
		long startTime = endTime - MAX_MOVE_TIME;

		var pictoObject = GameObject.Instantiate(this.pictoPrefab);
		BasicFunc.SetParent(pictoObject, this.pictoShow);
		DancePicto m = pictoObject.GetComponent<DancePicto>();

		m.SetInfo(this, this.currentPicto, this.songID, pictoName, startTime, endTime, this.pictoStartPosition.transform.localPosition, this.pictoEndPosition.transform.localPosition);
		this.currentPicto += 1;
	}

	private void LaunchCurrentAutoDance()
	{
		long time = autoDancePeriods[currentAutoDance].time;
		// E.g. time 20000 and duration 16000: the marker moves from 17000 to 20000 and is removed
		// at 36000.
		long timeEnd = time + autoDancePeriods[currentAutoDance].duration;
		long startTime = time - MAX_MOVE_TIME;

		var pictoObject = GameObject.Instantiate(this.autoDanceRedPointPrefab);
		BasicFunc.SetParent(pictoObject, this.pictoShow);
		AutoDanceRedPoint m = pictoObject.GetComponent<AutoDanceRedPoint>();
		m.SetInfo(this, startTime, time, timeEnd, this.autoDanceRedPointStartPosition.transform.localPosition, this.autoDanceRedPointEndPosition.transform.localPosition);
		currentAutoDance += 1;
	}

	private bool IsPictoShown()
	{
		return !Config.Data.hidePictos;
	}
}
