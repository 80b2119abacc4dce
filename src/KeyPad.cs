/*
 * Builds a digit string from on-screen buttons and mirrors it into a Text. Each button in number
 * appends its array index as a digit, back removes the last character, and the optional clear
 * button empties the string.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class KeyPad : MonoBehaviourExtend {
    [SerializeField]
    private Button[] number;

    [SerializeField]
    private Button back;

    [SerializeField]
    private Button clear;

    [SerializeField]
    private Text text;

    private string input = string.Empty;

    private Dictionary<Button, string> buttonNumber = new Dictionary<Button, string>();

    void Start() {
        for (int i = 0; i < number.Length; i ++) {
            // The dictionary maps each button to its index, so the shared handler can look up the
            // digit from the button it receives.
            buttonNumber[number[i]] = i.ToString();
            BasicFunc.AddButtonEvent(number[i], (btn) => { input += buttonNumber[btn]; OnInputChanged(); });
        }
        // Pressing back on an empty string leaves it empty but still refreshes the display.
        BasicFunc.AddButtonClickEvent(back, () => { if(input.Length > 0) input = input.Substring(0, input.Length - 1); OnInputChanged(); }, null);
        if(clear != null) {
            BasicFunc.AddButtonClickEvent(clear, () => { input = string.Empty; OnInputChanged(); }, null);   
        }
        OnInputChanged();
    }

    private void OnInputChanged() {
        text.text = input;
    }
}
