/*
 * Shows the current room owner's name. The text starts hidden, and Refresh, run in Awake and on
 * each RoomOwnerChanged event, asks PlayersCache for the room controller's info. The text becomes
 * visible once the callback writes playerName. Without a room it only logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomOwnerNameText : MonoBehaviourExtend
{

    private Text text;

    // Use this for initialization
    void Awake()
    {
        RegisterEvent(EventSignal.RoomOwnerChanged, OnRoomOwnerChanged);

        text = gameObject.GetComponent<Text>();

        // The text is hidden before Refresh so that it appears only after an owner name arrives.
        gameObject.SetActive(false);
        Refresh();
    }


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    void OnRoomOwnerChanged(BaseObject obj)
    {
        Refresh();
    }

    void Refresh()
    {
        try
        {
            RoomBase room = GameManagerBase.GetCurrentManager().GetRoom();
            if (room == null)
            {
                Debug.LogWarning("no room");
                return;
            }

            // The text changes only when PlayersCache invokes OnGetOwnerInfo, which may happen now
            // or later.
            PlayersCache.GetInstance().GetPlayerInfo(room.GetControllerID(), OnGetOwnerInfo);
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogException(e);
        }
    }

    void OnGetOwnerInfo(PlayerInfoBase player)
    {
        text.text = player.playerName;
        gameObject.SetActive(true);
    }
}
