/*
 * Carries region and client version strings, both empty by default, plus eleven more strings that
 * stay null unless the caller assigns them.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgGetSettingsReq : MessageSend {
		public string region = string.Empty;
		public string clientVersion = string.Empty;
		public string currency;
		public string avatars;
		public string items;
		public string buffs;
		public string shops;
		public string energy;
		public string communityRemix;
		public string songs;
		public string catalog;
		public string gameplay;
		public string quests;
	}
}
