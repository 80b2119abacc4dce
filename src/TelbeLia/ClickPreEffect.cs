/*
 * Hides its own object when playFinish is called; OnDisable does nothing.
 */
using UnityEngine;

namespace TelbeLia
{
	public class ClickPreEffect : MonoBehaviour 
	{

		void OnDisable()
		{
		}

		public void playFinish()
		{
			gameObject.SetActive(false);
		}
	}
}
