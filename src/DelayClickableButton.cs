/*
 * Holds a button unusable for a set number of seconds each time it is enabled, and appends a
 * countdown to its original label. While waiting, the button is moved 20000 units along local x;
 * once the delay passes, Update moves it back and restores the label. Reset restarts the wait from
 * zero and can be called at any time.
 */
using UnityEngine;
using UnityEngine.UI;

public class DelayClickableButton : MonoBehaviourExtend {
    [SerializeField]
    private float delay = 2;
    private UICommonButton button;
    private Text text;
    private string str = string.Empty;
    private float t;
    private bool active;
    private bool shifted;

	// Use this for initialization
	void Awake() {
        button = gameObject.GetComponent<UICommonButton>();
        text = gameObject.GetComponentInChildren<Text>();
        // The captured label is the base text that the countdown suffix is appended to. It is read
        // here, before Update starts rewriting the Text.
        str = text.text;
	}

    void OnEnable() {
        Reset();
    }

    public void Reset() {
        t = 0;
        DisableButton();
    }

    void Update() {
        if(active) {
            return;
        }
        t += Time.deltaTime;
        text.text = str + GetTimeString(delay - t);
        if(t >= delay) {
            EnableButton();
        }
    }

    /// <summary>
    /// The shifted flag stops repeated Reset calls from moving the button again, so the offset is
    /// applied at most once per wait.
    /// </summary>
    void DisableButton() {
        active = false;
        if (shifted) {
            return;
        }
        shifted = true;
        Debug.LogWarning("TTT 1 " + gameObject.GetComponent<RectTransform>().localPosition);
        RectTransform r = gameObject.GetComponent<RectTransform>();
        r.localPosition = r.localPosition + new Vector3(20000, 0, 0);
        Debug.LogWarning("TTT 2 " + gameObject.GetComponent<RectTransform>().localPosition);
    }

    void EnableButton() {
        active = true;
        shifted = false;
        Debug.LogWarning("TTT 3 " + gameObject.GetComponent<RectTransform>().localPosition);
        RectTransform r = gameObject.GetComponent<RectTransform>();
        r.localPosition = r.localPosition + new Vector3(-20000, 0, 0);
        Debug.LogWarning("TTT 4 " + gameObject.GetComponent<RectTransform>().localPosition);
        text.text = str;
    }

    /// <summary>
    /// The time is clamped to [0, delay] and rounded up. For example, with delay 2 and t 0.3, the
    /// remaining 1.7 shows as "(2)", and "(1)" stays on screen until the final frame.
    /// </summary>
    string GetTimeString(float time) {
        if (time < 0) {
            time = 0;
        }
        if (time > delay) {
            time = delay;
        }
        int ti = Mathf.CeilToInt(time);
        return "(" + ti + ")";
    }
}
