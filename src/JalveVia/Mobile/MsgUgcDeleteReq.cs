/*
 * Carries a list of upload ID strings; the list starts null until assigned.
 */
namespace JalveVia.Mobile
{

	using System.Collections.Generic;
	using LitJson;

	class MsgUgcDeleteReq : MessageSend {
		public List<string> uploadIDs;

	}
}
