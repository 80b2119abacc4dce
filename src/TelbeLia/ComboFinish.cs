/*
 * destroyCombo stops the Animator and sets the object fully opaque, without destroying it.
 */
using UnityEngine;

namespace TelbeLia {
public class ComboFinish : MonoBehaviour {

	public void destroyCombo()
	{
		GetComponent<Animator>().enabled = false;
		gameObject.SetAlpha(1f);
	}
	}
}
