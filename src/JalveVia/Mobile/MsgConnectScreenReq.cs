/*
 * Carries an integer connection ID plus mode and song strings, which are both null by default.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgConnectScreenReq : MessageSend {
		public int connectionID;
		public string mode;
		public string song;
	}
}
