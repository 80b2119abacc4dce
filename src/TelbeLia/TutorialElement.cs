/*
 * Wires a tutorial page's optional buttons to the Tutorial controller, shows the current avatar's
 * skin, and starts the game from the final page.
 */
using JalveVia;
using UnityEngine;
using UnityEngine.UI;
namespace TelbeLia
{
    public class TutorialElement : MonoBehaviour
    {
        [SerializeField]
        private Button m_nextButton;
        [SerializeField]
        private Toggle m_nerverShowAgain;
        [SerializeField]
        private AvatarBodyPanel m_avatar;

        [SerializeField]
        private Button m_skipButton;

        private Tutorial m_tutorial;

        void Awake()
        {
            // Each serialized reference may be left empty, and only the assigned ones are wired.
            if (m_nextButton != null)
            {
                BasicFunc.AddButtonClickEvent(
                    m_nextButton,
                    () =>
                    {
                        // m_tutorial is set by Init after the page is created, so the button
                        // handlers rely on Init having run before any click.
                        m_tutorial.NextPage();
                    }
                );
            }
            if(m_avatar != null)
            {
                m_avatar.SetCurrentSkin(UserManager.GetInstance().CurrentUserPlayer.CurrentAvatar.CurrentSkin);
            }
            if(m_skipButton != null)
            {
                BasicFunc.AddButtonClickEvent(m_skipButton, () =>{
                    m_tutorial.SkipTutorial();
                });
            }
        }

        public void Init(Tutorial tutorial)
        {
            m_tutorial = tutorial;
        }

        public void ShowNextBtn()
        {
            m_nextButton.gameObject.SetActive(true);
        }

        public void Replay()
        {
            m_tutorial.StartTutorial(0);
        }

        public void StartGame()
        {
            // The never-show flag is saved only when the page has the toggle and it is on.
            if(m_nerverShowAgain != null)
            {
                if (m_nerverShowAgain.isOn)
                {
                    TutorialManager.GetInstance().SetNerverShowTutorial();
                }
            }
            // With no song id the navigation controller is told to start the game; otherwise the
            // dance room page is opened directly. In both cases the tutorial manager then enters
            // touch gameplay.
            if(string.IsNullOrEmpty(NavigationController.GetInstance().SongID))
            {
                NavigationController.GetInstance().SendStartGameMsg();
            }
            else
            {
                PageController.GetInstance().transferToNewPage(PageEnum.TOUCH_DANCEROOM);
            }
            TutorialManager.GetInstance().EnterTouchGamePlay();
        }
    }
}
