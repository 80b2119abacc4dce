/*
 * Names a leaderboard and gives a from/to integer range; the two optional flags default to null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgLbGetRangeReq : MessageSend {
		public string lbName = string.Empty;
		public int from;
		public int to;
		public bool? withScore;
		public bool? withData;
	}
}
