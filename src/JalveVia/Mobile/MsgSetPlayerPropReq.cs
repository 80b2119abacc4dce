/*
 * Carries a name, a nullable sex and JsonData for the tutorial; all three start null.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgSetPlayerPropReq : MessageSend {
		public string name;
		public int? sex;
		public JsonData tutorial;
	}
}
