/*
 * Swaps between two sets of GameObjects while a pointer is held on this object. Pressing shows the
 * highlight set and hides the normal set; releasing or re-enabling restores the normal set.
 * SetObject replaces both sets at runtime and applies the normal state at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EffectButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField]
    private GameObject[] normalPanel;

    [SerializeField]
    private GameObject[] highLightPanel;

    private bool isHighLight;

    protected virtual void Awake() {
    }

	private void Start() {
	}

	void Update () {
	}

    public void SetObject(GameObject[] normalObj, GameObject[] rolloverObj) {
        this.normalPanel = normalObj;
        this.highLightPanel = rolloverObj;
        OnNormalState(true);
    }

    protected virtual void OnEnable() {
        OnNormalState(true);
    }

    public void OnPointerUp(PointerEventData data) {
        OnNormalState(true);
    }

    public void OnPointerDown(PointerEventData data) {
        OnNormalState(false);
    }

    /// <summary>
    /// When val is true, normal objects are shown and highlight objects hidden; false does the
    /// reverse. Null arrays and null entries are skipped, so either set may be left empty.
    /// </summary>
    protected void OnNormalState(bool val) {
        if (normalPanel != null) {
            for (int i = 0; i < normalPanel.Length; i++) {
                if (normalPanel[i] != null) {
                    normalPanel[i].SetActive(val);
                }
            }
        }
        
        if (highLightPanel != null) {
            for (int i = 0; i < highLightPanel.Length; i++) {
                if (highLightPanel[i] != null) {
                    highLightPanel[i].SetActive(!val);
                }
            }
        }
    }
}
