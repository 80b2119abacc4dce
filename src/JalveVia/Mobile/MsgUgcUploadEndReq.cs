/*
 * Carries one upload ID string, which starts empty rather than null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgUgcUploadEndReq : MessageSend {
		public string uploadID = string.Empty;
	}
}
