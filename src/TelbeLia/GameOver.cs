/*
 * Drives a revive countdown panel that restarts a five-second count and a circle animation each
 * time it is enabled, and ends the game and destroys itself if the count runs out. ContinueGame
 * checks the revive item's cost, shows a waiting panel and sends a use-item request. A successful
 * response revives the player in the dance room. A failure other than a timeout shows a notice
 * whose callback resumes the countdown from five. While the login manager waits for a reconnect or
 * response, the seconds do not advance and the animation slows to a tenth of its speed.
 */
using JalveVia;
using AlleRio;
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia
{
    public class GameOver : MonoBehaviour
    {
        const string reBornItemId = "Item_Touch_Reborn";
        [SerializeField]
        private Text m_cost;
        [SerializeField]
        private GameObject m_diamondIcon;
        [SerializeField]
        private GameObject m_coinIcon;
        
        [SerializeField]
        private Text m_countDown;
        [SerializeField]
        private Text m_remainingTime;

        [SerializeField]
        private Animator m_circleAnim;

        private int remainingCount = 5;
        private float passedTime = 0f;
        private bool running = false;

        private NotifyView notifyView;


        /// <summary>
        /// Shows the revive item's cost and the icon for its currency; for any other currency type
        /// both icons keep their current state.
        /// </summary>
        void Awake()
        {
            var setting = ItemManager.GetInstance().GetItemSettingById(reBornItemId);
            m_cost.text = setting.Cost.costs.ToString();
            switch (setting.Cost.currencyType)
            {
                case CurrencyType.Coin:
                    m_coinIcon.SetActive(true);
                    m_diamondIcon.SetActive(false);
                    break;
                case CurrencyType.Diamond:
                    m_coinIcon.SetActive(false);
                    m_diamondIcon.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        void OnEnable()
        {
            // Turning the Animator off and on again resets it, so the circle animation restarts
            // each time the panel is shown.
            m_circleAnim.enabled = false;
            m_circleAnim.enabled = true;
            remainingCount = 5;
            passedTime = 0;
            m_countDown.text = remainingCount.ToString();
            StartCountDown();
        }

        void Update()
        {
            if (!running) return;

            if (!GlobalBehaviour.LoginManager.isWaitingReconnectOrResponse)
            {
                passedTime += Time.deltaTime;
                m_circleAnim.speed = 1;
            }
            else
            {
                m_circleAnim.speed = 0.1f;
            }

            // passedTime accumulates only when no request is pending, so each decrement marks one
            // second of unblocked time; the count starts at 5 and reaches 0 after about five such
            // seconds.
            if (passedTime > 1)
            {
                passedTime = 0;
                remainingCount--;
                // The wait flag is checked again so the game only finishes when no request is
                // pending.
                if(!GlobalBehaviour.LoginManager.isWaitingReconnectOrResponse && remainingCount <= 0)
                {
                    running = false;
                    m_countDown.text = "0";
                    GameFinish();
                    Destroy(gameObject);
                    return;
                }
                m_countDown.text = remainingCount.ToString();
            }
        }

        void StartCountDown()
        {
            running = true;
            m_circleAnim.speed = 1;
            DancerRoom2 dr = DancerRoom2.getInstance();
            // Shows the whole seconds left in the song, truncated; e.g. 180 total and 47.6 played
            // gives 132.
            var time = (int)(dr.GetGameTotalTime() - dr.GetGameTime());
            m_remainingTime.text = time.ToString();
        }

        public void ContinueGame()
        {
            // The countdown and animation are frozen before the cost check. StartCountDown is
            // handed to the check as a delegate, and when it is called it resumes both without
            // resetting the count.
            running = false;
            m_circleAnim.speed = 0f;

            var setting = ItemManager.GetInstance().GetItemSettingById(reBornItemId);
            var ret = MonoBaseManager.staticCheckCost(setting.Cost,true, new BasicDelegateV(StartCountDown));

            // When the check returns false no request is sent, and the panel stays frozen until
            // something calls StartCountDown.
            if (!ret) return;

            string jsonstr = MessageHelper.createItemUseObject(reBornItemId);
            EventManager.GetInstance().SendEvent(EventSignal.StartWaitingPanel, new SimpleObject<string>("reborn"));
            ThreadHelperBase.GetInstance().RequestResponse(jsonstr, OnRebornItemUsed);
        }

        bool OnRebornItemUsed(bool success, LitJson.JsonData data, LitJson.JsonData send)
        {
            // The waiting panel is closed for both outcomes, using the same tag it was opened
            // with.
            EventManager.GetInstance().SendEvent(EventSignal.StopWaitingPanel, new SimpleObject<string>("reborn"));
            if (success)
            {
                DancerRoom2.getInstance().reBorn();
                Destroy(gameObject);
            }
            else
            {
                Debug.LogWarning(data.readAsString("message"));
                var error = data.readAsString("error");
                // A timeout error shows no notice and leaves the countdown stopped.
                if (error != "__timeout")
                {
                    // The notice is kept in notifyView so GameFinish can remove it; the callback
                    // given here resumes the countdown at five and clears that reference.
                    notifyView = NotifyPanel.SendNotify("复活失败！", 3, (view) => {
                        running = true;
                        m_circleAnim.speed = 1;
                        remainingCount = 5;
                        notifyView = null;
                    }).AddOKButton(null);
                }
            }
            return true;
        }

        public void GameFinish()
        {
            Debug.Log("touch game finish");
            TouchGameStatisticManager.GetInstance().SetDead();
            DancerRoom2.getInstance().endPlay();
            // Removes any open failure notice before the end-game message is sent.
            if (notifyView != null)
            {
                Destroy(notifyView.gameObject);
            }
            NavigationController.GetInstance().SendEndGameMsg();            
        }
    }
}
