// SolnoNor.ThreadHelper: the TV's handlers for server messages and for the phones' notifications
// (party mode; CASUAL adds MultiModeThreadHelper's on top). What the TV reads:
//   hello reply {_id, television, connectionID, ttl (ms, server clock)} -> link id page;
//   notifyCreateRoom {room: R} (R as the phone's connectScreen room: _id, mode, song, roomOwner,
//     players [{id, coach, ready}], unlockedSongs, coach) -> song choice;
//   notifyJoinRoom {players, unlockedSongs} or {room: R}; notifyLeaveRoom {sender, unlockedSongs};
//   notifyRoomClose; notifyOwner {roomOwner, unlockedSongs}; notifyUnlockedSongs; notifyAfk
//   {sender, enabled}; notifyPlayerReady {sender, ready}; notifyMobileConnect/Disconnect {player};
//   selectSong reply and notifySelectSong {song, coach} -> coach room (empty song: song choice);
//   notifySetCoach {sender, coach}; notifyStartDance {startTime, song} -> playing; notifyCancelDance;
//   notifyScore {sender, moveNr, score, totalScore, rating}; notifyRoomLB {leaderboard
//   [{playerID, totalScore}]}; notifyPerfects {playerID}; notifyStar {star}; notifyDanceEnd
//   {leaderboard [{playerID, totalScore}]} or {sender, total, final};
//   phone notifications: songSync {song, catalog}, songSelect {val: song} (the TV then sends
//   selectSong), event {val}, danceTutorial {step}.
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using TelsaNor;

namespace SolnoNor
{
    /// <summary>
    /// Wires the TV's network traffic to the game state: Init registers each handler on the shared
    /// ThreadHelperBase, keyed by server function name or by the name of a notification relayed
    /// from a phone. Each handler gets the received data and, for replies, the request that was
    /// sent. Most handlers fetch GameManager's room or game and return early when there is none.
    /// They then update the room, move pages through PageController and raise EventManager signals
    /// for the screens. A phone's song choice makes a round trip: songSelect makes the TV send
    /// selectSong, and the reply (or notifySelectSong) leads into SongSelected.
    /// </summary>
    public class ThreadHelper : Singleton<ThreadHelper>
    {
        /// <summary>
        /// Set only by Init; the handlers below do not read it.
        /// </summary>
        private ThreadHelperBase thb;

        private ThreadHelper()
        {
        }

