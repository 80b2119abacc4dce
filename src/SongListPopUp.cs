/*
 * Popup that lists every song. Each time it is enabled, it clears the list and creates one
 * songitem prefab for each entry in SongData. Each row is filled with its thumbnail, artist and
 * name through SongListPrefab.init and then placed under listContent.
 */
using UnityEngine;
using System.Collections.Generic;

public class SongListPopUp : MonoBehaviourPanel
{
    public GameObject songitem;
    public GameObject listContent;

    void Awake()
    {
        
    }

    void OnEnable()
    {
        // Clearing first keeps rows from the last time the popup opened from piling up.
        BasicFunc.ClearChildren(listContent);
        Dictionary<string,SongDataInfo> songs = Singleton<SongData>.GetInstance().GetAllSongs();
        foreach (KeyValuePair<string, SongDataInfo> kvp in songs)
        {
            GameObject go = Instantiate(songitem) as GameObject;
            SongDataInfo songInfo = kvp.Value;
            
            string artist = songInfo.artist;
            string name = songInfo.name;
            string songImg = Singleton<SongData>.GetInstance().getSongThumbImage(songInfo.songID);

            // The songitem prefab must carry a SongListPrefab component.
            go.GetComponent<SongListPrefab>().init(songImg, artist, name);
            BasicFunc.SetParent(go, listContent);
        }
    }

    public void close()
    {
        Singleton<PageController>.GetInstance().back();
    }
}
