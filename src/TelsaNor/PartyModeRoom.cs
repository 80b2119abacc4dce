/*
 * Holds party-mode room state. updateRoomInfosByJson reads the server's room description, sets
 * controller and song, adds the local user and, for status 1 or 2, sets that user's coach. The
 * status decides which pages PageController shows, and AdvanceStatusTo re-runs that page transfer.
 * Each player's coach lives in their PartyModePlayerRoomInfo. The coaches dictionary keeps a count
 * per coach index, filled through AddCoach or replaced by SetCoaches.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace TelsaNor{
	public class PartyModeRoom : RoomBase{

		private Dictionary<int, int> coaches = new Dictionary<int, int>();

		public PartyModeRoom() {
		}

		public override void updateRoomInfosByJson(JsonData data) {
			base.updateRoomInfosByJson(data);
			string mode = data["mode"].ToString();
			string songID = data["song"].ToString();
			string region = data["region"].ToString();
			string serviceID = data["serviceID"].ToString();
			string roomOwner = data["roomOwner"].ToString();
			string roomCreator = data["roomCreator"].ToString();
			string screenID = data["screenID"].ToString();
			string television = data["television"].ToString();
			// coach and unlockedSongs go through BasicFunc helpers, with a default of 1 for coach;
			// the other fields are read directly from the JSON.
			int coach = BasicFunc.readAsInt(data, "coach", 1);
			JsonData unlockedSongs = BasicFunc.readJson(data, "unlockedSongs");
			GameMode gameMode = EnumNameInProtocolHelper.ToGameMode(mode);
			float startTime = float.Parse(data["startTime"].ToString());
			int threshold = int.Parse(data["threshold"].ToString());
			bool showLeaderboard = bool.Parse(data["showLeaderboard"].ToString());
			SetControllerID(roomOwner);
			SetSongID(songID);
			// The local user starts with coach -1, which InitPlayerCoachByServer below overwrites
			// only for status 1 or 2.
			AddPlayer(PartyModePlayerRoomInfo.CreateSelf());
			SetRoomUnlockedSongs(unlockedSongs);
			int roomStatus = int.Parse(data["status"].ToString());
			if (roomStatus == 1 || roomStatus == 2) {
				InitPlayerCoachByServer(Singleton<UserManager>.GetInstance().GetID(), songID, coach);
			}
			// status is assigned last, and no page transfer happens here; AdvanceStatusTo is what
			// triggers one.
			status = roomStatus;
		}

		public void transferUIAccoudingToStatus() {
			List<PageEnum> pages = new List<PageEnum>();
			switch (status) {
				case 1:
					pages.Add(PageEnum.CHOOSE_AVATAR);
					pages.Add(PageEnum.CHOOSE_COACH);
					break;
				case 2:
					pages.Add(PageEnum.CHOOSE_AVATAR);
					pages.Add(PageEnum.CHOOSE_COACH);
					pages.Add(PageEnum.PLAYING);
					break;
				default:
					pages.Add(PageEnum.CHOOSE_AVATAR);
					break;
			}
			Singleton<PageController>.GetInstance().transferToNewPage(pages, null);
		}

		public override void AdvanceStatusTo(int newStatus) {
			base.AdvanceStatusTo(newStatus);
			transferUIAccoudingToStatus();
		}

		public override void AddPlayer(JsonData data) {
			var playerID = data["id"].ToString();
			if (players.ContainsKey(playerID)) {
				return;
			}
			var info = new PartyModePlayerRoomInfo();
			info.id = playerID;
			// coach is required in player JSON, while ready falls back to false when absent.
			var coach = int.Parse(data["coach"].ToString());
			info.coach = coach;
			if (data.Keys.Contains("ready")) {
				var ready = bool.Parse(data["ready"].ToString());
				info.ready = ready;
			} else {
				info.ready = false;
			}
			base.AddPlayer(info);
		}

		public void SetPlayerCoach(string playerID, int coach) {
			var info = GetPlayer(playerID) as PartyModePlayerRoomInfo;
			if (info != null) {
				info.coach = coach;
			}
		}

		public void InitPlayerCoachByServer(string playerID, string songID, int initCoachIndex) {
			int coach = initCoachIndex;
			SongDataInfo song = Singleton<SongData>.GetInstance().GetSong(songID);
			if (song == null) {
				Debug.LogWarning("invalid song ID : " + songID);
				return;
			}
			// For three-coach songs the server's indices 1 and 2 are swapped, so 1 becomes 2 and 2
			// becomes 1, while 3 or any other value passes through unchanged.
			if (song.coachCount == 3) {
				if (coach == 1 || coach == 2) {
					coach = 3 - coach;
				}
			}
			var info = GetPlayer(playerID) as PartyModePlayerRoomInfo;
			if (info != null) {
				info.coach = coach;
			}
		}

		public override int GetCoach(string playerID) {
			var info = GetPlayer(playerID) as PartyModePlayerRoomInfo;
			if (info == null) {
				Debug.LogWarning("no player [" + playerID + "]");
				// An unknown player gets coach 1 instead of an error.
				return 1;
			}
			return info.coach;
		}

		public void SetCoaches(Dictionary<int, int> coaches) {
			// The given dictionary is stored as is and sent with CoachChanged, so later AddCoach
			// calls change the same object that listeners and RoomCoaches hold.
			this.coaches = coaches;
			Singleton<EventManager>.GetInstance().SendEvent(EventSignal.CoachChanged, new SimpleObject<Dictionary<int, int>>(coaches));
		}

		public override void SetSongID(string songID) {
			base.SetSongID(songID);
		}

		public void AddCoach(int coachIndex) {
			if (!coaches.ContainsKey(coachIndex)) {
				// Missing indices start at 0, so the first AddCoach(2) leaves coaches[2] at 1.
				coaches[coachIndex] = 0;
			}
			coaches[coachIndex] = coaches[coachIndex] + 1;
		}

		public List<PartyModePlayerRoomInfo> GetPlayerListByCoach(int coachIndex) {
			List<PartyModePlayerRoomInfo> list = new List<PartyModePlayerRoomInfo>();
			foreach (var p in players) {
				// Every player is expected to be a PartyModePlayerRoomInfo here.
				var info = p.Value as PartyModePlayerRoomInfo;
				if (info.coach == coachIndex) {
					list.Add(info);
				}
			}
			return list;
		}

		public Dictionary<int, int> RoomCoaches {
			get {
				return coaches;
			}
		}
	}
}
