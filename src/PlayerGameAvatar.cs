/*
 * Shows one player's avatar during a dance game: picture and name, controller and self marks, up
 * to five stars, a crown for the top scorer, per-move rating pop-ups and a latency indicator.
 * InitSongInfo loads a due time per move from the song's move JSON. The game then calls
 * ForceUpdate with the game time, which turns the indicator on when a move's time passes without
 * ShowRating having advanced past it. Stars are recreated on each enable, placed directly by
 * InitStar and animated one at a time through SetScore. Room owner changes arrive through the
 * RoomOwnerChanged event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class PlayerGameAvatar : MonoBehaviourExtend {

	private const float RATING_SHOW_TIME = 0.71666664f;
	private const float STAR_MOVE_TIME = 0.2f;
	private const int STAR_COUNT = 5;
	/// <summary>
	/// Added twice for each move: once when scoreTime is built and again in ForceUpdate's
	/// comparison.
	/// </summary>
	private const long OFFSET_SHOW_LATENCY = 3000L;

	private const int MIN_SCORE_TO_SHOW_CROWN = 400;

	[SerializeField]
	protected Image imageAvatar;
	[SerializeField]
	protected Text textName;
	[SerializeField]
	protected GameObject selfMark;
	[SerializeField]
	protected GameObject conMark;
	[SerializeField]
	private GameObject ratingShowContainer;
	[SerializeField]
	private GameObject[] ratingPrefab;
	[SerializeField]
	private GameObject ratingLightContainer;
	[SerializeField]
	private GameObject[] ratingLightPrefab;
	[SerializeField]
	private GameObject starPrefab;
	[SerializeField]
	private GameObject starPanel;
	[SerializeField]
	private GameObject crown;

	[SerializeField]
	private Image crownColorImage;
	[SerializeField]
	private Sprite[] crownColor;

	[SerializeField]
	private Image nameBarColorImage;
	[SerializeField]
	private Sprite[] nameBarColor;

	[SerializeField]
	private GameObject mosaicObj;
	[SerializeField]
	private GameObject latencyObject;

    protected string playerID = string.Empty;

	List<GameObject> stars = new List<GameObject>();
	string songID = null;
	int coach = -1;

	List<long> scoreTime = new List<long>();
	int nextScoreTimeIndex = 0;
	/// <summary>
	/// Set on every enable. The first ForceUpdate afterwards places nextScoreTimeIndex by searching
	/// scoreTime for the current game time, rather than starting from 0.
	/// </summary>
	bool havntInitNextScoreTimeIndex = true;

	long lastShowTime = 0;

	int currentStar = 0;
	/// <summary>
	/// starPos[n - 1, i] is the (x, y) of star i when n stars are shown, and starScale[n - 1, i] is
	/// its scale. For n = 3, stars 0 and 1 sit at x -30 and 30 with scale 0.76, and star 2 sits at
	/// x 0 with scale 0.9. Entries beyond n in a row are not read.
	/// </summary>
	float[,,] starPos = {
		{ {0, -15}, {0, -15}, {0, -15}, {0, -15}, {0, -15}},
		{ {-15, -15}, {15, -15}, {0, -15} , {0, -15}, {0, -15}},
		{ {-30, -15}, {30, -15}, {0, -15}, {0, -15}, {0, -15}},
		{ {-40, -15}, {40, -15}, {-15, -15}, {15, -15}, {0, -15}},
		{ {-55, -15}, {55, -15}, {-30, -15}, {30, -15}, {0, -15}}
	};
	float[,] starScale = {
		{ 0.9f, 0, 0, 0, 0},
		{ 0.76f, 0.76f, 0, 0, 0 },
		{ 0.76f, 0.76f, 0.9f, 0, 0 },
		{ 0.62f, 0.62f, 0.76f, 0.76f, 0 },
		{ 0.62f, 0.62f, 0.76f, 0.76f,0.9f }
	};

	void Start () {
	}

	void Awake () {
		RegisterEvent(EventSignal.RoomOwnerChanged, OnRoomOwnerChanged);
	}

	void OnEnable () {
		havntInitNextScoreTimeIndex = true;
		Init();
	}

	/// <summary>
	/// Handles at most one move per call. Example: a move with time 10000, duration 2000 and a
	/// configured latency of 500 is stored as 15500, so the indicator turns on once gameTime
	/// exceeds 18500, unless ShowRating has already moved the index past that move.
	/// </summary>
	public void ForceUpdate (long gameTime) {
		if (havntInitNextScoreTimeIndex) {
			InitNextScoreTimeIndex (gameTime);
			havntInitNextScoreTimeIndex = false;
		}
		if (nextScoreTimeIndex < scoreTime.Count &&
		    scoreTime [nextScoreTimeIndex] + OFFSET_SHOW_LATENCY < gameTime) {
			ShowLatency (true);
			nextScoreTimeIndex++;
		}
	}

	public void InitSongInfo (string songID, int coach) {
		this.songID = songID;
		this.coach = coach;
		LoadScoreTime (songID, coach);
	}

	void InitNextScoreTimeIndex (long gameTime) {
		nextScoreTimeIndex = BasicFunc.BinarySearchBiggerOrEqual (scoreTime, gameTime);
	}

	void LoadScoreTime (string songID, int coach) {
		JsonData data = Singleton<SongData>.GetInstance ().GetSongMoveJson (songID, coach);
		if (data == null) {
			Debug.LogError ("No move json!!! songID : " + songID + ", coach : " + coach);
			return;
		}
		scoreTime.Clear ();
		// Each entry is the move's end time plus the configured score latency plus
		// OFFSET_SHOW_LATENCY; when the JSON is missing, the previous list is kept.
		long LATENCY = Config.Data.DanceModeScoreShowLatencyMs;
		for (int i = 0, imax = data.Count; i < imax; i++) {
			long time = long.Parse (data [i] ["time"].ToString ());
			long duration = long.Parse (data [i] ["duration"].ToString ());
			scoreTime.Add (time + duration + LATENCY + OFFSET_SHOW_LATENCY);
		}
	}

	void Init () {
		// Runs on every enable: the old star objects are destroyed, and STAR_COUNT fresh hidden
		// ones are instantiated under starPanel.
		BasicFunc.ClearChildren (ratingShowContainer);
		crown.SetActive (false);

		for (int i = 0; i < stars.Count; i++) {
			Destroy (stars [i]);
		}
		stars.Clear ();
		for (int i = 0; i < STAR_COUNT; i++) {
			GameObject star = GameObject.Instantiate (starPrefab) as GameObject;
			BasicFunc.SetParent (star, starPanel);
			star.SetActive (false);
			stars.Add (star);
		}

		mosaicObj.SetActive (false);
		ShowLatency (false);

		currentStar = 0;
		nextScoreTimeIndex = 0;
	}

	public void SetScore (int score) {
		// The previous count is kept so that only newly earned stars animate.
		int curStar = currentStar;
		int star = GameRule.GetStarByScore (score);
		currentStar = star;
		SetStar (star, curStar);
	}

	public void Leave () {
		SetState (PlayerRoomState.NOT_IN_ROOM);
	}

	void SetState (PlayerRoomState state) {
		switch (state) {
			case PlayerRoomState.NOT_IN_ROOM:
				// Players who left are dimmed to 0.3 alpha; any other state restores full opacity.
				BasicFunc.SetAlpha (gameObject, 0.3f);
				break;
			default:
				BasicFunc.SetAlpha (gameObject, 1f);
				break;
		}
	}
	//show rating on the show position
	public void ShowRating (DanceRatingType ratingType, int moveNumber) {
		int type = (int)ratingType;
		// Only ratingPrefab bounds the type, but ratingLightPrefab is indexed with the same value,
		// so it needs at least as many entries.
		if (type < 0 || type >= ratingPrefab.Length) {
			Debug.LogWarning ("Rating[" + type + "] is out of range[" + ratingPrefab.Length + "]");
			return;
		}

		//mosaic effect
		mosaicObj.SetActive (true);
		// The mosaic, the rating and its light all use RATING_SHOW_TIME, so they disappear
		// together.
		AnimationManager.AddAnimation<JDAnimationDelay> (mosaicObj, RATING_SHOW_TIME, (ba) => {
			mosaicObj.SetActive (false);
		});

		if (ratingPrefab [type] != null) {
			GameObject ratingObj = GameObject.Instantiate (ratingPrefab [type]) as GameObject;
			ratingObj.GetComponent<RectTransform> ().localPosition = Vector2.zero;
			BasicFunc.SetParent (ratingObj, ratingShowContainer);
			AnimationManager.AddAnimation<JDAnimationDelay> (ratingObj, RATING_SHOW_TIME, (ba) => {
				GameObject.Destroy (ratingObj);
			});
		}

		if (ratingLightPrefab [type] != null) {
			GameObject light = GameObject.Instantiate (ratingLightPrefab [type]) as GameObject;
			//勉强适配位置，self的比例不是1
			light.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 1);
			light.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 1);
			light.GetComponent<RectTransform> ().pivot = new Vector2 (0.5f, 1);
			light.GetComponent<RectTransform> ().localPosition = Vector2.zero;
			BasicFunc.SetParent (light, ratingLightContainer);
			AnimationManager.AddAnimation<JDAnimationDelay> (light, RATING_SHOW_TIME, (ba) => {
				GameObject.Destroy (light);
			});
		}

		ShowLatency (false);
		lastShowTime = Singleton<TimeManager>.GetInstance ().GetAppLaunchTime ();
		// Moves before moveNumber no longer trigger the latency indicator; here the index only
		// moves forward.
		if (moveNumber > nextScoreTimeIndex) {
			nextScoreTimeIndex = moveNumber;
		}
	}

	public void InDangerous (bool val) {
		CrownJump (val);
	}

	void CrownJump (bool val) {
		if (val) {
			if (AnimationManager.GetAnimation<JDAnimationBling> (crown) == null) {
				// The existing-animation check stops repeated danger signals from stacking blink
				// animations on the crown.
				AnimationManager.AddAnimation<JDAnimationBling> (crown).SetData (10f, -1);
			}
		} else {
			AnimationManager.RemoveAnimation<JDAnimationBling> (crown);
			BasicFunc.SetAlpha (crown, 1);
		}
	}

	public void ShowLatency (bool val) {
		if (latencyObject != null) {
			latencyObject.SetActive (val);
		}
	}

	void OnRoomOwnerChanged (BaseObject obj) {
		string id = (obj as SimpleObject<string>).val;
		SetController (id == playerID);
	}

	public void SetInfo (string playerID) {
        // The callback fills in the avatar and name, and it activates the object even when the
        // player is unknown; the code below does not wait for it.
        Singleton<PlayersCache>.GetInstance().GetPlayerInfo(playerID, (player) => {
            gameObject.SetActive(true);
            if (player == null) {
                Debug.LogWarning("invalid player id : [" + playerID + "]");
                return;
            }
            BasicFunc.LoadImage(imageAvatar, JalveVia.AvatarHelper.GetAvatarHeadIcon(player));
            textName.text = player.playerName;
        });
		this.playerID = playerID;
		if (selfMark != null) {
			selfMark.SetActive (this.playerID == Singleton<UserManager>.GetInstance ().GetID());
		}
		var gameMgr = GameManagerBase.GetCurrentManager ();
		// With no manager, game or room, the stars, room state and controller mark are left as
		// they are.
		if (gameMgr == null) {
			return;
		}
		var game = gameMgr.GetCurrentGame ();
		if (game == null) {
			return;
		}
		var room = gameMgr.GetRoom ();
		if (room == null) {
			return;
		}
		var playerGameInfo = game.GetPlayer (playerID);
		if (playerGameInfo != null) {
			// Places the stars without animation from the stored score; a score worth zero stars
			// shows none.
			InitStar (GameRule.GetStarByScore (playerGameInfo.score));
		}
		SetState (room.GetPlayerState (playerID));
		bool controller = room.GetControllerID () == playerID;
		SetController (controller);
	}

	public void SetController (bool val) {
		if (conMark != null) {
			conMark.SetActive (val);
		}
	}

	void InitStar (int star) {
		currentStar = star;
		for (int i = 0; i < star; i++) {
			stars [i].SetActive (true);
			BasicFunc.SetX (stars [i], starPos [star - 1, i, 0]);
			BasicFunc.SetY (stars [i], starPos [star - 1, i, 1]);
			BasicFunc.SetScale (stars [i], starScale [star - 1, i]);
		}
	}

	public void InitColorByIndex (int index) {
		if (crownColor.Length > 0) {
			// The index wraps around: with three crown sprites, index 4 uses sprite 1.
			var colorIndex = index % crownColor.Length;
			crownColorImage.sprite = crownColor [colorIndex];
		}
		if (nameBarColor.Length > 0) {
			var colorIndex = index % nameBarColor.Length;
			nameBarColorImage.sprite = nameBarColor [colorIndex];
		}
	}

	void SetStar (int star, int oriStar) {
		// Example: going from 1 to 3 stars plays the appear effect for indices 1 and 2. An equal
		// or lower count runs no iteration and plays no sound.
		for (int i = oriStar + 1; i <= star; i++) {
			PlayStarAppearEffect (i - 1);
		}
		if (star > oriStar) {
			SoundManager.GetInstance ().PlayBGM (AudioPathHelper.GetInstance ().GetStarAudio (star));
		}
	}

	public void SetMaxScorePlayer (bool val, int maxScore) {
		// The early return below stops the crown sound from replaying on every call while the
		// state is unchanged.
		var check = val && maxScore >= MIN_SCORE_TO_SHOW_CROWN;
		if (crown.activeSelf == check) {
			return;
		}
		crown.SetActive (check);
		if (check) {
			SoundManager.GetInstance ().PlayBGM (AudioPathHelper.GetInstance ().GetJDCMcmUiCrownOs());
		}
	}

	void PlayStarAppearEffect (int index) {
		// Stars 0 to index - 1 slide and scale into the layout for index + 1 stars while star
		// index appears in its own slot. For index 2, stars 0 and 1 move to x -30 and 30.
		for (int i = 0; i < index; i++) {
			MoveStar (i, index);// show star index : index
		}
		ShowStar (index);
	}

	void MoveStar (int index, int showStarIndex) {
		AnimationManager.AddAnimation<JDAnimationMoveTo> (stars [index], STAR_MOVE_TIME).SetData (new Vector2 (starPos [showStarIndex, index, 0], starPos [showStarIndex, index, 1]));
		AnimationManager.AddAnimation<JDAnimationScaleTo> (stars [index], STAR_MOVE_TIME).SetData (starScale [showStarIndex, index]);
	}

	void ShowStar (int index) {
		stars [index].SetActive (true);
		BasicFunc.SetX (stars [index], starPos [index, index, 0]);
		BasicFunc.SetY (stars [index], starPos [index, index, 1]);
		BasicFunc.SetScale (stars [index], starScale [index, index]);
		stars [index].GetComponent<ScoreBarStar> ().Appear ();
	}

	public void StarLight () {
		for (int i = 0; i < currentStar; i++) {
			stars [i].GetComponent<ScoreBarStar> ().Light ();
		}
	}

	public void StarMoveLight () {
		for (int i = 0; i < currentStar; i++) {
			stars [i].GetComponent<ScoreBarStar> ().MoveLight ();
		}
	}

}
