/*
 * Row view for one song: init loads the thumbnail path into songImg and writes the artist and song
 * name texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongListPrefab : MonoBehaviourExtend
{
    public Image songImg;
    public Text artistText;
    public Text songName;

    public void init(string imageSrc, string artist, string name)
    {
        BasicFunc.LoadImage(songImg,imageSrc);
        artistText.text = artist;
        songName.text = name;
    }
}
