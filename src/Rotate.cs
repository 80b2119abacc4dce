/*
 * Turns the object every frame at speed degrees per second. When isParent is set it rotates by
 * -speed about its own Z axis, and otherwise it orbits its parent's position around the parent's
 * forward axis.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
	public float speed = 20;

	public bool isParent = true;

	// Update is called once per frame
	void Update () {
		if (isParent) {
			this.transform.Rotate (new Vector3 (0, 0, -Time.deltaTime * speed));
		} else {
			// Needs a parent. RotateAround changes the object's position as well as its rotation.
			this.transform.RotateAround (this.transform.parent.position, this.transform.parent.forward, Time.deltaTime * speed);
		}
	}
}
