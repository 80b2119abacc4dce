/*
 * Toggles two sets of GameObjects on hover. Pointer enter shows the rollover set and hides the
 * normal set, while pointer exit and enabling restore the normal state. SetObject swaps in new
 * sets at runtime and applies the normal state at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MouseRolloverComponent : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler {

    [SerializeField]
    private GameObject[] normalObj;

    [SerializeField]
    private GameObject[] rolloverObj;

    private void OnEnable() {
        OnRollover(false);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        OnRollover(true);
    }

    public void OnPointerExit(PointerEventData eventData) {
        OnRollover(false);
    }

    /// <summary>
    /// val is true while the pointer is over the object. Null arrays and null entries are skipped,
    /// so either set may be empty.
    /// </summary>
    private void OnRollover(bool val) {
        if (normalObj != null) {
            for (int i = 0; i < normalObj.Length; i++) {
                if (normalObj[i] != null) {
                    normalObj[i].SetActive(!val);
                }
            }
        }
        
        if (rolloverObj != null) {
            for(int i = 0; i < rolloverObj.Length; i ++) {
                if (rolloverObj[i] != null) {
                    rolloverObj[i].SetActive(val);
                }
            }
        }
    }

    public void SetObject(GameObject[] normalObj, GameObject[] rolloverObj) {
        this.normalObj = normalObj;
        this.rolloverObj = rolloverObj;
        OnRollover(false);
    }
}
