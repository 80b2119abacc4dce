/*
 * Fills the song detail panel once, on Start, from the navigation controller's current song:
 * cover, difficulty label, name, artist and duration. If a rating image is assigned, it also shows
 * the stored high rating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//	display song info

namespace TelbeLia
{
	public class SongInfoDisplay : MonoBehaviour
	{
		[SerializeField] Image m_songCover;
		[SerializeField] Text m_difficulty;
		[SerializeField] Text m_songName;
		[SerializeField] Text m_artist;
		[SerializeField] Text m_songLength;
		[SerializeField] Image m_songRating;
		[SerializeField] AssetBundleLinkProperty m_ratingAsset;

		void Start () 
		{
			initSongInfo();
		}

		void initSongInfo()
		{

			var nav = NavigationController.GetInstance();
			String songId = nav.SongID;
			String difficulty = string.Empty;

			// Each known subfield gets a fixed label, and any other value leaves the difficulty
			// text empty.
			switch(nav.SongSubField)
			{
			case "easy":
				difficulty = "简 单";
				break;
			case "normal":
				difficulty = "普 通";
				break;
			case "hard":
				difficulty = "困 难";
				break;
			}
			TouchSongInfo songInfo = TouchSongData.GetInstance().getSong(songId.ToString());

            BasicFunc.LoadImage(m_songCover, TouchSongData.GetInstance().getSongCoverDir(songId) , loadFromWebFile: false);
			m_difficulty.text = difficulty;
			m_songName.text = songInfo.songName;
			m_artist.text = songInfo.artist;
			m_songLength.text = songInfo.totalDuration;

			if(m_songRating != null)
			{
				string rank = PlayingHistory.GetInstance().GetHighRating(songId, nav.SongLevelID);

				// No stored rating, or the value "f", hides the rating image. Otherwise the rating
				// string fills the asset path's placeholder and is loaded as a web file.
				if(string.IsNullOrEmpty(rank) || string.Equals(rank, "f"))
				{
					m_songRating.gameObject.SetActive(false);
				}else{
					m_songRating.gameObject.SetActive(true);
                    BasicFunc.LoadImage(m_songRating, string.Format(m_ratingAsset.relativePath, rank), loadFromWebFile: true);
				}
			}

		}
	}
}
