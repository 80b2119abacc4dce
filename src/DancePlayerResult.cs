/*
 * Builds the end-of-game result list from the latest game's results and shows the continue button
 * only to the room's controller. Awake wires the button, registers for DanceGameEnd and
 * RoomOwnerChanged, and calls RefreshView. RefreshView clears the list and picks a layout by
 * comparing the player count with GameRule.MAX_VISIBLE_AVATAR. It then adds one row per player
 * through SetResultPlayerInfo and fills the separate my-info panel for large games. Continue
 * either asks the connection to resume play or, with no room, returns to the home page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JalveVia;
using TelsaNor;

public class DancePlayerResult : MonoBehaviourPanel
{
    [SerializeField]
	private Button continueButton;

    [SerializeField]
	private GameObject onlyOnePlayerInfoPrefab;

    [SerializeField]
	private GameObject lessFourPlayerInfoPrefab;

    [SerializeField]
	private GameObject mySelfPlayerInfoPrefab;

    [SerializeField]
	private GameObject firstPlayerInfoPrefab;

    [SerializeField]
	private GameObject normalPlayerInfoPrefab;

    [SerializeField]
	private DancePlayerResultMyInfo myInfoPanel;

    [SerializeField]
    private Text playersCountText;

    [SerializeField]
    private ScrollRect scroll;


    /// <summary>
    /// Parent of every instantiated result row; ClearPlayerList empties both it and
    /// resultPrefabList together.
    /// </summary>
    private GameObject listContainer;
    //存储玩家成绩预制体
    private List<GameObject> resultPrefabList;



    void Awake()
    {
        //注册“继续”按钮触发方法
        BasicFunc.AddButtonClickEvent(continueButton, Continue);

        //事件注册 舞王成绩结算
        RegisterEvent(EventSignal.DanceGameEnd, OnDanceGameResultRefresh);

		//事件注册 当房主更换时更新
		RegisterEvent(EventSignal.RoomOwnerChanged, onRoomControllerChanged);

        // The path must match the prefab hierarchy. If it doesn't, Find returns null and reading
        // .gameObject throws.
        listContainer = transform.Find("PlayerList/Viewport/Content").gameObject;
        resultPrefabList = new List<GameObject>();
        // Awake builds the list from whatever game result already exists; later results come
        // through the DanceGameEnd event.
        RefreshView();
    }

    void Start()
    {
        RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
        if (room == null)
            return;
        SongDataInfo song = Singleton<SongData>.GetInstance().GetSong(room.GetSongID());
    }

    void Update()
    {

    }

    public void SetResultPlayerInfo(PlayerGameResultData data, int playersCount)
    {
        GameObject obj;

        // Prefab choice depends on the count. Above the limit, rank 1 gets the first-place prefab
        // and every other rank the normal one. At or below the limit, a lone player gets the
        // single-player prefab, the local player gets the self prefab, and everyone else gets the
        // small-game prefab.
        if (playersCount > GameRule.MAX_VISIBLE_AVATAR)
        {
            // 4人以上游戏
            if (data.rank == 1)
            {
                obj = Instantiate(firstPlayerInfoPrefab);
            }
            else
            {
                obj = Instantiate(normalPlayerInfoPrefab);
            }
        }
        else { // 3人以下游戏
            if (playersCount == 1)
            {
                obj = Instantiate(onlyOnePlayerInfoPrefab);
            }
            else if (data.playerID == Singleton<UserManager>.GetInstance().GetID())
            {
                obj = Instantiate(mySelfPlayerInfoPrefab);
            }
            else
            {
                obj = Instantiate(lessFourPlayerInfoPrefab);
            }
        }

        ResultPlayerInfo info = obj.GetComponent<ResultPlayerInfo>();
        // The coin flag is true only for the local player in a small game, so their rewards appear
        // in the row instead of in the my-info panel.
        info.SetPlayerInfo(data, playersCount, ShowCoinInListElement(data.playerID, playersCount));

        //加入到列表，才能对文字部分进行设定
        BasicFunc.SetParent(obj, listContainer);
        resultPrefabList.Add(obj);
    }

    public void SetMyInfo(PlayerGameResultData data)
    {
        myInfoPanel.SetData(data);
        myInfoPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// 处理当房主发生变化的回调函数
    /// </summary>
    /// <param name="obj"></param>
	private void onRoomControllerChanged(BaseObject obj)
	{
		// The payload must be a SimpleObject<string> holding the new owner's ID; the direct cast
		// throws for any other type.
		string newRoomOwnerUUID = ((SimpleObject<string>)obj).val;
		string myUUID = Singleton<UserManager>.GetInstance().GetID();
		if (myUUID == newRoomOwnerUUID)
		{
            continueButton.gameObject.SetActive(true);
		}
		else
		{
			continueButton.gameObject.SetActive(false);
		}
	}

	private void OnDanceGameResultRefresh(BaseObject obj)
    {
        RefreshView();
    }

    private void SetDefaultMyInfo()
    {

    }

    private void UpdateRoomController()
    {
        // A room that is not a PartyModeRoom, or no room at all, leaves room null here; the
        // buttons then stay as they are.
        TelsaNor.PartyModeRoom room = AlleRio.GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
        if (room == null)
            return;
        string controllerUUID = room.GetControllerID();
        string myUUID = Singleton<UserManager>.GetInstance().GetID();
        if (myUUID == controllerUUID)
        {
            continueButton.gameObject.SetActive(true);
        }
        else
        {
            continueButton.gameObject.SetActive(false);
        }
    }

    private void RefreshView()
    {
        ClearPlayerList();

        TelsaNor.Game game = AlleRio.GameManager.GetInstance().GetLatestGame() as TelsaNor.Game;
        if (game == null)
            return;
        GameShowResultData data = game.GetGameResult();

        int playerCount = data.GetCount();

        // Small games with at least two players shift the list to y = -140. A single player and
        // large games keep the prefab position.
        if (playerCount <= GameRule.MAX_VISIBLE_AVATAR && playerCount > 1) {
            BasicFunc.SetY(listContainer, -140f);
        }

        // Small games fit without scrolling and show the local rewards in the row itself, so
        // scrolling and the my-info panel are turned off. Large games need both.
        if (playerCount <= GameRule.MAX_VISIBLE_AVATAR)
        {
            scroll.enabled = false;
            myInfoPanel.gameObject.SetActive(false);
        }
        else
        {
            scroll.enabled = true;
            myInfoPanel.gameObject.SetActive(true);
        }

        if (data != null)
        {
            bool hasMyInfo = false;
            for (int i = 0; i < playerCount; ++i)
            {
                PlayerGameResultData playerData = data.GetPlayerByIndex(i);

                SetResultPlayerInfo(playerData, playerCount);

                // The my-info panel is filled only when the local player's row shows no coins,
                // i.e. in large games. In small games ShowCoinInListElement is true and this is
                // skipped.
                if (playerData.playerID == Singleton<UserManager>.GetInstance().GetID() && !ShowCoinInListElement(playerData.playerID, playerCount)){
                    SetMyInfo(playerData);
                    hasMyInfo = true;
                }
            }
            if (!hasMyInfo)
            {
                SetDefaultMyInfo();
            }

            playersCountText.text = data.GetCount().ToString();
        }

        // Button visibility is re-evaluated after every rebuild, but only when the current room is
        // a PartyModeRoom.
        UpdateRoomController();
    }

    private void ClearPlayerList()
    {
        BasicFunc.ClearChildren(listContainer);
        resultPrefabList.Clear();
    }

    public void Continue()
    {
        // 发送继续游戏消息
        RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();

        //如果收到了消息，但是没有房间，这是属于异常处理，进行容下处理。
        if (room == null)
        {
            // With no room to continue in, the player is sent back to the home page instead.
            Singleton<PageController>.GetInstance().backToPage(PageEnum.HOME, false);
        }
        else
        {

            //发送回到等待界面的消息
            string notifyLinkDevice = AlleRio.MessageHelper.GetInstance().notifyLinkDevice("event", "ContinuePlay");
            // With a room, only a ContinuePlay event is sent; this method changes no page itself.
            ConnectionManager.GetInstance().SendMsg(notifyLinkDevice);
        }

        return;
    }

    /// <summary>
    /// Returns true only for the local player when the count is at or below the limit. For example,
    /// a solo game with the local ID gives true, while the same ID in a game above the limit gives
    /// false.
    /// </summary>
    private bool ShowCoinInListElement(string playerId, int playersCount) {
        return playerId == Singleton<UserManager>.GetInstance().GetID() && playersCount <= GameRule.MAX_VISIBLE_AVATAR;
    }
}
