/*
 * A MessageSend subclass pairing an avatar ID with a skin ID; both are zero by default.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgAvatarBuySkinReq : MessageSend {
		public int avatarID;
		public int skinID;

	}
}
