/*
 * On click, parses the typed link ID and passes it to RobotMain.StepEnterRoom; non-numeric text
 * makes int.Parse throw.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelveRa{
	public class EnterRoomPage : MonoBehaviour {
		[SerializeField]
		private Button button;
		[SerializeField]
		private InputField linkIDText;

		[SerializeField]
		private RobotMain robotMain;
		// Use this for initialization
		void Awake () {
			button.onClick.AddListener (() => {
				robotMain.StepEnterRoom(int.Parse(linkIDText.text));
			});
		}
	
	}
}
