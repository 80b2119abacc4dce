/*
 * Carries song ID and level, an item list that starts null, and a nullable tutorial flag; each
 * item pairs an ID with a count.
 */
namespace JalveVia.Mobile
{

	using System.Collections.Generic;
	using LitJson;

	class MsgTouchDanceStartReq : MessageSend {
		public string songID = string.Empty;
		public int songLevel;
		public List<_ItemData> useItems;
		public bool? isTutorial;
		public class _ItemData {
			public string itemID = string.Empty;
			public int count;
		}
	}
}
