/*
 * Carries a song ID and level, plus a list of player IDs that starts null.
 */
namespace JalveVia.Mobile
{

	using System.Collections.Generic;
	using LitJson;

	class MsgTouchGetLBRankReq : MessageSend {
		public string songID = string.Empty;
		public int songLevel;
		public List<string> playerIDs;
	}
}
