/*
 * Holds mode and region strings, both empty by default; roomID and song stay null unless assigned.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgJoinRoomReq : MessageSend {
		public string mode = string.Empty;
		public string region = string.Empty;
		public int? roomID;
		public string song;
	}
}
