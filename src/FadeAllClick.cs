/*
 * Darkens this object and every descendant while a pointer is pressed on it, by multiplying the
 * RGB of each one's color by 0.8 through BasicFunc.GetColor and SetColor. It undoes this on
 * release or re-enable by multiplying by 1/0.8.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FadeAllClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private bool isHighLight;

    protected virtual void OnEnable() {
        OnNormalState();
    }

    public void OnPointerUp(PointerEventData data) {
        OnNormalState();
    }

    public void OnPointerDown(PointerEventData data) {
        OnHighLightState();
    }

    /// <summary>
    /// isHighLight guards both directions, so a repeated press or an extra release does not
    /// compound the scaling. For example, 1.0 goes to 0.8 and then back to 1.0 exactly once.
    /// </summary>
    protected virtual void OnHighLightState() {
        if (isHighLight) {
            return;
        }
        isHighLight = true;
        FadeAllObject(gameObject, 0.8f);
    }

    protected virtual void OnNormalState() {
        if (!isHighLight) {
            return;
        }
        isHighLight = false;
        FadeAllObject(gameObject, 1/0.8f);
    }

    /// <summary>
    /// Alpha is left unchanged. The recursion walks the whole child hierarchy, including inactive
    /// children.
    /// </summary>
    private void FadeAllObject(GameObject root, float val) {
        Color c = BasicFunc.GetColor(root);
        c.r = c.r * val;
        c.g = c.g * val;
        c.b = c.b * val;
        BasicFunc.SetColor(root, c);

        int num = root.transform.childCount;
        for (int i = 0; i < num; ++ i) {
            FadeAllObject(root.transform.GetChild(i).gameObject, val);
        }
    }
}
