/*
 * Destroys rigid bodies that enter this trigger and makes the parent Water splash at their x
 * position with their score.
 */
using UnityEngine;

public class WaterDetector : MonoBehaviour {

	void OnTriggerEnter2D (Collider2D Hit) {
		if(Hit.GetComponent<Rigidbody2D>()!=null){
			int score = Hit.gameObject.GetComponent<FallingStarClass>().Score;
			Destroy(Hit.gameObject);
			transform.parent.GetComponent<Water>().Splash(Hit.gameObject.transform.localPosition.x,-25f,score);
		}
	}
}
