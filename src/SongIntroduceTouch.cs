/*
 * Shows the pre-selected touch song's big cover, name and artist. Awake subscribes to the song
 * pre-select event and sets the starting song ID, and each widget is filled only if it is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;


public class SongIntroduceTouch : SongIntroduce
{
    protected override void Awake()
    {
        RegisterEvent(EventSignal.SongPreSelect, OnSongSelect);
        InitSongID();
    }

    public override void Init(string songID)
    {
        TelbeLia.TouchSongInfo info = TelbeLia.TouchSongData.GetInstance().getSong(songID);

        if (songImage != null)
        {
            BasicFunc.LoadImage(songImage, TelbeLia.TouchSongData.GetInstance().getSongCoverBigDir(songID),false);
        }

        if (songNameText != null)
        {
            songNameText.text = info.songName;
        }

        if (artistText != null)
        {
            artistText.text = info.artist;
        }
    }
} 
