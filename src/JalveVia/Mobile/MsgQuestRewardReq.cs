/*
 * Carries one quest ID string, which starts empty rather than null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgQuestRewardReq : MessageSend {
		public string questID = string.Empty;
	}
}
