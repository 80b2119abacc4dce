/*
 * Shows where to download the monitor app as text and as a QR code, with a toggle stored locally
 * under "noPromptDownloadMonitor" that records whether to stop prompting.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetMonitorHelpPage : MonoBehaviourPanel
{
    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Toggle noPromptButton;

    [SerializeField]
    private RawImage qrcodeImage;


    [SerializeField]
    private Text downloadAddress;

    void Awake()
    {
        BasicFunc.AddButtonClickEvent(backButton, Back);
    }

    // Use this for initialization
    void Start()
    {
        downloadAddress.text = Singleton<AppDownloadHelper>.GetInstance().GetAppDownloadAddress();

        // Restores the saved toggle state before the page is seen.
        noPromptButton.isOn = LocalInfo.GetBool("noPromptDownloadMonitor", "");
        // A QR texture is generated only for a non-empty address; otherwise the image keeps its
        // prefab texture.
        if (!string.IsNullOrEmpty(downloadAddress.text))
        {
            qrcodeImage.texture = QRCodeHelper.Encode(downloadAddress.text);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnNoPromptButtonClick(bool val)
    {
        // The toggle's own isOn is saved rather than the val argument; they match when this is
        // called from the toggle's change event.
        LocalInfo.SetBool("noPromptDownloadMonitor", noPromptButton.isOn);
    }

    public void OnIKnowButtonClick()
    {
        Back();
    }
}
