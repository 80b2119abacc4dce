/*
 * One song tile in the song management list. SongManagePage gives it a download state and the
 * current page. Each change runs OnStateChanged, which combines the two into a UIState, shows or
 * hides the tile, and passes the UIState to either the low or the high background. Download and
 * Delete only report the song ID back through the click delegates, and only when the tile is in
 * the matching UIState.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaNor {
	public class SongManageItem : MonoBehaviourExtend {
		public enum State {
			Unknown,
			Normal,
			ToDownload,
			Downloading,
			Waiting,
		}
		
		public enum UIState {
			Unknown,
			Normal,
			Downloaded,
			ToBeDeleted,
			ToDownload,
			Downloading,
			Waiting,
		}
		
		[SerializeField]
		Image songImage;
		
		[SerializeField]
		SongManageItemHighBg highBg;
		
		[SerializeField]
		SongManageItemLowBg lowBg;

		public BasicDelegateV<string> onDownloadClick;
		public BasicDelegateV<string> onDeleteClick;

		State state;
		UIState uiState;

		SongManagePage.Page page;

		string songID = string.Empty;
		
		public State ItemState {
			get {
				return state;
			}
		}
		
		void Start() {
		}
		
		void Update() {
		}

		/// <summary>
		/// The state is applied last, so its first change runs OnStateChanged with the song ID and
		/// both backgrounds already filled in.
		/// </summary>
		public void SetInfo(string songID, State state) {
			this.songID = songID;
			SongDataInfo song = SongData.GetInstance().GetSong(songID);
			
			BasicFunc.LoadImage(songImage, SongData.GetInstance().getSongThumbImage(songID), false);

			highBg.SetSongID(songID);
			lowBg.SetSongID(songID);

			SetState(state);
		}

		/// <summary>
		/// Unknown falls through to default and counts as not downloaded, as do all the in-progress
		/// states.
		/// </summary>
		public bool IsDownloaded() {
			bool ret = false;
			switch (state) {
				case State.Normal:
					ret = true;
					break;
				case State.ToDownload:
				case State.Downloading:
				case State.Waiting:
					ret = false;
					break;
				default:
					break;
			}
			return ret;
		}

		void OnStateChanged() {
			switch (state) {
				// A downloaded song looks different on each page; while the page is still Unknown,
				// uiState keeps its previous value.
				case State.Normal:
					switch (page) {
						case SongManagePage.Page.AllSong:
							uiState = UIState.Downloaded;
							break;
						case SongManagePage.Page.Delete:
							uiState = UIState.ToBeDeleted;
							break;
						case SongManagePage.Page.LocalSong:
							uiState = UIState.Normal;
							break;
					}
					break;
				case State.ToDownload:
					uiState = UIState.ToDownload;
					break;
				case State.Downloading:
					uiState = UIState.Downloading;
					break;
				case State.Waiting:
					uiState = UIState.Waiting;
					break;
			}

			// The All Song page shows every tile. The Local and Delete pages show only Normal
			// tiles, so a song that is waiting, downloading or just deleted disappears there.
			switch (page) {
				case SongManagePage.Page.AllSong:
					this.gameObject.SetActive(true);
					break;
				case SongManagePage.Page.Delete:
					this.gameObject.SetActive(IsDownloaded());
					break;
				case SongManagePage.Page.LocalSong:
					this.gameObject.SetActive(IsDownloaded());
					break;
			}

			switch (uiState) {
				case UIState.Normal:
				case UIState.ToDownload:
					lowBg.gameObject.SetActive(true);
					highBg.gameObject.SetActive(false);
					lowBg.SetState(uiState);
					BasicFunc.SetScale(songImage.gameObject, 1.0f);
					break;
				case UIState.Downloaded:
				case UIState.ToBeDeleted:
				case UIState.Downloading:
				case UIState.Waiting:
					lowBg.gameObject.SetActive(false);
					highBg.gameObject.SetActive(true);
					highBg.SetState(uiState);
					BasicFunc.SetScale(songImage.gameObject, 1.1f);
					break;
			}
		}
		
		public void SetPageState(SongManagePage.Page page) {
			// Both setters skip equal values, so repeating a page or state does not reset the high
			// background's progress to zero.
			if (this.page == page) {
				return;
			}
			
			this.page = page;
			OnStateChanged();
		}

		public void SetState(State state) {
			if (this.state == state) {
				return;
			}
			
			this.state = state;
			OnStateChanged();
		}
		
		public void SetDownloadPercent(float percent) {
			highBg.SetPercent(percent);
		}

		public void Download() {
			if (songID == string.Empty) {
				Debug.LogWarning("set info first");
				return;
			}
			
			// Only tiles not yet downloaded react, so a Waiting or Downloading tile ignores
			// repeated clicks.
			if (uiState != UIState.ToDownload) {
				return;
			}

			Debug.Log("song manage item " + songID);
			
			if (onDownloadClick != null) {
				onDownloadClick(songID);
			}
		}

		public void Delete() {
			if (songID == string.Empty) {
				Debug.LogWarning("set info first");
				return;
			}
			
			// ToBeDeleted only arises for Normal tiles on the Delete page, so a delete request
			// from any other page is ignored.
			if (uiState != UIState.ToBeDeleted) {
				return;
			}
			
			if (onDeleteClick != null) {
				onDeleteClick(songID);
			}
		}
	}
}
