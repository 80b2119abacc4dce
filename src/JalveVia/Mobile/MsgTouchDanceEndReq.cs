/*
 * Carries a song's ID, level and score, along with nullable result fields that stay null until
 * set, plus nested validation counters and per-move entries.
 */
namespace JalveVia.Mobile
{

	using System.Collections.Generic;
	using LitJson;

	class MsgTouchDanceEndReq : MessageSend {
		public string songID = string.Empty;
		public int songLevel;
		public int songScore;
		public bool? isWin;
		public int? star;
		public int? maxCombo;
		public int? perfect;
		public int? fever;
		public bool? allCombo;
		public bool? allPerfect;
		public bool? isTutorial;
		public string rating;
		/// <summary>
		/// Built at construction along with its moves list, so counters and moves can be filled
		/// without a null check.
		/// </summary>
		public ValidateData validateData = new ValidateData();
		public class MoveInfo {
			public int moveNr;
			public int score;
			/// <summary>
			/// Each move counts as "miss" until a rating is assigned.
			/// </summary>
			public string rating = "miss";
		}
		public class ValidateData {
			public int moveCount;
			public int hp;
			public int feverCount;
			public List<MoveInfo> moves = new List<MoveInfo>();
		}
	}
}
