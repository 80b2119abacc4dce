/*
 * Drives the entry screen. Start registers this panel as the receiver for loading progress, hides
 * the progress bar and drops any connection. Each mode button goes through EnterMode, which checks
 * AppModeManager.CanEnter, blocks touch, saves the mode under "appMode" and switches modes.
 * Progress reported through ILoadingProgress shows the bar, and a loading failure unblocks touch.
 */
using UnityEngine;
using UnityEngine.UI;

public class Entry : MonoBehaviourPanel, ILoadingProgress
{
    [SerializeField]
    LoadingPage loadingProgress;

	void Start () {
        GlobalBehaviour.LoadingManager.referLoadingPage = this;

        loadingProgress.gameObject.SetActive(false);

        ConnectionManager.GetInstance().Disconnect(false);
    }

    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
        return base.checkUIValidation(uiCheck)
            .contains(loadingProgress, "Loading Progress");
    }

    void OnEnable() {
        ShieldTouch(false);//防止多次从体感模式切换进来导致无法点击BUG
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void OnMonitorButtonClick()
    {
        
        EnterMode(AppMode.Monitor);
    }

    public void OnDanceButtonClick()
    {
        // Dance sets enterDanceByApp to false and App sets it to true; GlobalBase reads this flag
        // on disconnect to decide where to return.
        AppModeManager.GetInstance().enterDanceByApp = false;
        EnterMode(AppMode.Dance);
    }

    public void OnAppButtonClick()
    {
        AppModeManager.GetInstance().enterDanceByApp = true;
        EnterMode(AppMode.App);
    }

    public void OnTouchButtonClick()
    {
        
        EnterMode(AppMode.Touch);
    }

    private void EnterMode(AppMode mode)
    {
        if (!AppModeManager.GetInstance().CanEnter(mode))
        {
            // A rejected mode only shows a notice: touch stays unblocked, nothing is saved and the
            // mode does not change.
            NotifyPanel.SendNotify("You can't enter [" + mode.ToString() + "] on this device", 3, null);
            return;
        }

        // Touch stays blocked until onLoadingFailed or the next OnEnable unblocks it.
        ShieldTouch(true);
        LocalInfo.SetInt("appMode", (int)mode);
        AppModeManager.GetInstance().ChangeMode(mode, PageEnum.NULL);
    }

    public void SetLoadingProgress(float progress, string info = null)
    {
        loadingProgress.gameObject.SetActive(true);
        loadingProgress.SetLoadingProgress(progress, info);
    }

    public void onLoadingFailed()
    {
        loadingProgress.onLoadingFailed();
        ShieldTouch(false);
    }
}
