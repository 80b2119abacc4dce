/*
 * Draws touch feedback for the recognizer's pointer events. A press plays a sound, spawns a
 * short-lived touch effect and starts a trail that follows the pointer. A move more than 10 units
 * from the press point ends the touch phase, and the move may flash a judgement effect at the
 * press point. A release hides the trail and fades out any move sound started by the PlayMoveSound
 * event. The touchEnd flag and touchEffectLeftTime are shared between the pointer handlers and
 * Update.
 */
using System.Collections;
using UnityEngine;

namespace TelbeLia
{
    public class TouchEffectController : MonoBehaviourExtend
    {
        const float touchEffectTime = 0.50f;
        const float socreEffectTime = 0.50f;
        const float trailTime = 1;

        [SerializeField]
        private GameObject touchEffect;
        [SerializeField]
        private GameObject dragEffect;
        [SerializeField]
        private GameObject perfectEffect;
        [SerializeField]
        private GameObject goodEffect;
        [SerializeField]
        private GameObject okEffect;
        [SerializeField]
        private GameObject missEffect;

        [SerializeField]
        private Recognizer recognizer;
        [SerializeField]
        private Scores scores;

        Vector2 touchStartPos;
        bool touchEnd;

        float touchEffectLeftTime;

        GameObject moveSoundObj;

        void Awake()
        {
            EventManager.RegisterEvent(this, EventSignal.PlayMoveSound, OnPlayMoveSound);
            // Sorting order 3 draws the trail above renderers with a lower order in the same
            // sorting layer.
            dragEffect.GetComponent<TrailRenderer>().sortingOrder = 3;
            recognizer.mouseDownEvent += OnMouseDown;
            recognizer.mouseMoveEvent += OnMouseMove;
            recognizer.mouseUpEvent += OnMouseUp;
        }

        void Start()
        {

        }
        // Update is called once per frame
        void Update()
        {
            // Until the touch ends, the timer is refilled by 0.5 s each time it drops below zero.
            touchEffectLeftTime -= Time.deltaTime;
            if (!touchEnd && touchEffectLeftTime < 0)
            {
                touchEffectLeftTime += touchEffectTime;
            }
        }

        private void OnMouseDown(Vector2 pos)
        {
            SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiConRes());
            touchStartPos = pos;
            touchEnd = false;
            touchEffectLeftTime = touchEffectTime;
            CreateTouchEffect(touchStartPos);
            StartCoroutine(ResetTrail());
            SetEffect(dragEffect, true);
            BasicFunc.SetX(dragEffect, touchStartPos.x);
            BasicFunc.SetY(dragEffect, touchStartPos.y);
        }

        private void OnMouseMove(Vector2 pos)
        {
            BasicFunc.SetX(dragEffect, pos.x);
            BasicFunc.SetY(dragEffect, pos.y);
            // Moving more than 10 units from the press point counts as leaving the touch; the drag
            // effect keeps following the pointer either way.
            if (!touchEnd && BasicFunc.PointDistance(touchStartPos, pos) > 10f)
            {
                OnTouchOver();
            }
            var effect = scores.getScoreFingerEffect();
            // A negative value means there is no judgement to show; 0 and 1 both flash the perfect
            // effect.
            if(effect >= 0)
            {
                GameObject onJudgeHit = null;
                switch(effect)
                {
                    case 0:
                        onJudgeHit = perfectEffect;
                        break;
                    case 1:
                        onJudgeHit = perfectEffect;
                        break;
                    case 2:
                        onJudgeHit = goodEffect;
                        break;
                    case 3:
                        onJudgeHit = okEffect;
                        break;
                    case 4:
                        onJudgeHit = missEffect;
                        break;
                    default:
                        break;
                }
                // Judgement effects appear at the press point, not at the current pointer
                // position, and switching them off then on restarts them.
                BasicFunc.SetX(onJudgeHit, touchStartPos.x);
                BasicFunc.SetY(onJudgeHit, touchStartPos.y);
                onJudgeHit.SetActive(false);
                onJudgeHit.SetActive(true);
            }
        }

        private void OnMouseUp()
        {
            // Release ends both the touch and the drag; the move sound is faded only if its object
            // carries an AudioFadeInOut.
            OnTouchOver();
            OnDragOver();


            if (moveSoundObj != null)
            {
                AudioFadeInOut af = moveSoundObj.GetComponent<AudioFadeInOut>();
                if (af != null)
                {
                    af.StartFadeOutEffect();
                }

            }
        }

        private void OnTouchOver()
        {
            touchEnd = true;
        }

        private void OnDragOver()
        {
            dragEffect.SetActive(false);
        }

        private void SetEffect(GameObject effect, bool val)
        {
            effect.SetActive(val);
        }

        IEnumerator ResetTrail()
        {
            // Setting the time below zero for a moment, then back to one second, drops the old
            // trail points so a new press starts a fresh trail.
            dragEffect.GetComponent<TrailRenderer>().time = -1;
            yield return new WaitForSeconds(0.001f);
            dragEffect.GetComponent<TrailRenderer>().time = trailTime;
        }

        private void CreateTouchEffect(Vector2 pos)
        {
            GameObject touchEffectObject = GameObject.Instantiate(touchEffect);
            // Touch effects share the drag effect's parent and are destroyed after 2 seconds.
            BasicFunc.SetParent(touchEffectObject, dragEffect.transform.parent.gameObject);
            BasicFunc.SetX(touchEffectObject, pos.x);
            BasicFunc.SetY(touchEffectObject, pos.y);
            Destroy(touchEffectObject, 2);
        }

        private void OnPlayMoveSound(object obj)
        {
            // The sound object is kept so the next release can fade it out.
            moveSoundObj = SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiConGlissOs());
        }
    }
}
