/*
 * Per-player game state for this mode, and a game that can find the local player. Scores add up
 * from MoveInfo updates, and GameEnd then replaces the score with the final score and keeps the
 * total score as baseScore.
 */
using UnityEngine;
using LitJson;

namespace TelsaNor
{
    public class PlayerGameInfo : PlayerGameInfoBase
    {

        public int coach;
        public int baseScore;

        public override void Update(BaseObject obj)
        {
            // The object passed in must be a MoveInfo.
            MoveInfo info = obj as MoveInfo;
            // Each move adds that move's addScore to the score.
            score += info.addScore;
        }

        public override void GameEnd(BaseObject obj)
        {
            base.GameEnd(obj);
            GameEndScoreInfo info = obj as GameEndScoreInfo;
            score = info.finalScore;
            baseScore = info.totalScore;
        }
    }

    public class Game : GameBase
    {
        public override PlayerGameInfoBase GetSelf()
        {
            // The local player is the entry whose id matches the current user's player info.
            return GetPlayer(Singleton<UserManager>.GetInstance().GetPlayerInfo().id);
        }
    }


}
