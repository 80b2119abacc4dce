/*
 * Shows the current room owner's avatar. The image starts hidden, and Refresh, run in Awake and on
 * each RoomOwnerChanged event, asks PlayersCache for the room controller's info. The image becomes
 * visible only when that callback loads the avatar. With no room it logs a warning and leaves the
 * image as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomOwnerAvatarImage : MonoBehaviourExtend
{

    private Image image;


    // Use this for initialization
    void Awake()
    {
        RegisterEvent(EventSignal.RoomOwnerChanged, OnRoomOwnerChanged);

        image = gameObject.GetComponent<Image>();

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

            PlayersCache.GetInstance().GetPlayerInfo(room.GetControllerID(), OnGetOwnerInfo);
        }
        catch (System.NullReferenceException e)
        {
            // A missing manager or cache shows up here as a NullReferenceException, which is only
            // logged, so the image keeps its previous state.
            Debug.LogException(e);
        }
    }

    void OnGetOwnerInfo(PlayerInfoBase player)
    {
        BasicFunc.LoadImage(image, JalveVia.AvatarHelper.GetAvatarHeadIcon(player));
        gameObject.SetActive(true);
    }
}
