/*
 * Popup that lists the current room's players and keeps the list in step with join and leave
 * events. The list is built once from the room in Awake, and the popup closes itself when the room
 * closes. playerIDs guards against adding or removing the same player twice. playerItems maps each
 * ID to its row object so that a leave can destroy exactly that row. How each row is set up
 * depends on whether the device is controlled by a mouse.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RoomPlayersManageView : MonoBehaviourPopupPanel
{
    [SerializeField]
    private GameObject playerItemPrefab;
    [SerializeField]
    private GameObject playerItemContainer;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button shieldButton;
    [SerializeField]
    private ToggleButtonGroup toggleButtonGroup;

    private RoomPlayersManageItem currentItem;
    /// <summary>
    /// Holds the created row objects keyed by player ID.
    /// </summary>
    private Dictionary<string, GameObject> playerItems = new Dictionary<string, GameObject>();
    /// <summary>
    /// Kept separate from playerItems; AddPlayer and RemovePlayer consult only this set, so a
    /// duplicate join event creates no second row.
    /// </summary>
    private HashSet<string> playerIDs = new HashSet<string>();

    protected override void Awake()
    {
        InitList();
        closeButton.onClick.AddListener(CloseList);
        shieldButton.onClick.AddListener(CloseList);

        RegisterEvent(EventSignal.PlayerJoined, new EventManager.EventFunc(OnPlayerJoin));
        RegisterEvent(EventSignal.PlayerLeft, new EventManager.EventFunc(OnPlayerLeft));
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

    private void InitList()
    {
        // Clears any rows placed in the container before the current room's players are added.
        playerItemContainer.ClearChildren();
        RoomBase room = SolnoNor.GameManager.GetInstance().GetRoom();
        if(room == null)
        {
            Debug.LogWarning("no room!");
            return;
        }
        // If the room has no players, the list is left empty.
        Dictionary<string, PlayerRoomInfoBase> players = room.GetPlayers();
        foreach (KeyValuePair<string, PlayerRoomInfoBase> kvp in players)
        {         
            AddPlayer(kvp.Key);             
        }
    }

    private void OnRoomClosed(BaseObject obj)
    {
        CloseList();
    }

    private void OnPlayerJoin(BaseObject obj)
    {
        string id = (obj as SimpleObject<string>).val;
        AddPlayer(id);
    }

    private void OnPlayerLeft(BaseObject obj)
    {
        string id = (obj as SimpleObject<string>).val;
        RemovePlayer(id);
    }

    private void AddPlayer(string id)
    {
        if(playerIDs.Contains(id))
        {
            return;
        }
        playerIDs.Add(id);
        AddPlayerView(id);
    }

    private void RemovePlayer(string id)
    {
        if (!playerIDs.Contains(id))
        {
            return;
        }
        playerIDs.Remove(id);
        RemovePlayerView(id);
    }

    private void ClearPlayers()
    {
        foreach (KeyValuePair<string, GameObject> kvp in playerItems)
        {
            Destroy(kvp.Value);
        }
        playerItems.Clear();
        playerIDs.Clear();
    }

    private void AddPlayerView(string id)
    {
        GameObject obj = GameObject.Instantiate(playerItemPrefab);
        // With a mouse, the row's ToggleButton is disabled and hover handling stays on. Otherwise
        // hover is disabled and the ToggleButton joins the shared group, so that only one row is
        // selected at a time.
        if (Singleton<DeviceManager>.GetInstance().IsControlledByMouse())
        {
            ToggleButton tb = obj.GetComponent<ToggleButton>();
            if(tb != null)
                tb.enabled = false;
        }
        else
        {
            MouseRolloverComponent mrc = obj.GetComponent<MouseRolloverComponent>();
            if (mrc != null)
                mrc.enabled = false;

            var tb = obj.GetComponent<ToggleButton>();
            if (tb != null)
                tb.SetToggleButtonGroup(toggleButtonGroup);
        }
        var script = obj.GetComponent<RoomPlayersManageItem>();
        script.onSelectDelegate += OnPlayerSelect;
        script.Init(id);
        // An indexer assignment, so a repeated ID would overwrite the earlier entry, although
        // AddPlayer already filters repeats.
        playerItems[id] = obj;
        obj.SetParent(playerItemContainer);
    }

    private void RemovePlayerView(string id)
    {
        if (!playerItems.ContainsKey(id))
            return;
        Destroy(playerItems[id]);
        playerItems.Remove(id);
    }

    public void CloseList()
    {
        Close();
    }

    /// <summary>
    /// Remembers the last selected row; selecting the same row again changes nothing.
    /// </summary>
    private void OnPlayerSelect(RoomPlayersManageItem item)
    {
        if (item == currentItem)
            return;
        currentItem = item;
    }
}
