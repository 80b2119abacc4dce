using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Frame rate of the current frame only, so the value is unsmoothed.
		float time = 1/Time.deltaTime;
		transform.GetComponent<Text>().text = time.ToString();
	}
}
