/*
 * Tracks quests that require playing touch or dance games, according to the config's game types,
 * result requirement, settlement metric and calculation type. Each end-of-game statistic is
 * applied with a multiplier of +1. If that makes the client judge the quest complete while the
 * server state is not finished, the same statistic is applied again with -1, the flag is restored
 * and a report is logged. In SINGLE mode each game start resets progress, and loading from stored
 * statistics starts at zero.
 */
using TelbeLia;
using static TelbeLia.Scores;
using UnityEngine;

public class QuestInfoPlayGames : QuestInfo
{
    protected override void RegisterEvents()
    {
        // A config listing both game types subscribes to both sets of signals; both start signals
        // share OnGameStart.
        if (configInfo.gameType.IndexOf(GameType.TOUCH) != -1)
        {
            RegisterEvent(EventSignal.TouchGameStatistic, OnGetTouchGameStatistic);
            RegisterEvent(EventSignal.TouchGameStart, OnGameStart);
        }
        if (configInfo.gameType.IndexOf(GameType.DANCE) != -1)
        {
            RegisterEvent(EventSignal.DanceGameStatistic, OnGetDanceGameEndStatistic);
            RegisterEvent(EventSignal.DanceGameStart, OnGameStart);
        }
    }

    /// <summary>
    /// val is +1 to apply a result and -1 to undo it. With a WIN requirement, a non-first rank
    /// drops the game entirely when a settlement metric is set; with no settlement, first rank adds
    /// one and other ranks add nothing.
    /// </summary>
    private void AddDanceGameEndStatistic(DanceGameStatistic dgs, int val)
    {
        QuestConfigInfoPlayGames cfg = configInfo as QuestConfigInfoPlayGames;

        switch (cfg.gameResult)
        {
            case QuestConfigInfoPlayGames.GameResult.NONE:
                break;
            case QuestConfigInfoPlayGames.GameResult.WIN:
                if (dgs.rank != 1 && cfg.settlement != QuestConfigInfoPlayGames.Settlement.NONE)
                    return;
                if (dgs.rank == 1 && cfg.settlement == QuestConfigInfoPlayGames.Settlement.NONE)
                    AddProcess(1 * val);
                break;
        }

        switch (cfg.settlement)
        {
            case QuestConfigInfoPlayGames.Settlement.NONE:
                break;
            case QuestConfigInfoPlayGames.Settlement.PERFECT:
                AddProcess(dgs.GetRatingCount(DanceRatingType.PERFECT) * val);
                break;
            case QuestConfigInfoPlayGames.Settlement.SCORE:
                AddProcess(dgs.score * val);
                break;
            // Counts one game when the star rating derived from the score reaches settlementValue;
            // for example, a 3-star result with settlementValue 2 adds 1.
            case QuestConfigInfoPlayGames.Settlement.STAR:
                if (GameRule.GetStarByScore(dgs.score) >= cfg.settlementValue)
                    AddProcess(1 * val);
                break;
        }
    }

    private void OnGetDanceGameEndStatistic(BaseObject obj)
    {
        // Both the client and the server agree the quest is done, so the game is ignored.
        if (clientJudgeFinished && IsQuestFinished())
            return;

        DanceGameStatistic dgs = obj as DanceGameStatistic;
        bool oldClientJudgeFinishedState = clientJudgeFinished;

        AddDanceGameEndStatistic(dgs, 1);

        // Example: with totalProcess 3 and process 2, a first-place win raises progress to 3 and
        // sets the flag while the state is still ACCEPTED. The -1 pass brings it back to 2 and
        // sends a second QuestProcessChanged. The flag is put back by hand because SetProcess
        // never clears it.
        if (!IsQuestFinished() && clientJudgeFinished)
        {
            AddDanceGameEndStatistic(dgs, -1);
            clientJudgeFinished = oldClientJudgeFinishedState;
            string errReport = string.Empty;
            errReport += "quest [" + configInfo.questID + "] not sync with server";
            errReport += "\nscore : " + dgs.score;
            errReport += "\nrank : " + dgs.rank;
            // Walks every integer from 0 up to the larger of the two rating values and reports the
            // count for each.
            for (int i = 0; i <= Mathf.Max((int)DanceRatingType.PERFECT, (int)DanceRatingType.MISS); ++i)
            {
                DanceRatingType type = (DanceRatingType)i;
                errReport += "\nrating " + type + " : " + dgs.GetRatingCount(type);
            }
            Debug.LogWarning(errReport);
        }
    }

