/*
 * Queues quests the server reports as finished and shows them one at a time as QuestFinishInfoItem
 * popups. Showing happens only in Update, on a frame where tryShowingNextFrame is set. That flag
 * is raised by a newly queued quest, a page transfer, a finished transition or a closed popup, and
 * it is cleared after each attempt whether or not anything was shown. isShowing stays true from
 * the moment a popup opens until that popup's OnDestroy callback, which keeps popups from
 * stacking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestFinishInfoManagePanel : MonoBehaviourExtend
{
    /// <summary>
    /// Quest IDs waiting to be shown, in the order their delayed enqueue callbacks fired.
    /// </summary>
    private Queue<string> questQueue = new Queue<string>();
    private bool tryShowingNextFrame = false;
    private bool isShowing = false;

    private void Awake()
    {
        RegisterEvent(EventSignal.QuestFinishedToldByServer, OnQuestFinish);
        RegisterEvent(EventSignal.PageTransfered, OnPageTransfered);
        RegisterEvent(EventSignal.TransitionOver, OnTransitionOver);
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (tryShowingNextFrame)
        {
            TryShowQuestFinishInfo();
            // Cleared after the attempt, so a blocked attempt is not retried every frame; the next
            // trigger event raises the flag again.
            tryShowingNextFrame = false;
        }
    }

    private void OnQuestFinish(BaseObject obj)
    {
        string questID = (obj as SimpleObject<string>).val;
        // The enqueue waits for a 1.0 delay animation on this object, so a popup never appears in
        // the same frame as the server event.
        AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, 1.0f, (ba) =>
        {
            questQueue.Enqueue(questID);
            tryShowingNextFrame = true;
        });
    }

    private bool IsShowAfterGame(string questID)
    {
        QuestConfigInfo cfg = Singleton<QuestConfig>.GetInstance().GetQuestConfigInfo(questID);
        if (cfg == null)
        {
            Debug.LogWarning("invalid questID : " + questID);
            return false;
        }
        if(cfg.requirement == QuestRequirement.ITEM_USE)
        {
            return true;
        }
        return false;
    }

    private void RealShowQuestFinishInfo(string questID)
    {
        QuestConfigInfo cfg = Singleton<QuestConfig>.GetInstance().GetQuestConfigInfo(questID);
        if(cfg == null)
        {
            Debug.LogWarning("invalid quest id : [" + questID + "]");
            return;
        }

        PopupWindow(cfg);
    }

    private void PopupWindow(QuestConfigInfo cfg)
    {
        isShowing = true;
        QuestFinishInfoItem item = Singleton<PageController>.GetInstance().PopUpPage(PageEnum.QUEST_FINISH_INFO, cfg).GetComponent<QuestFinishInfoItem>();
        // The close callback clears isShowing and schedules the next attempt, which is how the
        // rest of the queue drains.
        item.OnCloseDelegate += OnQuestFinishInfoItemClosed;
    }

    private void OnQuestFinishInfoItemClosed()
    {
        isShowing = false;
        tryShowingNextFrame = true;
    }

    private void TryShowQuestFinishInfo()
    {
        if (!CanShowNow())
            return;
        if (questQueue.Count == 0)
            return;
        // Only one ID is dequeued per attempt, and the next one waits for the popup close to raise
        // the flag again. An ID without a config is dropped after the warning in
        // RealShowQuestFinishInfo.
        string questID = questQueue.Dequeue();
        RealShowQuestFinishInfo(questID);
    }

    private bool CanShowNow()
    {
        if (isShowing)
            return false;
        if (PageTransitionManager.GetInstance().IsInTransition())
        {
            Debug.LogWarning("page transition. can't popup quest finish window.");
            return false;
        }
        PageEnum page = Singleton<PageController>.GetInstance().GetCurrentPage();
        // Popups are held back on these pages; the quests stay queued until a page transfer or the
        // end of a transition retries.
        switch(page)
        {
            case PageEnum.TOUCH_DANCEROOM:
            case PageEnum.TOUCH_GAMERESULT:
            case PageEnum.PLAYING:
            case PageEnum.TOUCH_TUTORIAL:
                Debug.LogWarning("temp invalid page");
                return false;
               
        }
        return true;
    }

    private void OnPageTransfered(BaseObject obj)
    {
        tryShowingNextFrame = true;
    }

    private void OnTransitionOver(BaseObject obj)
    {
        tryShowingNextFrame = true;
    }

}
