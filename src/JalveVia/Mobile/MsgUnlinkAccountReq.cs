/*
 * Carries text and account type strings, both initialised to empty rather than null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgUnlinkAccountReq : MessageSend {
		public string text = string.Empty;
		public string accountType = string.Empty;

	}
}
