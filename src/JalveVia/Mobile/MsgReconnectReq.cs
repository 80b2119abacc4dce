/*
 * Carries proxy and text strings, both initialised to empty rather than null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgReconnectReq : MessageSend {
		public string proxy = string.Empty;
		public string text = string.Empty;
	}
}
