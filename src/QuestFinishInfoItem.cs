/*
 * Popup announcing a finished quest. The container starts off-screen to the left, slides in on
 * Start, and slides out to the right before the base Close runs. SendArg fills in the name and
 * first reward from a QuestConfigInfo and wires the receive button to request the reward and then
 * close. Destroying the object invokes OnCloseDelegate so a listener learns the popup is gone.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class QuestFinishInfoItem : MonoBehaviourPopupPanel
{
    [SerializeField]
    private Text questNameText;
    [SerializeField]
    private Text rewardText;
    [SerializeField]
    private Image rewardImage;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button receiveButton;
    [SerializeField]
    private GameObject container;
    [SerializeField]
    private GameObject titleEffect;

    /// <summary>
    /// Invoked from OnDestroy, not from Close.
    /// </summary>
    public BasicDelegateV OnCloseDelegate;

    private void Awake()
    {
        titleEffect.SetActive(false);
        InitContainer();
        BasicFunc.AddButtonClickEvent(closeButton, Close);
    }

    private void Start()
    {
        ContainerEnter();
    }

    private void Update()
    {

    }

    public override void SendArg(BaseObject obj)
    {
        QuestConfigInfo cfg = obj as QuestConfigInfo;
        questNameText.text = cfg.name;
        // Only the first reward is shown, so the quest config must have at least one reward or
        // this line throws.
        rewardText.text = cfg.rewards[0].amount.ToString();
        string rewardIconPath = AssetBundleLinkObject.GetInstance().GetCurrencyIcon(cfg.rewards[0].rewardType);
        BasicFunc.LoadImage(rewardImage, rewardIconPath, true);
        BasicFunc.AddButtonClickEvent(receiveButton, () =>
        {
            // Disabling the Button components stops further clicks, so a second tap can't send
            // another reward request while the popup animates out.
            EnableButton(false);
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.CurrencyAddStart, new SimpleObject<Vector3>(receiveButton.transform.position));
            string toSend = AlleRio.MessageHelper.GetInstance().createQuestRewardObject(cfg.questID);
            Singleton<ThreadHelperBase>.GetInstance().RequestResponse(toSend, OnQuestRewardReceived);
            // Close does not wait for OnQuestRewardReceived; the popup leaves as soon as the
            // request is sent.
            Close();
        });
    }

    public override void Close()
    {
        ContainerLeave(base.Close);
    }

    private void OnDestroy()
    {
        if(OnCloseDelegate != null)
        {
            OnCloseDelegate();
        }
    }

    private bool OnQuestRewardReceived(bool success, JsonData data, JsonData send)
    {
        return false;
    }

    private void EnableButton(bool val)
    {
        closeButton.enabled = val;
        receiveButton.enabled = val;
    }

    private void InitContainer()
    {
        // Off-screen start position; ContainerEnter moves the container from here to zero.
        BasicFunc.SetX(container, -2000);
    }

    private void ContainerEnter()
    {
        AnimationManager.AddAnimation<JDAnimationMoveTo>(container, 0.2f, (ba) =>
        {
            titleEffect.SetActive(true);
        }).SetData(Vector3.zero);
    }

    /// <summary>
    /// The callback runs only after the 0.2 slide-out finishes, so base.Close is delayed by the
    /// animation.
    /// </summary>
    private void ContainerLeave(BasicDelegateV callback)
    {
        AnimationManager.AddAnimation<JDAnimationMoveTo>(container, 0.2f, (ba) =>
        {
            if (callback != null)
            {
                callback();
            }
        }).SetData(new Vector3(2000, 0, 0));
    }
}
