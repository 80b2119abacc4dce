// RuntimeInfoPanel: a debug overlay, switched on and off by a touch gesture (MultiTouch), that shows
// the frame rate, the server time and ping, the time since launch and the app mode and page.
using UnityEngine;
using UnityEngine.UI;

public class RuntimeInfoPanel : MonoBehaviour
{
    private static RuntimeInfoPanel instance = null;

    [SerializeField]
    private GameObject infoShowPanel;
    [SerializeField]
    private Text infoText;

    private float averageDeltaTime = 0;

    void Awake()
    {
        instance = this;
        infoShowPanel.SetActive(false);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Does nothing when no panel is in the scene.
    /// </summary>
    public static void Switch()
    {
        if (instance == null)
        {
            return;
        }
        instance.infoShowPanel.SetActive(!instance.infoShowPanel.activeSelf);
    }

    void Update()
    {
        // Smoothed over roughly the last 20 frames.
        averageDeltaTime += (Time.unscaledDeltaTime - averageDeltaTime) * 0.05f;
        if (!infoShowPanel.activeSelf || infoText == null)
        {
            return;
        }
        TimeManager timeManager = Singleton<TimeManager>.GetInstance();
        string text = "FPS : " + (averageDeltaTime > 0 ? (1f / averageDeltaTime).ToString("F1") : "-");
        text += "\nServer time : " + timeManager.GetServerTime() + (timeManager.IsSyncWithServer() ? "" : " (not synced)");
        text += "\nPing : " + NetworkSituationManager.GetInstance().GetAveragePing() + " ms";
        text += "\nLaunched : " + timeManager.GetAppLaunchTime() / 1000 + " s";
        text += "\nMode : " + Singleton<AppModeManager>.GetInstance().GetAppMode() + " / " + Singleton<PageController>.GetInstance().GetCurrentPage();
        infoText.text = text;
    }
}
