// AlleRio.GameManager: the phone's room and game manager (current in the Dance and Touch app
// modes). The game mode picks the server-message handlers (party handlers for BASIC, multi-mode
// handlers for CASUAL) and the room kind. When a game starts it sends DanceGameStart and starts the
// motion scoring (AlleRioManager) for the player's coach, feeding it every fixed step; when the
// song's time is over it ends the scoring, which sends "danceEnd" with the final score, and ends
// the game. Scores from the server go to the game and out as ScoreAdded. The party results
// (notifyDanceEnd, which ends by announcing the DanceGameStatistic) are passed on as DanceGameEnd.
using UnityEngine;

namespace AlleRio
{
    public class GameManager : GameManagerBase
    {
        private static GameManager instance;

        private AlleRioManager alleRioManager;
        private DanceGameStatistic gameStatistic;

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
            EventManager.RegisterEvent(this, EventSignal.DanceGameStatistic, OnDanceGameStatistic);
        }

        protected override void CheckCurrentManager()
        {
            AppMode mode = Singleton<AppModeManager>.GetInstance().GetAppMode();
            if (mode == AppMode.Dance || mode == AppMode.Touch)
            {
                currentManager = this;
            }
            else if (currentManager == this)
            {
                currentManager = null;
            }
        }

        /// <summary>
        /// The handlers of the new mode are registered at once, so a message that switched the
        /// mode can be handled again by them.
        /// </summary>
        public override void SetGameMode(GameMode mode)
        {
            base.SetGameMode(mode);
            switch (mode)
            {
                case GameMode.BASIC:
                    Singleton<PartyModeThreadHelper>.GetInstance().Init();
                    break;
                case GameMode.CASUAL:
                    Singleton<MultiModeThreadHelper>.GetInstance().Init();
                    break;
                default:
                    Singleton<ThreadHelper>.GetInstance().Init();
                    break;
            }
        }

        public override void GameReady(GameBase gameBase)
        {
            StopScoring();
            gameStatistic = null;
            base.GameReady(gameBase);
        }

        /// <summary>
        /// Null until the player's dance has ended.
        /// </summary>
        public DanceGameStatistic GetGameStatistic()
        {
            return gameStatistic;
        }

        protected override void FixedUpdate()
        {
            GameBase game = GetCurrentGame();
            bool wasReady = game != null && game.State == GameState.READY;
            base.FixedUpdate();
            if (wasReady && game.State == GameState.START)
            {
                StartScoring(game);
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.DanceGameStart);
            }
            if (alleRioManager != null)
            {
                alleRioManager.ForceFixedUpdate();
            }
        }

        protected override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (alleRioManager == null || alleRioManager.IsEnd() || !IsGameStart() || totalGameTimeMs <= 0)
            {
                return;
            }
            if (GetCurrentGameTime() >= totalGameTimeMs)
            {
                gameStatistic = alleRioManager.DanceEnd();
                alleRioManager = null;
                GameEnd();
            }
        }

        /// <summary>
        /// A game that ends early (cancelled, or closed with the room) stops the scoring without
        /// reporting a dance end.
        /// </summary>
        protected override bool GameOver()
        {
            StopScoring();
            return base.GameOver();
        }

        private void StartScoring(GameBase game)
        {
            string playerID = Singleton<UserManager>.GetInstance().GetID();
            int coach = 1;
            TelsaNor.PlayerGameInfo player = game.GetPlayer(playerID) as TelsaNor.PlayerGameInfo;
            if (player != null)
            {
                coach = player.coach;
            }
            else if (room != null)
            {
                coach = room.GetCoach(playerID);
            }
            if (coach < 1)
            {
                coach = 1;
            }

            if (GALVONEXScoringManager.GetInstance() == null)
            {
                GameObject scoringObject = new GameObject("GALVONEXScoringManager");
                scoringObject.AddComponent<GALVONEXScoringManager>();
                Object.DontDestroyOnLoad(scoringObject);
            }

            alleRioManager = new AlleRioManager();
            alleRioManager.SetDanceEndFunc(SendDanceEnd);
            alleRioManager.init(game.SongID, coach);
        }

        private void StopScoring()
        {
            if (alleRioManager != null && !alleRioManager.IsEnd())
            {
                alleRioManager.stopPlay();
            }
            alleRioManager = null;
        }

        private void SendDanceEnd(int totalScore)
        {
            ConnectionManager.GetInstance().SendMsg(MessageHelper.GetInstance().createDanceEndObject(totalScore));
        }

        private void OnDanceGameStatistic(BaseObject obj)
        {
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.DanceGameEnd);
        }
    }
}
