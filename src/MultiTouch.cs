/*
 * Handles debug gestures and keys. Each frame it maps all current touches to a bit mask of screen
 * corners and runs the action registered for exactly that mask. It also checks registered keys
 * pressed together with left Shift. After any action runs, touches are ignored for one second so a
 * held gesture does not fire every frame. Start registers three corner pairs, for the runtime
 * info, log and debug panels.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiTouch : MonoBehaviour
{
    /// <summary>
    /// One bit per corner, so a set of touched corners can be ORed into one int and used as a
    /// dictionary key.
    /// </summary>
    private const int CORNER_LEFT_DOWN = 1;
    private const int CORNER_RIGHT_DOWN = 2;
    private const int CORNER_LEFT_UP = 4;
    private const int CORNER_RIGHT_UP = 8;

    //按键实现应用方法
    private Dictionary<KeyCode, BasicDelegateV> keyFuncList = new Dictionary<KeyCode, BasicDelegateV>();
    //触屏实现应用方法
    private Dictionary<int, BasicDelegateV> touchFuncList = new Dictionary<int, BasicDelegateV>();
    // 屏幕对角线区域比例。
    private const float CORNER_PERCENT = 0.3f;
    //防止刚刚启动就触发多余操作
    private const long MIN_LAUNCH_INTERVAL = 1000;
    /// <summary>
    /// Time of the last action run, set by RunFunc.
    /// </summary>
    private long lastLaunchTime = 0L;

    void Start()
    {
        //按下右上角，左下角触发，调出运行时信息面板
        RegisterTouch(CORNER_RIGHT_UP | CORNER_LEFT_DOWN, RuntimeInfoShow);
        //按下左上角，右下角触发，调出日志面板
        RegisterTouch(CORNER_LEFT_UP | CORNER_RIGHT_DOWN, LogPanelSwitch);
        //按下左下角，右下角触发，调出DebugPanel
        RegisterTouch(CORNER_LEFT_DOWN | CORNER_RIGHT_DOWN, DebugPanelSwitch);
    }

    void Update()
    {
        // Example: an action at 5000 blocks touch gestures until 6000. Keys are not blocked.
        bool isLaunching = Singleton<TimeManager>.GetInstance().GetAppLaunchTime() < lastLaunchTime + MIN_LAUNCH_INTERVAL;
        if (isLaunching == false)
        {
            int touchCount = Input.touchCount;
            if (touchCount > 0)
            {
                List<Vector2> touchs = new List<Vector2>();
                for (int i = 0; i < touchCount; i++)
                {
                    touchs.Add(Input.GetTouch(i).position);
                }
                // The mask must match exactly: a finger in a third corner changes it, and touches
                // outside the corners add nothing. Example: fingers at right-up and left-down give
                // 8 | 1 = 9, the runtime info gesture.
                int func = GetTouchFlag(touchs);
                if (touchFuncList.ContainsKey(func))
                {
                    RunFunc(touchFuncList[func]);
                }
            }
        }

        foreach (KeyValuePair<KeyCode, BasicDelegateV> item in keyFuncList)
        {
            // Fires when the key goes down with left Shift held, or when Shift goes down with the
            // key held; Escape also fires on release without Shift.
            if (Input.GetKeyDown(item.Key) && Input.GetKey(KeyCode.LeftShift)
                || Input.GetKey(item.Key) && Input.GetKeyDown(KeyCode.LeftShift))
            {
                RunFunc(item.Value);
            }
            else if (Input.GetKeyUp(item.Key) && item.Key == KeyCode.Escape)
            {
                RunFunc(item.Value);
            }
        }
    }

    private void RunFunc(BasicDelegateV func)
    {
        if (func != null)
        {
            func();
            lastLaunchTime = Singleton<TimeManager>.GetInstance().GetAppLaunchTime();
        }
    }

    private void RegisterTouch(int flag, BasicDelegateV runFunc)
    {
        touchFuncList[flag] = runFunc;
    }

    private void RegisterKey(KeyCode key, BasicDelegateV runFunc)
    {
        keyFuncList[key] = runFunc;
    }

    /// <summary>
    /// Each touch sets at most one bit. A corner region spans 30% of the width and height from its
    /// edges; for example, on a screen 1000 wide, x below 300 or above 700 counts. Unity's screen y
    /// grows upward, so "down" means small y.
    /// </summary>
    private int GetTouchFlag(List<Vector2> touchs)
    {
        int touchFlagForTouchsArea = 0;
        for (int i = 0; i < touchs.Count; i++)
        {
            float x = touchs[i].x;
            float y = touchs[i].y;
            if (x < Screen.width * CORNER_PERCENT && y < Screen.height * CORNER_PERCENT)
            {
                touchFlagForTouchsArea |= CORNER_LEFT_DOWN;
            }
            else if (x > Screen.width * (1 - CORNER_PERCENT) && y < Screen.height * CORNER_PERCENT)
            {
                touchFlagForTouchsArea |= CORNER_RIGHT_DOWN;
            }
            else if (x < Screen.width * CORNER_PERCENT && y > Screen.height * (1 - CORNER_PERCENT))
            {
                touchFlagForTouchsArea |= CORNER_LEFT_UP;
            }
            else if (x > Screen.width * (1 - CORNER_PERCENT) && y > Screen.height * (1 - CORNER_PERCENT))
            {
                touchFlagForTouchsArea |= CORNER_RIGHT_UP;
            }
        }
        return touchFlagForTouchsArea;
    }

    /// <summary>
    /// Wraps a single point in a list for the list version.
    /// </summary>
    private int GetTouchFlag(Vector2 vec)
    {
        return GetTouchFlag(vec.MakeListByOneElement());
    }

    private void RuntimeInfoShow()
    {
        RuntimeInfoPanel.Switch();
    }

    private void LogPanelSwitch()
    {
        LogPanel.Switch(LogType.Log);
    }

    private void ErrorPanelSwitch()
    {
        LogPanel.Switch(LogType.Error);
    }

    private void DebugPanelSwitch()
    {
        DebugPanel.GetInstance().Switch();
    }

    private void Output()
    {
        Singleton<AssetManager>.GetInstance().SaveRecordedBundles();
    }

    private void CloseClient()
    {
        Singleton<MonitorQuitHelper>.GetInstance().AskQuitMonitor();
    }
}
