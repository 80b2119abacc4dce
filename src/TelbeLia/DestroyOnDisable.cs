/*
 * Destroys its own GameObject as soon as this component is disabled.
 */
using UnityEngine;

namespace TelbeLia{
	public class DestroyOnDisable : MonoBehaviour {

	    void OnDisable()
	    {
	        Object.Destroy(this.gameObject);
	    }
	}
}
