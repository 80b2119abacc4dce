/*
 * Full quest list panel. It builds one QuestItem per quest from QuestManager, ordered finished
 * first, then accepted, then reward received, and rebuilds the list when QuestInfoInit fires.
 * State changes update the matching item in place and move newly finished quests to the top. Every
 * frame it also shows the time left until the daily refresh time read from GamePlayConfig.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanel : MonoBehaviourPanel
{
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private GameObject questItemPrefab;
    [SerializeField]
    private GameObject questItemContainer;

    [SerializeField]
    private Text questRefreshTimeText;

    /// <summary>
    /// Items keyed by quest ID. A duplicate ID replaces the earlier entry, while that earlier view
    /// stays in the container.
    /// </summary>
    private Dictionary<string, QuestItem> questItems = new Dictionary<string, QuestItem>();

    /// <summary>
    /// Stays -1 unless TryGetQuestRefreshTime writes it through the ref.
    /// </summary>
    private long questRefreshTime = -1;
    private void Awake()
    {
        Singleton<GamePlayConfig>.GetInstance().TryGetQuestRefreshTime(ref questRefreshTime);
        backButton.onClick.AddListener(Back);
        RegisterEvent(EventSignal.QuestInfoInit, OnQuestInfoInit);
        RegisterEvent(EventSignal.QuestStateChanged, OnQuestStateChanged);
        Init();
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopOutOs());
    }

    private void OnDisable()
    {
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUIPopInOs());
    }
    private void Update()
    {
        long currentTime = Singleton<TimeManager>.GetInstance().GetCurrentTime();
        // The offset into the day is the current time modulo 86,400,000, and a refresh point
        // already passed wraps to the next day. For example, a refresh time of 14,400,000 with an
        // offset of 72,000,000 gives -57,600,000, and adding a day makes 28,800,000.
        long leftTime = questRefreshTime - (currentTime % (24 * 3600 * 1000));
        if (leftTime < 0)
            leftTime += 24 * 3600 * 1000;
        SetQuestRefreshLeftTime(leftTime);
    }

    private void SetQuestRefreshLeftTime(long leftTime)
    {
        // The value is cast to int and divided by 1000 before formatting; anything under a day
        // fits in an int.
        int i_leftTime = (int)leftTime / 1000;
        questRefreshTimeText.text = "离下次任务刷新时间 " + BasicFunc.GetTimeString(i_leftTime, "{2:D2}:{1:D2}:{0:D2}");
    }

    private void OnQuestInfoInit(BaseObject obj)
    {
        Init();
    }

    public void Init()
    {
        Clear();
        List<QuestInfo> allQuests = Singleton<QuestManager>.GetInstance().GetAllQuestInfo();
        List<QuestInfo> finishedQuests = new List<QuestInfo>();
        List<QuestInfo> acceptedQuests = new List<QuestInfo>();
        List<QuestInfo> otherQuests = new List<QuestInfo>();
        // Quests in any state other than these three are not shown.
        for(int i=0; i<allQuests.Count;i++)
        {
            switch(allQuests[i].State)
            {
                case QuestState.ACCPETED:
                    acceptedQuests.Add(allQuests[i]);
                    break;
                case QuestState.FINISHED:
                    finishedQuests.Add(allQuests[i]);
                    break;
                case QuestState.REWARD_RECEIVED:
                    otherQuests.Add(allQuests[i]);
                    break;
            }
        }
        for(int i=0; i< finishedQuests.Count; i++)
        {
            AddQuestView(finishedQuests[i]);
        }
        for(int i=0;i<acceptedQuests.Count;i++)
        {
            AddQuestView(acceptedQuests[i]);
        }
        for(int i=0;i<otherQuests.Count;i++)
        {
            AddQuestView(otherQuests[i]);
        }
    }

    private void AddQuestView(QuestInfo info)
    {
        GameObject go = GameObject.Instantiate(questItemPrefab);
        QuestItem questItem = go.GetComponent<QuestItem>();
        string questID = info.configInfo.questID;
        questItem.Init(questID);
        BasicFunc.SetParent(go, questItemContainer);
        questItems[questID] = questItem;
    }

    private void OnQuestStateChanged(BaseObject obj)
    {
        SimpleObject<string, QuestState> pair = obj as SimpleObject<string, QuestState>;
        string questID = pair.val0;
        QuestState state = pair.val1;

        QuestItem questItem = GetQuestItem(questID);
        if (questItem == null)
        {
            Debug.LogWarning("Quest item [" + questID + "] doesn't exist");
            return;
        }
        questItem.SetState(state);
        if(state == QuestState.FINISHED)
        {
            // Index 0 puts a newly finished quest at the top, matching the ordering Init builds.
            questItem.transform.SetSiblingIndex(0);
        }
    }

    private QuestItem GetQuestItem(string questID)
    {
        if(questItems.ContainsKey(questID))
        {
            return questItems[questID];
        }
        return null;
    }

    private void Clear()
    {
        // Clears the views and the lookup together so they stay in step.
        BasicFunc.ClearChildren(questItemContainer);
        questItems.Clear();
    }

    public override void AskBack()
    {
        Back();
    }
}
