// SolnoNor.GameManager: the TV's room and game manager (current in the Monitor app mode). The game
// mode picks the server-message handlers (ThreadHelper, plus MultiModeThreadHelper for CASUAL) and
// the room kind. It sends DanceGameStart when a game starts; scores the server reports for the
// players go to the game and out as ScoreAdded.
using UnityEngine;

namespace SolnoNor
{
    public class GameManager : GameManagerBase
    {
        private static GameManager instance;

        public static GameManager GetInstance()
        {
            if (instance == null)
            {
                instance = new GameManager();
            }
            return instance;
        }

        private GameManager()
        {
        }

        protected override void CheckCurrentManager()
        {
            if (Singleton<AppModeManager>.GetInstance().GetAppMode() == AppMode.Monitor)
            {
                currentManager = this;
            }
            else if (currentManager == this)
            {
                currentManager = null;
            }
        }

        public override void SetGameMode(GameMode mode)
        {
            base.SetGameMode(mode);
            if (mode == GameMode.CASUAL)
            {
                Singleton<MultiModeThreadHelper>.GetInstance().Init();
            }
            else
            {
                Singleton<ThreadHelper>.GetInstance().Init();
            }
        }

        protected override void FixedUpdate()
        {
            GameBase game = GetCurrentGame();
            bool wasReady = game != null && game.State == GameState.READY;
            base.FixedUpdate();
            if (wasReady && game.State == GameState.START)
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.DanceGameStart);
            }
        }
    }
}
