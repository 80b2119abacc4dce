/*
 * Keeps a per-move score record for each player in one dance game and writes it to text files when
 * the game ends. The constructor subscribes to three events. Game start builds a fresh GameLog for
 * the current song, and each player is registered once the player cache returns their info. Score
 * events fill the matching move slot. Game end writes one file per player into a folder named
 * after the start time, then drops the log. Scores that arrive before a player's info callback has
 * run are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using LitJson;

public class DanceScoreLogManager : Singleton<DanceScoreLogManager> {
	
	public class ScoreLog {
		public int moveNumber;
		public string moveName;
		/// <summary>
		/// A score of -1 and the rating "null" mark a move that never received a score; they are
		/// written to the file unchanged.
		/// </summary>
		public int score = -1;
		public string rating = "null";
	}
	
	public class PlayerLog {
		public string id;
		public string name;
		public int coach;
		public List<ScoreLog> scoreLogs = new List<ScoreLog>();
		
		/// <summary>
		/// Move numbers are 1-based: move 1 reads index 0, and a number past the last move returns
		/// null.
		/// </summary>
		private ScoreLog GetScoreLog(int moveNumber) {
			if (moveNumber-1 >= scoreLogs.Count) {
				return null;
			}
			
			return scoreLogs[moveNumber-1];
		}
		
		/// <summary>
		/// Unknown move numbers are ignored; a second score for the same move overwrites the first.
		/// </summary>
		public void Add(int moveNumber, int score, string rating) {
			ScoreLog log = GetScoreLog(moveNumber);
			if (log == null) {
				return;
			}
			
			log.score = score;
			log.rating = rating;
		}
		
		public void Init(string id, string name, int coach, string songID) {
			this.id = id;
			this.name = name;
			this.coach = coach;
			// Clearing first lets Init run again on the same object. One slot is then made per
			// entry in the coach's move list for the song, numbered from 1 so the slots line up
			// with GetScoreLog.
			scoreLogs.Clear();
			
			JsonData moveJsons = Singleton<SongData>.GetInstance().GetSongMoveJson(songID, coach);
			
			for (int index = 0; index < moveJsons.Count; index++) {
				ScoreLog log = new ScoreLog();
				log.moveNumber = index+1;
				log.moveName = moveJsons[index]["name"].ToString();
				scoreLogs.Add(log);
			}
		}
	}
	
	public class GameLog {
		public string songID;
		public string startTimeString;
		public Dictionary<string, PlayerLog> playerLogs = new Dictionary<string, PlayerLog>();
		
		public GameLog() {
			// Slashes, colons and spaces become underscores so the time can be part of a folder
			// name, e.g. "d/m/y h:m:s" becomes "d_m_y_h_m_s".
			startTimeString = System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString();
			startTimeString = startTimeString.Replace("/", "_");
			startTimeString = startTimeString.Replace(":", "_");
			startTimeString = startTimeString.Replace(" ", "_");
		}
		
		public void RegisterPlayer(string id, string name, int coach) {
			PlayerLog playerLog = new PlayerLog();
			// songID must already be set, since Init loads the move list from it; registering the
			// same id again replaces the earlier log.
			playerLog.Init(id, name, coach, songID);
			playerLogs[id] = playerLog;
		}
		
		public PlayerLog GetPlayerLog(string id) {
			if (playerLogs.ContainsKey(id)) {
				return playerLogs[id];
			}
			else {
				return null;
			}
		}
	}
	
	private GameLog currentGameLog;
	
	private DanceScoreLogManager() {
		EventManager.RegisterEvent(this, EventSignal.DanceGameStart, OnGameStart);
		EventManager.RegisterEvent(this, EventSignal.ScoreAdded, OnScoreAdded);
		EventManager.RegisterEvent(this, EventSignal.DanceGameEnd, OnGameEnd);
	}
		
	private void OnGameStart(BaseObject obj) {
		GameManagerBase gameManagerBase = GameManagerBase.GetCurrentManager();
		if (gameManagerBase == null) {
			return;
		}
		
		TelsaNor.Game danceGame = gameManagerBase.GetCurrentGame() as TelsaNor.Game;
		if (danceGame == null) {
			return;
		}
				
		GameStart(danceGame.SongID, danceGame.GetPlayers());
	}
	
	private void OnScoreAdded(BaseObject obj) {
		ScoreAddedData data = obj as ScoreAddedData;
		// The rating is stored in its server-name form, and that is the text that appears in the
		// file.
		AddScore(data.playerID, data.moveNumber, data.addScore, EnumNameInProtocolHelper.ToServerName(data.rating));
	}
	
	private void OnGameEnd(BaseObject obj) {
		GameEnd();
	}
	
	private void GameStart(string songID, Dictionary<string, PlayerGameInfoBase> players) {
		currentGameLog = new GameLog();
		currentGameLog.songID = songID;
		
		foreach (KeyValuePair<string, PlayerGameInfoBase> pair in players) {
			TelsaNor.PlayerGameInfo player = pair.Value as TelsaNor.PlayerGameInfo;
			string playerID = player.id;
			
			// playerID and player are declared inside the loop, so each callback keeps its own
			// player; the callback writes into whichever currentGameLog exists when it runs.
			Singleton<PlayersCache>.GetInstance().GetPlayerInfo(playerID, delegate(PlayerInfoBase info) {
				currentGameLog.RegisterPlayer(playerID, info.playerName, player.coach);
			});
		}
	}
	
	private void AddScore(string playerID, int moveNumber, int score, string rating) {
		if (currentGameLog == null) {
			return;
		}
				
		PlayerLog playerLog = currentGameLog.GetPlayerLog(playerID);
		if (playerLog == null) {
			return;
		}
		
		playerLog.Add(moveNumber, score, rating);
	}
	
	private void GameEnd() {
		PrintGameLog();
	}
	
	private string GetRootPath() {
		return Application.persistentDataPath + "/GameScoreLog/";
	}
	
	private void PrintGameLog() {
		if (currentGameLog == null) {
			return;
		}
		
		string gameFolder = GetRootPath() + "GameLog_" + currentGameLog.startTimeString;
		FileManager.CreateDirectory(gameFolder);
		
		
		foreach (KeyValuePair<string, PlayerLog> pair in currentGameLog.playerLogs) {
			PrintPlayerLog(gameFolder, pair.Value);
		}
		// Clearing the log stops later scores from being recorded and keeps a second end event
		// from writing the files again.
		currentGameLog = null;
	}
	
	private void PrintPlayerLog(string folder, PlayerLog playerLog) {
		string path = folder + "/PlayerLog_" + playerLog.id + ".txt";
		
		// CreateText replaces any file of the same name; write errors are swallowed, and the using
		// block still disposes the writer.
		using(StreamWriter sw = File.CreateText(path)) {
			try {
				sw.WriteLine("player name : " + playerLog.name);
				// Printed as coach minus one under a file-index label, e.g. coach 2 is written as
				// 1.
				sw.WriteLine("player move file index : " + (playerLog.coach-1));
				sw.WriteLine(string.Empty);
				sw.WriteLine(" ================= score =================");
				for (int index = 0; index < playerLog.scoreLogs.Count; index++) {
					PrintScoreLog(sw, playerLog.scoreLogs[index]);
				}
				
				sw.Flush();
				sw.Close();
			}
			catch (System.Exception) {
			}
		}
	}
	
	private void PrintScoreLog(StreamWriter streamWriter, ScoreLog scoreLog) {
		// D3 pads the move number to three digits: move 7 with score 850 and rating X prints as
		// "007. <name> 850 X".
		string log = string.Format("{0:D3}. {1} {2} {3}", scoreLog.moveNumber, scoreLog.moveName, scoreLog.score, scoreLog.rating);
		streamWriter.WriteLine(log);
	}
}
