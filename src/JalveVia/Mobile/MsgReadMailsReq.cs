/*
 * Carries a list of ID strings; the list itself starts null until assigned.
 */
namespace JalveVia.Mobile
{

	using System.Collections.Generic;
	using LitJson;

	class MsgReadMailsReq : MessageSend {
		public List<string> ids;

	}
}
