/*
 * Handles the server's replies and pushed notices for a shared party-mode dance room and turns
 * them into changes to the room, game and player state on the client. Init pairs each message name
 * with a handler on the ThreadHelperBase singleton. Each handler receives the server reply as data
 * and the request that was sent as send. The create, connect and join replies share one path: open
 * the room by its _id, load it from the JSON, start a game if the room is already at status 2,
 * then switch the UI. The notices keep the room in step with other players: the player list, the
 * owner, the chosen song, the dance start and end, and the unlocked songs.
 */
using System;
using System.Collections.Generic;
using GALVONEXLib;
using LitJson;
using UnityEngine;

namespace AlleRio
{
	public class PartyModeThreadHelper : Singleton<PartyModeThreadHelper>
	{
		private static NotifyButtonFunc pf;

		public PartyModeThreadHelper()
		{
		}

		/// <summary>
		/// ThreadHelper is initialised first, then each message name is registered with its
		/// handler. Only connectScreen gets an error handler; the others pass null. Replies that
		/// arrive before this runs never reach these methods.
		/// </summary>
		public void Init()
		{
			Singleton<ThreadHelper>.GetInstance().Init();
			ThreadHelperBase instance = Singleton<ThreadHelperBase>.GetInstance();
			instance.RegisterResponse("selectSong", new ThreadHelperBase.ResponseFunc(this.OnResponseSelectSong), null);
			instance.RegisterResponse("createRoom", new ThreadHelperBase.ResponseFunc(this.OnResponseCreateRoom), null);
			instance.RegisterResponse("closeRoom", new ThreadHelperBase.ResponseFunc(this.onResponseCloseRoom), null);
			instance.RegisterResponse("setCoach", new ThreadHelperBase.ResponseFunc(this.OnResponseSetCoach), null);
			instance.RegisterResponse("connectScreen", new ThreadHelperBase.ResponseFunc(this.OnResponseLinkScreen), new ThreadHelperBase.ResponseFunc(this.OnResponseLinkScreenError));
			instance.RegisterResponse("joinRoom", new ThreadHelperBase.ResponseFunc(this.OnResponseJoinRoom), null);
			instance.RegisterResponse("leaveRoom", new ThreadHelperBase.ResponseFunc(this.OnResponseLeaveRoom), null);
			instance.RegisterResponse("notifyJoinRoom", new ThreadHelperBase.ResponseFunc(this.OnNotifyJoinRoom), null);
			instance.RegisterResponse("notifyRoomClose", new ThreadHelperBase.ResponseFunc(this.OnNotifyCloseRoom), null);
			instance.RegisterResponse("notifyLeaveRoom", new ThreadHelperBase.ResponseFunc(this.OnNotifyLeaveRoom), null);
			instance.RegisterResponse("notifyOwner", new ThreadHelperBase.ResponseFunc(this.OnNotifyOwner), null);
			instance.RegisterResponse("notifySelectSong", new ThreadHelperBase.ResponseFunc(this.OnNotifySelectSong), null);
			instance.RegisterResponse("notifyStartDance", new ThreadHelperBase.ResponseFunc(this.OnNotifyStartDance), null);
			instance.RegisterResponse("notifyDanceEnd", new ThreadHelperBase.ResponseFunc(this.OnNotifyDanceEnd), null);
			instance.RegisterResponse("notifyUnlockedSongs", new ThreadHelperBase.ResponseFunc(this.OnNotifyUnlockedSongs), null);
		}

		private void OnResponseSelectSong(JsonData data, JsonData send)
		{
			// Nothing happens unless the reply status is OK. The song comes from the request that
			// was sent, because the reply carries only the status.
			string status = data["status"].ToString();
			if (status == "OK")
			{
				string song = send["song"].ToString();
				// An empty song name means the selection was cleared. The room status is left as
				// it is.
				if (song == string.Empty)
				{
					Debug.Log("unselect song");
					return;
				}
				GameManager.GetInstance().SelectSong(song);
				TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
				// Choosing a song moves the room to status 1. OnNotifySelectSong does the same
				// when another client picks the song.
				partyModeRoom.AdvanceStatusTo(1);
			}
		}

