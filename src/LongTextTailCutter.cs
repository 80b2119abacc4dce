/*
 * Paired with a required Text component. Its Start, Update and SetText bodies contain no
 * statements.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LongTextTailCutter : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    public void SetText(string text) {


    }
}
