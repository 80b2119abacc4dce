/*
 * Gives a UICommonButton its disabled look by swapping two panels rather than recoloring a
 * background. The base class's gray and color hooks are redirected to switch between normalPanel
 * and disablePanel.
 */
using UnityEngine;

public class CommonButton_EmptyWhenDisabled : UICommonButton {
    [SerializeField]
    private GameObject normalPanel;

    [SerializeField]
    private GameObject disablePanel;

    void Awake() {

    }

    protected override void Start() {
        base.Start();
    }

    void Update() {
    }

    /// <summary>
    /// Keeps exactly one of the two panels active. Both panels must be assigned in the inspector
    /// for SetActive to work.
    /// </summary>
    private void SetDisable(bool val) {
        normalPanel.SetActive(!val);
        disablePanel.SetActive(val);
    }

    protected override void ChangeTheBGToGray() {
        SetDisable(true);
    }

    protected override void ChangeTheBGToColor() {
        SetDisable(false);
    }
}
