/*
 * Carries a player string and a list of per-move entries that starts null; each entry holds a move
 * number, a score and a rating string.
 */
namespace JalveVia.Mobile
{

	using System.Collections.Generic;
	using LitJson;

	class MsgScoreReq : MessageSend {
		public string player = string.Empty;
		public List<_MoveData> moves;
		public class _MoveData {
			public int moveNr;
			public int score;
			public string rating = string.Empty;
		}
	}
}
