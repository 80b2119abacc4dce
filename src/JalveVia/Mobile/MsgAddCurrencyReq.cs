/*
 * A MessageSend subclass carrying a currency name, empty by default, and an integer amount.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgAddCurrencyReq : MessageSend {
		public string currency = string.Empty;
		public int amount;
	}
}
