/*
 * Builds and drives the song management page: one SongManageItem per catalog song, keyed by song
 * ID, plus page tabs, bulk download and delete, and summary labels. Items report clicks back
 * through delegates, and the page then calls VideoDownloadHelper. The helper's progress comes back
 * through onDownloadDelegate into OnDownload, which updates item states. Awake builds the list
 * before Start selects the Local Song page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GALVONEX;

namespace TelsaNor {
	public class SongManagePage : MonoBehaviourPanel {
		public enum Page {
			Unknown,
			LocalSong,
			Delete,
			AllSong,
		}
		
		[SerializeField]
		GameObject songManageItemPrefab;
		
		[SerializeField]
		GameObject songItemContainer;

		[SerializeField]
		SongManageBottomButton bottomButton;

		[SerializeField]
		Text songSize;

		[SerializeField]
		Text toDownloadSongSize;

		[SerializeField]
		Text songCount;

		[SerializeField]
		Button localSongPageButton;

		[SerializeField]
		Button allSongPageButton;

		[SerializeField]
		Button allDownloadButton;
		
		[SerializeField]
		Button deleteButton;

		[SerializeField]
		Button allDeleteButton;

		[SerializeField]
		Button cancelButton;

		Page curPage;

		/// <summary>
		/// Maps song ID to tile. It is emptied and refilled in RefreshSongInfo, and it is the only
		/// source for the bulk actions and the totals.
		/// </summary>
		Dictionary<string, SongManageItem> songItems = new Dictionary<string, SongManageItem>();

		private void Awake() {
			dontDestroyWhenLeave = true;
			// When MonitorAboutPanel deletes the whole video folder, the list is rebuilt so each
			// tile shows whether its video still exists.
			EventManager.RegisterEvent(this, EventSignal.DeleteAllDanceVideo, OnDeleteAllCache);
			InitSongInfo();
			VideoDownloadHelper.GetInstance().onDownloadDelegate += OnDownload;

			localSongPageButton.onClick.AddListener(SwitchToLocalSongPage);
			allSongPageButton.onClick.AddListener(SwitchToAllSongPage);
			allDownloadButton.onClick.AddListener(DownloadAllSongs);
			deleteButton.onClick.AddListener(SwitchToDeletePage);
			allDeleteButton.onClick.AddListener(DeleteAllSongs);
			cancelButton.onClick.AddListener(SwitchToLocalSongPage);
		}

		void Start() {
			SwitchToLocalSongPage();
		}
		
		void Update() {
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			
			// Removes the handler added in Awake, so the helper no longer calls OnDownload on this
			// destroyed page.
			VideoDownloadHelper.GetInstance().onDownloadDelegate -= OnDownload;
		}

		void OnDeleteAllCache(BaseObject obj) {
			InitSongInfo();
		}

		/// <summary>
		/// The page is stored first, so tiles created later by InsertSongItem receive it too.
		/// </summary>
		public void SwitchToPage(Page pageState) {
			curPage = pageState;
			foreach (KeyValuePair<string, SongManageItem> item in songItems) {
				SongManageItem songManageItem = item.Value;
				songManageItem.SetPageState(curPage);
			}
		}

		public void SwitchToAllSongPage() {
			SwitchToPage(Page.AllSong);
			bottomButton.SwitchToAllSongPage();
		}

		public void SwitchToLocalSongPage() {
			SwitchToPage(Page.LocalSong);
			bottomButton.SwitchToLocalSongPage();
		}

		public void SwitchToDeletePage() {
			SwitchToPage(Page.Delete);
			bottomButton.SwitchToDeletePage();
		}

		public void DownloadAllSongs() {
			foreach (KeyValuePair<string, SongManageItem> item in songItems) {
				SongManageItem songManageItem = item.Value;
				if (songManageItem.ItemState == SongManageItem.State.ToDownload) {
					songManageItem.Download();
				}
			}
		}

		public void DeleteAllSongs() {
			foreach (KeyValuePair<string, SongManageItem> item in songItems) {
				// A tile's Delete acts only in ToBeDeleted, so this removes songs only while the
				// Delete page is current. The callbacks change tile states but not the dictionary,
				// so the loop can keep iterating.
				SongManageItem songManageItem = item.Value;
				if (songManageItem.IsDownloaded()) {
					songManageItem.Delete();
				}
			}
		}

		void OnSongDownloadClick(string songID) {
			if (!songItems.ContainsKey(songID)) {
				Debug.LogWarning("[" + songID + "] is not in manage list");
				return;
			}

			SongManageItem songManageItem = songItems[songID];
			// Waiting hides the tile on the Local and Delete pages until an End event sets it back
			// to Normal.
			songManageItem.SetState(SongManageItem.State.Waiting);

			Debug.Log("On song download Click "+songID);
			
			VideoDownloadHelper.GetInstance().DownloadSong(songID, GameType.DANCE);
		}

		void OnSongDeleteClick(string songID) {
			if (!songItems.ContainsKey(songID)) {
				Debug.LogWarning("[" + songID + "] is not in manage list");
				return;
			}

			SongManageItem songManageItem = songItems[songID];
			songManageItem.SetState(SongManageItem.State.ToDownload);
			
			VideoDownloadHelper.GetInstance().DeleteSong(songID, GameType.DANCE);
			RefreshSongDownloadedInfo();
		}

		void OnDownload(DownloadStateData data, string songID) {
			if (!songItems.ContainsKey(songID)) {
				Debug.LogWarning("[" + songID + "] is not in manage list");
				return;
			}
			
			SongManageItem songManageItem = songItems[songID];

			switch (data.state) {
				case DownloadState.Downloading:
					// The state goes first because its first change resets the high background to
					// 0%; the real percent is written after it.
					songManageItem.SetState(SongManageItem.State.Downloading);
					songManageItem.SetDownloadPercent(data.percent);
					break;
				case DownloadState.End:
					songManageItem.SetState(SongManageItem.State.Normal);
					RefreshSongDownloadedInfo();
					break;
				case DownloadState.Error:
					NotifyPanel.SendNotify(data.errorMessage, -1f, null).AddOKButton(null);
					songManageItem.SetState(SongManageItem.State.ToDownload);
					break;
				default:
					break;
			}
		}

		void InitSongInfo() {
			RefreshSongInfo();
		}

		public void RefreshSongInfo() {
			// Old tiles and map entries are both cleared before rebuilding, so no stale ID
			// survives.
			songItems.Clear();
			BasicFunc.ClearChildren(songItemContainer);

			Dictionary<string, SongDataInfo> allSongs = SongData.GetInstance().GetAllSongs();
			
			List<string> downloadedSongs = ListPool<string>.Get();
			List<string> unDownloadedSongs = ListPool<string>.Get();

			foreach (KeyValuePair<string, SongDataInfo> item in allSongs) {
				// Songs outside the catalog get no tile and are left out of all totals.
				if (!item.Value.inCatalog) {
					continue;
				}

				string songID = item.Key;

				if (VideoDownloadHelper.GetInstance().DoesSongExist(songID, GameType.DANCE)) {
					downloadedSongs.Add(songID);
				} else {
					unDownloadedSongs.Add(songID);
				}
			}

			// Downloaded songs are inserted before undownloaded ones, each group in the order the
			// song dictionary was enumerated.
			for (int i = 0; i < downloadedSongs.Count; i++) {
				InsertSongItem(downloadedSongs[i], SongManageItem.State.Normal);
			}
			
			for (int i = 0; i < unDownloadedSongs.Count; i++) {
				InsertSongItem(unDownloadedSongs[i], SongManageItem.State.ToDownload);
			}

			// Both pooled lists go back to ListPool once the tiles exist, so they must not be used
			// after this.
			ListPool<string>.Release(downloadedSongs);
			ListPool<string>.Release(unDownloadedSongs);

			RefreshSongDownloadedInfo();
		}

		void InsertSongItem(string songID, SongManageItem.State state) {
			// A duplicate ID is ignored with a warning, and the first tile is kept.
			if (songItems.ContainsKey(songID)) {
				Debug.LogWarning("["+songID+"] is in list already");
				return;
			}
			
			GameObject item = UnityEngine.Object.Instantiate(songManageItemPrefab);
			BasicFunc.SetParent(item, songItemContainer);
			SongManageItem songManageItem = item.GetComponent<SongManageItem>();
			
			songManageItem.onDownloadClick = OnSongDownloadClick;
			songManageItem.onDeleteClick = OnSongDeleteClick;

			songItems[songID] = songManageItem;

			// SetInfo runs after the callbacks are set and the item is in the map, and it sets the
			// first state; the current page is applied after it.
			songManageItem.SetInfo(songID, state);
			// During Awake curPage is still Unknown, so tiles built then get their page only when
			// Start switches to Local Song.
			if (curPage != Page.Unknown) {
				songManageItem.SetPageState(curPage);
			}
		}

		void RefreshSongDownloadedInfo() {
			long downloadedSongSize = 0;
			long unDownloadedSongSize = 0;
			int songCountInCatalog = 0;
			int downloadedSongCount = 0;
			// count downloaded song size
			foreach (KeyValuePair<string, SongManageItem> item in songItems) {
				string songID = item.Key;
				songCountInCatalog++;
				if (item.Value.IsDownloaded()) {
					downloadedSongCount++;
					downloadedSongSize += VideoDownloadHelper.GetInstance().GetSongSize(songID, GameType.DANCE);
				} else {
					unDownloadedSongSize += VideoDownloadHelper.GetInstance().GetSongSize(songID, GameType.DANCE);
				}
			}

			songSize.text = BasicFunc.GetFileSizeString(downloadedSongSize, "{0} {1}");
			songCount.text = downloadedSongCount + "/" + songCountInCatalog;
			toDownloadSongSize.text = "全部缓存(" + BasicFunc.GetFileSizeString(unDownloadedSongSize, "{0} {1}") + ")";
		}
	}
}
