/*
 * A MessageSend subclass carrying one integer avatar ID, which is zero unless assigned.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgAvatarRankUpReq : MessageSend {
		public int avatarID;
	}
}
