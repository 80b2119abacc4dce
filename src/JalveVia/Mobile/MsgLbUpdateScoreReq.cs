/*
 * Names a leaderboard and gives an integer score, plus free-form JsonData that starts null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgLbUpdateScoreReq : MessageSend {
		public string lbName = string.Empty;
		public int score;
		public JsonData data;
	}
}
