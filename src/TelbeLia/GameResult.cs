/*
 * Plays the touch-mode result screen. Awake binds the continue button and takes the statistics
 * manager from the dance-room page; Start starts the music, dresses the avatar and hands the
 * statistics to gameEnd. A coroutine then reveals the base score, bonus, combo and hit counts one
 * interval apart, records a new high score, reports the run as finished or failed, and counts up
 * the total. The coin reward animation, if there is one, follows the total, and animationFinished
 * is set only at the very end. Until then, the continue button speeds time up instead of leaving
 * the screen.
 */
using System;
using System.Collections;
using JalveVia;
using UnityEngine;
using UnityEngine.UI;
using static TelbeLia.Scores;

namespace TelbeLia
{
    /// <summary>
    /// 触屏模式分数结算界面
    /// </summary>
    public class GameResult : MonoBehaviourPanel
    {
        public Animator m_ScoreSummaryAnimator;
        public Animator m_ScoreInfoAnimator;

        /// <summary>
        /// This is the delay in seconds between reveal steps of the score coroutine. It is measured
        /// in scaled game time, so a raised timeScale shortens it.
        /// </summary>
        public float m_scoreAnimInterval = 1.0f;

        [SerializeField]
        private Text m_base_score;   //基础分
        [SerializeField]
        private Text m_addition_score;    //额外加分
        [SerializeField]
        private Text m_total_score;           //总分
        [SerializeField]
        private Text m_max_combo;             //最大连击数
        [SerializeField]
        private Text m_yeah;                  //Yeah数
        [SerializeField]
        private Text m_perfect;               //Perfect数
        [SerializeField]
        private Text m_good;                  //Good数
        [SerializeField]
        private Text m_ok;                    //OK数
        [SerializeField]
        private Text m_miss;                  //Miss数
        [SerializeField]
        private Text m_rewardCoin;            //获得钱币
        [SerializeField]
        private Text m_rewardDiamand;         //获得钻石
        [SerializeField]
        private GameObject m_total_rating;    //评分
        [SerializeField]
        private GameObject m_highScoreImg;    //最高分
        [SerializeField]
        private GameObject m_pinkLight;//增加一个粉光
        [SerializeField]
        private GameObject m_Award;//对应金币动效
        [SerializeField]
        private AvatarBodyPanel m_avatarBodyPanel; //角色面板
        [SerializeField]
        private Button m_continueButton;     //继续按钮
        [SerializeField]
        private Text m_goldFullHint;// 金币满的提示

        public AssetBundleLinkProperty ratingAsset;

        private int m_moveCount;

        private TouchGameStatisticManager m_gamestats;

        /// <summary>
        /// Only OnAnimationFinished sets this flag; continuePlay reads it to choose between
        /// speeding up and leaving the screen.
        /// </summary>
        private bool animationFinished = false;

        protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
        {
            return base.checkUIValidation(uiCheck).contains(m_base_score, "BaseScore")
                .contains(m_addition_score, "AdditionScore").contains(m_total_score, "TotalScore")
                .contains(m_max_combo, "MaxCombo").contains(m_yeah, "Yeah")
                .contains(m_perfect, "Perfect").contains(m_good, "Good")
                .contains(m_ok, "OK").contains(m_miss, "Miss")
                .contains(m_total_rating, "TotalRating").contains(m_highScoreImg, "HighScoreImg")
                .contains(m_avatarBodyPanel, "AvatarBodyPanel");
        }

        private void Awake()
        {
            BasicFunc.AddButtonClickEvent(m_continueButton, continuePlay);
            m_continueButton.gameObject.SetActive(true);
            CanvasScalerMgr.getInstance().setMatchValue(1f);
            // The statistics come from a component on the dance-room page object, so that page
            // must still exist when this panel wakes.
            GameObject page = Singleton<PageController>.GetInstance().GetPageObject(PageEnum.TOUCH_DANCEROOM);
            m_gamestats = page.GetComponent<TouchGameStatisticManager>();
        }

        private void Start()
        {
            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMCmMusRecapOs());
            m_avatarBodyPanel.SetCurrentSkin(Singleton<UserManager>.GetInstance().CurrentUserPlayer.CurrentAvatar.CurrentSkin);
            // Start runs after Awake, so m_gamestats is already set when the statistics are read
            // here.
            gameEnd(m_gamestats.GetStatistics());
        }

        private void OnEnable()
        {

        }

        public void gameEnd(TouchGameStatistic gameStatistic)
        {
            // The coroutine is started by its name as a string, so renaming RunScoreAnimatorDirect
            // breaks this call without a compile error.
            StartCoroutine("RunScoreAnimatorDirect", gameStatistic);
        }


