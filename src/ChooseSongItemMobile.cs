/// <summary>
/// Song list item for mobile whose locked state follows the current room. Init sets it on creation,
/// and the ResetRoomUnlockedSongs event checks it again. With no room, Init marks the item locked
/// and the event leaves it unchanged.
/// </summary>
public class ChooseSongItemMobile : ChooseSongItem
{
    protected override void Awake()
    {
        base.Awake();
        RegisterEvent(EventSignal.ResetRoomUnlockedSongs, OnResetRoomUnlockedSongs);
    }

    void OnResetRoomUnlockedSongs(BaseObject obj)
    {
        RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
        if(room != null)
        SetUnlock(room.IsSongUnlocked(songID));
    }

    public override void Init(string songID, string catalog)
    {
        base.Init(songID, catalog);
        RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
        if (room != null && room.IsSongUnlocked(songID))
            SetUnlock(true);
        else
        {
            SetUnlock(false);
        }
    }
}
