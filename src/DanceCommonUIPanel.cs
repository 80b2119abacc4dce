/*
 * Shared panel that owns the dance UI's top bar and shows it only on certain pages. Awake stores
 * the instance for GetInstance, loads the top bar prefab from its relative path through
 * ResourceManager, parents it under this panel and sets its visibility for the current page. After
 * that, each PageTransfered event checks visibility again against a fixed list of pages.
 */
using System.Collections.Generic;
using UnityEngine;

public class DanceCommonUIPanel : MonoBehaviourPanel
{
	/// <summary>
	/// Assigned in Awake, so GetInstance returns null until a panel has woken, and the most recent
	/// panel to wake replaces any earlier one.
	/// </summary>
	private static DanceCommonUIPanel instance;
	[SerializeField] private AssetBundleLinkProperty topBarPrefab;
	private GameObject topBar;
	private List<PageEnum> topBarShowPageList;

	static DanceCommonUIPanel()
	{

	}

	public static DanceCommonUIPanel GetInstance()
	{
		return instance;
	}

	protected override UICheck checkUIValidation(UICheck uiCheck) // 测试当前类UI配置是否正确
	{
		bool valid = topBarPrefab != null;
		return base.checkUIValidation(uiCheck).and(valid, "TopBarPrefab must be a Topbar");
	}

	private void Awake()
	{
		instance = this;
		LoadComponents();
		RegisterEvent(EventSignal.PageTransfered, OnPageTransfered);
	}

	void Start()
	{

	}

	void Update()
	{

	}

	void OnPageTransfered(BaseObject obj)
	{
		// Expects the event payload to be a SimpleObject<PageEnum>.
		PageEnum showPage = (obj as SimpleObject<PageEnum>).val;
		CheckTopBarShow(showPage);
	}

	void LoadComponents()
	{
		LoadTopBar();
	}

	void LoadTopBar()
	{
		topBar = Instantiate(Singleton<ResourceManager>.GetInstance().LoadResource<GameObject>(topBarPrefab.relativePath));
		BasicFunc.SetParent(topBar, gameObject);
		CheckTopBarShow(PageController.GetInstance().GetCurrentPage());
	}

	void CheckTopBarShow(PageEnum page)
	{
		// Returns early so a page event that arrives before the bar exists does nothing.
		if (topBar == null)
			return;
		topBar.SetActive(GetTopBarShowPageList().IndexOf(page) != -1);
	}

	/// <summary>
	/// Built once on first use. Any page not in this list hides the top bar.
	/// </summary>
	List<PageEnum> GetTopBarShowPageList()
	{
		if (topBarShowPageList == null)
		{
			topBarShowPageList = new List<PageEnum>();

			topBarShowPageList.Add(PageEnum.HOME);
			topBarShowPageList.Add(PageEnum.TOUCH_SELECT_MAP);
			topBarShowPageList.Add(PageEnum.CHOOSE_AVATAR);
			topBarShowPageList.Add(PageEnum.SHOP_PAGE);
			topBarShowPageList.Add(PageEnum.TOUCH_CHOOSE_ITEM);
			topBarShowPageList.Add(PageEnum.GAME_MODE_SELECT);
			topBarShowPageList.Add(PageEnum.AVATAR_MANAGE_PAGE);
			topBarShowPageList.Add(PageEnum.QUEST_PAGE);
		}
		return topBarShowPageList;
	}

	/// <summary>
	/// Sets visibility directly; the next page transfer recomputes it from the list.
	/// </summary>
	public void ShowTopBar(bool val)
	{
		topBar.SetActive(val);
	}
}
