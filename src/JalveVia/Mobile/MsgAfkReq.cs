/*
 * A MessageSend subclass carrying one boolean flag, which stays false unless the caller sets it.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgAfkReq : MessageSend {
		public bool enabled;
	}
}
