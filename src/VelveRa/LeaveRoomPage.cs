using UnityEngine;

namespace VelveRa{
	/// <summary>
	/// Leave-room page holder; it has no behaviour of its own.
	/// </summary>
	public class LeaveRoomPage : MonoBehaviour {
	
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
	}
}
