/*
 * Abstract client-side model of a multiplayer room, holding its id, chosen song, players keyed by
 * id, controller, unlocked songs and per-player color slots. Server JSON feeds it through
 * SetPlayers, SetRoomUnlockedSongs and subclass overrides. Player joins, readiness, controller
 * changes and unlocked-song changes are announced as EventManager events. Init resets the id,
 * players and controller so the object can be reused, and subclasses must supply GetCoach and the
 * JSON-based AddPlayer.
 */
using System;
using System.Collections.Generic;

using LitJson;

public abstract class RoomBase
{
    protected int m_iRoomID = 0;
    protected string songID = string.Empty;

    /// <summary>
    /// Keyed by player id; AddPlayer ignores an id that is already present, so the first entry
    /// wins.
    /// </summary>
    protected Dictionary<string, PlayerRoomInfoBase> players
        = new Dictionary<string, PlayerRoomInfoBase>();
    protected string controllerID = string.Empty;
    protected bool tutorialEnd = false;
    public bool TutorialEnd
    {
        get
        {
            return tutorialEnd;
        }
        set
        {
            tutorialEnd = value;
        }
    }

    protected HashSet<string> unlockedSongs = new HashSet<string>();

    /// <summary>
    /// Color slots by index; a removed player leaves an empty string, so other players keep their
    /// index and the next newcomer reuses the gap.
    /// </summary>
    private List<string> playerColorList = new List<string>();

    public virtual void updateRoomInfosByJson(JsonData data)
    {

    }

    /// <summary>
    /// Assigns a slot on the first request, so the returned index is never -1.
    /// </summary>
    public int GetColorIndex(string id)
    {
        AddColorIndex(id);
        return this.playerColorList.IndexOf(id);
    }
    /// <summary>
    /// With the list [a, "", c], adding d fills index 1 instead of appending at index 3.
    /// </summary>
    public void AddColorIndex(string id)
    {
        if (playerColorList.Contains(id))
            return;
        for (int i = 0; i < this.playerColorList.Count; i++)
        {
            if (this.playerColorList[i] == string.Empty)
            {
                playerColorList[i] = id;
                return;
            }
        }

        this.playerColorList.Add(id);
    }

    public HashSet<string> GetUnlockedSongs()
    {
        return this.unlockedSongs;
    }

    public bool IsSongUnlocked(string songID)
    {
        return this.unlockedSongs.Contains(songID) || Singleton<SongData>.GetInstance().IsFreeSong(songID);
    }

    /// <summary>
    /// Replaces the set only when the sizes differ or a song is new, and stores the caller's set
    /// itself. The event lists only the newly added songs, so it is empty when songs were only
    /// removed.
    /// </summary>
    public void SetRoomUnlockedSongs(HashSet<string> songs)
    {
        bool diff = songs.Count != unlockedSongs.Count;
        List<string> imcomingSongs = new List<string>();
        foreach (string song in songs)
        {
            if (!unlockedSongs.Contains(song))
            {
                imcomingSongs.Add(song);
                diff = true;
            }
        }

        if (diff)
        {
            this.unlockedSongs = songs;

            Singleton<EventManager>.GetInstance().SendEvent(
                EventSignal.ResetRoomUnlockedSongs, 
                new SimpleObject<List<string>>(imcomingSongs)
            );
        }
    }

    /// <summary>
    /// A null argument leaves the set unchanged; each array element is read as a string.
    /// </summary>
    public void SetRoomUnlockedSongs(JsonData unlockedSongsJson)
    {
        if (unlockedSongsJson == null)
            return;

        HashSet<string> tmpUnlockedSongs = new HashSet<string>();
        for (int i = 0; i < unlockedSongsJson.Count; i++)
        {
            string song = BasicFunc.readString(unlockedSongsJson, i);
            tmpUnlockedSongs.Add(song);
        }

        this.SetRoomUnlockedSongs(tmpUnlockedSongs);
    }

    public void RemoveColorIndex(string id)
    {
        int index = this.playerColorList.IndexOf(id);
        if (index != -1)
        {
            this.playerColorList[index] = string.Empty;
        }
    }

    public int GetRoomID()
    {
        return m_iRoomID;
    }

    /// <summary>
    /// Matches only the _id field against the room id; subclasses may override this to compare
    /// more.
    /// </summary>
    public virtual bool isSameRoomCompareWithsonData(JsonData data)
    {
        if (m_iRoomID != BasicFunc.readAsInt(data, "_id"))
            return false;
        return true;
    }

    /// <summary>
    /// Resets the id, players and controller; the song, unlocked songs, color slots, tutorial flag
    /// and status are kept.
    /// </summary>
    public virtual void Init(int roomID)
    {
        m_iRoomID = roomID;
		players.Clear(); 
		controllerID = String.Empty;
    }

