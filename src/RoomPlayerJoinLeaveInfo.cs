/*
 * Turns room events (player joined, player left, owner changed) into short on-screen notices, one
 * at a time. Each event looks up the player's info through PlayersCache and then enqueues it.
 * TryShowInfo shows the queue head only when nothing is showing. The shown item's leave callback
 * clears isShowing and pulls the next entry, so the queue drains in step with the items'
 * animations. Closing the room destroys the current notice and drops everything pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SolnoNor;

public class RoomPlayerJoinLeaveInfo : MonoBehaviourExtend
{
    public enum InfoType
    {
        IS_LEFT = 0,
        IS_JOIN = 1,
        IS_MASTER = 2,
    }

    class Info
    {
        public InfoType type;
        public PlayerInfoBase player;
        public Info(PlayerInfoBase player, InfoType type)
        {
            this.player = player;
            this.type = type;
        }
    }

    [SerializeField]
    private AssetBundleLinkProperty infoLinkProperty;
    /// <summary>
    /// Loaded lazily on first display from infoLinkProperty and cached for every later notice.
    /// </summary>
    private GameObject infoPrefab;
    /// <summary>
    /// True from the moment an item is created until its leave callback runs or Clear is called; it
    /// gates TryShowInfo so only one notice is on screen.
    /// </summary>
    private bool isShowing = false;
    private GameObject showingObject = null;
    private Queue<Info> infoQueue = new Queue<Info>();

    void Awake()
    {
        //room change(for master)
        RegisterEvent(EventSignal.PlayerJoined, new EventManager.EventFunc(OnPlayerJoined));
        RegisterEvent(EventSignal.PlayerLeft, new EventManager.EventFunc(OnPlayerLeft));
        RegisterEvent(EventSignal.RoomOwnerChanged, new EventManager.EventFunc(OnRoomControllerChanged));
        RegisterEvent(EventSignal.RoomClosed, new EventManager.EventFunc(OnRoomClosed));
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnRoomClosed(BaseObject obj)
    {
        Clear();
    }

    /// <summary>
    /// Destroying the showing item also drops its finish callback, so isShowing is reset here.
    /// </summary>
    private void Clear()
    {
        if(showingObject != null)
        {
            Destroy(showingObject);
            showingObject = null;
        }
        isShowing = false;
        infoQueue.Clear();
    }

    //change of room
    private void OnPlayerJoined(BaseObject obj)
    {
        RoomBase room = GameManagerBase.GetCurrentRoom();
        if(room == null)
        {
            return;
        }
        // Join notices are suppressed while the room holds just one player.
        if(room.GetPlayerCount() == 1)
        {
            return;
        }

        // Each of these handlers expects the event payload to be a SimpleObject<string> holding a
        // player ID.
        string playerID = (obj as SimpleObject<string>).val;

        Singleton<PlayersCache>.GetInstance().GetPlayerInfo(playerID, (PlayerInfoBase info) =>
        {
            ShowInfo(info, InfoType.IS_JOIN);
        });
    }

    private void OnPlayerLeft(BaseObject obj)
    {
        RoomBase room = GameManagerBase.GetCurrentRoom();
        if (room == null)
        {
            return;
        }

        string playerID = (obj as SimpleObject<string>).val;

        Singleton<PlayersCache>.GetInstance().GetPlayerInfo(playerID, (PlayerInfoBase info) =>
        {
            ShowInfo(info, InfoType.IS_LEFT);
        });
    }

    private void OnRoomControllerChanged(BaseObject obj)
    {
        RoomBase room = GameManagerBase.GetCurrentRoom();
        if (room == null)
        {
            return;
        }

        string roomerID = (obj as SimpleObject<string>).val;

        Singleton<PlayersCache>.GetInstance().GetPlayerInfo(roomerID, (PlayerInfoBase info) =>
        {
            ShowInfo(info, InfoType.IS_MASTER);
        });
    }


    private void ShowInfo(PlayerInfoBase info, InfoType type)
    {
        infoQueue.Enqueue(new Info(info, type));
        TryShowInfo();
    }

    private void TryShowInfo()
    {
        if (isShowing)
        {
            return;
        }
        if (infoQueue.Count == 0)
        {
            return;
        }
        RealShowInfo(infoQueue.Dequeue());
        // At most one entry is kept behind the one just shown, and it is the newest. For example,
        // with queue A, B, C, D: A is shown, B and C are dropped, and D waits.
        while (infoQueue.Count > 1)
        {
            infoQueue.Dequeue();
        }
    }

    /// <summary>
    /// If there is no manager, no room or no prefab, it returns without setting isShowing, so that
    /// entry is lost and the next ShowInfo call tries again.
    /// </summary>
    private void RealShowInfo(Info info)
    {
        GameManagerBase gameManager = GameManagerBase.GetCurrentManager();
        if (gameManager == null)
        {
            return;
        }
        RoomBase room = gameManager.GetRoom();
        if (room == null)
        {
            return;
        }

        InitPrefab();

        if (infoPrefab == null )
        {
            Debug.LogWarning("no prefab : " + infoLinkProperty.relativePath);
            return;
        }

        GameObject infoObject = GameObject.Instantiate(infoPrefab);
        RoomPlayerJoinLeaveInfoItem infoItem = infoObject.GetComponent<RoomPlayerJoinLeaveInfoItem>();
        infoObject.SetParent(gameObject);

        infoItem.SetInfo(info.player, info.type);
        isShowing = true;
        showingObject = infoObject;
        // The callback destroys this particular instance, re-opens the slot and immediately tries
        // the next queued entry, chaining displays without a polling loop.
        infoItem.AddLeaveCallBack(
            delegate
            {
                Destroy(infoObject);
                isShowing = false;
                TryShowInfo();
            }
        );
    }

    private void InitPrefab()
    {
        if (infoPrefab == null)
        {
            infoPrefab = Singleton<ResourceManager>.GetInstance().LoadResource<GameObject>(infoLinkProperty.relativePath);
        }
    }
}
