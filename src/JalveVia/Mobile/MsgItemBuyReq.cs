/*
 * Carries an item ID, which is empty by default, and a count that defaults to zero.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgItemBuyReq : MessageSend {
		public string itemID = string.Empty;
		public int count;
	}
}
