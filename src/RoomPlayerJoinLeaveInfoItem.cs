/*
 * Runs the life cycle of a single join/leave/owner notice. SetInfo fills in the avatar, name and a
 * fixed message for the event type. Update then counts time: after the stay phase it fires the
 * animator's move-out trigger, and after the move-out phase it calls the single registered finish
 * callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using SolnoNor;
using JalveVia;

public class RoomPlayerJoinLeaveInfoItem : MonoBehaviourExtend 
{
    private const float STAY_TIME = 3f;
    private const float MOVEOUT_TIME = 1f;
    private const string MOVEOUT_TRIGGER = "comeout";

    private const string joinMsgPattern = "加入了房间";
    private const string leaveMsgPattern = "离开了房间";
    private const string controllerMsgPattern = "成为了房主";

    [SerializeField]
    private Image avatarImage;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text infoText;

    [SerializeField]
    private Animator animator;

    private BasicDelegateV finishCallback = null;

    /// <summary>
    /// Reset to zero when move-out starts, so it measures the current phase only.
    /// </summary>
    private float playTime = 0f;
    private bool moveout = false;
    /// <summary>
    /// Once set, Update does nothing further, so the finish callback runs at most once.
    /// </summary>
    private bool finish = false;

    // Update is called once per frame
    void Update()
    {
        if (finish)
        {
            return;
        }
        playTime += Time.deltaTime;
        if (moveout)
        {
            if (playTime > MOVEOUT_TIME)
            {
                finish = true;
                if (finishCallback != null)
                {
                    finishCallback();
                }
            }
        }
        else
        {
            // Move-out starts once playTime exceeds STAY_TIME minus MOVEOUT_TIME: 3 - 1 = 2
            // seconds. Finish then follows more than 1 second later, giving about 3 seconds in
            // total.
            if (STAY_TIME - playTime < MOVEOUT_TIME)
            {
                StartMoveout();
                playTime = 0f;
            }
        }
    }

    private void StartMoveout()
    {
        moveout = true;
        animator.SetTrigger(MOVEOUT_TRIGGER);
    }

    public void SetInfo(PlayerInfoBase player, RoomPlayerJoinLeaveInfo.InfoType type)
    {
        avatarImage.LoadImage(AvatarHelper.GetAvatarHeadIcon(player), false);
        nameText.text = player.playerName;
        infoText.text = GetMessage(type);
    }

    /// <summary>
    /// Any type outside the three known values yields an empty message.
    /// </summary>
    private string GetMessage(RoomPlayerJoinLeaveInfo.InfoType type)
    {
        string result = string.Empty;
        switch (type)
        {
            case RoomPlayerJoinLeaveInfo.InfoType.IS_JOIN:
                result = joinMsgPattern;
                break;
            case RoomPlayerJoinLeaveInfo.InfoType.IS_LEFT:
                result = leaveMsgPattern;
                break;
            case RoomPlayerJoinLeaveInfo.InfoType.IS_MASTER:
                result = controllerMsgPattern;
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// Replaces, rather than adds to, any callback set earlier.
    /// </summary>
    public void AddLeaveCallBack(BasicDelegateV callback)
    {
        finishCallback = callback;
    }
}
