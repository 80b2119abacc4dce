/*
 * A MessageSend subclass with an empty body that adds no fields of its own.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgGetMailsReq : MessageSend {

	}
}
