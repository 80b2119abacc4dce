/*
 * Carries nullable skip and limit values, so an unset value differs from zero.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgUgcListReq : MessageSend {
		public int? skip;
		public int? limit;
	}
}
