/*
 * Drives a vertical list of catalog rows (ChooseSongRow objects), each holding its own inner
 * ScrollView of song items, and tracks one current catalog and one current song. SetCategories
 * builds the rows and SetSongs/InitSongs fill them. Navigation calls (NavRest, CenterOn,
 * FocusOnCatalog) update currentCatalog, currentSongView and currentCatalogView. Highlighting is
 * deferred: TrySelect* only records a pending view and a start time, Update applies it once
 * REALLY_SELECT_TIME_OFFSET ms have passed, and a scroll leaving STOP clears it. Update also
 * samples the container position to detect a pull past the top or bottom, which makes the scroll
 * view stick to its current item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseSongList : MonoBehaviourExtend 
{
    /// <summary>
    /// Minimum gap in ms between handled low-speed callbacks, measured against lastMoveSlowTime.
    /// </summary>
    private const long MOVE_SLOW_HANDLE_INTERVAL = 200;
    /// <summary>
    /// How far the container may move back from the bottom edge before GetCurrentCenterCatalog
    /// drops touchBottom and falls back to the scroll view's center.
    /// </summary>
    private const float BOTTOM_KEEP_DIS = 10;
    /// <summary>
    /// Same as BOTTOM_KEEP_DIS for the top edge and touchTop.
    /// </summary>
    private const float TOP_KEEP_DIS = 10;

    /// <summary>
    /// Delay in ms between a TrySelect* request and the highlight that Update actually applies.
    /// </summary>
    private const long REALLY_SELECT_TIME_OFFSET = 200;
    /// <summary>
    /// Length in seconds of the window of container Y samples kept in lastContainerYs; at 60 fps
    /// that is about six samples.
    /// </summary>
    private const float QUEUE_TIME_SUM = 0.1f;

    /// <summary>
    /// Minimum Y change between the oldest sample in the window and the current frame before an
    /// overshoot past an edge counts as a touch.
    /// </summary>
    private const float TOUCH_TOP_BOTTOM_THRESHOLD = 10;

    [SerializeField] protected ScrollView scrollView;
    /// <summary>
    /// When false, SetTouchTop and SetTouchBottom return at once, so both touch flags keep their
    /// current values and the sticky behaviour is off.
    /// </summary>
    [SerializeField] private bool stickOnTopOrBottom = true;
    private string currentCatalog = null;
    private ChooseSongItem currentSongView = null;
    private ChooseSongRow currentCatalogView = null;
    /// <summary>
    /// Maps a catalog name to its row object; catalogList holds the same names in insertion order,
    /// which is the item index that CenterOnItem and GetCurrentCenter use. AddCatalogView fills
    /// both, and RemoveAllCategories clears both.
    /// </summary>
    private Dictionary<string, GameObject> catalogDic = new Dictionary<string, GameObject>();
    private List<string> catalogList = new List<string>();
    [SerializeField] private GameObject listRowPrefab;
    [SerializeField] private GameObject listItemPrefab;
    /// <summary>
    /// Passed to every row in AddCatalogView; when false, neither this list nor the rows react to
    /// low-speed scrolling.
    /// </summary>
    [SerializeField] private bool autoSelected;
    private BasicDelegateV<BaseObject> clickDelegate;

    /// <summary>
    /// Catalog last passed to CenterOn; an empty string means none, so there is nothing to
    /// un-highlight.
    /// </summary>
    private string currentHighLightCatalog = string.Empty;

    // 选中处理
    private ChooseSongItem readyToSelectSongView = null;
    /// <summary>
    /// Pending catalog highlight, applied by Update after the delay.
    /// </summary>
    private ChooseSongRow readyToSelectCatalogView = null;
    /// <summary>
    /// Shared by the pending song and the pending catalog, so scheduling either one restarts the
    /// delay for both.
    /// </summary>
    private long readyToSelectStartTime = 0;
    /// <summary>
    /// Sliding window of (container y, frame deltaTime) pairs; val0 is the position and val1 the
    /// frame duration.
    /// </summary>
    private Queue<SimpleObject<float, float>> lastContainerYs = new Queue<SimpleObject<float, float>>();
    /// <summary>
    /// Sum of val1 over every entry in lastContainerYs; trimmed in Update to stay within
    /// QUEUE_TIME_SUM.
    /// </summary>
    private float totalTimeInQueue = 0;

    private long lastMoveSlowTime = 0;

    protected bool touchTop;
    protected bool touchBottom;

    /// <summary>
    /// scrollView must be assigned in the inspector before Awake, because both callbacks are added
    /// to it here.
    /// </summary>
    protected virtual void Awake()
    {
        scrollView.lowSpeedCallback += OnListMoveSlowly;
        scrollView.onStateChanged += OnListScrollViewStateChange;
    }

	// Use this for initialization
	private void Start () {
	}

	public string GetCurrentCatalog() {
		return currentCatalog;
	}

    private void Update()
    {
        GameObject container = scrollView.GetContainer();
        if (container != null)
        {
            RectTransform rt = container.GetComponent<RectTransform>();

            float height = rt.rect.height;
            float y = rt.localPosition.y;
            float viewHeight = scrollView.GetComponent<RectTransform>().rect.height;
            // Compares against the oldest sample in the roughly 0.1 s window, not against the
            // previous frame, so a slow drift does not count as a touch; 0 is used when the queue
            // is empty.
            float lastY = lastContainerYs.Count > 0 ? lastContainerYs.Peek().val0 : 0;

            // A negative y means the container has been pulled past its top rest position.
            // Example: oldest sample 0 and current y -15 gives a difference of 15, which is above
            // 10, so touchTop is set. The flags are only set to true here; GetCurrentCenterCatalog
            // and CheckTopBottomTouch clear them.
            if (Mathf.Abs(y - lastY) > TOUCH_TOP_BOTTOM_THRESHOLD && y < -BasicFunc.Epsilon)
            {
                SetTouchTop(true);
            }
            // A y beyond height - viewHeight means it has been pushed past the bottom. Example:
            // height 1000, view 400, oldest sample 605 and y 620: the difference is 15 and 620 >
            // 600, so touchBottom is set.
            if (Mathf.Abs(y - lastY) > TOUCH_TOP_BOTTOM_THRESHOLD && y > height - viewHeight + BasicFunc.Epsilon)
            {
                SetTouchBottom(true);
            }

            // After the new sample is appended, the oldest entries are dropped until the window is
            // at most 0.1 s. A single frame longer than 0.1 s therefore empties the queue,
            // including its own sample, and the next frame compares against 0.
            lastContainerYs.Enqueue(new SimpleObject<float, float>(y, Time.deltaTime));
            totalTimeInQueue += Time.deltaTime;
            while (totalTimeInQueue > QUEUE_TIME_SUM)
            {
                totalTimeInQueue -= lastContainerYs.Dequeue().val1;
            }
        }

        long curTime = Singleton<TimeManager>.GetInstance().GetAppLaunchTime();

        // Example: TrySelectSongView(v, true) at 1000 ms; Update at 1150 ms does nothing and
        // Update at 1200 ms selects v.
        if (readyToSelectSongView != null && curTime >= readyToSelectStartTime + REALLY_SELECT_TIME_OFFSET)
        {
            readyToSelectSongView.SetSelected(true);
            readyToSelectSongView = null;
        }

        if (readyToSelectCatalogView != null && curTime >= readyToSelectStartTime + REALLY_SELECT_TIME_OFFSET)
        {
            readyToSelectCatalogView.SetHighLight(true);
            readyToSelectCatalogView = null;
        }
    }

    /// <summary>
    /// A false value takes effect at once and cancels a pending selection of the same view. A true
    /// value only schedules the view, replacing any other pending song. Null is ignored.
    /// </summary>
    private void TrySelectSongView(ChooseSongItem songView, bool val)
    {
        if (songView == null)
        {
            return;
        }

        if (!val)
        {
            if (songView == readyToSelectSongView)
            {
                readyToSelectSongView = null;
            }
            songView.SetSelected(false);
        }
        else
        {
            readyToSelectStartTime = Singleton<TimeManager>.GetInstance().GetAppLaunchTime();
            readyToSelectSongView = songView;
        }
    }

    /// <summary>
    /// Mirrors TrySelectSongView for catalog rows and shares readyToSelectStartTime with it.
    /// </summary>
    private void TrySelectCatalogView(ChooseSongRow catalogView, bool val)
    {
        if (catalogView == null)
        {
            return;
        }

        if (!val)
        {
            if (catalogView == readyToSelectCatalogView)
            {
                readyToSelectCatalogView = null;
            }
            catalogView.SetHighLight(false);
        }
        else
        {
            readyToSelectStartTime = Singleton<TimeManager>.GetInstance().GetAppLaunchTime();
            readyToSelectCatalogView = catalogView;
        }
    }

    /// <summary>
    /// The scroll view sticks to its current item while either touch flag is true.
    /// </summary>
    protected virtual void SetTouchTop(bool val)
    {
        if (!stickOnTopOrBottom)
            return;

        touchTop = val;
        scrollView.SetStickCurrentItem(touchTop || touchBottom);
    }

    protected virtual void SetTouchBottom(bool val)
    {
        if (!stickOnTopOrBottom)
            return;

        touchBottom = val;
        scrollView.SetStickCurrentItem(touchTop || touchBottom);
    }

    public bool IsAutoMovingSlowly() {
		return scrollView.IsAutoMovingSlowly ();
	}

	public void SetClickListener(BasicDelegateV<BaseObject> func)
	{
		clickDelegate = func;
	}

	/// <summary>
	/// Points the list at songID in catalog. Every row receives NavRest, so rows of other catalogs
	/// reset their position. The song view returned by GetSongView is dereferenced, so catalog must
	/// be known and must contain songID.
	/// </summary>
	public void NavRest(string songID, string catalog)
	{
		SetCurrentCatalog (catalog);

		foreach (var kvp in catalogDic)
        {
			kvp.Value.GetComponent<ChooseSongRow> ().NavRest (songID, catalog);
		}

		// 根据songID和catalog锁定当前的选中item和显示容器，如果catalog改变，判断原容器是否还是选中，改变容器的状态
		ChooseSongItem lastSongView = currentSongView;
		GameObject curSongViewObj = GetSongView (songID, catalog);
		currentSongView = curSongViewObj.GetComponent<ChooseSongItem>();
		// Only a song view that changed is deselected; the new one is scheduled later by
		// CheckSongViewShow.
		if (lastSongView != currentSongView) {
			TrySelectSongView(lastSongView, false);
		}
			
		ChooseSongRow lastCatalogView = currentCatalogView;
		ChooseSongRow curCatalogView = GetCatalogView (catalog);
		// SetCurrentCatalog may already have updated currentCatalogView, in which case this
		// comparison finds no change.
		if (lastCatalogView != curCatalogView) {
			currentCatalogView = curCatalogView;
			TrySelectCatalogView (lastCatalogView, false);
		}

		CheckSongViewShow ();
	}

	/// <summary>
	/// The song is highlighted only when both the outer list and the current row's scroll view are
	/// stopped; the catalog needs only the outer list stopped. Both go through the delayed
	/// TrySelect path.
	/// </summary>
	private void CheckSongViewShow()
	{
		bool listMoving = false;
		bool catalogMoving = false;

		if (currentCatalogView != null && currentCatalogView.GetScrollView().GetState() != ScrollView.State.STOP) {
			catalogMoving = true;
		}
		if (scrollView != null && scrollView.GetState() != ScrollView.State.STOP) {
			listMoving = true;
		}

		TrySelectSongView(currentSongView, !(listMoving || catalogMoving));
		TrySelectCatalogView (currentCatalogView, !listMoving);
	}

	/// <summary>
	/// Subscribed only on the current row's scroll view (see SetCurrentCatalog). Leaving STOP
	/// removes the song highlight immediately, then the state is re-evaluated.
	/// </summary>
	private void OnCatalogScrollViewStateChange(ScrollView.State oriState, ScrollView.State curState)
	{
        if (oriState == ScrollView.State.STOP)
        {
            TrySelectSongView(currentSongView, false);
        }

        CheckSongViewShow();
    }

	/// <summary>
	/// When the outer list starts moving, both the song and the catalog highlight are removed at
	/// once, before CheckSongViewShow re-evaluates them.
	/// </summary>
	private void OnListScrollViewStateChange(ScrollView.State oriState, ScrollView.State curState)
	{
        if (oriState == ScrollView.State.STOP)
        {
            TrySelectSongView(currentSongView, false);
            TrySelectCatalogView(currentCatalogView, false);
        }

        CheckSongViewShow();
    }

	public void OnItemClick(BaseObject obj)
	{
		if (clickDelegate != null) {
			clickDelegate (obj);
		}
	}

	/// <summary>
	/// Destroys every row object and empties both collections; currentCatalog becomes an empty
	/// string.
	/// </summary>
	private void RemoveAllCategories()
    {
        foreach (var kvp in catalogDic)
        {
            GameObject.Destroy(kvp.Value);
        }
        catalogDic.Clear();
        catalogList.Clear();
        currentCatalog = string.Empty;
    }

    /// <summary>
    /// Returns null when there are no catalogs.
    /// </summary>
    public ChooseSongRow GetFirstCatalog()
    {
        return GetCatalogView(0);
    }

    /// <summary>
    /// While a touch flag is set and the container is still within KEEP_DIS of that edge, the edge
    /// row wins: the last child for the bottom, 0 for the top. Otherwise the flag is cleared and
    /// the scroll view's center is used. Example: touchBottom, height 1000, view 400 and y 595
    /// gives 1000-400-595 = 5, which is not above 10, so the last index is used. With y 580 the gap
    /// is 20, so touchBottom is cleared.
    /// </summary>
    private string GetCurrentCenterCatalog()
    {
        float dis;
        int centerIndex = -1;

        if (touchBottom || touchTop)
        {
            GameObject container = scrollView.GetContainer();
            if (container != null)
            {
                RectTransform rt = container.GetComponent<RectTransform>();

                float height = rt.rect.height;
                float y = rt.localPosition.y;
                float viewHeight = scrollView.GetComponent<RectTransform>().rect.height;

                if (touchBottom)
                {
                    if (height - viewHeight - y > BOTTOM_KEEP_DIS)
                    {
                        SetTouchBottom(false);
                    }
                    else
                    {
                        centerIndex = container.transform.childCount - 1;
                    }
                }
                else if (touchTop)
                {
                    if (y > TOP_KEEP_DIS)
                    {
                        SetTouchTop(false);
                    }
                    else
                    {
                        centerIndex = 0;
                    }
                }
            }
        }

        if (centerIndex == -1)
        {
            centerIndex = scrollView.GetCurrentCenter(out dis);
        }

        // 按照scrollView里维持当前正确的scrollView才能这么搞
        centerIndex = BasicFunc.Clamp(centerIndex, 0, catalogList.Count - 1);

        // The clamp range is 0..-1 for an empty list, so this check keeps the indexing below from
        // running.
        if (catalogList.Count == 0)
        {
            return string.Empty;
        }

        return catalogList[centerIndex];
    }

    /// <summary>
    /// In auto-selected mode, focuses whatever catalog is centered while the outer list slows down.
    /// Empty results are ignored.
    /// </summary>
    private void OnListMoveSlowly()
    {
        if (!autoSelected)
        {
            return;
        }

        long curTime = Singleton<TimeManager>.GetInstance().GetAppLaunchTime();
        if (curTime - lastMoveSlowTime < MOVE_SLOW_HANDLE_INTERVAL)
        {
            return;
        }

        string catalog = GetCurrentCenterCatalog();
        if (catalog != string.Empty)
        {
            FocusOnCatalog(catalog);
        }
    }

    private string GetCatalogName(int ind)
    {
        if (ind < 0 || ind >= catalogList.Count)
        {
            return string.Empty;
        }

        return catalogList[ind];
    }

    /// <summary>
    /// Reached from a row's OnStartDrag. If that row is not the centered one, the outer list is
    /// first snapped to its index, and then it is focused.
    /// </summary>
    public void OnEndDragCatalog(string catalog)
    {
        if (GetCurrentCenterCatalog() != catalog)
        {
            scrollView.CenterOnItem(catalogList.IndexOf(catalog), false);
        }

        FocusOnCatalog(catalog);
    }

    /// <summary>
    /// Does nothing for the current catalog. The catalog must be a key of catalogDic. The touch
    /// flags are updated first so that edge rows stay stuck. The row's OnFocus may then send a fake
    /// click.
    /// </summary>
    public void FocusOnCatalog(string catalog)
    {
        if (catalog != currentCatalog)
        {
            Debug.Log("Choose song list focus on [" + catalog + "]");
            CheckTopBottomTouch(catalog);
            SetCurrentCatalog(catalog);
            catalogDic[catalog].GetComponent<ChooseSongRow>().OnFocus();
        }
    }

    /// <summary>
    /// The first catalog sets touchTop and the last sets touchBottom; with a single catalog both
    /// become true.
    /// </summary>
    private void CheckTopBottomTouch(string catalog)
    {
        SetTouchTop(catalog == GetCatalogName(0));
        SetTouchBottom(catalog == GetCatalogName(catalogList.Count - 1));
    }

    /// <summary>
    /// Returns null for an index at or past the end of catalogList.
    /// </summary>
    public ChooseSongRow GetCatalogView(int index)
    {
        if (index >= catalogList.Count)
        {
            return null;
        }
        return catalogDic[catalogList[index]].GetComponent<ChooseSongRow>();
    }

    /// <summary>
    /// Returns null for an unknown name; SetCurrentCatalog relies on this for the previous catalog.
    /// </summary>
    public ChooseSongRow GetCatalogView(string catalog)
    {
        if (catalogDic.ContainsKey(catalog))
        {
            return catalogDic[catalog].GetComponent<ChooseSongRow>();
        }

        return null;
    }

    /// <summary>
    /// If a different catalog was highlighted through an earlier CenterOn, its highlight is removed
    /// first. With fakeClick the outer list is not scrolled, but the song is still centered inside
    /// its row.
    /// </summary>
    public void CenterOn(string songID, string catalog, bool fakeClick = false)
    {
        if (catalog != currentHighLightCatalog && currentHighLightCatalog != string.Empty)
        {
            TrySelectCatalogView(GetCatalogView(currentHighLightCatalog), false);
            currentHighLightCatalog = string.Empty;
        }

        currentHighLightCatalog = catalog;
        CheckTopBottomTouch(catalog);

        if (!catalogDic.ContainsKey(catalog))
        {
            Debug.LogError("no catalog [" + catalog + "]");
            return;
        }

        if (!fakeClick)
        {
            scrollView.CenterOnItem(catalogList.IndexOf(catalog), false);
        }
        var catalogViewObj = catalogDic[catalog];
        var catalogView = catalogViewObj.GetComponent<ChooseSongRow>();
        catalogView.CenterOn(songID);
    }

    public void SetCategoriesFromSongData()
	{
		SetCategories (Singleton<SongData>.GetInstance ().GetCatalogInfo ());
	}

	public void SetCategoriesFromTouchSongData()
	{
		SetCategories (TelbeLia.TouchSongData.GetInstance().getCatalogInfo());
	}

    /// <summary>
    /// Rebuilds all rows in the given order; each position becomes the row's sibling slot in
    /// AddCatalogView.
    /// </summary>
    public void SetCategories(List<SongCatalogInfo> categories)
    {
        RemoveAllCategories();
        int index = 0;
        foreach (var catalogInfo in categories)
        {
            AddCatalogView(catalogInfo.catalogName, index);
            ++index;
        }
    }

    private GameObject AddNewCatalog()
    {
        GameObject obj = Instantiate(listRowPrefab);
        scrollView.AddItem(obj);
        return obj;
    }

    /// <summary>
    /// The sibling index is offset by one, so sibling 0 of the container stays before the first
    /// row. ind is read before the Add, so it equals the row's position in catalogList. The row's
    /// inner ScrollView is linked to the outer one through SetParentTouchGameObject, and its clicks
    /// are routed to OnItemClick and then to clickDelegate.
    /// </summary>
    private void AddCatalogView(string catalogName, int index)
    {
        var obj = AddNewCatalog();
        obj.transform.SetSiblingIndex(index + 1);
        var script = obj.GetComponent<ChooseSongRow>();
        script.SetListScript(this);
		script.SetItemPrefab (listItemPrefab);
		script.SetAutoSelected (autoSelected);

        var si = obj.GetComponentInChildren<ScrollView>();
        si.SetParentTouchGameObject(scrollView.gameObject);
        var ind = catalogList.Count;
        var view = obj.GetComponent<ChooseSongRow>();
        view.SetClickListener(OnItemClick);
        view.Init(catalogName, ind);

        catalogDic[catalogName] = obj;
		catalogList.Add(catalogName);
    }

    private void RemoveAllSongs()
    {
        foreach (var kvp in catalogDic)
        {
            var obj = kvp.Value;
            var view = obj.GetComponent<ChooseSongRow>();
            view.RemoveAllSongs();
        }
    }

    /// <summary>
    /// Moves the state-change subscription from the previous row's scroll view to the new one, so
    /// only the current row triggers OnCatalogScrollViewStateChange. currentCatalogView is
    /// dereferenced, so catalog must exist.
    /// </summary>
    private void SetCurrentCatalog(string catalog)
	{
		if (currentCatalog == catalog) 
		{
			return;
		}
		var lastCatalog = currentCatalog;
		currentCatalog = catalog;

		var lastCatalogView = GetCatalogView (lastCatalog);
		currentCatalogView = GetCatalogView (catalog);

		TrySelectCatalogView (lastCatalogView, false);
		if (lastCatalogView != null) {
			lastCatalogView.GetScrollView ().onStateChanged -= OnCatalogScrollViewStateChange;
		}
		currentCatalogView.GetScrollView ().onStateChanged += OnCatalogScrollViewStateChange;
}

    /// <summary>
    /// Empties the songs of every row but keeps the rows; a catalog missing from list stays empty.
    /// </summary>
    public void SetSongs(List<SongCatalogInfo> list)
    {
		RemoveAllSongs ();
        foreach (var catalogInfo in list)
        {
            InitSongs(catalogInfo.songIDs, catalogInfo.catalogName);
        }
    }

    /// <summary>
    /// Goes through InitSongs with a one-element list.
    /// </summary>
    public void AddSong(string songID, string catalog)
    {
        InitSongs(BasicFunc.MakeListByOneElement(songID), catalog);
    }

    /// <summary>
    /// Unknown catalogs only log a warning. After loading, the row's scroll view is centered
    /// instantly on the second song when there are at least two, otherwise on the first.
    /// </summary>
    public void InitSongs(List<string> songIDs, string catalog)
	{
		if (!catalogDic.ContainsKey(catalog))
        {
            Debug.LogWarning("have no catalog [" + catalog + "]");
            return;
		}

		var catalogViewObj = catalogDic[catalog];
		var catalogView = catalogViewObj.GetComponent<ChooseSongRow>();
        catalogView.InitSongs(songIDs);
        // try show first catalog a little bit
        catalogView.GetScrollView().CenterOnItem(songIDs.Count < 2 ? 0 : 1, true);
	}

    private int GetCatalogIndex(string catalog)
    {
        return catalogList.IndexOf(catalog);
    }

    /// <summary>
    /// Unknown catalogs only log a warning.
    /// </summary>
    public void RemoveSong(string songID, string catalog)
    {
        if (!catalogDic.ContainsKey(catalog))
        {
            Debug.LogWarning("have no catalog [" + catalog + "]");
            return;
        }
        var catalogViewObj = catalogDic[catalog];
        var catalogView = catalogViewObj.GetComponent<ChooseSongRow>();
        catalogView.RemoveSong(songID);
    }

    /// <summary>
    /// Returns null, with an error log, when the catalog is unknown; the row itself returns null
    /// for an unknown song.
    /// </summary>
    public GameObject GetSongView(string songID, string catalog)
    {
        if (catalogDic.ContainsKey(catalog))
        {
            var catalogViewObj = catalogDic[catalog];
            var catalogView = catalogViewObj.GetComponent<ChooseSongRow>();
            return catalogView.GetSongView(songID);
        }
        Debug.LogError("have no catalog [" + catalog + "]");
        return null;
    }

    /// <summary>
    /// The same songID can sit in several catalogs; every match is returned in dictionary
    /// enumeration order.
    /// </summary>
    public List<GameObject> GetSongView(string songID)
    {
        var ret = new List<GameObject>();
        foreach (var kvp in catalogDic)
        {
            var catalogView = kvp.Value.GetComponent<ChooseSongRow>();
            var songView = catalogView.GetSongView(songID);
            if (songView != null)
            {
                ret.Add(songView);
            }
        }
        return ret;
    }
}
