/*
 * Manages a stack of full-screen pages and a separate list of popups. Each page's prefab is loaded
 * from its registered asset path on first use, and each page has at most one live instance.
 * Navigation calls edit the stack through StackPush and StackPop, which keep pageCountInStack in
 * step. They then call RefreshPageState, either directly or from a transition panel's loading
 * callback. That method makes the live objects match the stack: the top page is entered, other
 * stacked pages are hidden, and pages off the stack are hidden or destroyed. A scene change clears
 * the stack and object state but keeps registrations.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the asset path that RefreshPageState and PopUpPage pass to ResourceManager when a page's
/// prefab is not yet loaded.
/// </summary>
public class PageInfo
{
	public string relativePath;

	public PageInfo()
	{
	}

	public PageInfo(AssetBundleLinkProperty property)
	{
		this.relativePath = property.relativePath;
	}
}

/// <summary>
/// Pairs a popup page with its live object; PopUpPage keeps one entry per page.
/// </summary>
public class PopUpPageInfo
{
	public PageEnum pageEnum;
	public GameObject go;

	public PopUpPageInfo(PageEnum pageEnum, GameObject go)
	{
		this.pageEnum = pageEnum;
		this.go = go;
	}
}

public class PageController : Singleton<PageController>
{
	/// <summary>
	/// One stack entry. OnPageEnter gives arg to the page's panel and then clears it, so the panel
	/// receives it once.
	/// </summary>
	private class PageStackInfo
	{
		public PageEnum page;

		public BaseObject arg;

		public PageStackInfo()
		{
		}

		public PageStackInfo(PageEnum page, BaseObject arg = null)
		{
			this.page = page;
			this.arg = arg;
		}
	}

	private enum PAGE_TYPE {
		NORMAL,
		POPUP
	}

	private List<PageStackInfo> pageStack = new List<PageStackInfo>();

	/// <summary>
	/// Counts entries per page so IsInStack is a lookup; StackPush, StackPop and
	/// RemovePageFromStack keep it in step.
	/// </summary>
	private Dictionary<PageEnum, int> pageCountInStack = new Dictionary<PageEnum, int>();

	/// <summary>
	/// Set when a page object is created and cleared on its first OnPageEnter, so a new page object
	/// that is already active still gets activated and announced.
	/// </summary>
	private Dictionary<PageEnum, bool> pageIsFresh = new Dictionary<PageEnum, bool>();

	private Dictionary<PageEnum, PageInfo> pageInfos = new Dictionary<PageEnum, PageInfo>();

	/// <summary>
	/// Loaded prefabs by page, filled on first use and reused for later instances.
	/// </summary>
	private Dictionary<PageEnum, GameObject> pagePrefabs = new Dictionary<PageEnum, GameObject>();

	/// <summary>
	/// Live instance per page. RefreshPageState destroys the entry for a page that has left the
	/// stack unless its panel asks to be kept.
	/// </summary>
	private Dictionary<PageEnum, GameObject> pageObjects = new Dictionary<PageEnum, GameObject>();

    /// <summary>
    /// Popups in the order they were added; the last entry is the current popup.
    /// </summary>
    private List<PopUpPageInfo> pagePopupObjects = new List<PopUpPageInfo>();

	private PageController()
	{
		// Registering here makes every BeforeSceneChanged event clear the page state.
		EventManager.RegisterEvent(this, EventSignal.BeforeSceneChanged, OnBeforeSceneChanged);
	}

	private void OnBeforeSceneChanged(BaseObject obj)
	{
		ClearAllPages();
	}

	/// <summary>
	/// Drops references without destroying GameObjects; pageInfos is left intact so registrations
	/// survive scene changes.
	/// </summary>
	public void ClearAllPages()
	{
		pagePrefabs.Clear();
		pageObjects.Clear();

		pageStack.Clear();
		pageCountInStack.Clear();
		pageIsFresh.Clear();

		pagePopupObjects.Clear();
	}

	/// <summary>
	/// Re-registering replaces the path but keeps any prefab already in pagePrefabs, which stays in
	/// use until the maps are cleared.
	/// </summary>
	public void registerPage(PageEnum page,AssetBundleLinkProperty pageInfo)
	{
		if(!pageInfos.ContainsKey(page))
		{
			pageInfos.Add(page, new PageInfo(pageInfo));
		}
		else
		{
			pageInfos[page] = new PageInfo(pageInfo);
		}
	}

    private bool IsPageRegistered(PageEnum pageEnum)
    {
	    return pageInfos.ContainsKey(pageEnum);
    }

    private bool IsPageLoaded(PageEnum pageEnum)
    {
	    return pagePrefabs.ContainsKey(pageEnum);
    }

	private void OnLoadPagePrefab(PageEnum PageEnum, GameObject obj)
	{
		pagePrefabs[PageEnum] = obj;
    }

	/// <summary>
	/// Calls RefreshPageState again after storing the object. On that pass the new page is current
	/// and fresh, so OnPageEnter activates it and sends PageTransfered.
	/// </summary>
	private void CreateAndSavePageObject(PageEnum page)
	{
		if (!pageObjects.ContainsKey(page))
		{
			GameObject pageObject = CreatePageObject(page);
            if (pageObject)
            {
                pageObjects[page] = pageObject;
			    pageIsFresh[page] = true;
			    RefreshPageState();
            }
		}
	}

	private bool IsPageFresh(PageEnum page)
	{
		return pageIsFresh.ContainsKey(page) && pageIsFresh[page];
	}

	/// <summary>
	/// Reads pagePrefabs directly, so the prefab must be loaded first, as RefreshPageState and
	/// PopUpPage ensure.
	/// </summary>
	private GameObject CreatePageObject(PageEnum page, PAGE_TYPE pageType = PAGE_TYPE.NORMAL)
	{
        GameObject pageObj = GameObject.Instantiate(pagePrefabs[page]);
        AddToPageContainer(page, pageObj, pageType);
        return pageObj;
	}

    /// <summary>
    /// Normal pages go under the main canvas and popups under the popup canvas; parent stays null
    /// for any other type.
    /// </summary>
    private void AddToPageContainer(PageEnum page, GameObject pageObject, PAGE_TYPE pageType)
    {
        GameObject parent = null;
        switch (pageType)
        {
            case PAGE_TYPE.NORMAL:
                parent = CanvasManager.GetInstance().GetCanvas();
                break;
            case PAGE_TYPE.POPUP:
                parent = CanvasManager.GetInstance().GetPopupCanvas();
                break;
        }
        BasicFunc.SetParent(pageObject, parent);
    }

	/// <summary>
	/// Passes a back request to the current page's panel and does nothing when there is no page
	/// object or panel.
	/// </summary>
	public void AskBack()
	{
		GameObject currentPageObject = GetCurrentPageObject();
		MonoBehaviourPanel script = currentPageObject == null ? null : currentPageObject.GetComponent<MonoBehaviourPanel>();
		if (script != null)
		{
			script.AskBack();
		}
	}

	private void RemovePageObject(PageEnum page)
	{
		GameObject pageObject = GetPageObject(page);

		if (pageObject == null)
		{
			Debug.LogWarning("page [" + page + "] has no gameobject");
			return;
		}
		GameObject.Destroy(pageObject);
		pageObjects.Remove(page);
		pageIsFresh.Remove(page);
	}

	private PageStackInfo GetCurrentPageStackInfo()
	{

		if (pageStack.Count > 0)
		{
			return pageStack[pageStack.Count - 1];
		}
		return null;
	}

	/// <summary>
	/// Does nothing while the transition manager reports unentered pages, so the pass runs later
	/// from the transition callback. Removals are collected and applied after the loop because
	/// pageObjects cannot change while it is being enumerated.
	/// </summary>
	private void RefreshPageState(bool setDirty = true)
	{
		if (PageTransitionManager.GetInstance().GetUnenteredPageCount() != 0)
			return;

		//remove all page not in stack
		List<PageEnum> toDeletePages = new List<PageEnum>();
        foreach(var pair in pageObjects)
        {
            PageEnum page = pair.Key;
            GameObject obj = pair.Value;

            // Example: with stack [A, B] and objects for A, B and C, B is entered, A is hidden,
            // and C is hidden or destroyed.
            if(page == GetCurrentPage())
            {
                OnPageEnter(GetCurrentPageStackInfo());
            }
            else if(IsInStack(page))
            {
                obj.SetActive(false);
            }
            else
            {
	            MonoBehaviourPanel script = obj.GetComponent<MonoBehaviourPanel>();
	            
	            //保留界面
	            if (script && script.DontDestroyWhenLeave())
	            {
		            obj.SetActive(false);
	            }
	            else
	            {
		            toDeletePages.Add(page);
	            }
            }
        }
		for (int i = 0; i < toDeletePages.Count; ++i)
		{
			RemovePageObject(toDeletePages[i]);
		}

		//create current page
		PageEnum currentPage = GetCurrentPage();
		// When the top page has no object yet, its prefab is loaded if needed and
		// CreateAndSavePageObject builds it, which re-enters this method to enter the page. A
		// missing asset is logged and a null prefab is stored.
		if (!pageObjects.ContainsKey(GetCurrentPage()))
		{
			if(!IsPageLoaded(currentPage))
			{
				PageInfo pageInfo = pageInfos[currentPage];
				GameObject resource = ResourceManager.GetInstance().LoadResource<GameObject>(pageInfo.relativePath);
				if (resource == null)
					Debug.LogError("no page asset [" + currentPage + "] + path : " + pageInfo.relativePath);

                OnLoadPagePrefab(currentPage, resource);
			}
			CreateAndSavePageObject(currentPage);
		}
	}

	/// <summary>
	/// A page without a panel keeps its arg. Activation and the PageTransfered event happen only
	/// for an inactive or newly created object, so later refreshes of an active page only call
	/// SendArg, with null once the arg has been used.
	/// </summary>
	private void OnPageEnter(PageStackInfo pageStackInfo)
	{
		MonoBehaviourPanel script = GetPageScript(pageStackInfo.page);
		if (script == null)
		{
		}
		else
		{
			script.SendArg(pageStackInfo.arg);
			pageStackInfo.arg = null;
		}

		GameObject pageObject = GetPageObject(pageStackInfo.page);
		if (!pageObject.activeSelf || IsPageFresh(pageStackInfo.page))
		{
			pageIsFresh[pageStackInfo.page] = false;
			pageObject.SetActive(true);
			EventManager.GetInstance().SendEvent(EventSignal.PageTransfered, new SimpleObject<PageEnum>(pageStackInfo.page));
		}
	}

	private MonoBehaviourPanel GetPageScript(PageEnum page)
	{
		GameObject pageObject = GetPageObject(page);
		if (pageObject == null)
		{
			Debug.LogError("page [" + page + "] doesn't exist");
			return null;
		}
		MonoBehaviourPanel script = pageObject.GetComponent<MonoBehaviourPanel>();
		if (script == null)
		{
			Debug.LogWarning("page [" + page + "] has no MonoBehaviourPanel");
			return null;
		}
		return script;
	}

	public GameObject GetPagePrefab(PageEnum pageEnum)
	{
		if(pagePrefabs.ContainsKey(pageEnum))
		{
			return pagePrefabs[pageEnum];
		}
		return null;
	}

	public GameObject GetPageObject(PageEnum pageEnum)
	{
		if(pageObjects.ContainsKey(pageEnum))
		{
			return pageObjects[pageEnum];
		}
		return null;
	}

	/// <summary>
	/// Returns PageEnum.NULL for an empty stack.
	/// </summary>
	public PageEnum GetCurrentPage()
	{
		if (pageStack.Count > 0)
		{
			return StackTop().page;
		}
		return PageEnum.NULL;
	}

	public GameObject GetCurrentPagePrefab()
	{
		return GetPagePrefab(GetCurrentPage());
	}

	public GameObject GetCurrentPageObject()
	{
		return GetPageObject(GetCurrentPage());
	}

	private MonoBehaviourPanel GetCurrentPageScript()
	{
		return GetPageScript(GetCurrentPage());
	}

	public void transferToNewPage(PageEnum page, BaseObject argObj = null)
	{
		List<PageEnum> pages = new List<PageEnum>();
		pages.Add(page);
		transferToNewPage(pages, argObj);
	}

	/// <summary>
	/// Pops the top entry first so the new page takes its place; on an empty stack this is a plain
	/// transfer. The transition is chosen against the page below the popped one, because the list
	/// overload reads the current page after the pop.
	/// </summary>
	public void replaceTopPage(PageEnum page, BaseObject argObj = null)
	{
		if(StackCount() > 0)
		{
			StackPop();
		}
		transferToNewPage(page, argObj);
	}

	/// <summary>
	/// Works in two passes. The first pops any registered page already on the stack together with
	/// everything above it, so the page is moved rather than duplicated. The second pushes the
	/// registered pages in order and gives argObj only to the last. Example: stack [A, B, C] with
	/// pages [B, D] pops C and B, then pushes B and D, leaving [A, B, D] with D current.
	/// </summary>
	public void transferToNewPage(List<PageEnum> pages, BaseObject argObj = null)
	{
		PageEnum oldPage = GetCurrentPage();

		if (pages.Count == 0)
		{
			Debug.LogWarning("你哪儿都不想去？");
			return;
		}

		//Check Page 
		for (int index = 0; index < pages.Count; ++index)
		{
			PageEnum page = pages[index];
			if (!IsPageRegistered(page))
			{
				Debug.LogWarning("No page [" + page + "]");
				continue;
			}
			if (IsInStack(page))
			{
				Debug.LogWarning("page [" + page + "] is already in stack");
				LogPageStack();
				while (GetCurrentPage() != page)
				{
					StackPop();
				}
				StackPop();
			}
		}

		for (int index = 0; index < pages.Count; ++index)
		{
			PageEnum page = pages[index];
			if (!IsPageRegistered(page))
			{
				continue;
			}
			StackPush(new PageStackInfo(page, index == (pages.Count - 1) ? argObj : null));
		}

        // These events fire even when every page was unregistered and nothing was pushed.
        // BeforePageTransfered comes before OnPageTransfered, and MonitorPageForward comes after
        // it.
        EventManager.GetInstance().SendEvent(EventSignal.BeforePageTransfered);
		
		//refresh page , after pushing all pages to stack
		PageEnum currentPage = GetCurrentPage();
		OnPageTransfered(oldPage, currentPage);

		EventManager.GetInstance().SendEvent(EventSignal.MonitorPageForward);
	}

	/// <summary>
	/// Page changes that need animation refresh through a transition panel; all others refresh at
	/// once.
	/// </summary>
	private void OnPageTransfered(PageEnum oldPage, PageEnum newPage)
	{
		if (NeedAnimation(oldPage, newPage))
        {
			PlayTransition(newPage);
		}
		else
		{
			RefreshPageState();
		}
	}

	/// <summary>
	/// RefreshPageState runs inside the loading callback. If the requested page is still on top and
	/// has a panel, the transition waits for that panel to be ready; otherwise loading finishes at
	/// once.
	/// </summary>
	private void PlayTransition(PageEnum page)
	{
		PageTransitionPanel transitionPanel = PageTransitionManager.GetInstance().CreateTransitionPanel();
		transitionPanel.StartLoading(() =>
		{
			RefreshPageState();
			if (page == GetCurrentPage())
			{
				MonoBehaviourPanel s = GetPageScript(page);
				if (s != null)
				{
					transitionPanel.WaitForPanelReady(s);
				}
				else
				{
					transitionPanel.FinishLoading();
				}
			}
			else
			{
				transitionPanel.FinishLoading();
			}
		});
	}

	/// <summary>
	/// In Monitor mode, entering PLAYING or MONITOR_PLAYER_RESULT, or leaving PLAYING, animates. In
	/// any other mode, entering TOUCH_DANCEROOM, TOUCH_GAMERESULT, DANCE_PLAYER_RESULT or PLAYING,
	/// or leaving PLAYING or TOUCH_DANCEROOM, animates. Example: outside Monitor mode, leaving
	/// TOUCH_DANCEROOM for any page animates.
	/// </summary>
	private bool NeedAnimation(PageEnum oldPage, PageEnum newPage)
	{
		bool ret = false;

		AppMode appMode = AppModeManager.GetInstance().GetAppMode();
		switch (appMode)
		{
			case AppMode.Monitor:
				{
					switch (newPage) 
					{
						case PageEnum.PLAYING:
						case PageEnum.MONITOR_PLAYER_RESULT:
							ret = true;
							break;
					}
					switch (oldPage)
					{
						case PageEnum.PLAYING:
							ret = true;
							break;
					}
				}
				break;
			default:
				{
					switch (newPage)
					{
						case PageEnum.TOUCH_DANCEROOM:
						case PageEnum.TOUCH_GAMERESULT:
						case PageEnum.DANCE_PLAYER_RESULT:
						case PageEnum.PLAYING:
							ret = true;
							break;
					}

					switch (oldPage)
					{
                        case PageEnum.PLAYING:
						case PageEnum.TOUCH_DANCEROOM:
							ret = true;
							break;
					}
				}
				break;
		}
		
		return ret;
	}

	/// <summary>
	/// Empties the stack so only leftPage remains, then refreshes at once with no transition or
	/// navigation events.
	/// </summary>
	public void ClearAllStack(PageEnum leftPage, BaseObject argObj = null)
	{
		//remove all page
		while (StackCount() > 0)
		{
			StackPop();
		}
		StackPush(new PageStackInfo(leftPage, argObj));
		RefreshPageState();
	}

	/// <summary>
	/// A page not in the stack is pushed through transferToNewPage instead. Otherwise the entries
	/// above it are popped, and its stored arg is replaced with argObj even when argObj is null.
	/// </summary>
	public void backToPage(PageEnum page, bool refresh = false, BaseObject argObj = null)
	{
		PageEnum old = GetCurrentPage();
		if (!IsPageRegistered(page))
		{
			Debug.LogWarning("No page [" + page + "]");
			return;
		}
		if (!IsInStack(page))
		{
			Debug.LogWarning("back to page not in stack, page[" + page + "].");
			transferToNewPage(page, argObj);
			return;
		}

		while (GetCurrentPage() != page)
		{
			StackPop();
		}
		if (StackCount() > 0)
		{
			StackTop().arg = argObj;
		}
		// A refresh request with no arg destroys the existing object, so the coming refresh
		// rebuilds it from the prefab as a fresh page.
		if (refresh && argObj == null)
		{
			RemovePageObject(page);
		}

		PageEnum newPage = GetCurrentPage();
		OnPageTransfered(old, newPage);

		// OnPageBack and MonitorPageBackward follow the call to OnPageTransfered.
		MonoBehaviourPanel monoBehaviourPanel = GetCurrentPageScript();
		if (monoBehaviourPanel != null)
		{
			monoBehaviourPanel.OnPageBack();
		}
		EventManager.GetInstance().SendEvent(EventSignal.MonitorPageBackward);
	}

	/// <summary>
	/// Needs at least two entries, so the bottom page can never be popped; refreshes at once with
	/// no transition.
	/// </summary>
	public void back()
	{
		if (StackCount() <= 1)
		{
			Debug.LogWarning("It's the last page, u can't back");
			return;
		}
		StackPop();
		RefreshPageState();

		MonoBehaviourPanel monoBehaviourPanel = GetCurrentPageScript();
		if (monoBehaviourPanel != null)
		{
			monoBehaviourPanel.OnPageBack();
		}
		EventManager.GetInstance().SendEvent(EventSignal.MonitorPageBackward);
	}

	public void LogPageStack()
	{
		string str = "PAGE STACK:\n";
		// Logs entries from top to bottom, with index 0 as the bottom entry.
		for (int i = StackCount() - 1; i >= 0; --i)
		{
			str = str + "[PAGE " + i + "] " + pageStack[i].page + "\n";
		}
		Debug.Log(str);
	}

	/// <summary>
	/// Scans from the bottom of the stack; nothing is refreshed here.
	/// </summary>
	public void RemovePageFromStack(PageEnum page)
	{
		for (int i = 0; i < pageStack.Count; ++i)
		{
			if (pageStack[i].page == page)
			{
				// Only the first match is removed; the count map is decremented to stay in step.
				pageCountInStack[page]--;
				pageStack.RemoveAt(i);
				break;
			}
		}
	}

	private bool IsInStack(PageEnum page)
	{
		return pageCountInStack.ContainsKey(page) && pageCountInStack[page] > 0;
	}

	private int StackCount()
	{
		return pageStack.Count;
	}

	private PageStackInfo StackTop()
	{
		if (pageStack.Count == 0)
		{
			return null;
		}
		else
		{
			return pageStack[pageStack.Count - 1];
		}
	}

	/// <summary>
	/// A count may fall to zero while its key stays in the map, which IsInStack treats as not in
	/// the stack.
	/// </summary>
	private void StackPop()
	{
		if (pageStack.Count == 0)
		{
			return;
		}

		pageCountInStack[StackTop().page]--;
		pageStack.RemoveAt(pageStack.Count - 1);
	}

	private void StackPush(PageStackInfo page)
	{
		pageStack.Add(page);
		if (!pageCountInStack.ContainsKey(page.page))
		{
			pageCountInStack[page.page] = 0;
		}
		pageCountInStack[page.page]++;
	}

    /// <summary>
    /// Loads the prefab if needed and drops entries whose objects were destroyed, then looks for an
    /// existing popup of the same page. A repeated request returns that existing object instead of
    /// making another, and the arg is sent on every call.
    /// </summary>
    public GameObject PopUpPage(PageEnum page, BaseObject arg = null)
    {
        if(!IsPageRegistered(page))
        {
            Debug.Log("No page [" + page + "]");
            return null;
        }

        if(!IsPageLoaded(page))
        {
            PageInfo pageInfo = pageInfos[page];
            GameObject resource = ResourceManager.GetInstance().LoadResource<GameObject>(pageInfo.relativePath);
            OnLoadPagePrefab(page, resource);
        }

        ClearInexistencePopupPage();


        GameObject newPageObj = null;
        PopUpPageInfo existingPopup = GetPopUpPageInfo(page);
        if(existingPopup != null)
        {
            Debug.LogWarning("This page is already pop up");
            newPageObj = existingPopup.go;
        }
        else
        {
            newPageObj = CreatePageObject(page, PAGE_TYPE.POPUP);
            newPageObj.gameObject.SetActive(true);

        pagePopupObjects.Add(new PopUpPageInfo(page, newPageObj));
        }

        MonoBehaviourPanel script = newPageObj.GetComponent<MonoBehaviourPanel>();
        if (script != null)
        {
            script.SendArg(arg);
        }
        else
        {
            if(arg != null)
                Debug.LogWarning("page [" + page + "] is not a MonoBehaviourPanel");
        }
        return newPageObj;
    }

    /// <summary>
    /// Returns the object of the most recently added popup.
    /// </summary>
    public GameObject GetCurrentPopupPage()
    {
        if (pagePopupObjects.Count > 0)
        {
            return pagePopupObjects[pagePopupObjects.Count - 1].go;
        }
        return null;
    }

    /// <summary>
    /// Only removes matching entries from the list; the GameObject itself is not destroyed here.
    /// </summary>
    public void RemovePopupPage(GameObject go)
    {
        for (int i = 0; i < pagePopupObjects.Count; ++i)
        {
            if (pagePopupObjects[i].go == go)
            {
                pagePopupObjects.RemoveAt(i);
            }
        }
    }

    private PopUpPageInfo GetPopUpPageInfo(PageEnum page)
    {
        foreach(var info in pagePopupObjects)
        {
            if (info.pageEnum == page)
                return info;
        }
        return null;
    }

    /// <summary>
    /// A destroyed GameObject compares equal to null under Unity's overloaded ==, so this drops
    /// popups destroyed elsewhere. The --i step revisits the index that the next entry shifted
    /// into.
    /// </summary>
    private void ClearInexistencePopupPage()
    {
        for (int i = 0; i < pagePopupObjects.Count; ++i)
        {
            if (pagePopupObjects[i].go == null)
            {
                pagePopupObjects.RemoveAt(i);
                --i;
            }
        }
    }
}
