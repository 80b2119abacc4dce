using UnityEngine;
using UnityEngine.UI;

namespace TelsaNor {
	public class SongManageItemLowBg : MonoBehaviourExtend {
		[SerializeField]
		Text durationText;
		
		[SerializeField]
		Text sizeText;
		
		[SerializeField]
		Text songNameText;
		
		[SerializeField]
		Text artistText;
		
		[SerializeField]
		GameObject downloadButton;

		void Start() {
		}
		
		void Update() {
		}

		public void SetSongID(string songID) {
			SongDataInfo song = SongData.GetInstance().GetSong(songID);
			songNameText.text = song.name;
			artistText.text = song.artist;
			durationText.text = BasicFunc.GetTimeString((int)(song.songDuration / 1000), "{1:D2}:{0:D2}");
			// Same text as the high background, so both backgrounds match when the item switches
			// between them.
			sizeText.text = BasicFunc.GetFileSizeString(VideoDownloadHelper.GetInstance().GetSongSize(songID, GameType.DANCE), "{0} {1}");
		}

		public void SetState(SongManageItem.UIState uiState) {
			downloadButton.SetActive(uiState == SongManageItem.UIState.ToDownload);

			// Clicks are accepted only while the song can be downloaded.
			gameObject.GetComponent<Button>().enabled = (uiState == SongManageItem.UIState.ToDownload);
		}
	}
}
