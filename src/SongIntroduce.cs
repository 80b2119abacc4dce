/*
 * Fills song widgets (cover, thumbnail, name, artist and duration) for one song ID. Awake
 * subscribes to SongPreSelect and NotifySongSyncFromDevice, both handled by OnSongSelect, which
 * reads val0 as the ID. It then fills from the latest room's song if a game manager exists. Any
 * widget reference left unset is skipped, and subclasses can override Awake, InitSongID and Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongIntroduce : MonoBehaviourExtend
{

    public Image songImage;
    //封面略缩图
    public Image songThumbImage;
    public Text songNameText;
    public Text artistText;
    //乐曲时长（分钟+秒）
    public Text durationText;

    protected virtual void Awake()
    {
        RegisterEvent(EventSignal.SongPreSelect, OnSongSelect);
        RegisterEvent(EventSignal.NotifySongSyncFromDevice, OnSongSelect);
        InitSongID();

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    protected virtual void InitSongID()
    {
        GameManagerBase gameMgr = GameManagerBase.GetCurrentManager();
        if (gameMgr == null)
        {
            return;
        }

        RoomBase room = gameMgr.GetLatestRoom();
        if (room != null)
        {
            Init(room.GetSongID());
        }
    }

    public virtual void Init(string songID)
    {
        // Only the exact empty string returns early here.
        if (songID == string.Empty)
        {
            return;
        }

        SongDataInfo songInfo = SongData.GetInstance().GetSong(songID);

        if (songImage != null)
        {
            BasicFunc.LoadImage(songImage, SongData.GetInstance().getSongCoverImage(songID));
        }
        if (songThumbImage != null)
        {
            BasicFunc.LoadImage(songThumbImage, SongData.GetInstance().getSongThumbImage(songID));
        }
        if (songNameText != null)
        {
            songNameText.text = songInfo.name;
        }
        if (artistText != null)
        {
            artistText.text = songInfo.artist;
        }
        if (durationText != null)
        {
            // The cast binds to songDuration before the integer division, so a value in
            // milliseconds becomes whole seconds; e.g. 185400 becomes 185 before formatting.
            durationText.text = BasicFunc.GetTimeString((int)songInfo.songDuration / 1000, "{1}:{0:D2}");
        }
    }


    void OnSongSync(BaseObject obj)
    {
        SimpleObject<string, string> msg = obj as SimpleObject<string, string>;
        string songID = msg.val0;

        Init(songID);


    }


    protected void OnSongSelect(BaseObject obj)
    {
        // Both subscribed events are read as SimpleObject<string, string>, with the song ID in
        // val0.
        SimpleObject<string, string> so = obj as SimpleObject<string, string>;
        string songID = so.val0;
        Init(songID);
    }
}
