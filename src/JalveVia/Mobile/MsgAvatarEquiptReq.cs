/*
 * Carries avatar and skin IDs, plus onlySkin, which stays null until set and so is distinct from
 * false.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgAvatarEquiptReq : MessageSend {
		public int avatarID;
		public int skinID;
		public bool? onlySkin;
	}
}
