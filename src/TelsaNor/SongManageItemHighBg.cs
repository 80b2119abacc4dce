/*
 * Fills the enlarged song tile with the song name, artist, duration and download size, and
 * switches its status markers on according to the UIState passed down by SongManageItem. Every
 * state change resets progress to zero, so the download percent must be set after the state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaNor {
	public class SongManageItemHighBg : MonoBehaviourExtend {
		[SerializeField]
		Text durationText;
		
		[SerializeField]
		Text sizeText;
		
		[SerializeField]
		Text songNameText;
		
		[SerializeField]
		Text artistText;

		[SerializeField]
		Text downloadPercentText;
		
		[SerializeField]
		ProgressBar downloadingBar;

		[SerializeField]
		GameObject waitingObject;

		[SerializeField]
		GameObject alreadyDownloadedObject;

		[SerializeField]
		GameObject deleteObject;

		void Start() {
		}
		
		void Update() {
		}

		public void SetSongID(string songID) {
			SongDataInfo song = SongData.GetInstance().GetSong(songID);
			songNameText.text = song.name;
			artistText.text = song.artist;
			// The duration is divided by 1000 and truncated before formatting, e.g. 185400 becomes
			// 185.
			durationText.text = BasicFunc.GetTimeString((int)(song.songDuration / 1000), "{1:D2}:{0:D2}");
			sizeText.text = BasicFunc.GetFileSizeString(VideoDownloadHelper.GetInstance().GetSongSize(songID, GameType.DANCE), "{0} {1}");
		}

		public void SetState(SongManageItem.UIState uiState) {
			waitingObject.SetActive(uiState == SongManageItem.UIState.Waiting);
			downloadPercentText.gameObject.SetActive(uiState == SongManageItem.UIState.Downloading);
			downloadingBar.gameObject.SetActive(uiState == SongManageItem.UIState.Downloading);
			deleteObject.SetActive(uiState == SongManageItem.UIState.ToBeDeleted);
			alreadyDownloadedObject.SetActive(uiState == SongManageItem.UIState.Downloaded);
			sizeText.gameObject.SetActive(uiState == SongManageItem.UIState.Normal);

			SetPercent(0.0f);
		}

		public void SetPercent(float percent) {
			// percent is a fraction, and the product is truncated rather than rounded: 0.457 shows
			// as 45%.
			downloadPercentText.text = (int)(percent * 100) + "%";
			downloadingBar.SetPercent(percent, false);
		}
	}
}
