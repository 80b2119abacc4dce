/*
 * Gives a pause-menu button one of three actions, chosen by type and hooked to its click in Awake:
 * go back to song selection, resume, or restart.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JalveVia;

namespace TelbeLia {
    public class PauseMenu : MonoBehaviour {
        private const string strLeaveWarning = "中途离开娱乐的话,您的体力将依然会被扣除,确认吗?";
        /// <summary>
        /// Type 0 leaves to the touch map and type 2 restarts, each only after the player confirms
        /// the leave warning. Type 1 resumes at once, and any other value does nothing.
        /// </summary>
        public int type = 0;  // 0 返回选歌 1 继续游戏 2 重新开始

        private Button m_button;

        void Awake() {
            m_button = GetComponent<Button>();
            // If the object has no Button, no click handler is bound.
            if (m_button != null) {
                BasicFunc.AddButtonClickEvent(m_button, () => {
                    customFunc();
                });
            }
        }

        private void customFunc() {
            switch(type) {
                case 0:
                    NotifyView view = NotifyPanel.SendNotify(PauseMenu.strLeaveWarning);
                    view.AddOKButton(() => {
                        Singleton<PageController>.GetInstance().backToPage(PageEnum.TOUCH_SELECT_MAP);
                    });
                    view.AddCancelButton();
                    break;
                case 1:
                    if (!PauseGame.GetInstance().hardPaused) {
                        // Resuming is refused while the game is hard paused. Otherwise, the menu's
                        // grandparent object is hidden before the dancer room resumes.
                        transform.parent.parent.gameObject.SetActive(false);
                        DancerRoom2.getInstance().Resume();
                    }
                    break;
                case 2:
                    NotifyView viewRestart = NotifyPanel.SendNotify(PauseMenu.strLeaveWarning);
                    viewRestart.AddOKButton(() => {
                        NavigationController.GetInstance().OnRestartClick();
                    });
                    viewRestart.AddCancelButton();
                    break;
                default:
                    break;
            }           
        }
    }

}
