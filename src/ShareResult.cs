/*
 * Shows or hides the GameObject carrying this component by flipping its own active state.
 */
using UnityEngine;

public class ShareResult : MonoBehaviour {

	public ShareResult () {
	}

    public void toggleSharePanel() {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