    private void AddTouchGameEndStatistic(TouchGameStatistic tgs, int val)
    {
        QuestConfigInfoPlayGames cfg = configInfo as QuestConfigInfoPlayGames;

        // With a settlement metric, the result requirement only filters: surviving counts as a
        // win, dying as a loss, and a mismatch adds nothing.
        if (cfg.settlement != QuestConfigInfoPlayGames.Settlement.NONE)
        {
            if (cfg.gameResult != QuestConfigInfoPlayGames.GameResult.NONE)
            {
                bool isWin = !tgs.isDead;
                bool reqWin = (cfg.gameResult == QuestConfigInfoPlayGames.GameResult.WIN);
                if (isWin != reqWin)
                    return;
            }

            switch (cfg.settlement)
            {
                case QuestConfigInfoPlayGames.Settlement.PERFECT:
                    AddProcess(tgs.GetRatingCount(ScoreResult.PERFECT) * val);
                    break;
                case QuestConfigInfoPlayGames.Settlement.SCORE:
                    AddProcess(tgs.finalScore * val);
                    break;
                case QuestConfigInfoPlayGames.Settlement.COMBO:
                    AddProcess(tgs.maxCombo * val);
                    break;
                case QuestConfigInfoPlayGames.Settlement.FEVER:
                    AddProcess(tgs.fever * val);
                    break;
            }
        }
        else if (cfg.gameResult != QuestConfigInfoPlayGames.GameResult.NONE)
        {
            switch (cfg.gameResult)
            {
                case QuestConfigInfoPlayGames.GameResult.WIN:
                    if (tgs.isDead == false)
                        AddProcess(1 * val);
                    break;
                case QuestConfigInfoPlayGames.GameResult.LOSE:
                    if (tgs.isDead)
                        AddProcess(1 * val);
                    break;
            }
        }
    }

    private void OnGetTouchGameStatistic(BaseObject obj)
    {
        if (clientJudgeFinished && IsQuestFinished())
            return;

        TouchGameStatistic tgs = obj as TouchGameStatistic;
        // Tutorial games never count toward progress.
        if (tgs.isTutorial)
            return;

        bool oldClientJudgeFinishedState = clientJudgeFinished;

        AddTouchGameEndStatistic(tgs, 1);

        if (!IsQuestFinished() && clientJudgeFinished)
        {
            AddTouchGameEndStatistic(tgs, -1);
            clientJudgeFinished = oldClientJudgeFinishedState;
            string errReport = string.Empty;
            errReport += "quest [" + configInfo.questID + "] not sync with server";
            errReport += "\nscore : " + tgs.finalScore;
            errReport += "\ncombo : " + tgs.maxCombo;
            errReport += "\ndead : " + tgs.isDead;
            errReport += "\nfever : " + tgs.fever;
            for (int i = 0; i <= Mathf.Max((int)ScoreResult.MISS, (int)ScoreResult.PERFECT); ++i)
            {
                ScoreResult type = (ScoreResult)i;
                errReport += "\nrating " + type + " : " + tgs.GetRatingCount(type);
            }
            Debug.LogWarning(errReport);
        }
    }

    private void OnGameStart(BaseObject obj)
    {
        QuestConfigInfoPlayGames cfg = configInfo as QuestConfigInfoPlayGames;
        // In SINGLE mode progress restarts at every game start, so the target must be reached
        // within one game.
        if (cfg.calcType == QuestConfigInfoPlayGames.CalcType.SINGLE)
            SetProcess(0);
    }

    public override void InitProcessByGameStatistic(GameStatisticPackage gameStatisticPackage)
    {
        QuestConfigInfoPlayGames cfg = configInfo as QuestConfigInfoPlayGames;
        if (cfg.calcType == QuestConfigInfoPlayGames.CalcType.SINGLE)
        {
            this.InitProcess(0);
            return;
        }

        // The 0 or 1 multipliers keep out statistics of game types the quest does not list.
        // Example: with both types listed, a SCORE settlement, touch scoreCount 500 and dance 300,
        // progress is 800; with only TOUCH listed, it is 500.
        int danceReqCount = cfg.gameType.Contains(GameType.DANCE) ? 1 : 0;
        int touchReqCount = cfg.gameType.Contains(GameType.TOUCH) ? 1 : 0;
        SubGameStatistic touchInfo = gameStatisticPackage.GetTouchInfo();
        SubGameStatistic danceInfo = gameStatisticPackage.GetDanceInfo();
        switch (cfg.settlement)
        {
            case QuestConfigInfoPlayGames.Settlement.NONE:
                switch (cfg.gameResult)
                {
                    case QuestConfigInfoPlayGames.GameResult.WIN:
                        this.InitProcess(touchInfo.win * touchReqCount + danceInfo.win * danceReqCount);
                        break;
                }
                break;
            case QuestConfigInfoPlayGames.Settlement.SCORE:
                this.InitProcess(touchInfo.scoreCount * touchReqCount + danceInfo.scoreCount * danceReqCount);
                break;
            case QuestConfigInfoPlayGames.Settlement.PERFECT:
                this.InitProcess(touchInfo.perfectCount * touchReqCount + danceInfo.perfectCount * danceReqCount);
                break;
            // Only touch statistics contribute fever; settlements or results not handled here
            // leave progress as it was.
            case QuestConfigInfoPlayGames.Settlement.FEVER:
                this.InitProcess(touchInfo.feverCount * touchReqCount);
                break;
        }
    }
}
