/*
 * Carries a song ID and level plus integer from/to bounds, all empty or zero by default.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgTouchGetLBRangeReq : MessageSend {
		public string songID = string.Empty;
		public int songLevel;
		public int from;
		public int to;
	}
}
