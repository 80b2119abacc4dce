/*
 * Shows the end-of-dance results on the monitor: a top banner with the winner's avatar and name,
 * plus one row per player built from the latest game's result. Start and each DanceGameEnd event
 * call RefreshView, which clears the rows and, after one second, picks the layout, background
 * track and row prefab by player count. It then creates the rows in rank order and runs the fly-in
 * sequence. Groups above GameRule.MAX_VISIBLE_AVATAR get a masked list that can only scroll once
 * the fly-in ends. Rows call back here for glow, idle and fly-to animations, and Continue moves
 * every device to the next page.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SolnoNor;
using TelsaNor;
using JalveVia;

public class MonitorPlayerResult : MonoBehaviourPanel
{
    [SerializeField]
    private GameObject normalPlayerInfoPrefab;
    [SerializeField]
    private GameObject onlyOnePlayerInfoPrefab;
    [SerializeField]
    private GameObject lessFourPlayerInfoPrefab;
    [SerializeField]
    private GameObject contentContainer;
    [SerializeField]
    private GameObject songBar;

    [SerializeField]
    private GameObject firstPlayerAvatarBody;
    [SerializeField]
    private Text firstPlayerNameText;
    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private Button m_debugButton;
    [SerializeField]
    private InputField m_debugPlayerCountText;
    [SerializeField]
    private GameObject m_debugPanel;

    [SerializeField]
    private ScrollRect m_scrollrect;

    [SerializeField]
    private Animator m_glowAnim;

    [SerializeField]
    private Animator m_idleAnim;

    [SerializeField]
    private Animator m_playListAnim;

    [SerializeField]
    private RectMask2D m_mask;

    [SerializeField]
    private VerticalLayoutGroup m_verticalLayout;

    MonitorSongInfo songInfo;
    GameObject listContainer;

    /// <summary>
    /// Rows in rank order, so index 0 is rank 1; the fly-in, star and fly-to loops all index into
    /// this list.
    /// </summary>
    List<GameObject> resultPrefabList;
    /// <summary>
    /// Enter track started by the last refresh, kept so the next refresh can stop it before
    /// starting another.
    /// </summary>
    string m_bgmPath;
    /// <summary>
    /// Held so a new refresh can cancel a pending one rather than letting two of them fill the
    /// list.
    /// </summary>
    Coroutine m_refreshCoroutine;
    void Awake()
    {
        RegisterEvent(EventSignal.DanceGameEnd, OnMonitorGameResultRefresh);

        songInfo = songBar.GetComponent<MonitorSongInfo>();
        songInfo.HideRightEffect();

        // Rows are parented under this child path, and ClearPlayerList empties it, so it must be
        // found before any refresh runs.
        listContainer = transform.Find("PlayerList/Viewport/Content").gameObject;

        resultPrefabList = new List<GameObject>();

        BasicFunc.AddButtonClickEvent(continueButton, ()=>
                                       {
        					               Continue();
                                       });

        // The debug panel starts hidden; nothing else in this class shows it.
        m_debugPanel.SetActive(false);
    }

    void Start()
    {
        // Starts the first result build; later builds come from the DanceGameEnd event.
        RefreshView();
        PartyModeRoom room = GameManager.GetInstance().GetRoom() as PartyModeRoom;
        if (room == null)
            return;
        SetSongInfo(room.GetSongID());
    }

    void OnDisable()
    {
        // Stops the enter track as computed for a count one above the visible cap, which is the
        // track used for scrolling lists.
        SoundManager.GetInstance().StopBGM(AudioPathHelper.GetInstance().GetJDCMWebMusRivalRecapEnter(GameRule.MAX_VISIBLE_AVATAR + 1));
    }

    /// <summary>
    /// Picks the row prefab by group size: above the visible cap it uses the list row, exactly one
    /// player gets the solo row, and any other size gets the small-group row scaled to 0.7. The row
    /// is parented under the list and added to resultPrefabList, so calls must come in rank order.
    /// </summary>
    public void SetResultPlayerInfo(PlayerGameResultData data, int rankIndex, int playersCount)
    {
        GameObject go = null;
        if (playersCount > GameRule.MAX_VISIBLE_AVATAR)
        {
            go = Instantiate(normalPlayerInfoPrefab) as GameObject;
        }
        else
        {
            if (playersCount == 1)
            {
                go = Instantiate(onlyOnePlayerInfoPrefab) as GameObject;
            }
            else
            {
                go = Instantiate(lessFourPlayerInfoPrefab) as GameObject;
                go.SetScale(0.7f);
            }
        }

        MonitorResultPlayerInfo resultPlayerInfo = go.GetComponent<MonitorResultPlayerInfo>();
        resultPlayerInfo.SetPlayerInfo(data, rankIndex, playersCount, this);
        go.SetParent(listContainer);

        resultPrefabList.Add(go);
    }

    public void SetSongInfo(string songID)
    {
        songInfo.setSongID(songID);
    }

    public void SetShowPlayerInfo(PlayerGameResultData data, int rankIndex)
    {
        // Puts the name text into its waiting state until PlayersCache delivers the winner's info,
        // which then fills in the avatar skin and the name.
        BasicFunc.PlayerNameWait(firstPlayerNameText);
        Singleton<PlayersCache>.GetInstance().GetPlayerInfo(data.playerID, (PlayerInfoBase playerInfo) =>
        {
        		AvatarBodyPanel target = firstPlayerAvatarBody.GetComponent<AvatarBodyPanel>();
        		target.SetAnimPathForAvatarSkin(playerInfo.avatar, playerInfo.avatarSkin);
        		if (firstPlayerNameText != null)
        		{
        			firstPlayerNameText.text = playerInfo.playerName;
        		}
        });
    }

    void OnMonitorGameResultRefresh(BaseObject obj)
    {
        RefreshView();
    }

    /// <summary>
    /// Rows are cleared at once, but new ones only appear after RefreshViewInternal's one-second
    /// wait.
    /// </summary>
    private void RefreshView()
    {
        ClearPlayerList();
        if (m_refreshCoroutine != null)
        {
            StopCoroutine(m_refreshCoroutine);
        }
        m_refreshCoroutine = StartCoroutine(RefreshViewInternal());
    }

    IEnumerator RefreshViewInternal()
    {
        // The one-second wait comes before GetLatestGame is read; with no game the refresh ends
        // and leaves the list empty.
        yield return new WaitForSeconds(1.0f);
        Game game = GameManager.GetInstance().GetLatestGame() as Game;
        if (game == null)
        {
            yield break;
        }
        GameShowResultData result = game.GetGameResult();
        // Only lists longer than the visible cap use the content size fitter and the mask, since
        // only they overflow the view.
        bool enable = (game.GetPlayers().Count > GameRule.MAX_VISIBLE_AVATAR);
        contentContainer.GetComponent<ContentSizeFitter>().enabled = enable;
        // Scrolling stays off until PlayFlyinPlayerResult finishes its sequence and turns it back
        // on.
        m_scrollrect.enabled = false;
        m_mask.enabled = enable;

        int count = result.GetCount();
        // Groups of two up to the cap overlap their rows with negative spacing; a single player
        // and long lists use a 5-unit gap.
        if (count > 1 && count <= GameRule.MAX_VISIBLE_AVATAR)
        {
            m_verticalLayout.spacing = -50;
        }
        else
        {
            m_verticalLayout.spacing = 5;
        }

        if (result != null && count > 0)
        {
            // Stops the previous refresh's track so two enter tracks never play together.
            if(!string.IsNullOrEmpty(m_bgmPath))
            {
                SoundManager.GetInstance().StopBGM(m_bgmPath);
            }
            m_bgmPath = AudioPathHelper.GetInstance().GetJDCMWebMusRivalRecapEnter(count);
            // The enter track is chosen by the player count; the first flag is true only for lists
            // above the visible cap.
            SoundManager.GetInstance().PlayBGM(m_bgmPath, (count > GameRule.MAX_VISIBLE_AVATAR), false);

            for (int i = 0; i < count; i++)
            {
                // Ranks are 1-based: the entry at index 0 becomes rank 1.
                int rankIndex = i + 1;
                PlayerGameResultData data = result.GetPlayerByIndex(i);
                SetResultPlayerInfo(data, rankIndex, count);
            }

            // The top banner always shows the first entry of the result.
            SetShowPlayerInfo(result.GetPlayerByIndex(0), 1);

            StartCoroutine(PlayFlyinPlayerResult(count));
        }
    }

    /// <summary>
    /// Plays the row entrance for the group size. Above the cap, rows fly in from the bottom up,
    /// 0.1 s apart, counting only rows whose FlyIn returns true. The first three rows then play
    /// rank effects, every row is put back under layout control, the star loop starts, and the list
    /// can scroll. For example, if ten players exceed the cap, ranks 10 and 9 idle and ranks 8 to 1
    /// fly in. That takes 0.8 + 0.5 + 1.2 + 1.0 = 3.5 s before scrolling. Groups of two up to the
    /// cap fly in 0.4 s apart, and a single player gets nothing.
    /// </summary>
    IEnumerator PlayFlyinPlayerResult(int playerCount)
    {
        if (playerCount > GameRule.MAX_VISIBLE_AVATAR)
        {
            for(int i = resultPrefabList.Count - 1; i >= 0; i--)
            {
                GameObject go = resultPrefabList [i];
                bool needFly = go.GetComponent<MonitorResultPlayerInfo>().FlyIn();
                if(needFly)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            yield return new WaitForSeconds(0.5f);

            for(int i=0; i<3; i++)
            {
                GameObject go = resultPrefabList [i];
                go.GetComponent<MonitorResultPlayerInfo>().PlayRankAnim();
                yield return new WaitForSeconds(0.4f);
            }

            // Rows of rank 8 or better were hidden by SetPlayerInfo until their fly-in; this pass
            // makes every row active and lets the layout group place it.
            for(int i=0; i<resultPrefabList.Count; i++)
            {
                GameObject go = resultPrefabList [i];
                go.GetComponent<LayoutElement>().ignoreLayout = false;
                go.SetActive(true);
            }

            PlayStarShining();

            yield return new WaitForSeconds(1.0f);

            m_playListAnim.SetTrigger("move");
            m_scrollrect.enabled = true;
        }
        else if(playerCount > 1)
        {
            for(int i = resultPrefabList.Count-1; i >= 0; i--)
            {
                GameObject go = resultPrefabList [i];
                bool needFly = go.GetComponent<MonitorResultPlayerInfo>().FlyIn();
                if(needFly)
                {
                    yield return new WaitForSeconds(0.4f);
                }
            }
        }
    }

    /// <summary>
    /// Flashes stars on the first nine rows and calls itself again via Invoke every second, so once
    /// started it keeps repeating. Random.Range with ints excludes 6, so the index is 0 to 5; a row
    /// whose star list is shorter than the index flashes all of its stars.
    /// </summary>
    public void PlayStarShining()
    {
        int index = Random.Range(0, 6);
        for(int i = 0; i < resultPrefabList.Count; i++)
        {
            if (i > 8)
                continue;
            GameObject go = resultPrefabList[i];
            go.GetComponent<MonitorResultPlayerInfo>().PlayStarShiningAnim(index);
        }
        Invoke("PlayStarShining", 1.0f);
    }

    /// <summary>
    /// Resumes each row's paused animator from the bottom row up, 0.1 s apart, then waits 1.6 s and
    /// starts every row's score bar at once. The rank-1 row starts this coroutine from its
    /// PauseAnim.
    /// </summary>
    public IEnumerator PlayFlyToAnimation()
    {
        for( int i = resultPrefabList.Count - 1; i >= 0; i-- )
        {
            GameObject go = resultPrefabList[i];
            go.GetComponent<MonitorResultPlayerInfo>().ContinueAnim();
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1.6f);

        for(int i = resultPrefabList.Count - 1; i >= 0; i-- )
        {
            GameObject go = resultPrefabList[i];
            go.GetComponent<MonitorResultPlayerInfo>().PlayAnimation();
        }
    }

    public void PlayGlowAnim()
    {
        if (m_glowAnim != null)
        {
            m_glowAnim.SetTrigger("fourplayerglow");
        }
    }

    public void PlayIdleAnim()
    {
        if (m_idleAnim != null)
        {
            m_idleAnim.SetTrigger("glowidle");
        }
    }

    /// <summary>
    /// Destroys the row objects under the list and forgets them, so index 0 of the next fill is
    /// rank 1 again.
    /// </summary>
    private void ClearPlayerList()
    {
        listContainer.ClearChildren();
        resultPrefabList.Clear();
    }

    /// <summary>
    /// Tells the other devices to continue, then goes to the auto-dance save page when camera
    /// capture is supported, otherwise to song choice with the current players.
    /// </summary>
    public void Continue()
    {
        string json = MessageHelper.GetInstance().notifyOtherDevices("event", "ContinuePlay");
        ConnectionManager.GetInstance().SendMsg(json);

        if (CamCapture.SUPPORT_CAM)
        {
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.AUTO_DANCE_SAVE);
        }
        else
        {
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.CHOOSE_SONG_WITH_PLAYERS);
        }
        
    }
}
