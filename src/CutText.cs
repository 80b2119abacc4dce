/*
 * A Text whose assigned string is replaced by what BasicFunc.GetMaxSubStringInText returns for
 * this Text, that string and "...".
 */
using UnityEngine;
using UnityEngine.UI;

public class CutText : Text {
    private const string extendString = "...";

    public override string text {
        get {
            return base.text;
        }
        set {
            base.text = value;
            OnTextChange();
        }
    }

	/// <summary>
	/// This writes through base.text, not the overridden setter, so the shortened string does not
	/// pass through OnTextChange again.
	/// </summary>
	private void OnTextChange() {
        string newString = BasicFunc.GetMaxSubStringInText(this, text, extendString);
        
        base.text = newString;
	}
}