		private void OnResponseCreateRoom(JsonData data, JsonData send)
		{
			// int.Parse throws if _id is missing or is not an integer.
			int roomID = int.Parse(data["_id"].ToString());
			TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().OpenRoom(roomID) as TelsaNor.PartyModeRoom;
			partyModeRoom.updateRoomInfosByJson(data);
			int status = partyModeRoom.status;
			// Status 2 is the dancing state, which OnNotifyStartDance also sets. A player who
			// enters a room already in that state gets a game built from the reply's startTime and
			// song, and it is handed to GameManager. transferUIAccoudingToStatus runs for every
			// status.
			if (status == 2)
			{
				TelsaNor.PartyModeGame partyModeGame = new TelsaNor.PartyModeGame();
				partyModeGame.Init(long.Parse(data["startTime"].ToString()), data["song"].ToString(), partyModeRoom);
				GameManager.GetInstance().GameReady(partyModeGame);
			}
			partyModeRoom.transferUIAccoudingToStatus();
		}

		private void onResponseCloseRoom(JsonData data, JsonData send)
		{
			string status = data["status"].ToString();
			if (status == "OK")
			{
				GameManager.GetInstance().CloseRoom();
				DanceGlobal.GetInstance().TransferPageWhenLeavingRoom();
			}
		}

		private void OnResponseSetCoach(JsonData data, JsonData send)
		{
			string status = data["status"].ToString();
			if (status == "OK")
			{
				// The coach number is read from the request and applied to the local user's ID.
				int coach = int.Parse(send["coach"].ToString());
				TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
				// The as cast gives null when no room is open or the open room is not a party-mode
				// room. In either case the change is dropped.
				if (partyModeRoom != null)
				{
					partyModeRoom.SetPlayerCoach(Singleton<UserManager>.GetInstance().GetID(), coach);
				}
			}
		}

		private void OnResponseLinkScreenError(JsonData data, JsonData send)
		{
			// Only the invalid.connection_id error is handled here. Other error types pass through
			// this method without effect.
			string errorType = ThreadHelperBase.GetErrorType(data);
			if (errorType == "invalid.connection_id")
			{
				string connectionID = BasicFunc.readAsString(send, "connectionID", string.Empty);
				// The notice shows the connection ID taken from the request. Pressing OK sends
				// QRScanLinkError so that listeners can react to the failed scan.
				NotifyPanel.SendNotify("房间[" + connectionID + "]不存在", -1f, null).AddOKButton(delegate
				{
					Singleton<EventManager>.GetInstance().SendEvent(EventSignal.QRScanLinkError, null, false);
				});
			}
		}

		private void OnResponseLinkScreen(JsonData data, JsonData send)
		{
			// Follows the same path as OnResponseCreateRoom: open the room, load it from JSON,
			// start the game at status 2, then update the UI.
			int roomID = int.Parse(data["_id"].ToString());
			TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().OpenRoom(roomID) as TelsaNor.PartyModeRoom;
			partyModeRoom.updateRoomInfosByJson(data);
			int status = partyModeRoom.status;
			if (status == 2)
			{
				TelsaNor.PartyModeGame partyModeGame = new TelsaNor.PartyModeGame();
				partyModeGame.Init(long.Parse(data["startTime"].ToString()), data["song"].ToString(), partyModeRoom);
				GameManager.GetInstance().GameReady(partyModeGame);
			}
			partyModeRoom.transferUIAccoudingToStatus();
		}

		private void OnResponseJoinRoom(JsonData data, JsonData send)
		{
			// Follows the same path as OnResponseCreateRoom and OnResponseLinkScreen.
			int roomID = int.Parse(data["_id"].ToString());
			TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().OpenRoom(roomID) as TelsaNor.PartyModeRoom;
			partyModeRoom.updateRoomInfosByJson(data);
			int status = partyModeRoom.status;
			if (status == 2)
			{
				TelsaNor.PartyModeGame partyModeGame = new TelsaNor.PartyModeGame();
				partyModeGame.Init(long.Parse(data["startTime"].ToString()), data["song"].ToString(), partyModeRoom);
				GameManager.GetInstance().GameReady(partyModeGame);
			}
			partyModeRoom.transferUIAccoudingToStatus();
		}

