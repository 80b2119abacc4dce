/*
 * A room entry for a party-mode player with a coach; CreateSelf makes the local user's entry,
 * marked ready and with coach -1.
 */
using UnityEngine;

namespace TelsaNor{
	public class PartyModePlayerRoomInfo : PlayerRoomInfoBase{

		public int coach;

		public PartyModePlayerRoomInfo() {
		}

		public static PartyModePlayerRoomInfo CreateSelf() {
			PartyModePlayerRoomInfo info = new PartyModePlayerRoomInfo();
			info.id = Singleton<UserManager>.GetInstance().GetID();
			info.coach = -1;
			info.ready = true;
			return info;
		}
	}
}
