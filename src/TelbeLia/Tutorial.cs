/*
 * Steps through a fixed list of tutorial page prefabs, keeping one page instance at a time in the
 * container and sending a tracking event as each of the first six pages loads. Start goes straight
 * to the dance room when the tutorial is not needed, and resumes at the last page once the
 * tutorial game has started. Each page gets this controller through Init so its buttons can call
 * NextPage, StartTutorial or SkipTutorial.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TelbeLia
{
    public class Tutorial : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] m_tutorialPages;
        [SerializeField]
        private GameObject m_container;

        private int page = 0;

        void Start()
        {
            // This check returns after the move to the dance room, so no page is loaded then.
            if(!TutorialManager.GetInstance().NeedShowTutorial())
            {
                m_container.SetActive(false);
                PageController.GetInstance().transferToNewPage(PageEnum.TOUCH_DANCEROOM);
                return;
            }
            // A started tutorial game resumes at the final page instead of the first.
            if(TutorialManager.GetInstance().TutorialGameHasStarted())
            {
                StartTutorial(m_tutorialPages.Length - 1);
            }
            else
            {
                StartTutorial(0);
            }
        }

        public void StartTutorial(int startpage = 0)
        {
            page = startpage;
            // The old page is cleared before the new one is loaded, so only one page sits in the
            // container.
            BasicFunc.ClearChildren(m_container);
            LoadTutorial(page);
        }

        public void NextPage()
        {
            // On the last page NextPage does nothing.
            if(page >= m_tutorialPages.Length - 1)
            {
                return;
            }
            page ++;
            BasicFunc.ClearChildren(m_container);
            LoadTutorial(page);
        }

        public void SkipTutorial()
        {
            NotifyView n= NotifyPanel.SendNotify("您是否确定\n跳过新手引导？", -1);
            // Only confirming the notice marks the tutorial finished and never to be shown again,
            // opens the unlock success popup whose close returns to map selection, and sends the
            // skip and end tracking events; the cancel button gets no action.
            n.AddOKButton(()=>{
                TutorialManager.GetInstance().SetTutorialFinish();
                TutorialManager.GetInstance().SetNerverShowTutorial();
                GameObject obj = PageController.GetInstance().PopUpPage(PageEnum.UNLOCK_SONG_SUCCESS_PAGE, new SimpleObject<string>("StadiumFlow"));
                UnlockSongSuccessPage unlockSongSucessPage = obj.GetComponent<UnlockSongSuccessPage>();
                unlockSongSucessPage.SetCloseDelegate(() => {
                    PageController.GetInstance().backToPage(PageEnum.TOUCH_SELECT_MAP);
                });
                TrackingManager.GetInstance().SendTutorialSkip();
                TrackingManager.GetInstance().SendTutorialEnd();
            });
            n.AddCancelButton(null);
        }

        private void LoadTutorial(int i)
        {
            GameObject go = m_tutorialPages[i];
            GameObject page = Instantiate(go);
            BasicFunc.SetParent(page, m_container);
            page.GetComponent<TutorialElement>().Init(this);
            // Indices outside 0 to 5 load a page but send no tracking event.
            switch(i)
            {
                case 0:
                    TrackingManager.GetInstance().SendAfter_Point4_Stage();
                    break;
                case 1:
                    TrackingManager.GetInstance().SendAfter_Point4_stage_Tap();
                    break;
                case 2:
                    TrackingManager.GetInstance().SendAfter_Point4_stage_Swipe();
                    break;
                case 3:
                    TrackingManager.GetInstance().SendAfter_Point4_stage_Circle();
                    break;
                case 4:
                    TrackingManager.GetInstance().SendAfter_Point4_stage_Fevertime();
                    break;
                case 5:
                    TrackingManager.GetInstance().SendCheck_Point5_Startgame();
                    break;
            }
        }

    }
}
