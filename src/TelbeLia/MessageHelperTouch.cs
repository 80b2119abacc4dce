/*
 * Builds the start and end requests of a touch dance as typed messages from MessageManager and
 * serializes each with its own ToJson. The end request turns a TouchGameStatistic into summary
 * fields plus a per-move list under validateData. It derives the perfect count and the combo and
 * perfect flags from the rating counts.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Net.Sockets;
using System.IO;
using UnityEngine;
using LitJson;
using TelsaNor;
using static TelbeLia.Scores;
using JalveVia;
using JalveVia.Mobile;

namespace TelbeLia
{
    public class MessageHelperTouch : MessageHelperBase
    {
        public const string FUNC_START_GAME = "touchDanceStart";
        public const string FUNC_GAME_END = "touchDanceEnd";

        /// <summary>
        /// Each item ID becomes its own entry with count 1, so a repeated ID gives repeated entries
        /// rather than a larger count.
        /// </summary>
        public static string createStartGameObject(string songID, int songLevel, List<string> items, bool isTutorial)
        {
            MsgTouchDanceStartReq msg = MessageManager.GetInstance().Create<MsgTouchDanceStartReq>();
            msg.songID = songID;
            msg.songLevel = songLevel;
            msg.useItems = new List<MsgTouchDanceStartReq._ItemData>();
            msg.isTutorial = isTutorial;
            for (int i = 0; i < items.Count;i++ )
            {
                MsgTouchDanceStartReq._ItemData item = new MsgTouchDanceStartReq._ItemData();
                item.itemID = items[i];
                item.count = 1;
                msg.useItems.Add(item);
            }
            return msg.ToJson();
        }

        /// <summary>
        /// isWin is the negation of isDead, and star is always 0.
        /// </summary>
        public static string createEndGameObject(string songID, int songLevel, TouchGameStatistic statistic)
        {
            MsgTouchDanceEndReq msg = MessageManager.GetInstance().Create<MsgTouchDanceEndReq>();
            msg.songID = songID;
            msg.songLevel = songLevel;
            msg.songScore = statistic.finalScore;
            msg.rating = statistic.finalRating;
            msg.isWin = !statistic.isDead;
            msg.star = 0;
            msg.maxCombo = statistic.maxCombo;
            // PERFECT and YEAH ratings are counted together as perfect.
            msg.perfect = statistic.GetRatingCount(Scores.ScoreResult.PERFECT) + statistic.GetRatingCount(Scores.ScoreResult.YEAH);
            msg.fever = statistic.fever;
            msg.isTutorial = statistic.isTutorial;

            // Copies each recorded move in order with its number, its added score and its rating
            // converted to the server name.
            for (int i = 0; i < statistic.moves.Count;i++ )
			{
				TouchMoveInfo move = statistic.moves[i];
				MsgTouchDanceEndReq.MoveInfo info = new MsgTouchDanceEndReq.MoveInfo();
				info.moveNr = move.moveNumber;
				info.rating = EnumNameInProtocolHelper.ToServerName(move.rating);
				info.score = move.addScore;
				msg.validateData.moves.Add(info);
            }
            // allCombo requires zero MISS ratings, and allPerfect also requires zero OK and GOOD
            // ratings. For example, MISS 0, OK 2 and GOOD 0 give allCombo true and allPerfect
            // false.
            msg.allCombo = statistic.GetRatingCount(Scores.ScoreResult.MISS) == 0;
            msg.allPerfect = statistic.GetRatingCount(Scores.ScoreResult.MISS) + statistic.GetRatingCount(Scores.ScoreResult.OK) + statistic.GetRatingCount(Scores.ScoreResult.GOOD) == 0;
            msg.validateData.hp = statistic.hp;
            msg.validateData.moveCount = statistic.totalMoveCount;
            // The statistic's fever value fills both fever and validateData.feverCount.
            msg.validateData.feverCount = statistic.fever;

            return msg.ToJson();
        }
    }
}
