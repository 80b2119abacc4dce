/*
 * Holds one quest's runtime state and progress, tied to its config entry. Subclasses subscribe to
 * game events in RegisterEvents and raise progress through AddProcess or SetProcess, which
 * broadcast QuestProcessChanged. SetState broadcasts QuestStateChanged and drops the subscriptions
 * once the quest is finished. The Init* methods set values silently while loading.
 */
using System.Collections.Generic;

public class QuestInfo : LocalDataObject
{
    public QuestConfigInfo configInfo;

    public QuestState State { get { return state; } }
    public int Process { get { return process; } }

    QuestState state;

    int process;

    // 客户端计算进度可能已经达成，但该消息不一定会触发服务器进度修改，此时由服务器数据决定状态
    protected bool clientJudgeFinished;

    /// <summary>
    /// Handles returned by RegisterWeakEvent, cleared together with the EventManager
    /// unregistration.
    /// </summary>
    List<EventManager.EventFunc> eventList = new List<EventManager.EventFunc>();

    public void Init(QuestConfigInfo configInfo)
    {
        this.configInfo = configInfo;
        state = QuestState.ACCPETED;
        process = 0;
        RegisterEvents();
    }

    public void SetState(QuestState state)
    {
        if (this.state == state)
            return;
        this.state = state;
        // FINISHED and REWARD_RECEIVED both stop event handling, so no further progress is
        // counted.
        if (IsQuestFinished())
            UnregisterEvents();
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.QuestStateChanged, new SimpleObject<string, QuestState>(configInfo.questID, state));
    }

    void UnregisterEvents()
    {
        Singleton<EventManager>.GetInstance().UnregisterEvent(this);
        eventList.Clear();
    }

    protected virtual void RegisterEvents()
    {

    }

    protected void RegisterEvent(EventSignal signal, EventManager.EventFunc func)
    {
        eventList.Add(EventManager.RegisterWeakEvent(this, signal, func));
    }

    public bool IsQuestFinished()
    {
        return State == QuestState.FINISHED || State == QuestState.REWARD_RECEIVED;
    }

    protected void SetProcess(int val)
    {
        if (process == val)
            return;
        process = val;

        // The flag is only ever set here, never cleared, so a caller that undoes progress must
        // restore it itself. Example: with totalProcess 5 and process 4, AddProcess(2) gives 6 and
        // sets the flag.
        if (this.process >= this.configInfo.totalProcess)
            clientJudgeFinished = true;

        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.QuestProcessChanged, new SimpleObject<string, int>(configInfo.questID, process));
    }

    protected void AddProcess(int val)
    {
        SetProcess(process + val);
    }

    public void InitProcess(int val)
    {
        process = val;
    }

    /// <summary>
    /// Loading a finished state also sets the flag, which makes the subclasses' handlers return
    /// early while their subscriptions stay registered.
    /// </summary>
    public void InitState(QuestState state)
    {
        this.state = state;
        clientJudgeFinished = IsQuestFinished();
    }

    protected virtual bool RequirementAchieved()
    {
        return this.process >= this.configInfo.totalProcess;
    }

    public virtual void InitProcessByGameStatistic(GameStatisticPackage gameStatisticPackage)
    {

    }
}
