/*
 * Carries recipient, subject and message strings, each initialised to empty.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgSendMailReq : MessageSend {
		public string to = string.Empty;
		public string subject = string.Empty;
		public string message = string.Empty;
	}
}
