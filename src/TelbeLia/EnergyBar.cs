/*
 * Fever meter for a play session, run as a four-state machine. In Collecting, each scored note
 * adds energy according to its judgement; at 100 the energy resets and the state becomes Waiting.
 * In Waiting the bonus button appears and new energy is ignored. Clicking the button starts Bonus
 * for bonusTotalTime seconds. ReBorning is entered from outside and lasts reborningTime. Energy
 * earned in either of these two states is banked and becomes the starting energy when they return
 * to Collecting. Visuals, music and the CollectingBar follow each transition.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
namespace TelbeLia
{
    public class EnergyBar : MonoBehaviour
    {

        public Scores scores;

        public GameObject bonusBtn;
        public GameObject bonus;
        /// <summary>
        /// Remaining fever in percent. Waiting sets it to 100 so that the countdown loop in
        /// bonusEndCoroutine runs; Collecting sets it to 0.
        /// </summary>
        private float m_BounsTimeLong = 100f;
        public ParticleSystem m_BtnClickFX;
        public ParticleSystem m_FeverBarFullFx;

        private Animator m_BonusBtnAnimator;
        public GameObject m_Live2dCharactor;
        public CollectingBar m_collectingBar;
        public Animator m_TouchAreaAnimator;
        public GameObject m_EnergyFx;
        public GameObject m_EnergyFxYellow;
        /// <summary>
        /// Energy toward the next fever; reaching 100 switches the state to Waiting.
        /// </summary>
        private float curEnergy;
        private float bonusStartTime;

        /// <summary>
        /// Fever length in seconds, measured against Time.time. OnGameStart adds the parameter
        /// FeverTimeAddition to it.
        /// </summary>
        private float bonusTotalTime = 10f;
        private float reborningTime = 5f;

        public CanvasGroup m_FeverTimeBG;

        public CanvasGroup m_ChrRawImage;

        public CanvasGroup m_ClockArea;

        public GameObject m_tutorialFinger;

        public GameObject m_feverIcon;
        /// <summary>
        /// Set at fever start to the number of queued move hints; ConsumeFeverRemaining spends one
        /// per call.
        /// </summary>
        private float m_feverRemaining;

        public bool isPressingBtn;
        public bool isLeavingBonusBtn;
        /// <summary>
        /// Energy earned during Bonus or ReBorning, carried into Collecting as the starting value.
        /// </summary>
        private float energyInFever;
        public enum EnergyState
        {
            Collecting,
            Waiting,
            Bonus,
            ReBorning
        }
        /// <summary>
        /// Starts as Collecting, the enum's first value.
        /// </summary>
        private EnergyState curState;

        private static EnergyBar instance;
        // Use this for initialization
        void Awake()
        {
            instance = this;
            m_Live2dCharactor.SetActive(false);
            // Unsubscribed in OnDestroy.
            NavigationController.GetInstance().OnStart += OnGameStart;
        }
        void Start()
        {
            m_BtnClickFX.gameObject.SetActive(false);
            scores.OnScoreToResult += OnUpdateScore;
        }

        public static EnergyBar getInstance()
        {
            return instance;
        }

        #region btn event

        public void onBonusBtnClick()
        {
            // Clicks while the game is paused are ignored.
            if (PauseGame.GetInstance().PauseState)
            {
                return;
            }
            changeState(EnergyState.Bonus);
        }

        #endregion

        #region bonus button state
        public void onBonusBtnDown()
        {
            // A press is not counted while the button is still leaving after the last release.
            if (!isLeavingBonusBtn)
                isPressingBtn = true;
        }
                    
        public void onBonusBtnUp()
        {
            isPressingBtn = false;
            isLeavingBonusBtn = true;
            // Started by name; the coroutine clears the leaving flag once the button has been
            // hidden.
            StartCoroutine("waitForBonusBtnHide");
        }

        IEnumerator waitForBonusBtnHide()
        {
            // Checked once per frame.
            while (bonusBtn.activeSelf)
            {
                yield return 0;
            }
            isLeavingBonusBtn = false;
        }

        public bool isBonusTime()
        {
            return curState == EnergyState.Bonus;
        }

        public bool isReborningTime()
        {
            return curState == EnergyState.ReBorning;
        }

        /// <summary>
        /// Returns true and spends one charge while any remain. With three hints queued at fever
        /// start, the first three calls return true.
        /// </summary>
        public bool ConsumeFeverRemaining()
        {
            if (m_feverRemaining > 0)
            {
                m_feverRemaining--;
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        private void OnUpdateScore(Scores.ScoreResult res, float totalscore, int combo, Scores.ScoreResult rawRes)
        {
            // When the adjusted result is NULL, the raw result decides the energy.
            float add = getEnergyAdd(res, rawRes);
            addEnergy(add);

            m_collectingBar.UpdateScoreMultiplyText(m_TouchAreaAnimator);
        }

        public void addEnergy(float add)
        {
            // The touch-area animation fires for every score, whatever the state.
            m_TouchAreaAnimator.SetTrigger("AddEnergy");
            // Energy earned while the button waits is discarded.
            if (curState == EnergyState.Waiting)
            {
                return;
            }
            else if (curState == EnergyState.Bonus || curState == EnergyState.ReBorning)
            {
                // Energy collect in bonus/reborn state just adds to next time's energy
                energyInFever += add;
                return;
            }

            curEnergy += add;

            // Overflow is dropped: 95 plus 10 resets the energy to 0 and enters Waiting, rather
            // than keeping 5.
            if (curEnergy >= 100)
            {
                // Energy switch to waiting for bonus state
                curEnergy = 0;
                changeState(EnergyState.Waiting);
            }
            if (curEnergy > 0 && !m_EnergyFx.active)
            {
                m_EnergyFx.SetActive(true);
            }
            // After a switch to Waiting, this writes 0 to the white bar, which is now hidden.
            m_collectingBar.SetCollectingProgress(curEnergy);
        }

        public void changeState(EnergyState targetState)
        {
            // Re-entering the current state does nothing, so repeated clicks during Bonus cannot
            // restart the timer.
            if (curState == targetState)
            {
                return;
            }
            switch (targetState)
            {
                case EnergyState.Collecting:
                    {
                        // Banked fever energy becomes the new starting value of both the bar and
                        // the meter.
                        m_collectingBar.SwitchToCollecting(energyInFever);
                        curEnergy = energyInFever;
                        if (curEnergy > 0 && !m_EnergyFx.active)
                        {
                            m_EnergyFx.SetActive(true);
                        }
                        bonusBtn.SetActive(false);

                    
						m_BtnClickFX.gameObject.SetActive(false);
                        m_BounsTimeLong = 0f;
                        bonus.SetActive(false);
						m_EnergyFxYellow.SetActive(false);

                        m_FeverTimeBG.alpha = 0;
                        m_ChrRawImage.alpha = 0.3f;
						m_feverIcon.SetActive(false);
						m_FeverBarFullFx.gameObject.SetActive(false);
                        m_TouchAreaAnimator.SetTrigger("feverclose");
                        break;
                    }
                case EnergyState.Waiting:
                    {
                        m_collectingBar.SwitchToWaiting();
                        // Shows the button that starts fever. In the tutorial game the tutorial
                        // finger is shown as well.
                        bonusBtn.SetActive(true);
                        m_EnergyFx.SetActive(false);

                        if (NavigationController.GetInstance().TutorialGameFlag == true)
                        {
                            m_tutorialFinger.SetActive(true);
                        }
                        
                        m_BounsTimeLong = 100f;
                        m_FeverBarFullFx.gameObject.SetActive(true);
                        SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCHudGoldMoveIntro());         // no loop
                        break;
                    }
                case EnergyState.Bonus:
                    {
                        energyInFever = 0;
                        // One fever charge per move hint already queued.
                        m_feverRemaining = NotesManager.getInstance().m_ceCreator.GetMoveCount();
                        m_collectingBar.SwitchToBonus(bonusTotalTime);
                        bonusStartTime = Time.time;
                        bonusBtn.SetActive(false);
                        bonus.SetActive(true);
                        m_feverIcon.SetActive(true);
                        m_tutorialFinger.SetActive(false);

                        m_BtnClickFX.gameObject.SetActive(true);
                        
                        m_FeverTimeBG.alpha = 1;
                        m_ChrRawImage.alpha = 1;
                        
                        m_TouchAreaAnimator.SetTrigger("feverfin");
                        m_EnergyFxYellow.SetActive(true);
                        // Started by name so that ReBorning can stop it with StopCoroutine.
                        StartCoroutine("bonusEndCoroutine");
	    				EventManager.GetInstance().SendEvent(EventSignal.TouchFever, null);
                        SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCHudGoldMove());      // no loop

                        break;
                    }
                case EnergyState.ReBorning:
                    {
                        // Cancels a running fever countdown so it cannot switch back to Collecting
                        // on its own.
                        StopCoroutine("bonusEndCoroutine");
                        curEnergy = 0;
                        energyInFever = 0;
                        // The bar runs for the rebirth duration with the bonus look.
                        m_collectingBar.SwitchToReborning(reborningTime);
                        bonusBtn.SetActive(false);
                        bonus.SetActive(false);
                        m_EnergyFx.SetActive(false);
                        
                        m_FeverBarFullFx.gameObject.SetActive(true);
                        m_EnergyFxYellow.SetActive(true);
                        m_TouchAreaAnimator.SetTrigger("feverfin");
                        // Returns to Collecting after reborningTime seconds.
                        Invoke("ReborningFinish", reborningTime);
                        break;
                    }
            }
            curState = targetState;
            m_collectingBar.UpdateScoreMultiplyText(m_TouchAreaAnimator);
        }

        IEnumerator bonusEndCoroutine()
        {
            // Recomputes the remaining percent each frame: with a 10 s fever, 4 s after the start
            // it is 100 - 0.4 * 100 = 60. At or below 0, fever ends.
            while (m_BounsTimeLong > 0)
            {
                m_BounsTimeLong = 100 - ((Time.time - bonusStartTime) / bonusTotalTime) * 100;
                yield return 0;
            }
            changeState(EnergyState.Collecting);
            yield return null;
        }

        void ReborningFinish()
        {
            changeState(EnergyState.Collecting);
        }

        private float getEnergyAdd(Scores.ScoreResult res, Scores.ScoreResult rawRes)
        {
            if (res == Scores.ScoreResult.NULL)
            {
                return getEnergyAddInternal(rawRes);
            }
            else
            {
                return getEnergyAddInternal(res);
            }
        }
        private float getEnergyAddInternal(Scores.ScoreResult res)
        {
            // Scales the per-note base: MISS gives 0, OK gives 30%, GOOD gives 60%, and PERFECT or
            // any other result gives the full base. With a base of 5, GOOD adds 3.
            float add = 0;
            float baseEnergy = NotesManager.getInstance().feverBase;
            if (res == Scores.ScoreResult.MISS)
            {
                add = 0;
            }
            else if (res == Scores.ScoreResult.OK)
            {
                add = baseEnergy * 0.3f;
            }
            else if (res == Scores.ScoreResult.GOOD)
            {
                add = baseEnergy * 0.6f;
            }
            else if (res == Scores.ScoreResult.PERFECT)
            {
                add = baseEnergy;
            }
            else
            {
                add = baseEnergy;
            }
            return add;

        }
        void OnGameStart()
        {
            m_ClockArea.alpha = 1f;
            m_Live2dCharactor.SetActive(true);
            m_collectingBar.UpdateScoreMultiplyText(null);
            // Added each time OnStart fires for this instance.
            bonusTotalTime += NotesManager.getInstance().Params.FeverTimeAddition;
        }

        void OnDestroy()
        {
            NavigationController.GetInstance().OnStart -= OnGameStart;
        }
    }

}