        private void showRating(string rating)
        {
            // ratingAsset.relativePath is a format pattern, and the rating string fills its
            // placeholder to build the image path.
            BasicFunc.LoadImage(m_total_rating.GetComponent<Image>(), string.Format(ratingAsset.relativePath, rating));
            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMPhResultOs());
        }

        public void continuePlay()
        {
            if (!animationFinished)
            {
                // A press before the reveal ends makes game time run 100 times faster, so
                // WaitForSeconds and the Time.time-based counters finish almost at once.
                // OnAnimationFinished sets the scale back to 1.
                Time.timeScale = 100.0f;
            }
            else
            {
                // When a tutorial reward is due, the avatar is hidden and the song-unlock page
                // pops up. The return to the touch map happens only when that page closes, and the
                // sub field is reset to "normal" first.
                if (Singleton<TutorialManager>.GetInstance().NeedTutorialReward())
                {
                    if (m_avatarBodyPanel!=null) {
                        m_avatarBodyPanel.gameObject.SetActive(false);
                    }
                    GameObject page = Singleton<PageController>.GetInstance().PopUpPage(PageEnum.UNLOCK_SONG_SUCCESS_PAGE, new SimpleObject<string>("StadiumFlow"));
                    Singleton<TrackingManager>.GetInstance().SendTutorialEnd();
                    UnlockSongSuccessPage slc = page.GetComponent<UnlockSongSuccessPage>();
                    slc.SetCloseDelegate(() => {
                        NavigationController.GetInstance().SongSubField = "normal";
                        Singleton<PageController>.GetInstance().backToPage(PageEnum.TOUCH_SELECT_MAP);
                    });
                }
                else
                {
                    Singleton<PageController>.GetInstance().backToPage(PageEnum.TOUCH_SELECT_MAP);
                }
            }
        }

        private IEnumerator RunScoreAnimatorDirect(TouchGameStatistic gameStatistic)
        {
            m_moveCount = gameStatistic.moveCount;
            // baseScore is the float total, and the bonus shown next is finalScore minus its
            // truncated value. For example, totalScore 10000.7 and finalScore 12000 give a base of
            // 10000 and a bonus of 2000.
            float baseScore = gameStatistic.totalScore;
            int totalScore = gameStatistic.finalScore;

            // Each yield spaces out one reveal step, but the counters run as separate coroutines,
            // so they overlap the steps that follow.
            yield return new WaitForSeconds(m_scoreAnimInterval);
            m_ScoreSummaryAnimator.SetTrigger("scoreflyin");
            StartCoroutine(NumberAnimation(m_base_score, (int)baseScore, 3.0f, 0.5f, null, m_ScoreSummaryAnimator, "shake"));

            yield return new WaitForSeconds(m_scoreAnimInterval);
            m_ScoreSummaryAnimator.SetTrigger("scoreflyin1");
            StartCoroutine(NumberAnimation(m_addition_score, (totalScore - (int)baseScore), 3.0f, 0.5f, null, m_ScoreSummaryAnimator, "shake2"));

            yield return new WaitForSeconds(m_scoreAnimInterval);
            StartCoroutine(NumberAnimation(m_max_combo, gameStatistic.maxCombo, 3.0f));

            yield return new WaitForSeconds(m_scoreAnimInterval);
            m_ScoreInfoAnimator.SetTrigger("scoredetailflyin");
            StartCoroutine(NumberAnimation(m_yeah, gameStatistic.GetRatingCount(Scores.ScoreResult.YEAH), 3.0f));
            StartCoroutine(NumberAnimation(m_perfect, gameStatistic.GetRatingCount(Scores.ScoreResult.PERFECT), 3.0f));
            StartCoroutine(NumberAnimation(m_yeah, gameStatistic.GetRatingCount(Scores.ScoreResult.YEAH), 3.0f));
            StartCoroutine(NumberAnimation(m_good, gameStatistic.GetRatingCount(Scores.ScoreResult.GOOD), 3.0f));
            StartCoroutine(NumberAnimation(m_ok, gameStatistic.GetRatingCount(Scores.ScoreResult.OK), 3.0f));
            StartCoroutine(NumberAnimation(m_miss, gameStatistic.GetRatingCount(Scores.ScoreResult.MISS), 3.0f));

            // Diamonds are set at once with a plus sign and no count-up.
            m_rewardDiamand.text = "+" + gameStatistic.rewardDiamond;
            var songID = NavigationController.GetInstance().SongID;
            var songSubField = NavigationController.GetInstance().SongSubField;
            var songLevelID = NavigationController.GetInstance().SongLevelID;
            // The tracking calls receive songLevel, which comes from the sub field; songLevelID is
            // the key for the high-score record.
            var songLevel = NavigationController.GetInstance().GetSongLevelId(songSubField);

            showRating(gameStatistic.finalRating);

            int highscore = PlayingHistory.GetInstance().GetHighScore(songID, songLevelID);
            bool isHighScore = false;
            // Only a strictly higher score is saved and flagged; equalling the stored best leaves
            // both the record and the flag unchanged.
            if (totalScore > highscore)
            {
                PlayingHistory.GetInstance().SetHighScore(songID, songLevelID, totalScore);
                isHighScore = true;
            }
            else
            {
                isHighScore = false;
            }

            // A dead run plays the sad animation and reports a failure; any other run plays the
            // happy one and reports a finish.
            if (gameStatistic.isDead)
            {
                m_avatarBodyPanel.playAnimationDelay("sad", 2.0f, 2);
                Singleton<TrackingManager>.GetInstance().SendPlayMusicFailed(songID, songLevel);
            }
            else
            {
                m_avatarBodyPanel.playAnimationDelay("happy", 2.0f, 2);
                Singleton<TrackingManager>.GetInstance().SendPlayMusicFinish(songID, songLevel);
            }
            m_ScoreSummaryAnimator.SetTrigger("scoreflyin2");
            // Everything after the total count-up happens in its callback: the rating and pink
            // light triggers, the high-score trigger, and then either the coin count-up or the end
            // of the reveal.
            StartCoroutine(NumberAnimation(m_total_score, totalScore, 2.0f, 0.5f, () =>
             {
                 m_total_rating.GetComponent<Animator>().SetTrigger("level");
                 m_pinkLight.GetComponent<Animator>().SetTrigger("level");
                 if (isHighScore)
                 {
                     m_ScoreSummaryAnimator.SetTrigger("highscore");
                 }
                 if (gameStatistic.rewardCoin > 0)
                 {
                     var GoldAnimator = m_Award.GetComponent<Animator>();
                     // The gold trigger fires after a one-second delay, while the coin counter
                     // starts right away with its own 0.5 s delay.
                     AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, 1.0f, delegate (BaseAnimation ba)
                      {
                          GoldAnimator.SetTrigger("GoldAdd");
                      });
                     StartCoroutine(NumberAnimation(m_rewardCoin, gameStatistic.rewardCoin, 2.0f, 0.5f, () =>
                    {
                        OnAnimationFinished();
                    }, GoldAnimator, "goldshake"));
                 }
                 else
                 {
                     // When there are no coins, the hint object is shown only for a non-tutorial
                     // run that did not die.
                     if (!gameStatistic.isTutorial && !gameStatistic.isDead)
                     {
                             m_goldFullHint.gameObject.SetActive(true);
                     }
                     OnAnimationFinished();
                 }
             }, m_ScoreSummaryAnimator, "shake3"));
        }

        void OnAnimationFinished()
        {
            // Restores normal game speed in case continuePlay raised it; after this, the next
            // continue press leaves the screen.
            Time.timeScale = 1.0f;
            animationFinished = true;
        }

        /// <summary>
        /// Counts a label up from 0 to toValue. It shows 0 during delayTime, then a linear share of
        /// toValue over duration, then the exact value, and finally calls finishCallBack. While it
        /// counts, the animator bool named by _AnimTrigger is held true, and it is cleared at the
        /// end; this needs both an animator and a non-empty name.
        /// </summary>
        private IEnumerator NumberAnimation(Text text, int toValue, float duration = 3.0f, float delayTime = 0.0f, BasicDelegateV finishCallBack = null, Animator _SummaryAnimator = null, string _AnimTrigger = "")
        {
            float startTime = Time.time;
            float curTime = startTime;
            bool animatorWorks = false;
            if (_AnimTrigger.CompareTo("") != 0 && _SummaryAnimator != null)
            {
                animatorWorks = true;
            }
            text.text = "0";
            while (curTime - startTime < delayTime)
            {
                curTime = Time.time;
                yield return 0;
            }

            while (curTime - startTime - delayTime < duration)
            {
                // Worked example: with toValue 1000, delayTime 0.5 and duration 3, at 2.0 s after
                // start the share is 1.5 / 3, so the label reads 500. The value uses the time read
                // on the previous frame and is truncated toward zero.
                text.text = ((int)(toValue * (curTime - startTime - delayTime) / duration)).ToString();
                curTime = Time.time;
                if (animatorWorks)
                    _SummaryAnimator.SetBool(_AnimTrigger, true);
                yield return 0;
            }
            // The loop can stop short of toValue, so the exact target is written once it ends.
            text.text = toValue.ToString();
            if (animatorWorks)
                _SummaryAnimator.SetBool(_AnimTrigger, false);
            if (finishCallBack != null)
                finishCallBack();
        }
    }
}
