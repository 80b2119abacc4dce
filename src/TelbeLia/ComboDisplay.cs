/*
 * Shows a combo count with an AddCombo animation and nudges its parent up 15 units on each update
 * above one. A count of one or less hides the object, and OnDisable then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia
{
	public class ComboDisplay : MonoBehaviour {
		public SpecialText combonum;
		public Animator m_Animator;
		
		void Start () {
			if(m_Animator== null)
			{
				m_Animator = gameObject.GetComponent<Animator>();
			}
		}
		
		void OnDisable()
		{
			Destroy(gameObject);
		}

		public void onUpdateCombo(int combo)
		{
			combonum.Init ();
			combonum.SetNumber(combo);
			m_Animator.SetTrigger("AddCombo");
			if(combo <=1)
			{
				gameObject.SetActive (false);
			}else{
				var cphtm = transform.parent;
				cphtm.localPosition += new Vector3(0,15,0);
			}
		}
	}
}
