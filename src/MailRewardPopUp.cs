/*
 * Popup that shows a set of mail rewards by handing the array to its MailReward child. Both the
 * close and OK buttons close it. MailPage.OnReadAll opens it as MAIL_REWARD_PAGE and calls Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailRewardPopUp : MonoBehaviourPopupPanel
{
    [SerializeField]
    private MailReward m_mailReward;

    [SerializeField]
    private Button m_closeButton;

    [SerializeField]
    private Button m_okButton;

    private void Awake()
    {
        BasicFunc.AddButtonClickEvent(this.m_closeButton, new BasicFunc.ButtonClickFunc(this.Close), null);
        BasicFunc.AddButtonClickEvent(this.m_okButton, new BasicFunc.ButtonClickFunc(this.Close), null);
    }

    public void Init(MailItemInfo[] items)
    {
        this.m_mailReward.Init(items);
    }
}
