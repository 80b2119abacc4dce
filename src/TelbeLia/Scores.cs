/*
 * Turns each rating from the recognizer into on-screen feedback and score. Start subscribes
 * updateScore to the recognizer and forwards results to the statistics manager through
 * OnScoreToResult. For each rating, updateScore may replace it with YEAH during reborning, fever
 * or bonus time, and lets boosters alter it. showScoreAnim then spawns the rating and hit effects
 * and updates the combo, and calcScore adds the points and raises the event. total and combo carry
 * across calls and are reset in OnEnable, while judgeTime and lastScore let getScoreFingerEffect
 * report the latest rating briefly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
namespace TelbeLia
{

    public class Scores : MonoBehaviour
    {

        /// <summary>
        /// スコアの結果
        /// </summary>
        public enum ScoreResult
        {
            /// <summary>
            /// YEAH
            /// </summary>
            YEAH,
            /// <summary>
            /// PERFECT
            /// </summary>
            PERFECT,
            /// <summary>
            /// GOOD
            /// </summary>
            GOOD,
            /// <summary>
            /// OK
            /// </summary>
            OK,
            /// <summary>
            /// MISS
            /// </summary>
            MISS,
            /// <summary>
            /// No rating
            /// </summary>
            NULL
        };

        /// <summary>
        /// スコアの判定時間
        /// </summary>
        private float judgeTime = -1;
        /// <summary>
        /// スコアの標準値
        /// </summary>
        private int[] standardScore = { 500, 350, 200, 0 };

        /// <summary>
        /// 合計スコア
        /// </summary>
        private int total;
        /// <summary>
        /// Count of consecutive non-MISS ratings. It is raised or cleared inside showScoreAnim, so
        /// when the combo display and calcScore read it, it already includes the current move.
        /// </summary>
        private int combo;

        /// <summary>
        /// 結果のヒント回転用
        /// </summary>
        readonly Vector3[] bompRotate = {
            new Vector3(-90, 0, 0),
            new Vector3(-45, 45, 0),
            new Vector3(0, 90, 0),
            new Vector2(45, 45),
            new Vector3(90, 0, 0),
            new Vector2(45, -45),
            new Vector3(0, -90, 0),
            new Vector3(-45, -45, 0)
        };
        private int lastScore;

        /// <summary>
        /// Multiplier for the latest move, rebuilt by UpdateScoreMultiply on every score. It does
        /// not affect total here, but the statistics manager reads it through ScoreMultiply when
        /// OnScoreToResult fires.
        /// </summary>
        float m_scoreMultiply = 1.0f;

        public float ScoreMultiply { get { return m_scoreMultiply; } }

        public Text text;
        [SerializeField]
        GameObject YeahPrefab;
        [SerializeField]
        GameObject PerfectPrefab;
        [SerializeField]
        GameObject GoodPrefab;
        [SerializeField]
        GameObject OkPrefab;
        [SerializeField]
        GameObject MissPrefab;
        [SerializeField]
        GameObject ClickBomp;
        [SerializeField]
        GameObject SwipeBomp;
        [SerializeField]
        GameObject GestureBomp;

        [SerializeField]
        GameObject ScoreText;
        [SerializeField]
        Text ScoreTextContainer;

        [SerializeField]
        GameObject ComboPrefab;
        [SerializeField]
        GameObject ComboArea;


        [SerializeField]
        Recognizer recognizer;

        [SerializeField]
        GoldMoveAvatar goldmoveAvatar;

        [SerializeField]
        GameObject yeahHighlight;

        /// <summary>
        /// スコアを格納するハンドラー
        /// </summary>
        public delegate void OnScoreResult(ScoreResult res, float totalscore, int combo, ScoreResult rawRes);
        public event OnScoreResult OnScoreToResult;

        [SerializeField]
        TouchGameStatisticManager gamestates;

        [SerializeField]
        GameObject ratingArea;
        [SerializeField]
        GameObject ratingAreaEditor;
        /// <summary>
        /// Only one rating effect is kept on screen: the previous one is destroyed when a new one
        /// is shown.
        /// </summary>
        GameObject m_last_score_effect;
        static Scores instance;
        public static Scores getInstance() { return instance; }


        private void Awake()
        {
            instance = this;
        }

        // Use this for initialization
        void Start()
        {
            // Subscribed in Start, which runs once, unlike OnEnable, so re-enabling the component
            // does not add the handlers again.
            recognizer.OnScoreResult += updateScore;
            OnScoreToResult += gamestates.OnUpdateScore;
            ScoreText.GetComponent<Animator>().enabled = false;
        }

        void OnEnable()
        {
            // Each enable starts a fresh run: combo effects, the running total and the combo count
            // are cleared, and the score text animation is stopped at normal scale.
            BasicFunc.ClearChildren(ComboArea);
            total = 0;
            combo = 0;
            text.text = total.ToString();
            ScoreText.GetComponent<Animator>().enabled = false;
            ScoreText.GetComponent<RectTransform>().localScale = Vector3.one;
            yeahHighlight.SetActive(false);
        }

        /// <summary>
        /// スコア更新
        /// </summary>
        public void updateScore(int res, int movetype)
        {
            // rawRes keeps the recognizer's rating so listeners still see it after the overrides
            // below replace res.
            int rawRes = res;
            if (EnergyBar.getInstance().isReborningTime())
            {
                res = 0;
            }
            if (EnergyBar.getInstance().ConsumeFeverRemaining())
            {
                res = 0;
            }
            // In bonus time every hit except a MISS counts as YEAH. The two earlier checks
            // override even a MISS.
            if (EnergyBar.getInstance().isBonusTime() && res != (int)ScoreResult.MISS)
            {
                res = 0;
            }


            // Boosters receive the rating in a RatingInfo and may change it. When they do, an
            // event carries the old and new values before res takes the changed one.
            RatingInfo info = new RatingInfo(res);
            BoosterManager.GetInstance().TriggerEvent(JalveVia.BuffTriggerEvent.CalcRating, info);
            if ( info.rating != res )
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.UseRatingModifyBuff, new SimpleObject<int, int>(res, info.rating));
            }
            res = info.rating;

            GameObject glow = null;
            // Cases follow the ScoreResult order, and any other value falls back to the MISS
            // prefab.
            switch (res)
            {
                case 0:
                    glow = YeahPrefab;
                    break;
                case 1:
                    glow = PerfectPrefab;

                    break;
                case 2:
                    glow = GoodPrefab;
                    break;
                case 3:
                    glow = OkPrefab;
                    break;
                case 4:
                    glow = MissPrefab;
                    break;
                default:
                    glow = MissPrefab;
                    break;

            }

            GameObject res_go = showScoreAnim(glow, res, movetype);

            // showScoreAnim has already updated combo, so a first hit shows combo 1, while a MISS
            // leaves combo at 0 and only clears the area.
            if (combo > 0)
            {
                BasicFunc.ClearChildren(ComboArea);
                var createdCombo = Instantiate(ComboPrefab);
                BasicFunc.SetParent(createdCombo, res_go);
                createdCombo.transform.SetSiblingIndex(0);
                var comboDisplay = createdCombo.GetComponent<ComboDisplay>();
                comboDisplay.onUpdateCombo(combo);
            }
            else
            {
                BasicFunc.ClearChildren(ComboArea);
            }
            calcScore(res, rawRes);
            // Recording the time and rating after scoring lets getScoreFingerEffect report this
            // rating during the next 0.05 s.
            judgeTime = Time.time;
            lastScore = res;
        }

        /// <summary>
        /// スコア計算
        /// </summary>
        void calcScore(int res, int rawRes)
        {
            // Runs first so that ScoreMultiply already holds this move's value when
            // OnScoreToResult reaches the statistics manager.
            UpdateScoreMultiply(res);
            float combomultiple = BasicFunc.getComboMultiply(combo);
            // YEAH and PERFECT both take the first base value, and each later rating moves one
            // entry down. YEAH and PERFECT give 500, GOOD 350, OK 200 and MISS 0, each times the
            // combo multiplier and truncated, so 350 at a multiplier of 1.5 adds 525.
            if (res != 0)
            {
                total += (int)(standardScore[res - 1] * combomultiple);
            }
            else
            {
                total += (int)(standardScore[res] * combomultiple);
            }
            text.text = total.ToString();
            ScoreTextContainer.text = total.ToString();
            if (OnScoreToResult != null)
                OnScoreToResult((ScoreResult)res, total, combo, (ScoreResult)rawRes);
        }

        void UpdateScoreMultiply(int res)
        {
            // The multiplier is the base from the note parameters, plus 1 in bonus time, plus the
            // perfect addition for PERFECT or YEAH. For example, base 1 in bonus time with an
            // addition of 0.5 gives 2.5.
            m_scoreMultiply = NotesManager.getInstance().Params.BaseScoreMultiply;
            if (EnergyBar.getInstance().isBonusTime())
            {
                m_scoreMultiply = m_scoreMultiply + 1;
            }

            if (res == (int)ScoreResult.PERFECT || res == (int)ScoreResult.YEAH)
            {
                m_scoreMultiply += NotesManager.getInstance().Params.PerfectScoreAddition;
            }


        }


        /// <summary>
        /// スコアのエフェクト作成
        /// </summary>
        GameObject showScoreAnim(GameObject glow, int res, int moveType)
        {
            GameObject go = Instantiate(glow);
            BasicFunc.SetParent(go, ratingArea);
            // When the component is inactive, the effect is parented but nothing else runs,
            // including the combo update at the end.
            if (!isActiveAndEnabled)
                return go;
            if (go)
            {
                if (m_last_score_effect)
                {
                    Destroy(m_last_score_effect);
                    m_last_score_effect = null;
                }
                m_last_score_effect = go;

                go.GetComponentInChildren<Animator>().enabled = true;

                CircleEffectCreator circleEffectCreator = NotesManager.getInstance().m_ceCreator;
                // Each scored move takes the next queued move object, so ratings pair with hints
                // in queue order.
                MoveObjectInfo mv = circleEffectCreator.DequeueMoves();
                MoveHintInfo hintinfo = mv.data;
                string position = string.Empty;
                if (hintinfo != null)
                {
                    position = hintinfo.position;
                    // A successful gesture places the effect at the hint's end: the hint's last
                    // path point, rotated by the hint's Euler angles, is added to the parsed base
                    // position.
                    if (MoveTypeHelper.isGesture(moveType) && res != (int)ScoreResult.MISS &&
                        mv.movehint != null)
                    {
                        Vector3 angle = mv.movehint.gameObject.GetComponent<RectTransform>().eulerAngles;
                        Vector2 endPos = Quaternion.Euler(angle.x, angle.y, angle.z) * mv.movehint.GetLastPostion();
                        go.GetComponent<RectTransform>().localPosition = BasicFunc.parsePosition(position) + endPos;
                    }
                    else
                    {
                        go.GetComponent<RectTransform>().localPosition = BasicFunc.parsePosition(position);
                    }
                }
                BasicFunc.SetScale(go, 0.5f);
                // The effect stays for 1.1 s, then fades out over 0.3 s and is destroyed when the
                // fade ends, with a scale animation running alongside.
                AnimationManager.AddAnimation<JDAnimationDelay>(go, 1.1f, (ba) =>
                {
                    AnimationManager.AddAnimation<JDAnimationFadeout>(go, 0.3f, (ba1) =>
                    {
                        Destroy(go);
                    });
                    AnimationManager.AddAnimation<JDAnimationScaleTo>(go, 0.4f).SetData(0);
                });

                if (mv.movehint != null)
                    Destroy(mv.movehint.gameObject);


                if (res != (int)ScoreResult.MISS)
                {
                    GameObject BompPre = null;
                    // Gesture is checked before click and direction, so it wins if a move type
                    // matches more than one. A type that matches none gets no hit effect.
                    if (MoveTypeHelper.isGesture(moveType))
                        BompPre = GestureBomp;
                    else if (MoveTypeHelper.isClick(moveType))
                        BompPre = ClickBomp;
                    else if (MoveTypeHelper.isDirection(moveType))
                        BompPre = SwipeBomp;

                    if (BompPre != null)
                    {
                        var createdEffect = Instantiate(BompPre);
                        BasicFunc.SetParent(createdEffect, ratingArea);
                        createdEffect.transform.SetSiblingIndex(0);
                        if (MoveTypeHelper.isDirection(moveType))
                        {
                            // A direction move picks one of the eight rotations, at index moveType
                            // - 1.
                            createdEffect.transform.Rotate(bompRotate[moveType - 1]);
                        }
                        // The hit effect follows the rating effect's position only when a hint
                        // supplied one; otherwise it stays where SetParent left it.
                        if (!string.IsNullOrEmpty(position))
                        {
                            createdEffect.GetComponent<RectTransform>().localPosition = go.GetComponent<RectTransform>().localPosition;
                        }
                        Destroy(createdEffect, 1);

                    }
                }
            }

            // Any rating other than MISS (4) restarts the score text animation from full scale and
            // opaque white, and extends the combo. A MISS resets the combo to 0.
            if (res != 4)
            {

                ScoreText.GetComponent<Animator>().enabled = false;
                ScoreText.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                ScoreText.GetComponent<Text>().color = new Vector4(1, 1, 1, 1);
                ScoreText.GetComponent<Animator>().enabled = true;


                this.combo += 1;
            }
            else
            {
                this.combo = 0;

            }
            return go;
        }

        /// <summary>
        /// Plays the gold-move audio and shows the highlight object for one second.
        /// </summary>
        private IEnumerator showYeahHighlight()
        {
            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetGoldMoveAudio(), false, true);
            yeahHighlight.SetActive(true);
            yield return new WaitForSeconds(1);
            yeahHighlight.SetActive(false);
        }

        /// <summary>
        /// スプライトに反映する判定取得
        /// </summary>
        /// <returns>The score finger effect.</returns>
        public int getScoreFingerEffect()
        {
            // Reports the last rating only within 0.05 s of judgment, and only once, because
            // judgeTime is then reset to -1. Afterwards, and before any judgment, it returns -1.
            if (Time.time - judgeTime < 0.05f)
            {
                judgeTime = -1;
                return lastScore;
            }
            return -1;
        }

    }

}
