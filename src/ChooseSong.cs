/*
 * Drives a song picker panel. Awake wires list clicks and the search field. Start fills the list
 * from SongData, then selects the current room's song, or SongData's default song when there is no
 * room. List clicks, search input, Init and SelectSong all go through SongNavRest. SongNavRest
 * moves the list highlight and centering, refreshes the intro panel, updates
 * currentSongID/currentCatalog and broadcasts SongPreSelect. Subclasses decide validity and lock
 * state through CheckSongValid and CheckSongUnlock, and react to clicks through OnSongClick.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public abstract class ChooseSong : MonoBehaviourPanel {

	public enum State {
		NULL = 0,
		Select,
		Confirm,
		Unlock
	}

	public delegate void SongClickDelegate (string songID, string catalog, State state);

	[SerializeField]
	protected ChooseSongList listView;
	[SerializeField]
	private GameObject songIntroduce;
	[SerializeField]
	protected SearchInputField searchInputField;
	public BasicDelegateV onCloseDelegate;

	protected bool initSongList = false;
	bool isOpen = false;
	protected string currentSongID = string.Empty;
	protected string currentCatalog = string.Empty;

	protected bool IsOpen {
		get;
		set;
	}

	protected virtual void Awake () {
		listView.SetClickListener (OnSongInListClicked);
		InitSearchInputField ();
	}

	void InitSearchInputField () {
		if (searchInputField == null) {
			return;
		}
		searchInputField.confirmDelegate = OnSearchInput;
		// The search field is visible only to users flagged as QC in Config, but it is wired and
		// filled with songs even while hidden.
		searchInputField.gameObject.SetActive (Config.Data.userIsQC);
		searchInputField.InitStringList (GetSongSearchDic ());
	}

	/// <summary>
	/// Maps songID to display name for songs whose inCatalog is set; Dictionary.Add throws if two
	/// entries carry the same songID.
	/// </summary>
	protected virtual Dictionary<string, string> GetSongSearchDic () {
		Dictionary<string, SongDataInfo> data = Singleton<SongData>.GetInstance ().GetAllSongs ();
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		foreach (var e in data) {
			if (!e.Value.inCatalog) {
				continue;
			}
			dic.Add (e.Value.songID, e.Value.name);
		}
		return dic;
	}

	void OnSearchInput (string songID) {
		// Search yields only an ID, so the catalog is looked up here; an empty catalog makes
		// SongNavRest ignore the selection.
		SelectSong (songID, Singleton<SongData>.GetInstance ().GetOneCatalogOfSong (songID));
	}

	protected virtual void Start () {
		InitSongList ();
		InitCurrentSongInfo ();
	}

	protected virtual void Update () {
	}

	protected virtual void OnEnable () {
	}

	//invoke after init song list
	void InitCurrentSongInfo () {
		// Returns until Start has built the list, so an Open that happens before Start does
		// nothing here, and Start performs this initialisation instead.
		if (!initSongList) {
			return;
		}
		bool inited = false;
		var roomProxy = GameManagerBase.GetCurrentManager ();
		if (roomProxy != null) {
			var room = roomProxy.GetRoom ();
			if(room != null){
				string songID = room.GetSongID ();
				string catalog = Singleton<SongData>.GetInstance ().GetOneCatalogOfSong(songID);
				Init(songID, catalog);
				inited = true;
			}
		}
		if (!inited) { //Party Mode设置默认歌曲
			SimpleSongData defaultSong = Singleton<SongData>.GetInstance ().GetDefaultSong ();
			Init (defaultSong.songID, defaultSong.catalog);
		}
	}

	/// <summary>
	/// The IsOpen guard stops repeated calls from re-running the selection; Close mirrors it and
	/// fires onCloseDelegate only on an actual open-to-closed change.
	/// </summary>
	public void Open(){
		if (IsOpen) {
			return;
		}
		IsOpen = true;
		PureOpen ();
		InitCurrentSongInfo ();
	}

	public virtual void Close () {
		if (!IsOpen) {
			return;
		}
		IsOpen = false;
		PureClose ();
		if (onCloseDelegate != null) {
			onCloseDelegate ();
		}
	}

	/// <summary>
	/// PureOpen and PureClose only toggle the GameObject, without touching IsOpen or
	/// onCloseDelegate.
	/// </summary>
	public void PureClose(){
		this.gameObject.SetActive (false);
	}

	public void PureOpen () {
		this.gameObject.SetActive (true);
	}

	void InitSongList () {
		listView.SetCategoriesFromSongData ();
		listView.SetSongs (Singleton<SongData>.GetInstance ().GetCatalogInfo ());
		initSongList = true;
	}

	public void Init (string songID, string catalog) {
		SongNavRest (songID, catalog, false);
	}

	public void AddSong (string songID, string catalog) {
		listView.AddSong (songID, catalog);
	}

	public void RemoveSong (string songID, string catalog) {
		listView.RemoveSong (songID, catalog);
	}

	public void SelectSong (string songID, string catalog) {
		SongNavRest (songID, catalog, false);
	}

	void OnSongInListClicked (BaseObject baseObject) {
		var songClickInfo = baseObject as SongClickedData;
		var songID = songClickInfo.songID;
		var catalog = songClickInfo.catalog;
		var clickType = songClickInfo.clickType;
		// NULL means the click changed nothing, and OnSongClick is then skipped below.
		State songClickState = State.NULL;
		switch (clickType) {
			// A fake click on the song already selected does nothing; otherwise it selects the
			// song and passes the fakeClick flag on to the list's CenterOn.
			case SongClickedData.ClickType.FAKE_CLICK:
				if (currentSongID != songID || currentCatalog != catalog) {
					SongNavRest (songID, catalog, true);
					songClickState = State.Select;
				}
				break;
			case SongClickedData.ClickType.MOUSE_CLICK:
				// Example: clicking song A while B is current gives Select; clicking A again gives
				// Confirm, or Unlock when CheckSongUnlock(A) is false. Only Select changes the
				// selection.
				songClickState = (currentSongID != songID || currentCatalog != catalog) ? State.Select : State.Confirm;
				if (songClickState == State.Confirm && !CheckSongUnlock (songID)) { //已经选择歌曲且歌曲未解锁时点击则是解锁
					songClickState = State.Unlock;
				}
				switch (songClickState) {
					case State.Select:
                        SongNavRest (songID, catalog, false);
						break;
					default:
						break;
				}
				break;
			default:
				break;
		}
        if (songClickState != State.NULL) {
            OnSongClick (songID, catalog, songClickState);
        }
	}

	protected virtual void SongNavRest (string songID, string catalog, bool fakeClick = false) {
		// Each early return leaves currentSongID and currentCatalog unchanged, so the previous
		// selection stays highlighted.
		if (catalog == string.Empty) {
			return;
		}
		if (currentSongID == songID && currentCatalog == catalog) { //不冗余选择
			return;
		}
		if (!CheckSongValid (songID, catalog)) {
			return;
		}
		listView.NavRest (songID, catalog);
		listView.CenterOn (songID, catalog, fakeClick);
		SongIntroduce song = songIntroduce.GetComponent<SongIntroduce> ();
		song.Init (songID);
		Debug.Log ("song [" + songID + "] in catalog [" + catalog + "] is selected");
		// Updated only after the list and intro have moved, and before SongPreSelect is sent.
		currentSongID = songID;
		currentCatalog = catalog;
		Singleton<EventManager>.GetInstance ().SendEvent (EventSignal.SongPreSelect, new SimpleObject<string, string> (songID, catalog));
	}

	protected virtual void OnSongClick (string songID, string catalog, State state) {

	}

	protected virtual bool CheckSongValid (string songID, string catalog) {
		return true;
	}

	protected virtual bool CheckSongUnlock (string songID) {
		return true;
	}
}
