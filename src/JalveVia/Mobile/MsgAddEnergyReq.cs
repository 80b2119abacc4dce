/*
 * A MessageSend subclass carrying only an integer amount, which is zero by default.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgAddEnergyReq : MessageSend {
		public int amount;

	}
}
