/*
 * Carries song and mode strings, both empty by default; currency stays null unless set.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgUnlockSongReq : MessageSend {
		public string song = string.Empty;
		public string mode = string.Empty;
		public string currency;
	}
}