    public void DisplayRoomInfo()
    {
        NotifyPanel.SendNotify(players.Count + " players are in room\n" + GetReadyPlayerNumber() + " players are ready\n" + (controllerID ==
            Singleton<UserManager>.GetInstance().GetID()? "you are the room controller.": "you aren't the room controller.")).AddButton("OK", null, string.Empty, false);
    }
    public virtual void SetSongID(string songID)
    {
        this.songID = songID;
    }

    public virtual string GetSongID()
    {
        return this.songID;
    }

	public PlayerRoomState GetPlayerState(string playerID)
	{
        if (this.players.ContainsKey(playerID))
            return this.players[playerID].state;
        return PlayerRoomState.NOT_IN_ROOM;
    }

    /// <summary>
    /// Acts only on a real change. It broadcasts the new owner, then sets a keep-alive interval of
    /// 15 in monitor mode or when the local user is now controller, and 180 otherwise.
    /// </summary>
    public virtual void SetControllerID(string id)
    {
        if (controllerID != id)
        {
            controllerID = id;

            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.RoomOwnerChanged, new SimpleObject<string>(id));

            if (Singleton<AppModeManager>.GetInstance().GetAppMode() == AppMode.Monitor)
            {
                ConnectionManager.GetInstance().SetKeepAliveInterval(15f);      // refresh faster
            }
            else
            {
                if (controllerID == Singleton<UserManager>.GetInstance().GetID())
                {
                    ConnectionManager.GetInstance().SetKeepAliveInterval(15f);  // refresh faster
                }
                else
                {
                    ConnectionManager.GetInstance().SetKeepAliveInterval(180f); // refresh traditional
                }
            }
        }
    }

    public virtual string GetControllerID()
    {
        return controllerID;
    }

    /// <summary>
    /// Marks the player IN_ROOM, invalidates its cached info and announces PlayerJoined; a
    /// duplicate id is ignored without any event.
    /// </summary>
    public virtual void AddPlayer(PlayerRoomInfoBase player)
    {
        string id = player.id;
        if (this.players.ContainsKey(id))
            return;

        player.state = PlayerRoomState.IN_ROOM;

        this.players[id] = player;

        Singleton<PlayersCache>.GetInstance().SetPlayerInfoDirty(id);
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerJoined, new SimpleObject<string>(id));
    }

    public abstract int GetCoach(string playerID);

    public abstract void AddPlayer(JsonData data);

    /// <summary>
    /// Calls the abstract JSON AddPlayer once per array element; existing players are not cleared
    /// first.
    /// </summary>
    public virtual void SetPlayers(JsonData data)
    {
        for (int i = 0, icnt = data.Count; i < icnt; i++)
        {
            JsonData player = data[i];
            AddPlayer(player);
        }
    }

    /// <summary>
    /// Unknown ids are ignored; true sets IN_BUT_AFK and false restores IN_ROOM.
    /// </summary>
    public void PlayerAfk(string playerID, bool val)
    {
        if (!this.players.ContainsKey(playerID))
            return;
        if (val)
            this.players[playerID].state = PlayerRoomState.IN_BUT_AFK;
        else
            this.players[playerID].state = PlayerRoomState.IN_ROOM;
    }
    public void PlayerOffline(string playerID)
    {
        if (!this.players.ContainsKey(playerID))
            return;
        this.players[playerID].state = PlayerRoomState.OFFLINE;
    }

    /// <summary>
    /// Removes the entry silently, raising no event and leaving the player's color slot occupied.
    /// </summary>
    public virtual void RemovePlayer(string id)
    {
        if (this.players.ContainsKey(id))
            this.players.Remove(id);
    }

    public Dictionary<string, PlayerRoomInfoBase> GetPlayers()
    {
        return this.players;
    }

    public PlayerRoomInfoBase GetPlayer(string playerID)
    {
        if (this.players.ContainsKey(playerID))
            return this.players[playerID];
        return null;
    }

    /// <summary>
    /// Unknown ids are ignored, and PlayerReady is sent only when the flag actually changes.
    /// </summary>
    public void PlayerReady(string id, bool val = true)
    {
        if (!this.players.ContainsKey(id))
            return;

        if (this.players[id].ready != val)
        {
            this.players[id].ready = val;
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayerReady, new SimpleObject<string, bool>(id, val));
        }
    }

    public int GetReadyPlayerNumber()
    {
        int cnt = 0;
        foreach (KeyValuePair<string, PlayerRoomInfoBase> player in this.players)
        {
            if (player.Value.ready)
                cnt++;
        }
        return cnt;
    }

    /// <summary>
    /// Also true for an empty room, since zero ready players equals zero players.
    /// </summary>
    public bool AllReady()
    {
        return this.GetReadyPlayerNumber() == this.players.Count;
    }

    public virtual int GetPlayerCount()
    {
        return GetPlayers().Count;
    }

    /// <summary>
    /// Plain integer status; subclasses may override AdvanceStatusTo to act on the transition.
    /// </summary>
    public int status { get; protected set; }
    public virtual void AdvanceStatusTo(int newStatus)
    {
        status = newStatus;
    }

    protected RoomBase()
	{

	}
}
