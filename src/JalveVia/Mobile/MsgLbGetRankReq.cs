/*
 * Names a leaderboard, empty by default, and an optional player string that starts null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgLbGetRankReq : MessageSend {
		public string lbName = string.Empty;
		public string player;
	}
}