        /// <summary>
        /// Earlier registrations are cleared, so calling Init again replaces the handlers.
        /// </summary>
        public void Init()
        {
            thb = Singleton<ThreadHelperBase>.GetInstance();
            thb.ClearRegisterFunc();

            // Replies to requests this TV sent; for these the second handler argument carries the
            // request, which OnResponseSelectSong relies on.
            thb.RegisterResponse(MessageHelper.FUNC_SYNC, OnResponseSync);
            thb.RegisterResponse(MessageHelper.FUNC_SYNC_COMPLETE, OnResponseSyncCompleted);
            thb.RegisterResponse(MessageHelper.FUNC_HELLO, OnResponseHello);
            thb.RegisterResponse(MessageHelper.FUNC_SELECT_SONG, OnResponseSelectSong);

            // Unsolicited server notifications about the link, the room and the game.
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_MOBILE_LINK, OnNotifyMobileConnect);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_MOBILE_DISLINK, OnNotifyMobileDisconnect);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_CREATE_ROOM, OnNotifyCreateRoom);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_JOIN_ROOM, OnNotifyJoinRoom);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_LEAVE_ROOM, OnNotifyLeaveRoom);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_CLOSE_ROOM, OnNotifyRoomClose);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_OWNER, OnNotifyOwner);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_UNLOCKED_SONGS, OnNotifyUnlockedSongs);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_AFK, OnNotifyAfk);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_PLAYER_READY, OnNotifyPlayerReady);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_SELECT_SONG, OnNotifySelectSong);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_SET_COACH, OnNotifySetCoach);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_START_DANCE, OnNotifyStartDance);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_CANCEL_DANCE, OnNotifyCancelDance);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_SCORE, OnNotifyScore);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_ROOM_LB, OnNotifyRoomLB);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_PERFECTS, OnNotifyPerfects);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_STAR, OnNotifyStar);
            thb.RegisterResponse(MessageHelper.FUNC_NOTIFY_DANCE_END, OnNotifyDanceEnd);

            // Notifications from the phones, registered through a separate call under their own
            // names.
            thb.RegisterClientNotify(MessageHelperBase.NAVI_SONG_SYNC, OnClientNotifySongSync);
            thb.RegisterClientNotify(MessageHelperBase.NAVI_SONG_SELECT, OnClientNotifySongSelect);
            thb.RegisterClientNotify(MessageHelperBase.NAVI_EVENT, OnClientNotifyEvent);
            thb.RegisterClientNotify(MessageHelperBase.NAVI_DANCE_TUTORIAL, OnClientNotifyDanceTutorial);
        }

        #region session

        private void OnResponseSync(JsonData data, JsonData send)
        {
            // The reply must carry sync.o, read with plain indexers and a cast; that value is
            // echoed back in a sync object to continue the clock sync.
            string res = MessageHelper.GetInstance().createSyncObject((long)data["sync"]["o"]);
            ConnectionManager.GetInstance().SendMsg(res, true);
        }

        private void OnResponseSyncCompleted(JsonData data, JsonData send)
        {
            // Both values are parsed from their text form, so an int- or long-typed JSON number
            // parses alike; the offset then feeds TimeManager's server time.
            long latency = long.Parse(data["latency"].ToString());
            long clockOffset = long.Parse(data["clockOffset"].ToString());
            ConnectionManager.GetInstance().Latency = latency;
            Singleton<TimeManager>.GetInstance().SetServerTimeOffset(clockOffset);
        }

        /// <summary>
        /// The TV's own id stands as the user id; its link id is shown for the phones to enter.
        /// </summary>
        private void OnResponseHello(JsonData data, JsonData send)
        {
            // An empty string stands in when "_id" is missing, and that empty id is then stored as
            // the player id as well.
            string screenID = BasicFunc.readAsString(data, "_id", string.Empty);
            Singleton<UserManager>.GetInstance().GetPlayerInfo().id = screenID;
            Singleton<LinkManager>.GetInstance().Init(screenID,
                BasicFunc.readAsString(data, "television", string.Empty),
                BasicFunc.readAsInt(data, "connectionID", 0),
                BasicFunc.readAsLong(data, "ttl", 0));
            // Two empty defaults and two zero defaults fill in for missing fields before the link
            // id page opens.
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.LINK_ID_SHOW);
        }

        private void OnNotifyMobileConnect(JsonData data, JsonData send)
        {
            // Only the link flag changes here; the room is untouched.
            Singleton<LinkManager>.GetInstance().SetLinkState(true);
        }

        private void OnNotifyMobileDisconnect(JsonData data, JsonData send)
        {
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room != null)
            {
                // The player is marked offline rather than removed, so their entry stays in the
                // room.
                room.PlayerOffline(BasicFunc.readAsString(data, "player", string.Empty));
            }
        }

        #endregion

        #region room

        /// <summary>
        /// The room's mode sets the game mode first, so the room is made of the right kind and
        /// the handlers of that mode are in place.
        /// </summary>
        private void OnNotifyCreateRoom(JsonData data, JsonData send)
        {
            // Accepts either a message that wraps the room under "room" or one whose top level is
            // the room itself.
            OpenRoom(data.ContainsKey("room") ? data["room"] : data);
        }

        private void OpenRoom(JsonData roomData)
        {
            GameManager gameManager = GameManager.GetInstance();
            // Example: mode "xyz" or no mode at all maps to GameMode.NULL, which is replaced by
            // BASIC below.
            GameMode mode = EnumNameInProtocolHelper.ToGameMode(BasicFunc.readAsString(roomData, "mode", string.Empty));
            if (mode == GameMode.NULL)
            {
                Debug.LogWarning("room without a known mode, party mode is used");
                mode = GameMode.BASIC;
            }
            // For every mode but CASUAL this re-runs ThreadHelper.Init, so the handlers are
            // cleared and registered again while this handler is running.
            gameManager.SetGameMode(mode);
            // The room id is read as an int; 0 when "_id" is missing.
            RoomBase room = gameManager.OpenRoom(BasicFunc.readAsInt(roomData, "_id", 0));
            UpdateRoom(room, roomData);
            // A room being opened implies a phone is linked, so the link flag is raised here too.
            Singleton<LinkManager>.GetInstance().SetLinkState(true);

            // CASUAL rooms start in the avatar room; every other mode starts in song choice.
            PageEnum page = mode == GameMode.CASUAL ? PageEnum.MONITOR_AVATAR_ROOM : PageEnum.CHOOSE_SONG_WITH_PLAYERS;
            Singleton<PageController>.GetInstance().transferToNewPage(page);
        }

        /// <summary>
        /// Only the fields present are applied; players already in the room stay.
        /// </summary>
        private void UpdateRoom(RoomBase room, JsonData roomData)
        {
            if (roomData.ContainsKey("song"))
            {
                room.SetSongID(BasicFunc.readAsString(roomData, "song", string.Empty));
            }
            if (roomData.ContainsKey("roomOwner"))
            {
                room.SetControllerID(BasicFunc.readAsString(roomData, "roomOwner", string.Empty));
            }
            MultiModeRoom multiModeRoom = room as MultiModeRoom;
            if (multiModeRoom != null && roomData.ContainsKey("coach"))
            {
                // Only multi-mode rooms have a forced coach; 1 is used when "coach" is present but
                // unreadable.
                multiModeRoom.SetForceCoach(BasicFunc.readAsInt(roomData, "coach", 1));
            }
            // Players are replaced only when an array is given, and the whole array goes to the
            // room at once.
            JsonData players = BasicFunc.readJson(roomData, "players");
            if (players != null && players.IsArray)
            {
                room.SetPlayers(players);
            }
            // Unlike the fields above, unlockedSongs is passed whether or not the key is present.
            room.SetRoomUnlockedSongs(BasicFunc.readJson(roomData, "unlockedSongs"));
            // Coach counts are recomputed after any player change, but only party rooms track
            // them.
            PartyModeRoom partyModeRoom = room as PartyModeRoom;
            if (partyModeRoom != null)
            {
                UpdateCoaches(partyModeRoom);
            }
        }

        private void OnNotifyJoinRoom(JsonData data, JsonData send)
        {
            // The join message may wrap the room under "room" just as the create message does.
            JsonData roomData = data.ContainsKey("room") ? data["room"] : data;
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
            {
                // A join that arrives with no room open opens one, so it can stand in for
                // notifyCreateRoom.
                OpenRoom(roomData);
                return;
            }
            UpdateRoom(room, roomData);
        }

        private void OnNotifyLeaveRoom(JsonData data, JsonData send)
        {
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
            {
                return;
            }
            // The leave goes through GameManager first, so the unlocked songs and coach counts
            // below are computed after it.
            GameManager.GetInstance().PlayerLeft(BasicFunc.readAsString(data, "sender", string.Empty));
            room.SetRoomUnlockedSongs(BasicFunc.readJson(data, "unlockedSongs"));
            PartyModeRoom partyModeRoom = room as PartyModeRoom;
            if (partyModeRoom != null)
            {
                UpdateCoaches(partyModeRoom);
            }
        }

        /// <summary>
        /// The link id of the closed room is spent; the link page asks for a new one.
        /// </summary>
        private void OnNotifyRoomClose(JsonData data, JsonData send)
        {
            // The room is closed only when one is open, but the link reset and the return to the
            // link page always run.
            if (GameManager.GetInstance().GetRoom() != null)
            {
                GameManager.GetInstance().CloseRoom();
            }
            LinkManager linkManager = Singleton<LinkManager>.GetInstance();
            linkManager.SetLinkState(false);
            linkManager.SetLinkIDUnavaliable();
            Singleton<PageController>.GetInstance().backToPage(PageEnum.LINK_ID_SHOW);
        }

        private void OnNotifyOwner(JsonData data, JsonData send)
        {
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
            {
                return;
            }
            // A missing roomOwner sets the controller id to an empty string.
            room.SetControllerID(BasicFunc.readAsString(data, "roomOwner", string.Empty));
            room.SetRoomUnlockedSongs(BasicFunc.readJson(data, "unlockedSongs"));
        }

        private void OnNotifyUnlockedSongs(JsonData data, JsonData send)
        {
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room != null)
            {
                room.SetRoomUnlockedSongs(BasicFunc.readJson(data, "unlockedSongs"));
            }
        }

        private void OnNotifyAfk(JsonData data, JsonData send)
        {
            // Unlike most handlers, there is no room check here; GameManager receives the flag
            // directly, false when "enabled" is missing.
            GameManager.GetInstance().PlayerAfk(BasicFunc.readAsString(data, "sender", string.Empty), BasicFunc.readAsBoolean(data, "enabled", false));
        }

        private void OnNotifyPlayerReady(JsonData data, JsonData send)
        {
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room != null)
            {
                // A missing "ready" counts as not ready.
                room.PlayerReady(BasicFunc.readAsString(data, "sender", string.Empty), BasicFunc.readAsBoolean(data, "ready", false));
            }
        }

        #endregion

        #region song and coach

        private void OnResponseSelectSong(JsonData data, JsonData send)
        {
            // Requires both the sent request and an "OK" status; any other status is ignored.
            if (send == null || BasicFunc.readAsString(data, "status", string.Empty) != "OK")
            {
                return;
            }
            // The song comes from the request the TV sent, not the reply, and every player gets
            // coach 1.
            SongSelected(BasicFunc.readAsString(send, "song", string.Empty), 1);
        }

        private void OnNotifySelectSong(JsonData data, JsonData send)
        {
            // Coach defaults to 1 when the notification has none.
            SongSelected(BasicFunc.readAsString(data, "song", string.Empty), BasicFunc.readAsInt(data, "coach", 1));
        }

        /// <summary>
        /// A chosen song opens the coach room with every player on the server's first coach; an
        /// empty song goes back to the song choice.
        /// </summary>
        private void SongSelected(string songID, int coach)
        {
            // Only party rooms take part; in other rooms a selected song is ignored here.
            PartyModeRoom room = GameManager.GetInstance().GetRoom() as PartyModeRoom;
            if (room == null)
            {
                return;
            }
            PageController pageController = Singleton<PageController>.GetInstance();
            if (songID == string.Empty)
            {
                // Checking the page first avoids returning to the song choice when it is already
                // shown.
                if (pageController.GetCurrentPage() != PageEnum.CHOOSE_SONG_WITH_PLAYERS)
                {
                    pageController.backToPage(PageEnum.CHOOSE_SONG_WITH_PLAYERS);
                }
                return;
            }

            // The keys are copied first, so the loop walks a fixed list even if the calls change
            // the room's player map.
            GameManager.GetInstance().SelectSong(songID);
            foreach (string playerID in new List<string>(room.GetPlayers().Keys))
            {
                room.InitPlayerCoachByServer(playerID, songID, coach);
            }
            UpdateCoaches(room);
            // The reply and the notification can both reach SongSelected; the second call then
            // only refreshes coaches instead of opening the page again.
            if (pageController.GetCurrentPage() != PageEnum.MONITOR_COACH_ROOM)
            {
                pageController.transferToNewPage(PageEnum.MONITOR_COACH_ROOM);
            }
        }

        private void OnNotifySetCoach(JsonData data, JsonData send)
        {
            PartyModeRoom room = GameManager.GetInstance().GetRoom() as PartyModeRoom;
            if (room == null)
            {
                return;
            }
            // The sender's coach defaults to 1 when absent.
            room.SetPlayerCoach(BasicFunc.readAsString(data, "sender", string.Empty), BasicFunc.readAsInt(data, "coach", 1));
            UpdateCoaches(room);
        }

        /// <summary>
        /// Counts the players on each coach; setting the counts tells the coach room.
        /// </summary>
        private void UpdateCoaches(PartyModeRoom room)
        {
            // Example: players on coaches 1, 1 and 2 give {1: 2, 2: 1}; a coach with no players
            // gets no entry at all.
            Dictionary<int, int> coaches = new Dictionary<int, int>();
            foreach (KeyValuePair<string, PlayerRoomInfoBase> player in room.GetPlayers())
            {
                PartyModePlayerRoomInfo info = player.Value as PartyModePlayerRoomInfo;
                // Players whose info is not party-mode info are skipped and not counted.
                if (info == null)
                {
                    continue;
                }
                int count;
                // For a coach not seen yet, TryGetValue leaves count at 0, so the first player
                // makes it 1.
                coaches.TryGetValue(info.coach, out count);
                coaches[info.coach] = count + 1;
            }
            room.SetCoaches(coaches);
        }

        #endregion

        #region game

        private void OnNotifyStartDance(JsonData data, JsonData send)
        {
            GameManager gameManager = GameManager.GetInstance();
            // One game at a time: a repeated start notification is only logged.
            if (gameManager.GetCurrentGame() != null)
            {
                Debug.LogWarning("Game already exist");
                return;
            }
            RoomBase room = gameManager.GetRoom();
            if (room == null)
            {
                Debug.LogWarning("start dance without a room");
                return;
            }
            PartyModeGame game = new PartyModeGame();
            // A missing startTime becomes 0, and a missing song falls back to the room's current
            // song.
            game.Init(BasicFunc.readAsLong(data, "startTime", 0), BasicFunc.readAsString(data, "song", room.GetSongID()), room);
            // The game enters as ready; GameManager's FixedUpdate sends DanceGameStart when its
            // state later moves from READY to START.
            gameManager.GameReady(game);
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.PLAYING);
        }

        private void OnNotifyCancelDance(JsonData data, JsonData send)
        {
            // Cancelling always returns to the song choice, whatever the mode.
            GameManager.GetInstance().CancelGame();
            Singleton<PageController>.GetInstance().backToPage(PageEnum.CHOOSE_SONG_WITH_PLAYERS);
        }

        private void OnNotifyScore(JsonData data, JsonData send)
        {
            // The whole message builds the MoveInfo; the sender picks the player it is scored for.
            GameManager.GetInstance().AddScore(BasicFunc.readAsString(data, "sender", string.Empty), MoveInfo.ByJson(data));
        }

        private void OnNotifyRoomLB(JsonData data, JsonData send)
        {
            // The latest game is used rather than the current one, and the message is dropped
            // without a game or an array leaderboard.
            GameBase game = GameManager.GetInstance().GetLatestGame();
            JsonData leaderboard = BasicFunc.readJson(data, "leaderboard");
            if (game == null || leaderboard == null || !leaderboard.IsArray)
            {
                return;
            }
            // Entries keep the server's order; missing fields become an empty id and a score of 0.
            List<LeaderBoardPlayerInfo> list = new List<LeaderBoardPlayerInfo>();
            for (int i = 0; i < leaderboard.Count; i++)
            {
                list.Add(new LeaderBoardPlayerInfo(BasicFunc.readAsString(leaderboard[i], "playerID", string.Empty),
                    BasicFunc.readAsInt(leaderboard[i], "totalScore", 0)));
            }
            game.SetLeaderBoard(list);
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.LeaderBoardChanged);
        }

        private void OnNotifyPerfects(JsonData data, JsonData send)
        {
            // The perfect is forwarded as an event carrying only the player id.
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerGetPerfects,
                new SimpleObject<string>(BasicFunc.readAsString(data, "playerID", string.Empty)));
        }

        private void OnNotifyStar(JsonData data, JsonData send)
        {
            // The star count defaults to 0 and is forwarded as the event payload.
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerGetStar,
                new SimpleObject<int>(BasicFunc.readAsInt(data, "star", 0)));
        }

        /// <summary>
        /// The results go into the latest game, then the result screen is told to refresh.
        /// </summary>
        private void OnNotifyDanceEnd(JsonData data, JsonData send)
        {
            GameManager gameManager = GameManager.GetInstance();
            GameBase game = gameManager.GetLatestGame();
            if (game == null)
            {
                Debug.LogWarning("dance end without a game");
                return;
            }
            JsonData leaderboard = BasicFunc.readJson(data, "leaderboard");
            // Two shapes are accepted: a leaderboard array holding all players, or one sender's
            // own result.
            if (leaderboard != null && leaderboard.IsArray)
            {
                for (int i = 0; i < leaderboard.Count; i++)
                {
                    string playerID = BasicFunc.readAsString(leaderboard[i], "playerID", string.Empty);
                    int score = BasicFunc.readAsInt(leaderboard[i], "totalScore", 0);
                    game.AddResult(playerID, score);
                    // The leaderboard gives only one score per player, so it serves as both the
                    // total and the final score.
                    gameManager.PlayerGameEnd(playerID, new GameEndScoreInfo(score, score));
                }
            }
            else
            {
                string playerID = BasicFunc.readAsString(data, "sender", string.Empty);
                int total = BasicFunc.readAsInt(data, "total", 0);
                // Example: {sender: "p1", total: 900} with no "final" gives final 900, so the
                // recorded result and both scores are 900.
                int final = BasicFunc.readAsInt(data, "final", total);
                game.AddResult(playerID, final);
                gameManager.PlayerGameEnd(playerID, new GameEndScoreInfo(total, final));
            }
            // Sent once, after every result of the message is in.
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.DanceGameEnd);
        }

        #endregion

        #region phone notifications

        private void OnClientNotifySongSync(JsonData data, JsonData send)
        {
            // Both values default to empty, and an empty song is still written to the room.
            string song = BasicFunc.readAsString(data, "song", string.Empty);
            string catalog = BasicFunc.readAsString(data, "catalog", string.Empty);
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room != null)
            {
                room.SetSongID(song);
            }
            // The event is raised even when no room is open.
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.NotifySongSyncFromDevice, new SimpleObject<string, string>(song, catalog));
        }

        /// <summary>
        /// The phone's confirmed song is chosen for the room by the TV; the reply opens the coach
        /// room.
        /// </summary>
        private void OnClientNotifySongSelect(JsonData data, JsonData send)
        {
            // The chosen song comes from the phone's "val" field; an empty value stops here.
            string song = BasicFunc.readAsString(data, "val", string.Empty);
            if (song == string.Empty)
            {
                return;
            }
            // The server's reply comes back to OnResponseSelectSong, which reads the song from
            // this request.
            ConnectionManager.GetInstance().SendMsg(MessageHelper.GetInstance().createSelectSongObject(song));
        }

        private void OnClientNotifyEvent(JsonData data, JsonData send)
        {
            // Only the text before the first colon picks the case; example: "OpenSaveOption:x"
            // gives "OpenSaveOption". Empty or unknown names match no case and do nothing.
            string[] events = BasicFunc.readAsString(data, "val", string.Empty).Split(':');
            switch (events[0])
            {
                case "ContinuePlay":
                    // The phone's continue is relayed to the other devices before the page
                    // changes; without camera support the save page is skipped.
                    ConnectionManager.GetInstance().SendMsg(MessageHelper.GetInstance().notifyOtherDevices("event", "ContinuePlay"));
                    Singleton<PageController>.GetInstance().transferToNewPage(CamCapture.SUPPORT_CAM ? PageEnum.AUTO_DANCE_SAVE : PageEnum.CHOOSE_SONG_WITH_PLAYERS);
                    break;
                case "QuitAutoDance":
                case "GotoAvatarRoom":
                case "GotoChooseSongPage":
                    // All three events lead back to song choice, unless it is already shown.
                    if (Singleton<PageController>.GetInstance().GetCurrentPage() != PageEnum.CHOOSE_SONG_WITH_PLAYERS)
                    {
                        Singleton<PageController>.GetInstance().backToPage(PageEnum.CHOOSE_SONG_WITH_PLAYERS);
                    }
                    break;
                case "AutoDanceSyncShowButton":
                case "AutoDanceSyncHideButton":
                    // The event name itself is the payload, so listeners tell showing from hiding
                    // by it.
                    Singleton<EventManager>.GetInstance().SendEvent(EventSignal.NavigateEvent, new SimpleObject<string>(events[0]));
                    break;
                case "OpenSaveOption":
                    Singleton<EventManager>.GetInstance().SendEvent(EventSignal.AutoDanceOpenSave, new SimpleObject<string>(events[0]));
                    break;
            }
        }

        private void OnClientNotifyDanceTutorial(JsonData data, JsonData send)
        {
            // The tutorial step defaults to 0 and is handed to the tutorial page as its argument.
            int step = BasicFunc.readAsInt(data, "step", 0);
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.DANCE_TUTORIAL, new SimpleObject<int>(step));
        }

        #endregion
    }
}
