/*
 * Handles server replies and pushes for multiplayer rooms. Init registers each handler on the
 * ThreadHelperBase singleton under a MessageHelper function name, so Init must run before those
 * messages arrive. The handlers update the room held by GameManager, send a follow-up ready
 * request, start or end the game and switch pages. Numeric and boolean fields are read through
 * their text form with the Int32, Single and Boolean Parse methods, which throw on text that does
 * not parse.
 */
using UnityEngine;
using System;
using System.Security.AccessControl;
using TelsaNor;
using LitJson;

namespace AlleRio
{
    public class MultiModeThreadHelper:Singleton<MultiModeThreadHelper>
    {
        /// <summary>
        /// ThreadHelper is initialized before any handler is registered on the ThreadHelperBase
        /// singleton.
        /// </summary>
        public void Init()
        {
            Singleton<ThreadHelper>.GetInstance().Init();
            ThreadHelperBase threadHelper = Singleton<ThreadHelperBase>.GetInstance();
            threadHelper.RegisterResponse(MessageHelper.FUNC_LINK_SCREEN, OnResponseLinkScreen);
            threadHelper.RegisterResponse(MessageHelper.FUNC_SELECT_SONG, OnResponseSelectSong);
            threadHelper.RegisterResponse(MessageHelper.FUNC_JOIN_ROOM, OnResponseJoinRoom);
            threadHelper.RegisterResponse(MessageHelper.FUNC_DANCE_END, OnResponseDanceEnd);
            threadHelper.RegisterResponse(MessageHelper.FUNC_NOTIFY_SELECT_SONG, OnNotifySelectSong);
            threadHelper.RegisterResponse(MessageHelper.FUNC_NOTIFY_JOIN_ROOM, OnNotifyJoinRoom);
            threadHelper.RegisterResponse(MessageHelper.FUNC_NOTIFY_START_DANCE, OnNotifyStartDance);
        }

        /// <summary>
        /// Any link-screen reply moves to the matching page; the reply data is not read.
        /// </summary>
        void OnResponseLinkScreen(LitJson.JsonData data, LitJson.JsonData send)
        {
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.MATCHING);
        }

        /// <summary>
        /// Acts only when the current room is a MultiModeRoom. The coach value is parsed from its
        /// text form and forced on the room.
        /// </summary>
        void OnResponseSelectSong(LitJson.JsonData data, LitJson.JsonData send)
        {
            MultiModeRoom room = GameManager.GetInstance().GetRoom() as MultiModeRoom;
            if (room != null)
            {
                int coachID = System.Int32.Parse(data["coach"].ToString());
                room.SetForceCoach(coachID);
            }
        }

        /// <summary>
        /// Parses the whole reply before changing any state, so a value that fails to parse throws
        /// before the room is opened. Only the roomID, song and players are applied. The room
        /// returned by OpenRoom is cast with as, so OpenRoom must return a MultiModeRoom for the
        /// calls that follow.
        /// </summary>
        void OnResponseJoinRoom(LitJson.JsonData data, LitJson.JsonData send)
        {
            int roomID = System.Int32.Parse(data["_id"].ToString());
            bool privateRoom = System.Boolean.Parse(data["private"].ToString());
            string serviceID= data["serviceID"].ToString();
            string songID= data["song"].ToString();
            string modeServerName= data["mode"].ToString();
            GameMode mode = EnumNameInProtocolHelper.ToGameMode(modeServerName);
            string region= data["region"].ToString();
            JsonData players= data["players"];
            float startTime= System.Single.Parse(data["startTime"].ToString());
            int forcedCoachID= System.Int32.Parse(data["coach"].ToString());

            MultiModeRoom room = GameManager.GetInstance().OpenRoom(roomID) as MultiModeRoom;
            room.SetSongID(songID);

            for (int i = 0, count = players.Count; i < count; i++)
            {
                string playerID = BasicFunc.readAsString(players[i], "_id", string.Empty);
            }

            room.SetPlayers(players);

            // In CASUAL mode the client marks itself ready with coach 1 immediately, through the
            // current MessageHelper and ConnectionManager.
            GameMode gameMode = GameManager.GetInstance().GetGameMode();
            switch (gameMode)
            {
            case GameMode.CASUAL:
                {
                    string setReadyMsg = MessageHelper.GetInstance().createSetReadyObject(true, 1);
                    ConnectionManager.GetInstance().SendMsg(setReadyMsg);
                }
                break;
            }
        }

        /// <summary>
        /// Requires the latest game to be a MultiModeGame. The local player's final value is stored
        /// as the result and passed as both GameEndScoreInfo arguments, so a final of 850 gives
        /// GameEndScoreInfo(850, 850). The game then ends before the result page opens.
        /// </summary>
        void OnResponseDanceEnd(LitJson.JsonData data, LitJson.JsonData send)
        {
			GameManager gameManager = GameManager.GetInstance();
			MultiModeGame game = gameManager.GetLatestGame() as MultiModeGame;
			string playerID = Singleton<UserManager>.GetInstance().GetID();
			int final = System.Int32.Parse(data["final"].ToString());
			int total = System.Int32.Parse(data["total"].ToString());
			game.AddResult(playerID, final);
            gameManager.PlayerGameEnd(playerID, new GameEndScoreInfo(final, final));
            gameManager.GameEnd();
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.GAME_RESULT);
        }

        /// <summary>
        /// The song and coach are stored only if a multi-mode room exists, but the SongSelected
        /// event is sent either way.
        /// </summary>
        void OnNotifySelectSong(LitJson.JsonData data, LitJson.JsonData send)
        {
            string song= data["song"].ToString();

            MultiModeRoom room = GameManager.GetInstance().GetRoom() as MultiModeRoom;
            if (room != null)
            {
                room.SetSongID(song);
                // The coach the server sent is applied.
                int coachID = System.Int32.Parse(data["coach"].ToString());
                room.SetForceCoach(coachID);
            }

            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.SongSelected, new SimpleObject<string>(song));
        }

        /// <summary>
        /// Updates the room GameManager already holds rather than opening one, so a room must
        /// exist. The song, forced coach and player list are replaced from the push.
        /// </summary>
        void OnNotifyJoinRoom(LitJson.JsonData data, LitJson.JsonData send)
        {
            string sender= data["sender"].ToString();
            int roomID= System.Int32.Parse(data["_id"].ToString());
            bool privateRoom= System.Boolean.Parse(data["private"].ToString());
            string serviceID= data["serviceID"].ToString();
            string songID= data["song"].ToString();
            string region= data["region"].ToString();
            JsonData players = data["players"];
            float startTime= System.Single.Parse(data["startTime"].ToString());
            int forcedCoachID= System.Int32.Parse(data["coach"].ToString());

            MultiModeRoom room = GameManager.GetInstance().GetRoom() as MultiModeRoom;

            room.SetSongID(songID);
            room.SetForceCoach(forcedCoachID);
            room.SetPlayers(players);
        }

        /// <summary>
        /// Builds a new game from the push data and the current room and hands it to GameManager as
        /// ready; only after that is the playing page shown.
        /// </summary>
        void OnNotifyStartDance(LitJson.JsonData data, LitJson.JsonData send)
        {
            MultiModeGame game = new MultiModeGame();
            game.Init(data, GameManager.GetInstance().GetRoom());
            GameManager.GetInstance().GameReady(game);
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.PLAYING);
        }
    }
}
