/*
 * Mobile song-selection page that keeps the room and linked devices in step with what the player
 * browses. Moving to a song plays a rollover sound and stores the song ID in the room. Selecting a
 * song sends a song-sync message, and confirming sends a songSelect notice at most once per
 * enable. A locked song swaps the list for UnlockSongPanel until that panel closes. Songs picked
 * on another device arrive as NotifySongSyncFromDevice events and are navigated to here. Unlock
 * state always comes from the current room.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using AlleRio;

public class ChooseSongMobile : ChooseSong
{
    [SerializeField] protected GameObject songListPanel;
    [SerializeField] protected UnlockSongPanel unlockPanel;

    /// <summary>
    /// Limits the songSelect notice to one send; OnEnable clears the flag each time the page is
    /// shown.
    /// </summary>
    private bool alreadySelectSong = false;

	protected override void Awake ()
	{
		base.Awake ();
        ShowSongListPanel();
        RegisterEvent(EventSignal.ResetRoomUnlockedSongs, OnResetRoomUnlockedSongs);
        RegisterEvent(EventSignal.NotifySongSyncFromDevice, OnNotifySongFromDevice);
        // UnlockSongPanel.Close invokes this delegate, so however the panel closes, the song list
        // comes back.
        unlockPanel.OnCloseDelegate += OnUnlockPanelClosed;
	}

    void OnUnlockPanelClosed()
    {
        ShowSongListPanel();
    }
    void OnEnable()
    {
        alreadySelectSong = false;
    }

    protected void ShowSongListPanel()
    {
        songListPanel.SetActive(true);
        unlockPanel.Close();
    }

    /// <summary>
    /// Opens for the base class's currentSongID and always in DANCE mode.
    /// </summary>
    protected virtual void ShowUnlockPanel()
    {
        songListPanel.SetActive(false);
        unlockPanel.Open(currentSongID, GameType.DANCE);
    }

    protected override void SongNavRest(string songID, string catalog, bool fakeClick = false)
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMWebUiCoverRolloverRnd());
        base.SongNavRest(songID, catalog, fakeClick);
		RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
		if (room != null)
		{
			room.SetSongID(songID);
		}
	}

    protected override void OnSongClick(string songID, string catalog, State state)
    {
        base.OnSongClick(songID, catalog, state);

        switch (state)
        {
            case State.Confirm:
                if (!this.alreadySelectSong)
                {
                    ConnectionManager.GetInstance().SendMsg(MessageHelper.GetInstance().notifyLinkDevice("songSelect", songID));
                    this.alreadySelectSong = true;
                }
                break;
            case State.Select:
                NotifySelectSong(songID, catalog);
                break;
            case State.Unlock:
                this.ShowUnlockPanel();
                break;
        }
    }

    protected void NotifySelectSong(string songID, string catalog)
    {
        string msg = MessageHelper.GetInstance().createNotifySongSync(songID, catalog);
        ConnectionManager.GetInstance().SendMsg(msg);
    }

    void OnNotifySongFromDevice(BaseObject obj)
    {
        // Events that do not carry a song ID and catalog pair are ignored.
        if (obj is SimpleObject<string, string>)
        {
            string songID = ((SimpleObject<string, string>)obj).val0;
            string catalog = ((SimpleObject<string, string>)obj).val1;
            SongNavRest(songID, catalog);
        }
    }

    void OnResetRoomUnlockedSongs(BaseObject obj)
    {

    }

    protected override bool CheckSongValid(string songID, string catalog)
    {
        return SongData.GetInstance().CheckSongValid(songID, catalog);
    }

    /// <summary>
    /// Without a room, every song counts as locked.
    /// </summary>
    protected override bool CheckSongUnlock(string songID)
    {
        RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
        if (room != null && room.IsSongUnlocked(songID))
            return true;
        return false;
    }
}
