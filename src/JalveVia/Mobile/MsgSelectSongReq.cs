/*
 * Carries a single song string, which starts empty rather than null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgSelectSongReq : MessageSend {
		public string song = string.Empty;

	}
}
