/*
 * On click, passes the robot count typed in the field to RobotMain.StepCreate; int.Parse throws if
 * the text is not a whole number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelveRa{
	public class CreatePage : MonoBehaviour {
		[SerializeField]
		private Button button;
		[SerializeField]
		private InputField robotCountText;

		[SerializeField]
		private RobotMain robotMain;
		// Use this for initialization
		void Awake () {
			button.onClick.AddListener (()=>{
				robotMain.StepCreate(int.Parse(robotCountText.text));
			});
		}
	}
}
