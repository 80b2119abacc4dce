/*
 * Carries a single item ID string, which starts empty rather than null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgItemUseReq : MessageSend {
		public string itemID = string.Empty;
	}
}
