/*
 * Drives the in-game dance screen. Each time it is enabled it loads the player's avatar, name,
 * coach image, lyrics and start time from the current game. Every frame it then measures server
 * time since that start to advance the lyrics, and once the game's duration is passed it moves to
 * the result page. Score and rating events arrive through registered handlers: score updates
 * rewrite the score text and light stars in order, and ratings spawn a short-lived prefab. A sync
 * event can replace the start time at any moment, and while the start time is negative Update does
 * nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlleRio
{
    /// <summary>
    /// 跳舞页面
    /// </summary>
    public class PlayingPage : MonoBehaviourPanel
    {
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private GameObject ratingShowContainer;
        [SerializeField]
        private GameObject[] ratingPrefab;
        [SerializeField]
        private Image coachImage;
        [SerializeField]
        private Text scoreText;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private GameObject starPrefab;
        [SerializeField]
        private GameObject starContainer;
        [SerializeField]
        private Image avatarImage;
        [SerializeField]
        private LyricsShow lyricsShow;
        [SerializeField]
        private Text gameTimeText;

        /// <summary>
        /// How long a spawned rating object lives, passed as the duration of the delay animation
        /// whose callback destroys it.
        /// </summary>
        private const float RATING_SHOW_TIME = 0.71666664f;
        private const int starNumber = 5;
        private int totalScore = 0;
        private List<GameObject> stars = new List<GameObject>();
        /// <summary>
        /// A value below zero means no start time is known, so Update returns at once. Init sets it
        /// and OnGameStartTimeSync can overwrite it.
        /// </summary>
        private long startPlayingTime = -1;
        /// <summary>
        /// Makes the transfer to the result page happen once per play even though Update keeps
        /// running; Init resets it.
        /// </summary>
        private bool playFinish = false;

        private void Awake()
        {
            BasicFunc.AddButtonClickEvent(backButton, Back);
            RegisterEvent(EventSignal.DanceGameStart, OnGameStart);
            RegisterEvent(EventSignal.ScoreAdded, OnScoreAdded);
            RegisterEvent(EventSignal.ScoreCalculated, OnScoreCalculated);
            RegisterEvent(EventSignal.GameStartTimeSync, OnGameStartTimeSync);
            // The timing readout is visible only when the config marks the user as QC, but Update
            // writes to it every frame either way.
            gameTimeText.gameObject.SetActive(Config.Data.userIsQC);
        }
        private void Start()
        {
        }

        private void OnEnable()
        {
            // Init runs on every enable, not only once, so reopening the page resets the start
            // time, finish flag, stars and score text.
            Init();
            ShieldTouch(false);
        }

        private int GetTotalScore()
        {
            if(totalScore == 0)
            {
                totalScore = Config.Data.MaxScore;
            }
            return totalScore;
        }

        private void OnScoreCalculated(BaseObject obj)
        {
            DanceRatingType rating = (obj as SimpleObject<DanceRatingType>).val;
            ShowRating(rating);
        }

        private void OnGameStartTimeSync(BaseObject obj)
        {
            long startTime = (obj as SimpleObject<long>).val;
            startPlayingTime = startTime;
        }

        /// <summary>
        /// The rating enum's integer value is used directly as an index into ratingPrefab, so the
        /// array order must match the enum order. An out-of-range value logs a warning and skips
        /// both the visual and the sound, while a null slot skips only the visual.
        /// </summary>
        private void ShowRating(DanceRatingType ratingType)
        {
            if (ratingShowContainer == null) return;
            int index = (int)ratingType;
            if(index < 0 || index >= ratingPrefab.Length)
            {
                Debug.LogWarning("Rating[" + index + "] is out of range[" + ratingPrefab.Length + "]");
                return;
            }
            if(ratingPrefab[index] != null)
            {
                GameObject ratingObj = GameObject.Instantiate(ratingPrefab[index]);
                ratingObj.GetComponent<RectTransform>().localPosition = Vector2.zero;
                BasicFunc.SetParent(ratingObj, ratingShowContainer);
                // Each instance is destroyed in its own delay callback, so overlapping ratings
                // disappear independently.
                AnimationManager.AddAnimation<JDAnimationDelay>(ratingObj, RATING_SHOW_TIME, (ba) => {
                    GameObject.Destroy(ratingObj);
                });
            }
            if(ratingType == DanceRatingType.YEAH)
            {
                SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetGoldMoveAudio());
            }
        }
		

        private void Update()
        {
            if (startPlayingTime < 0)
                return;
            // Elapsed time is server time minus start time: server time 125000 with start 120000
            // gives 5000, the value the lyrics and the duration check use.
            long playTime = Singleton<TimeManager>.GetInstance().GetServerTime() - startPlayingTime;
            gameTimeText.text = playTime.ToString() + "\n" + Singleton<TimeManager>.GetInstance().GetCurrentTime();
            // The raw value is displayed before clamping. Only the lyrics and the finish check see
            // the clamped value, so a start time in the future holds the lyrics at zero.
            if (playTime < 0)
                playTime = 0;
            if (lyricsShow != null)
                lyricsShow.ForceUpdate(playTime);
            // Compared against gameDuration of the latest game, and only once playTime is strictly
            // greater.
            if(!playFinish && playTime > GameManager.GetInstance().GetLatestGame().gameDuration)
            {
                OnPlayFinish();
            }
        }

        private void OnPlayFinish()
        {
            playFinish = true;
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.DANCE_PLAYER_RESULT);
        }

        public void OnGameStart(BaseObject arg)
        {
        }

        public void Init()
        {
            TelsaNor.Game game = GameManager.GetInstance().GetCurrentGame() as TelsaNor.Game;
            // Init assumes the current game is a TelsaNor.Game; any other type makes game
            // null and the next line throws.
            startPlayingTime = game.StartTimeMs;
            playFinish = false;

            JalveVia.UserPlayer userPlayer = Singleton<UserManager>.GetInstance().CurrentUserPlayer;
            string id = Singleton<UserManager>.GetInstance().GetPlayerInfo().id;
            string songID = game.SongID;
            // The coach index comes from this player's entry in the game, and the cast expects a
            // TelsaNor.PlayerGameInfo.
            int coach = (game.GetPlayer(id) as TelsaNor.PlayerGameInfo).coach;
            
            BasicFunc.LoadImage(avatarImage, JalveVia.AvatarHelper.GetAvatarHeadIcon(userPlayer.PlayerInfo), true);
            nameText.text = userPlayer.PlayerInfo.playerName;
            BasicFunc.LoadImage(coachImage, Singleton<SongData>.GetInstance().getSongCoachImage(songID, coach), true);
            InitScoreView();

            if (lyricsShow != null)
                lyricsShow.Init(songID);
        }

        private void InitScoreView()
        {
            RemoveAllScore();

            scoreText.text = "0";
        }

        public void OnScoreAdded(BaseObject arg)
        {
            // totalScore is the running total rather than a delta, so the text is overwritten, not
            // added to.
            ScoreAddedData data = arg as ScoreAddedData;
            int score = data.totalScore;

            scoreText.text = score.ToString();
            // The text is set before the try, so a NullReferenceException from the star logic is
            // logged without losing the score update.
            try
            {
                // On every score event, stars 1 to 5 are checked against the
                // GameRule.GetScoreByStar thresholds. LightStar ignores stars that are already
                // lit.
                for (int i = 0; i < starNumber; i++)
                {
                    if (score >= GameRule.GetScoreByStar(i + 1))
                        LightStar(i);
                }
            }
            catch (NullReferenceException e)
            {
                Debug.LogException(e);
            }
        }

        private void RemoveAllScore()
        {
            BasicFunc.ClearChildren(starContainer);
            stars.Clear();
        }

        /// <summary>
        /// Stars are appended in order, so an index equal to stars.Count means the next unlit star.
        /// For example, with two stars lit, a later event calls indexes 0 and 1, and both return
        /// early. Only index 2, once its threshold is reached, adds a third star and plays star
        /// sound 3.
        /// </summary>
        private void LightStar(int index)
        {
            if (index < stars.Count)
                return;
            GameObject star = GameObject.Instantiate(starPrefab);
            BasicFunc.SetParent(star, starContainer);
            stars.Add(star);

            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetStarAudio(index + 1));
        }


        /// <summary>
        /// The system back request goes through the same confirmation as the back button.
        /// </summary>
        public override void AskBack()
        {
            Back();
        }

        public void Back()
        {
            RoomBackHelper.BackConfirm();
        }
    }
}
