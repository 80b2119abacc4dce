/*
 * Acts as a global listener base. Awake subscribes to the Disconnected event, and OnDisconnect
 * routes the app back according to the current mode. OnApplicationPause reacts to pausing and
 * resuming. A subclass that overrides Awake must call base.Awake, or it loses the disconnect
 * handling.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 全局对象，主要用来监听自定义的消息及其他全局的任务
/// </summary>
public class GlobalBase : MonoBehaviourExtend
{
    // Use this for initialization
    protected virtual void Awake()
    {
        //监听断开连接的消息
        RegisterEvent(EventSignal.Disconnected, OnDisconnect);
    }

    private void OnDisconnect(BaseObject obj)
    {
        // Modes other than Dance, Touch and Monitor, such as App, match no case, so a disconnect
        // in them does nothing here.
        switch (AppModeManager.GetInstance().GetAppMode())
        {
            case AppMode.Dance:
            case AppMode.Touch:
                // Dance and Touch share this path; enterDanceByApp, set in Entry, decides between
                // the Dance choose-server page and App mode.
                if (!AppModeManager.GetInstance().enterDanceByApp)
                {
                    AppModeManager.GetInstance().ChangeMode(AppMode.Dance, PageEnum.CHOOSE_SERVER);
                }
                else
                {
                    AppModeManager.GetInstance().ChangeMode(AppMode.App, PageEnum.NULL);
                }
                EventManager.GetInstance().SendEvent(EventSignal.BackToHome, null);
                break;
            case AppMode.Monitor:
                //回到状态页
                PageController.GetInstance().backToPage(PageEnum.MONITOR_START_GAME, false, null);
                break;
        }
    }

    protected T addComponent<T>() where T : Component
    {
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// This runs both on pause (val true) and on resume (val false); only resume marks the client
    /// time dirty, but the badge is cleared in both cases.
    /// </summary>
    private void OnApplicationPause(bool val)
    {
        if (!val)
        {
            //app从后台返回，此处标记一次时间同步
            TimeManager.GetInstance().SetClientTimeDirty();
        }

        //清除推送角标
        NotificationManager.GetInstance().iOSClearBadgeNumber();
    }
}
