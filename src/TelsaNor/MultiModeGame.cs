/*
 * Multiplayer game built from server JSON. Init reads the start time, song id and players array,
 * and creates one MultiModePlayerGameInfo per entry with a checked coach index. It also sets the
 * game duration from the song data. Each added player is also looked up in gameShowResultData.
 * When a player's dance ends, their final score is stored there and DanceGameEnd is sent.
 */
using UnityEngine;
using LitJson;

namespace TelsaNor
{
    public class MultiModePlayerGameInfo : PlayerGameInfo, IIndex
    {
        public int slot;

        public int GetIndex()
        {
            // Slots are 1-based, so slot 1 maps to index 0.
            return slot - 1;
        }
    }

    public class MultiModeGame : Game
    {
        public void Init(JsonData data, RoomBase room = null)
        {
            MultiModeRoom multiRoom = room as MultiModeRoom;

            // A room can force one coach for every player; -1 means no forced coach, and each
            // player keeps the default of 1.
            int forceCoach = room != null ? multiRoom.GetForceCoach() : -1;

            // Both start-time fields get the same parsed millisecond value.
            gameStartTimeMsNoAdjust = gameStartTimeMs = long.Parse(data["startTime"].ToString());

            songID = data["song"].ToString();
            SongDataInfo song = Singleton<SongData>.GetInstance().GetSong(songID);
            int songCoachCount = song.coachCount;

            playerGameInfos.Clear();
            JsonData playersData = data["players"];
            for (int i = 0, count = playersData.Count; i < count; i++)
            {
                MultiModePlayerGameInfo playerInfo = CreatePlayerGameInfo(playersData[i]);

                if (forceCoach != -1)
                {
                    playerInfo.coach = forceCoach;
                }

                // The coach must lie in 1..coachCount for the song; for example, with 3 coaches a
                // forced coach of 4 logs a warning and falls back to 1.
                if (playerInfo.coach <= 0 || playerInfo.coach > songCoachCount)
                {
                    Debug.LogWarning("invalid coach index " + playerInfo.coach);
                    playerInfo.coach = 1;
                }
                AddPlayer(playerInfo);
            }
            SongDataInfo songData = Singleton<SongData>.GetInstance().GetSong(songID);
            gameDuration = songData.songDuration;
            Debug.Log("Game init success. " + playersData.Count + " players");
        }

        MultiModePlayerGameInfo CreatePlayerGameInfo(JsonData data)
        {
            MultiModePlayerGameInfo result = new MultiModePlayerGameInfo();
            result.id = data["id"].ToString();
            result.slot = int.Parse(data["slot"].ToString());
            result.coach = 1;
            return result;
        }

        public override void AddPlayer(PlayerGameInfoBase player)
        {
            base.AddPlayer(player);
            // Each new player is also looked up in gameShowResultData by id; the return value is
            // not used.
            gameShowResultData.GetPlayer(player.id);
        }

        public override void PlayerDanceEnd(string playerID, BaseObject info)
        {
            base.PlayerDanceEnd(playerID, info);

            // The info passed in must be a GameEndScoreInfo, whose final score is stored as the
            // player's result.
            GameEndScoreInfo scoreInfo = info as GameEndScoreInfo;
            gameShowResultData.SetPlayer(playerID, scoreInfo.finalScore);

            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.DanceGameEnd, null);
        }
    }
}
