using UnityEngine;

namespace SolnoNor
{
	public class MonitorBottomBar : MonoBehaviourPanel
	{
		[SerializeField]
		UnityEngine.UI.Button backButton;

		[HideInInspector]
		public BasicDelegateV clickFunc;

		private void Awake()
		{
			// The handler reads clickFunc at click time, so it can be assigned or replaced after
			// Awake; a null clickFunc makes the click do nothing.
			BasicFunc.AddButtonClickEvent(backButton, () =>
			{
				if (clickFunc != null)
					clickFunc();
			});
		}

		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
		}
	}
}
