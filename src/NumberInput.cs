/*
 * Collects a number either from inputField's text via the OK button or from a QR scanner, and
 * reports it through inputDelegate tagged with how it was entered. On the first Update after each
 * enable, it wires the scanner callbacks and starts scanning if the device has a camera. A decode
 * result or error closes the scan panel and stops the scanner, and errors are shown through
 * NotifyPanel. The QRScanLinkError signal restarts scanning when a camera is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberInput : MonoBehaviourPanel {
    [SerializeField]
    private Text inputField;

    [SerializeField]
    private QRCodeScanner scanner;
    
    [SerializeField]
    private KeyPad keypad;

    [SerializeField]
    private Button okButton;

    [SerializeField]
    private GameObject scanPanel;

    [SerializeField]
    private GameObject inputPanel;
    
    [SerializeField]
    private bool canScan = true;

    public enum INPUT_TYPE {
        KEYBOARD,
        QRCODE,
    };

    public delegate void InputDelegate(string res, INPUT_TYPE inputType);
    public InputDelegate inputDelegate;

    private bool alreadyEnable;

    private void Awake() {
        if (okButton != null) {
            BasicFunc.AddButtonClickEvent(okButton, OnOKButtonClick, null);
        }

        // The scan panel starts hidden; Scan later decides whether to show it.
        ShowScanPanel(false);


        RegisterEvent(EventSignal.QRScanLinkError, OnQRScanLinkError);
    }

    private void OnQRScanLinkError(BaseObject obj) {
        if (Singleton<DeviceManager>.GetInstance().HasCamera()) {
            ShowScanPanel(true);
            scanner.StartDecode();
        }
    }

    private void Start () {
	}
	
	/// <summary>
	/// alreadyEnable makes this run once per enable, and OnDisable resets it, so showing the panel
	/// again rewires the callbacks and rescans. Because it runs in Update, it comes after Start.
	/// </summary>
	private void Update () {
        if (!alreadyEnable) {
            OnFirstUpdateAfterEnable();
            alreadyEnable = true;
        }
    }

    private void OnDisable() {
        alreadyEnable = false;
    }

    private void OnFirstUpdateAfterEnable() {
        // Without a scanner, only keyboard input is available and no scan starts.
        if(scanner == null) {
            return;
        }
        scanner.SetFinishDecodeCallBack(OnDecodingFinished);
        scanner.SetErrorCallBack(OnDecodingError);
        Scan();
    }
    
    /// <summary>
    /// Reports the Text's current contents as KEYBOARD input; an empty string is passed on as is.
    /// </summary>
    private void OnOKButtonClick() {
        OnNumberGet(inputField.text);
    }

    private void OnNumberGet(string res) {
        if (inputDelegate != null) {
            inputDelegate(res, INPUT_TYPE.KEYBOARD);
        }
    }

    private void OnQRCodeGet(string res) {
        if (inputDelegate != null) {
            inputDelegate(res, INPUT_TYPE.QRCODE);
        }
    }

    private void ShowScanPanel(bool val) {
        scanPanel.SetActive(val);
    }

    /// <summary>
    /// Shows the scan panel and starts decoding only when DeviceManager reports a camera. Otherwise
    /// the panel is hidden and only the OK-button path remains.
    /// </summary>
    public void Scan() {
        if (Singleton<DeviceManager>.GetInstance().HasCamera()) {
            ShowScanPanel(true);
            scanner.StartDecode();
        } else {
            ShowScanPanel(false);
        }
    }

    public void CancelScan() {
        ShowScanPanel(false);
        scanner.StopDecode();
    }

    /// <summary>
    /// The scanner is stopped before the result is reported, so a delegate that calls Scan again
    /// starts from a stopped scanner.
    /// </summary>
    private void OnDecodingFinished(string result) {
        CancelScan();
        OnQRCodeGet(result);
    }

    /// <summary>
    /// An error closes the scan panel and shows the message with an OK button; scanning does not
    /// restart by itself.
    /// </summary>
    private void OnDecodingError(string error) {
        CancelScan();
        NotifyPanel.SendNotify(error, -1f, null).AddOKButton(null);
    }
}
