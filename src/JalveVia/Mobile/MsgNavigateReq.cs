/*
 * Wraps a single untyped JsonData value, which is null until the caller assigns one.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgNavigateReq : MessageSend {
		public JsonData anything;
	}
}
