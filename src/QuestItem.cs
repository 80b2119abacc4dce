/*
 * One row in the quest list. Init reads the quest's QuestInfo, shows its icon, description and
 * rewards, then sets widget visibility by state and fills the progress text and bar. The receive
 * button requests the reward from the server. On success the row switches to the received state,
 * plays an effect and, after a 2.0 delay, collapses and reappears at the bottom of its container.
 * The forward button takes the player to where the quest can be progressed, and it is shown only
 * for requirements that HasForwardButtonClick approves.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestItem : MonoBehaviourExtend
{
    [SerializeField]
    private GameObject container;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text desc;
    [SerializeField]
    private Image[] rewardImage;
    [SerializeField]
    private Text[] rewardText;
    [SerializeField]
    private GameObject progressPanel;
    [SerializeField]
    private ProgressBar progressBar;
    [SerializeField]
    private Text progressText;
    [SerializeField]
    private Text rewardReceivedText;
    [SerializeField]
    private Button forwardButton;
    [SerializeField]
    private Button receiveButton;
    [SerializeField]
    private GameObject rewardEffect;
    [SerializeField]
    private GameObject receiveRewardButtonEffectPrefab;
    [SerializeField]
    private GameObject receiveRewardButtonEffectContainer;

    /// <summary>
    /// Set by Init. The button handlers and SetState read it, so they depend on Init having run
    /// first.
    /// </summary>
    private QuestInfo questInfo;
    private int totalProcess;
    
    private void Awake()
    {
        receiveButton.onClick.AddListener(() =>
        {
            if(rewardImage.Length > 0)
            {
                // The currency event starts at the first reward icon's position. With no reward
                // images the event is not sent, but the request still is.
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.CurrencyAddStart, new SimpleObject<Vector3>(rewardImage[0].gameObject.transform.position));
            }
            string toSend = AlleRio.MessageHelper.GetInstance().createQuestRewardObject(questInfo.configInfo.questID);
            Singleton<ThreadHelperBase>.GetInstance().RequestResponse(toSend, OnQuestRewardReceived);
        });
        forwardButton.onClick.AddListener(OnForwardButtonClick);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private bool OnQuestRewardReceived(bool success, JsonData data, JsonData send)
    {
        if(success)
        {
            // Only a successful response changes the row; a failure leaves it as it was.
            SetState(QuestState.REWARD_RECEIVED);
            PlayReceiveRewardButtonEffect();
            AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, 2.0f, (ba) =>
            {
                MoveToTail();
            });
        }
        return false;
    }

    private void MoveToTail()
    {
        // The height is captured before the collapse so it can be restored after the row has
        // moved.
        float height = BasicFunc.GetHeight(gameObject);
        // The row's preferred height shrinks to zero, and the callback then moves it to the last
        // sibling (an index past the end lands last) and restores its height. Alongside this, the
        // container scales its Y to 0 and is reset to 1, so the row reappears at the bottom.
        AnimationManager.AddAnimation<JDAnimationPreferSizeTo>(gameObject, 0.15f, (ba1) => {
            transform.SetSiblingIndex(999999);
            gameObject.GetComponent<LayoutElement>().preferredHeight = height;
        }).SetData(new Vector2(-1, 0));
        AnimationManager.AddAnimation<JDAnimationScaleTo>(container, 0.15f, (ba2) => {
            BasicFunc.SetScaleY(container, 1.0f);
        }).SetData(new Vector3(1, 0, 1));
    }

    public void Init(string questID)
    {
        QuestInfo qi = Singleton<QuestManager>.GetInstance().GetQuestInfo(questID);
        questInfo = qi;
        QuestConfigInfo cfg = qi.configInfo;
        BasicFunc.LoadImage(icon, AssetBundleLinkObject.GetInstance().GetQuestIcon(cfg.iconIndex), true);

        desc.text = cfg.desc;

        List<QuestReward> rewards = cfg.rewards;
        // Rewards beyond the available UI slots are skipped with a single warning. For example,
        // three rewards with two image slots fill two slots and log once.
        for (int i = 0; i < rewards.Count; i++)
        {
            if (i >= rewardImage.Length || i >= rewardText.Length)
            {
                Debug.LogWarning("reward ui count < reward data count");
                break;
            }
            rewardImage[i].gameObject.SetActive(true);
            BasicFunc.LoadImage(rewardImage[i], AssetBundleLinkObject.GetInstance().GetCurrencyIcon(rewards[i].rewardType), false);
            rewardText[i].gameObject.SetActive(true);
            rewardText[i].text = rewards[i].amount.ToString();
        }
        // Slots past the reward count are hidden. The image and text arrays are handled separately
        // because their lengths may differ.
        for (int i = rewards.Count; i < rewardImage.Length; i++)
        {
            rewardImage[i].gameObject.SetActive(false);
        }
        for (int i = rewards.Count; i < rewardText.Length; i++)
        {
            rewardText[i].gameObject.SetActive(false);
        }

        SetState(qi.State);
        SetProcess(questInfo.Process);
    }

    public void SetState(QuestState state)
    {
        // Progress panel visibility reads the stored questInfo.State and also needs a positive
        // totalProcess, while the other widgets follow the state argument.
        bool showProgress = questInfo.State == QuestState.ACCPETED && questInfo.configInfo.totalProcess > 0;
        progressPanel.SetActive(showProgress);
        // The reward effect and receive button appear only in FINISHED, and the received label
        // only in REWARD_RECEIVED.
        rewardEffect.SetActive(state == QuestState.FINISHED);
        rewardReceivedText.gameObject.SetActive(state == QuestState.REWARD_RECEIVED);
        receiveButton.gameObject.SetActive(state == QuestState.FINISHED);
        forwardButton.gameObject.SetActive(state == QuestState.ACCPETED && HasForwardButtonClick(questInfo.configInfo));
    }

    public void SetProcess(int process)
    {
        if (questInfo == null)
            return;
        int totalProcess = questInfo.configInfo.totalProcess;
        // Totals of 10000 or more show only the current count. Smaller totals show
        // "process/total": for example, 3 and 5 give "3/5" and a bar at 0.6.
        if (totalProcess >= 10000)
        {
            progressText.text = process.ToString();
        }
        else
        {
            progressText.text = process + "/" + totalProcess;
        }
        // A zero total fills the bar instead of dividing by zero.
        if (totalProcess == 0)
        {
            progressBar.SetPercent(1.0f);
        }
        else
        {
            progressBar.SetPercent((float)process / totalProcess);
        }
    }

    /// <summary>
    /// This must agree with OnForwardButtonClick: the three requirements returning true are exactly
    /// the three that have a destination there.
    /// </summary>
    private bool HasForwardButtonClick(QuestConfigInfo cfg)
    {
        switch(cfg.requirement)
        {
            case QuestRequirement.SHARE:
                return false;
            case QuestRequirement.ITEM_USE:
                return true;
            case QuestRequirement.BUY_ENERGY:
                return true;
            case QuestRequirement.VIP:
                return false;
            case QuestRequirement.LOTTERY:
                return false;
            case QuestRequirement.PLAY_GAMES:
                return true;
        }
        return false;
    }

    private void OnForwardButtonClick()
    {
        QuestInfo qInfo = questInfo;
        switch(qInfo.configInfo.requirement)
        {
            case QuestRequirement.SHARE:
                break;
            case QuestRequirement.ITEM_USE:
                GoToTouchMode();
                break;
            case QuestRequirement.BUY_ENERGY:
                {
                    StaminaSetting setting = Singleton<StaminaManager>.GetInstance().Setting;
                    // The energy purchase page opens only if staticCheckCost passes for the
                    // stamina cost data.
                    if (MonoBaseManager.staticCheckCost(setting.costData, true, null))
                    {
                        Singleton<PageController>.GetInstance().PopUpPage(PageEnum.BUY_ENERGY_PAGE);
                    }
                }
                break;
            case QuestRequirement.VIP:
                break;
            case QuestRequirement.LOTTERY:
                break;
            case QuestRequirement.PLAY_GAMES:
                {
                    // Touch mode wins whenever gameType contains TOUCH, even if other types are
                    // listed; otherwise the link ID input page opens.
                    QuestConfigInfoPlayGames gCfg = qInfo.configInfo as QuestConfigInfoPlayGames;
                    if(CheckIfTouchModeToGo(gCfg))
                    {
                        GoToTouchMode();
                    }
                    else
                    {
                        GoToDanceMode();
                    }
                }
                break;
        }
    }

    private bool CheckIfTouchModeToGo(QuestConfigInfoPlayGames cfg)
    {
        return cfg.gameType.Contains(GameType.TOUCH);
    }

    private void GoToDanceMode()
    {
        Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.LINK_ID_INPUT);
    }

    private void GoToTouchMode()
    {
        Singleton<AppModeManager>.GetInstance().ChangeMode(AppMode.Touch, PageEnum.NULL);
    }

    private void PlayReceiveRewardButtonEffect()
    {
        GameObject pEffect = GameObject.Instantiate<GameObject>(receiveRewardButtonEffectPrefab);
        BasicFunc.SetParent(pEffect, receiveRewardButtonEffectContainer);
    }
}
