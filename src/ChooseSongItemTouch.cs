/*
 * Fills one touch-mode song tile: every cover image gets the same cover from the song's cover path
 * and every name label gets the song name. The tile is unlocked when the player has unlocked the
 * song or the song is free.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseSongItemTouch : ChooseSongItem
{
    public override void Init(string songID, string catalog)
    {
        this.catalog = catalog;
        this.songID = songID;
		TelbeLia.TouchSongInfo info = TelbeLia.TouchSongData.GetInstance().getSong(songID);
		string path = TelbeLia.TouchSongData.GetInstance().getSongCoverDir(songID);
        for (int i = 0; i < songCovers.Length; i++)
        {
            BasicFunc.LoadImage(songCovers[i], path,false);
        }

        for (int i = 0; i < songNames.Length; i++)
        {
            songNames[i].text = info.songName;
        }
        bool unlock = Singleton<UserManager>.GetInstance().CurrentUserPlayer.IsTouchSongUnlock(songID) || Singleton<SongData>.GetInstance().IsFreeSongTouch(songID);
        SetUnlock(unlock);
    }
}