		private void OnResponseLeaveRoom(JsonData data, JsonData send)
		{
			string status = data["status"].ToString();
			if (status == "OK")
			{
				// Leaving the room is handled on the client exactly like closing it: drop the room
				// and move to the page used after leaving.
				GameManager.GetInstance().CloseRoom();
				DanceGlobal.GetInstance().TransferPageWhenLeavingRoom();
			}
		}

		private void onResponseStartDance(JsonData data, JsonData send)
		{
		}

		private void OnResponseDanceEnd(JsonData data, JsonData send)
		{
		}

		private void OnNotifyJoinRoom(JsonData data, JsonData send)
		{
			// The as cast gives null if the current room is missing or is not a party-mode room.
			TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
			if (partyModeRoom == null)
			{
				Debug.LogWarning("no room");
				return;
			}
			bool unlockedSongsGiven = false;
			// Unlocked songs are only replaced when the notice carries them, and the player list
			// likewise. unlockedSongsGiven, dancerCount and hashSet are computed but not used here.
			if (data.Keys.Contains("unlockedSongs"))
			{
				partyModeRoom.SetRoomUnlockedSongs(BasicFunc.readJson(data, "unlockedSongs"));
				unlockedSongsGiven = true;
			}
			int dancerCount = int.Parse(BasicFunc.readAsString(data, "dancerCount", "0"));
			if (data.Keys.Contains("players"))
			{
				HashSet<string> hashSet = new HashSet<string>();
				JsonData jsonData = BasicFunc.readJson(data, "players");
				// SetPlayers receives the whole players array from the notice.
				partyModeRoom.SetPlayers(jsonData);
			}
		}

		private void OnNotifyCloseRoom(JsonData data, JsonData send)
		{
			int roomID = int.Parse(data["roomID"].ToString());
			// Whatever room is current is closed, whatever roomID the notice carries.
			GameManager.GetInstance().CloseRoom();
			DanceGlobal.GetInstance().TransferPageWhenLeavingRoom();
		}

		private void OnNotifyLeaveRoom(JsonData data, JsonData send)
		{
			string sender = data["sender"].ToString();
			JsonData unlockedSongs = BasicFunc.readJson(data, "unlockedSongs");
			// If the sender is the local user, the room is closed and the page changes. Otherwise
			// only that player is removed.
			if (sender == Singleton<UserManager>.GetInstance().GetID())
			{
				GameManager.GetInstance().CloseRoom();
				DanceGlobal.GetInstance().TransferPageWhenLeavingRoom();
			}
			else
			{
				GameManager.GetInstance().PlayerLeft(sender);
			}
			// The room is read again after the branch and checked for null before the unlocked
			// songs are applied.
			RoomBase room = GameManager.GetInstance().GetRoom();
			if (room != null)
			{
				room.SetRoomUnlockedSongs(unlockedSongs);
			}
		}

		private void OnNotifyOwner(JsonData data, JsonData send)
		{
			string roomOwner = data["roomOwner"].ToString();
			JsonData unlockedSongs = BasicFunc.readJson(data, "unlockedSongs");
			float serverTime = float.Parse(data["_serverTime"].ToString());
			TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
			// The new owner becomes the room's controller. The unlocked songs list is replaced
			// with the one in the notice.
			partyModeRoom.SetControllerID(roomOwner);
			partyModeRoom.SetRoomUnlockedSongs(unlockedSongs);
		}

		private void OnNotifySelectSong(JsonData data, JsonData send)
		{
			string song = data["song"].ToString();
			if (song == string.Empty)
			{
				Debug.Log("unselect song");
				return;
			}
			// coach falls back to 1 when the notice omits it. The server's coach value is applied
			// to the local user for the chosen song.
			int coach = BasicFunc.readAsInt(data, "coach", 1);
			GameManager.GetInstance().SelectSong(song);
			TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
			partyModeRoom.InitPlayerCoachByServer(Singleton<UserManager>.GetInstance().GetID(), song, coach);
			partyModeRoom.AdvanceStatusTo(1);
		}

