/*
 * Carries a single song ID string, which starts empty rather than null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgTouchGetRatingReq : MessageSend {
		public string songID = string.Empty;
	}
}
