using UnityEngine;

public class SphereMirror : MonoBehaviour {
	// Use this for initialization
	void Start () {
				Vector2[] uv = transform.GetComponent <MeshFilter> ().mesh.uv;
		for (int n=0; n<uv.Length; ++n) {
			// Flipping u mirrors the texture horizontally so it reads correctly when viewed from
			// inside the sphere, e.g. u 0.25 becomes 0.75.
			uv[n] = new Vector2(1-uv[n].x, uv[n].y);
		}
		transform.GetComponent <MeshFilter> ().mesh.uv = uv;
	}
	
	// Update is called once per frame
	void Update () {	
	}
}
