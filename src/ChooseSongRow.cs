/*
 * One catalog row: a title that switches between a normal and a highlighted object, a count text,
 * and an inner ScrollView of song items keyed by id. InitSongs instantiates the first
 * GetDirectlyLoadCount ids at once. Update loads the remaining ids of updateSongIDs one per frame,
 * starting LOAD_WAIT_MS after InitSongs, and resets the position after the last one. songDic and
 * songList hold the loaded songs, and the list order is the item order in the scroll view. Drags
 * are reported to the owning ChooseSongList through OnEndDragCatalog, and clicks and synthetic
 * FAKE_CLICK events go to the click listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseSongRow : MonoBehaviourExtend
{
    protected const long MOVE_SLOW_HANDLE_INTERVAL = 200;
    /// <summary>
    /// Milliseconds after InitSongs before Update starts loading the deferred songs.
    /// </summary>
    private const long LOAD_WAIT_MS = 500;

    [SerializeField] protected GameObject highLightTitle;
    [SerializeField] protected GameObject normalTitle;
    [SerializeField] protected Text[] titleTexts;
    [SerializeField] protected Text normalCount;
    [SerializeField] protected Text highLightCount;

    protected bool autoSelected;

    /// <summary>
    /// Index into songList of the centered song. Start sets it to -1, so the count text reads "0/N"
    /// until a song is centered; RemoveAllSongs resets it to 0.
    /// </summary>
    protected int currentSongIndex = 0;

    protected ChooseSongList listScript;
    protected ScrollView scrollView;
    protected string catalog;
    protected int catalogIndex;
    protected GameObject listItemPrefab; // 用于生成每个listItem
    protected BasicDelegateV<BaseObject> clickDelegate;

    /// <summary>
    /// Next position in updateSongIDs for Update to load; InitSongs sets it past the songs loaded
    /// directly.
    /// </summary>
    private int updateSongIndex;
    private long initTimeMs;
    /// <summary>
    /// Makes InitPosition run at most once per InitSongs call.
    /// </summary>
    private bool initPosition;

    private long lastMoveSlowTime = 0;

    protected Dictionary<string, GameObject> songDic = new Dictionary<string, GameObject>(); // 用字典保存song对象，方便删除移动
    protected List<string> songList = new List<string>();
    private List<string> updateSongIDs = new List<string>();

    public string Catalog
    {
        get { return catalog; }
    }

    public ScrollView GetScrollView() {
        return this.scrollView;
    }

	/// <summary>
	/// The low-speed callback is assigned with =, replacing any other handler on this inner scroll
	/// view.
	/// </summary>
	private void Awake()
	{
		scrollView = gameObject.GetComponentInChildren<ScrollView>();
		scrollView.lowSpeedCallback = OnListMoveSlowly;
		scrollView.iAmSurePlayerWantToOperateThisScrollViewCallBack = OnStartDrag;
	}

    // Use this for initialization
    void Start()
    {
        currentSongIndex = -1;
        RefreshSongCountText();
    }

	public void SetAutoSelected(bool val) {
		autoSelected = val;
	}

    /// <summary>
    /// Example: InitSongs at 1000 ms with 5 ids and 2 loaded directly leaves updateSongIndex at 2.
    /// Frames before 1500 ms return early; after that ids 2, 3 and 4 load over three frames.
    /// InitPosition then runs, but it is skipped because it already ran in InitSongs.
    /// </summary>
    protected virtual void Update()
	{   
        // lazy update logic
        if (updateSongIndex < updateSongIDs.Count)
        {
            if (Singleton<TimeManager>.GetInstance().GetAppLaunchTime() < initTimeMs + LOAD_WAIT_MS)
            {
                return;
            }

            RealAddSong(updateSongIDs[updateSongIndex]);

            OnSongCountChange();
            ++updateSongIndex;

            if (updateSongIndex == updateSongIDs.Count)
            {
                InitPosition();
            }
        }
    }

    /// <summary>
    /// A fake click is sent only while this row's scroll view is auto-moving slowly.
    /// </summary>
    public void OnFocus()
    {
        if (scrollView.IsAutoMovingSlowly())
        {
            FakeClick();
        }
    }

	public virtual void SetHighLight(bool val)	
	{
		normalTitle.SetActive(!val);
		highLightTitle.SetActive(val);
	}

	// 在非auto focus状态下只有通过nav来选中song
	// 在auto focus状态下一定是先通过catalog的选中而触发song选中
	// 故在auto focus状态下会CenterOnItem song view中心位置即为此item
	// 然后模拟该item的click事件
	// 模拟出来的click事件sender不能是滑动！
	private void OnListMoveSlowly()
	{
		if (!autoSelected) {
			return;
		}

		long curTime = Singleton<TimeManager>.GetInstance().GetAppLaunchTime();
		if (curTime - lastMoveSlowTime < MOVE_SLOW_HANDLE_INTERVAL)
		{
			return;
		}

		float dis;
		// The centered item index from the scroll view is clamped to songList and becomes
		// currentSongIndex.
		int centerIndex = scrollView.GetCurrentCenter(out dis);

        // 按照scrollView里维持当前正确的scrollView才能这么搞
        centerIndex = BasicFunc.Clamp(centerIndex, 0, songList.Count - 1);

        if (songList.Count == 0)
        {
            return;
        }

		SetCurrentSongIndex (centerIndex);

		// A click is faked only when the outer list is also auto-moving slowly and this row is its
		// current catalog.
		if (listScript.IsAutoMovingSlowly () && listScript.GetCurrentCatalog () == catalog) {
			FakeClick ();
		}
	}

	/// <summary>
	/// Fires once the scroll view judges that the player is operating it. The outer list then snaps
	/// to this row and focuses it.
	/// </summary>
	private void OnStartDrag()
	{       
		listScript.OnEndDragCatalog (catalog);
	}

    public void SetListScript(ChooseSongList script)
    {
        listScript = script;
    }

	public void SetItemPrefab(GameObject obj)
	{
		listItemPrefab = obj;
	}

    /// <summary>
    /// Reads songList[currentSongIndex], so the index must point at a loaded song.
    /// </summary>
    private void FakeClick()
    {
        if (clickDelegate != null)
        {
            clickDelegate(new SongClickedData(songList[currentSongIndex], catalog, SongClickedData.ClickType.FAKE_CLICK));
        }
    }

    private void SetCurrentSongIndex(int index)
    {
        if (currentSongIndex == index)
        {
            return;
        }

        currentSongIndex = index;
        RefreshSongCountText();
    }

    public void SetClickListener(BasicDelegateV<BaseObject> func)
    {
        clickDelegate = func;
    }

    public ChooseSongItem GetFirstSong()
    {
        return GetSongView(0);
    }

    /// <summary>
    /// Returns null for an index at or past the end of songList.
    /// </summary>
    public ChooseSongItem GetSongView(int index)
    {
        if (index >= songList.Count)
        {
            return null;
        }
        return songDic[songList[index]].GetComponent<ChooseSongItem>();
    }

    public virtual void Init(string catalog, int catalogIndex)
    {
        this.catalog = catalog;
        this.catalogIndex = catalogIndex;
        for (int i = 0; i < titleTexts.Length; i++)
        {
            titleTexts[i].text = catalog;
        }

		normalTitle.SetActive(true);
		highLightTitle.SetActive(false);
    }

    /// <summary>
    /// Only songs already loaded are found; an id still waiting in the deferred queue logs an
    /// error.
    /// </summary>
    public void CenterOn(string songID)
    {
        if (!songDic.ContainsKey(songID))
        {
            Debug.LogError("no song [" + songID + "]");
            return;
        }
        scrollView.CenterOnItem(songList.IndexOf(songID), false);
    }

    /// <summary>
    /// The normal count text is always empty. The highlighted text shows a 1-based position: index
    /// 2 of 5 songs gives "3/5", and an empty row gives "0/0".
    /// </summary>
    private void RefreshSongCountText()
    {
        if (songList.Count == 0)
        {
            normalCount.text = string.Empty;
            highLightCount.text = "0/0";
        }
        else
        {
            normalCount.text = string.Empty;
            highLightCount.text = (currentSongIndex + 1) + "/" + songList.Count;
        }
    }

    private GameObject AddNewItem()
    {
        GameObject obj = Instantiate(listItemPrefab);
        scrollView.AddItem(obj);
		return obj;
    }

    /// <summary>
    /// Only queues the id for Update's deferred loading. updateSongIDs is the same list object
    /// passed to InitSongs, so the id is appended to that list.
    /// </summary>
    public void AddSong(string songID)
    {
        updateSongIDs.Add(songID);
    }

    private void RealAddSong(string songID)
    {
        GameObject songView = AddNewItem();
        var script = songView.GetComponent<ChooseSongItem>();
        script.SetClickListener(OnItemClick);
        script.Init(songID, catalog);

        Debug.Log("song add " + songID + " " + catalog);
        songDic[songID] = songView;
        songList.Add(songID);
    }

    /// <summary>
    /// The base version loads every song at once; overrides can return fewer and use catalogIndex
    /// to decide.
    /// </summary>
    protected virtual int GetDirectlyLoadCount(int catalogIndex, int songCount)
    {
        return songCount;
    }

    /// <summary>
    /// Existing songs are kept; the outer list empties rows through RemoveAllSongs before calling
    /// this in SetSongs. Example: 10 ids with a direct count of 3 loads 3 now, and Update loads the
    /// other 7.
    /// </summary>
    public void InitSongs(List<string> songIDs)
    {
        initPosition = false;
        initTimeMs = Singleton<TimeManager>.GetInstance().GetAppLaunchTime();

        int directlyLoadCount = GetDirectlyLoadCount(catalogIndex, songIDs.Count);

        updateSongIDs = songIDs;
        
		int directlyLoad = Mathf.Min(songIDs.Count, directlyLoadCount);

		for (int i = 0; i < directlyLoad; ++i) {
            RealAddSong(songIDs[i]);
		}
		updateSongIndex = directlyLoad;
		if (directlyLoad > 0)
		{
			OnSongCountChange();
			InitPosition();
		}
    }

    /// <summary>
    /// Rows of other catalogs reset their scroll position. The matching row moves its index to
    /// songID if that song is loaded.
    /// </summary>
    public void NavRest(string songID, string catalog)
    {
        if (catalog != this.catalog)
        {
            scrollView.ResetPositionAsNoEmptyObject(false, false);
            return;
        }

        int ind = songList.IndexOf(songID);
        if (ind != -1)
        {
            SetCurrentSongIndex(ind);
        }
    }

    private void OnItemClick(BaseObject obj)
    {
        if (clickDelegate != null)
        {
            clickDelegate(obj);
        }
    }

    private void InitPosition()
	{
        if (initPosition)
        {
            return;
        }

        initPosition = true;
        scrollView.ResetPositionAsNoEmptyObject(true, false);
    }

    /// <summary>
    /// Keeps currentSongIndex inside the shorter list. Example: 3 songs with index 2; after a
    /// removal the count is 2, so the index becomes 1. The count text is refreshed even when the id
    /// was missing.
    /// </summary>
    public void RemoveSong(string songID)
    {
        int ind = songList.IndexOf(songID);
        if (ind != -1)
        {
            var obj = songDic[songID];
            scrollView.RemoveItem(obj);
            songDic.Remove(songID);
            songList.Remove(songID);

            if (currentSongIndex >= songList.Count)
            {
                --currentSongIndex;
            }
        }
        else
        {
            Debug.Log("song of id " + songID + " doesn't exist in catalog " + catalog);
        }
        OnSongCountChange();
    }

    public void RemoveAllSongs()
    {
        scrollView.RemoveAllItems();
        songDic.Clear();
        songList.Clear();
        currentSongIndex = 0;
        OnSongCountChange();
    }

    private void OnSongCountChange()
    {
        RefreshSongCountText();
    }

    /// <summary>
    /// Reorders item objects to match songList, offset by one like the rows in ChooseSongList.
    /// </summary>
    private void RefreshSongSiblingIndex()
    {
        for (int i = 0; i < songList.Count; ++i)
        {
            var obj = songDic[songList[i]];
            obj.transform.SetSiblingIndex(i + 1);
        }
    }

    public GameObject GetSongView(string songID)
    {
        if (songDic.ContainsKey(songID))
        {
            return songDic[songID];
        }

        Debug.Log("have no song [" + songID + "] in catalog [" + catalog + "]");
        return null;
    }
}
