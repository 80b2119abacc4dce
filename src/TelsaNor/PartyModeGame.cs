/*
 * Builds a party-mode game from a start time, song ID and room. It falls back to SongData's
 * default song when the server's song is missing. It then creates one PlayerGameInfo per room
 * player, carrying that player's ID and coach, and takes the game duration from the chosen song.
 */
using UnityEngine;
using LitJson;

namespace TelsaNor{
	public class PartyModeGame : Game{

		public PartyModeGame() {
			
		}

		public void Init(long startTime, string songID, RoomBase room) {
			// Both the adjusted and the unadjusted start time begin equal to the given start time.
			gameStartTimeMsNoAdjust = gameStartTimeMs = startTime;
			this.songID = songID;

			var song = Singleton<SongData>.GetInstance ().GetSong (songID);
			//容错处理
			if(song == null) {
				var defaultSongInfo = Singleton<SongData>.GetInstance ().GetDefaultSong ();
				NotifyPanel.SendTestNotify ("the song [" + songID + "] from server doesn't exist in your device.So change to default song [" + defaultSongInfo.songID + "]");
				song = Singleton<SongData>.GetInstance ().GetSong (defaultSongInfo.songID);
			}

			var coachCount = song.coachCount;
			playerGameInfos.Clear ();

			var roomPlayers = room.GetPlayers ();
			foreach(var p in roomPlayers){
				// Each room entry is cast to PartyModePlayerRoomInfo, so the room is expected to
				// hold entries of that type.
				PlayerGameInfo playerInfo = CreatePlayerGameInfo(p.Value as PartyModePlayerRoomInfo);
				AddPlayer(playerInfo);
			}

			// The duration is read from the song chosen above, which may be the fallback song.
			SongDataInfo songData = song;
			gameDuration = songData.songDuration;

			Debug.Log("Game init success. "+roomPlayers.Count+" players");
		}

		PlayerGameInfo CreatePlayerGameInfo(PartyModePlayerRoomInfo info){
			PlayerGameInfo playerInfo = new PlayerGameInfo();
			playerInfo.id = info.id;
			playerInfo.coach = info.coach;
			return playerInfo;
		}
	}
} 
