/*
 * Carries a single player string and a list of player strings, both null until assigned.
 */
namespace JalveVia.Mobile
{

	using System.Collections.Generic;
	using LitJson;

	class MsgGetPlayerPropReq : MessageSend {
		public string player;
		public List<string> players;

	}
}
