/*
 * Holds region and text, both empty by default, plus account, device and client strings that start
 * null; sex and QCType are nullable, so an unset value differs from zero.
 */
namespace JalveVia.Mobile
{
	using LitJson;

	class MsgHelloReq : MessageSend {
		public string region = string.Empty;
		public string text = string.Empty;
		public string accountType;
		public string name;
		public int? sex;
		public int? QCType;
		public string deviceID;
		public string deviceModel;
		public string OS;
		public string osVersion;
		public string clientVersion;
	}
}
