/*
 * Handles incoming multi-mode server messages. Init initialises ThreadHelper and then registers
 * one handler per message name on the shared ThreadHelperBase. The handlers update the
 * MultiModeRoom held by GameManager (song, forced coach, players), create the game when dancing
 * starts and record each player's end score. They also move PageController to the avatar-room,
 * playing or result page.
 */
using LitJson;
using UnityEngine;
using TelsaNor;

namespace SolnoNor {
    public class MultiModeThreadHelper : Singleton<MultiModeThreadHelper> {
        public MultiModeThreadHelper() {
        }

        public void Init() {
            Singleton<ThreadHelper>.GetInstance().Init();
            RegisterMultiModeResponse();
        }

        private void RegisterMultiModeResponse() {
            ThreadHelperBase threadHelper = Singleton<ThreadHelperBase>.GetInstance();
            threadHelper.RegisterResponse("notifySelectSong", OnNotifySelectSong);
            threadHelper.RegisterResponse("notifyJoinRoom", OnNotifyJoinRoom);
            threadHelper.RegisterResponse("notifyStartDance", OnNotifyStartDance);
            threadHelper.RegisterResponse("getFinalScore", OnResponseGetFinalScore);
            threadHelper.RegisterResponse("notifyDanceEnd", OnNotifyDanceEnd);
        }

        /// <summary>
        /// The song and coach are applied only when the current room is a MultiModeRoom, but
        /// SongSelected is sent either way. coach goes through int.Parse, which throws on
        /// non-numeric text.
        /// </summary>
        private void OnNotifySelectSong(JsonData data, JsonData send) {
            string songID = data["song"].ToString();

            MultiModeRoom mmRoom = GameManager.GetInstance().GetRoom() as MultiModeRoom;
            if(mmRoom != null) {
                mmRoom.SetSongID(songID);

                int coach = int.Parse(data["coach"].ToString());
                mmRoom.SetForceCoach(coach);
            }

            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.SongSelected, new SimpleObject<string>(songID));
        }

        /// <summary>
        /// Every field is parsed before the room is touched. When there is no MultiModeRoom yet,
        /// including when the current room is of another type and the as cast yields null, a room
        /// is opened with the message's ID. An existing room with a different ID only triggers a
        /// warning and then receives the new song, coach and players.
        /// </summary>
        private void OnNotifyJoinRoom(JsonData data, JsonData send) {
            string sender = data["sender"].ToString();
            int roomID = int.Parse(data["_id"].ToString());
            bool isPrivate = bool.Parse(data["private"].ToString());
            string serviceID = data["serviceID"].ToString();
            string song = data["song"].ToString();
            string region = data["region"].ToString();
            JsonData players = data["players"];
            float startTime = float.Parse(data["startTime"].ToString());
            int coach = int.Parse(data["coach"].ToString());

            MultiModeRoom mmRoom = GameManager.GetInstance().GetRoom() as MultiModeRoom;
            if(mmRoom == null) {
                mmRoom = GameManager.GetInstance().OpenRoom(roomID) as MultiModeRoom;

            } else {
                if (mmRoom.GetRoomID() != roomID) {
                    Debug.LogWarning("current room id[" + mmRoom.GetRoomID() + "] is different from new comer's room id[" + roomID + "]");
                }
            }

            mmRoom.SetSongID(song);
            mmRoom.SetForceCoach(coach);
            mmRoom.SetPlayers(players);

            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.MONITOR_AVATAR_ROOM);
        }

        /// <summary>
        /// A start that arrives while a game already exists is ignored with a warning, so only the
        /// first notifyStartDance creates the game.
        /// </summary>
        private void OnNotifyStartDance(JsonData data, JsonData send) {
            if(GameManager.GetInstance().GetCurrentGame() != null) {
                Debug.LogWarning("Game already exist");
                return;
            }

            MultiModeGame game = new MultiModeGame();
            game.Init(data, GameManager.GetInstance().GetRoom());
            GameManager.GetInstance().GameReady(game);

            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.PLAYING);
        }

        private void OnNotifyDanceEnd(JsonData data, JsonData send) {
            string playerID = data["sender"].ToString();
            int total = int.Parse(data["total"].ToString());
            // final falls back to total when the key is absent. Example: {total: 900} records
            // 900/900, and {total: 900, final: 950} records 900/950.
            int final = data.Keys.Contains("final") ? int.Parse(data["final"].ToString()) : total;

            GameManager.GetInstance().PlayerGameEnd(playerID, new GameEndScoreInfo(total, final));
            // Other players' ends are only recorded; the game ends and the result page opens only
            // when the sender is the local user.
            if(playerID == Singleton<UserManager>.GetInstance().GetID()) {
                GameManager.GetInstance().GameEnd();
                Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.GAME_RESULT);
            }
        }

        private void OnResponseGetFinalScore(JsonData data, JsonData send) {
            JsonData playersData = data["players"];
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.GAME_RESULT);
        }
    }
}