		private void OnNotifyStartDance(JsonData data, JsonData send)
		{
			long startTime = long.Parse(data["startTime"].ToString());
			string song = data["song"].ToString();
			TelsaNor.PartyModeGame partyModeGame = new TelsaNor.PartyModeGame();
			// The game is built from the notice's startTime and song and given to GameReady before
			// the room moves to status 2.
			partyModeGame.Init(startTime, song, GameManager.GetInstance().GetRoom());
			GameManager.GetInstance().GameReady(partyModeGame);
			TelsaNor.PartyModeRoom partyModeRoom = GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
			partyModeRoom.AdvanceStatusTo(2);
		}

		private void OnNotifyDanceEnd(JsonData data, JsonData send)
		{
			JsonData jsonData = data["leaderboard"];
			GameManager instance = GameManager.GetInstance();
			TelsaNor.PartyModeGame partyModeGame = instance.GetLatestGame() as TelsaNor.PartyModeGame;
			string localID = Singleton<UserManager>.GetInstance().GetID();
			int rank = -1;
			// The rank is the 1-based position in the server's leaderboard order. The list is not
			// sorted here. If the local player is third, rank is 3. If the player is absent, the
			// rank stays -1.
			for (int i = 0; i < jsonData.Count; i++)
			{
				string playerID = BasicFunc.readString(jsonData[i], "playerID", string.Empty);
				int totalScore = BasicFunc.readAsInt(jsonData[i], "totalScore", 0);
				if (playerID == localID)
				{
					rank = i + 1;
				}
				// Every leaderboard entry is recorded on the latest game. Its total score is also
				// reported to GameManager, and the same value fills both fields of
				// GameEndScoreInfo.
				partyModeGame.AddResult(playerID, totalScore);
				instance.PlayerGameEnd(playerID, new GameEndScoreInfo(totalScore, totalScore));
			}
			// rewardCoin defaults to 0. It is added to the local player's coins and also recorded
			// as a currency reward on the game.
			int rewardCoin = BasicFunc.readAsInt(data, "rewardCoin", 0);
			// energy and energyDanceReward are read but not used anywhere in this method.
			int energy = BasicFunc.readAsInt(data, "Energy", 0);
			int energyDanceReward = BasicFunc.readAsInt(data, "EnergyDanceReward", 0);
			int energyAdded = BasicFunc.readAsInt(data, "EnergyAdded", 0);
			Singleton<UserManager>.GetInstance().CurrentUserPlayer.AddCurrency(CurrencyType.Coin, rewardCoin);
			partyModeGame.AddRewardResult(localID, ItemType.Currency, rewardCoin, CurrencyType.Coin);
			// energyAdded is recorded as an Energy reward. It uses CurrencyType.NULL because it is
			// not a currency.
			partyModeGame.AddRewardResult(localID, ItemType.Energy, energyAdded, CurrencyType.NULL);
			DanceGameStatistic gameStatistic = instance.GetGameStatistic();
			// The rank is stored only if a statistic exists. The DanceGameStatistic event is sent
			// in both cases, with whatever GetGameStatistic returns, and the stamina info is then
			// refreshed from the whole notice.
			if (gameStatistic == null)
			{
				Debug.LogWarning("statistic doesn't exist");
			}
			else
			{
				gameStatistic.rank = rank;
			}
			Singleton<EventManager>.GetInstance().SendEvent(EventSignal.DanceGameStatistic, instance.GetGameStatistic(), false);
			Singleton<StaminaManager>.GetInstance().RefreshStaminaInfo(data);
		}

		private void OnNotifyUnlockedSongs(JsonData data, JsonData send)
		{
			// This uses RoomBase instead of the party-mode type, so the unlocked songs are applied
			// to any kind of room that is open.
			RoomBase room = GameManager.GetInstance().GetRoom();
			if (room == null)
			{
				Debug.LogWarning("no room");
				return;
			}
			room.SetRoomUnlockedSongs(BasicFunc.readJson(data, "unlockedSongs"));
		}
	}
}
