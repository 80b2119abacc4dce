/*
 * Carries a single integer coach value, which is zero unless the caller sets it.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgSetCoachReq : MessageSend {
		public int coach;

	}
}
