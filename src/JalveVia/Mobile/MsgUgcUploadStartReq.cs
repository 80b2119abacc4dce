/*
 * Carries a file extension, empty by default, and an upload ID that starts null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgUgcUploadStartReq : MessageSend {
		public string fileExt = string.Empty;
		public string uploadID;
	}
}
