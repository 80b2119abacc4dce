/*
 * Runs a three-step on-screen countdown. StartCountDown shows the object, plays a tick sound and
 * displays 3. Then, once per second of real time, Update decrements the count, plays a tick or
 * final sound and swaps the number image. At zero it calls the optional finish callback and hides
 * itself through StopCountDown.
 */
using UnityEngine;
using JalveVia;

namespace TelbeLia
{
    public class CountDown : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Image number;
        [SerializeField]
        private AssetBundleLinkProperty numberAsset;

        private int remainingCount = 3;
        private float lastCountTime;
        private bool running;

        private BasicDelegateV m_finishCallBack;


        void Update()
        {
            if (running)
            {
                // Real time is used so the countdown still advances when Time.timeScale is zero.
                float time = Time.realtimeSinceStartup - lastCountTime;

                if (time > 1f)
                {
                    // Trace from 3: the first tick gives 2 with the regular sound, the second
                    // gives 1 with the final sound, and the third gives 0, which plays no sound
                    // and ends the countdown.
                    remainingCount--;

                    if (remainingCount > 1)
                    {
                        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiCountdownOs());
                    }
                    else if (remainingCount == 1)
                    {
                        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiCountdownFinalOs());
                    }

                    lastCountTime = Time.realtimeSinceStartup;

                    if (remainingCount <= 0)
                    {
                        if(m_finishCallBack != null)
                        {
                            m_finishCallBack();
                        }

                        StopCountDown();
                        
                    }
                    else
                    {
                        // relativePath is a format string whose placeholder takes the current
                        // number.
                        BasicFunc.LoadImage(number, string.Format(numberAsset.relativePath, remainingCount), false);
                    }
                }
            }
        }

        public void StartCountDown(BasicDelegateV callBack = null)
        {
            gameObject.SetActive(true);

            m_finishCallBack = callBack;
            lastCountTime = Time.realtimeSinceStartup;
            remainingCount = 3;
            SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiCountdownOs());
		    BasicFunc.LoadImage(number, string.Format(numberAsset.relativePath, remainingCount), false);
            running = true;
        }

        public void StopCountDown()
        {
            gameObject.SetActive(false);
            running = false;
        }
    }
}
