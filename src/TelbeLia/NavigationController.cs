/*
 * Drives one touch-dance session: picks the song and difficulty, sends the start request, plays
 * the video and sends the end result. loadlevel stores the song and opens the item page,
 * SendStartGameMsg registers the game with the server, and its reply updates stamina and items
 * before moving to the dance room after a delay. startGame plays the video, copying it out of
 * streaming assets first when needed, then fires OnStart. SendEndGameMsg posts statistics; its
 * reply either credits the coin reward and opens the result page, or keeps a timed-out request so
 * checkAndSendLastFailedEndTouchGameResult can send it again later.
 */
using UnityEngine;
using JalveVia;
using JalveVia.Mobile;
using System.IO;
using System.Collections.Generic;
using LitJson;

namespace TelbeLia
{
    /// <summary>
    /// Shared scene component; the song id, difficulty and restart and tutorial flags kept here are
    /// read by the start, end and video steps.
    /// </summary>
    public class NavigationController : GlobalBase
    {
        ///////////////////////////////////////
        /////////    PROPERTIES    ////////////
        ///////////////////////////////////////
        private static NavigationController instance = null;

        /// <summary>
        /// Assigned outside this code and only handed out through getMainCamera.
        /// </summary>
        public Camera m_mainCamera;
        private bool returned;


        ///////////////////////////////////////
        /////////    DELEGATES    /////////////
        ///////////////////////////////////////
        public delegate void OnRegisteredEvent(bool result);
        public delegate void OnStartEvent();

        /// <summary>
        /// Invoked with the server's success flag before the start reply is handled, so subscribers
        /// hear about failures too.
        /// </summary>
        public OnRegisteredEvent OnGameRegistered;
        /// <summary>
        /// Invoked from StartGameInternal once video playback has been requested.
        /// </summary>
        public OnStartEvent OnStart;

        ///////////////////////////////////////
        /////////    FUNCTIONS    /////////////
        ///////////////////////////////////////

        private string m_songId;
        /// <summary>
        /// Difficulty name; only "easy", "normal" and "hard" map to a nonzero level id.
        /// </summary>
        private string m_subField;
        private bool m_restartFlag = false;
        /// <summary>
        /// Set only when the start request is sent; true selects the fixed tutorial song, no start
        /// delay and a statistic marked as tutorial.
        /// </summary>
        private bool m_tutorialGameFlag;

        public string SongID
        {
            get
            {
                return m_songId;
            }
            set
            {
                m_songId = value;
            }
        }

        public string SongSubField
        {
            get
            {
                return m_subField;
            }
            set
            {
                m_subField = value;
            }
        }

        /// <summary>
        /// Worked out on each read, so it always follows the current SongSubField; e.g. "hard"
        /// gives 3.
        /// </summary>
        public int SongLevelID
        {
            get
            {
                return GetSongLevelId(m_subField);
            }
        }

        public bool RestartFlag
        {
            get
            {
                return m_restartFlag;
            }
            set
            {
                m_restartFlag = value;
            }
        }

        public bool TutorialGameFlag
        {
            get
            {
                return m_tutorialGameFlag;
            }
        }

        /// <summary>
        /// Falls back to a scene search when no instance has run Awake yet; Awake then replaces the
        /// cached reference with itself.
        /// </summary>
        public static NavigationController GetInstance()
        {
            if (null == instance)
            {
                instance = GameObject.FindObjectOfType<NavigationController>();
            }

            return instance;
        }

        protected override void Awake()
        {
            base.Awake();
            // Overwrites any earlier instance, so the most recently awoken controller wins.
            instance = this;
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PageEnum current = Singleton<PageController>.GetInstance().GetCurrentPage();
                switch (current)
                {
                    case PageEnum.TOUCH_SELECT_MAP:
                    case PageEnum.TOUCH_DANCEROOM:
                    case PageEnum.TOUCH_GAMERESULT:
                        break;

                    default: break;
                }
            }
        }

        void OnDestroy()
        {
            // Called here as well as after a restart, so it may run more than once per session.
            CloseRecordfile();
        }


        public Camera getMainCamera()
        {
            return m_mainCamera;
        }

        /// <summary>
        /// Raises the restart flag before stopping playback and going back to the item page;
        /// loadlevel is what clears it again.
        /// </summary>
        public void OnRestartClick()
        {
            m_restartFlag = true;

            DancerRoom2.getInstance().endPlay();
            Singleton<PageController>.GetInstance().backToPage(PageEnum.TOUCH_CHOOSE_ITEM, true, null);

            CloseRecordfile();
        }

        public void GoToResult()
        {
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.TOUCH_GAMERESULT, null);
        }

        /// <summary>
        /// Keeps the current song and only changes difficulty.
        /// </summary>
        public void loadlevel(string subField)
        {
            loadlevel(SongID, subField);
        }

        public void loadlevel(string songId, string subField)
        {
            m_songId = songId;
            m_subField = subField;
            // A fresh level load is never a restart, even if the last session ended through
            // OnRestartClick.
            m_restartFlag = false;

            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.TOUCH_CHOOSE_ITEM, null);
        }

        /// <summary>
        /// An empty or null song id means no song was chosen, which starts the tutorial instead of
        /// a normal game.
        /// </summary>
        public void SendStartGameMsg()
        {
            if (string.IsNullOrEmpty(SongID))
            {
                StartTutorialGame();
            }
            else
            {
                m_tutorialGameFlag = false;
                SendStartGameMsgInternal();
            }
        }

        /// <summary>
        /// Fixes the song to StadiumFlow on easy (level 1) and unequips all boosters, so the
        /// tutorial always runs the same way.
        /// </summary>
        private void StartTutorialGame()
        {
            m_songId = "StadiumFlow";
            m_subField = "easy";
            m_restartFlag = false;
            m_tutorialGameFlag = true;

            BoosterManager.GetInstance().ClearEquipItems();

            SendStartGameMsgInternal();
        }

        private void SendStartGameMsgInternal()
        {
            // The level id comes from the difficulty name, so an unknown name is sent as 0;
            // equipped boosters and the tutorial flag go with the request.
            string msg = MessageHelperTouch.createStartGameObject(SongID.ToString(), GetSongLevelId(SongSubField),
                BoosterManager.GetInstance().EquipBoosters, m_tutorialGameFlag);

            Singleton<ThreadHelperBase>.GetInstance().RequestResponse(msg, OnStartGameNotify, null);

            // Tracking is sent as soon as the request is queued, without waiting for the reply.
            Singleton<TrackingManager>.GetInstance().SendPlayMusic(SongID, GetSongLevelId(SongSubField));
            Singleton<TrackingManager>.GetInstance().SendUseItem(BoosterManager.GetInstance().EquipBoosters);
        }

        bool OnStartGameNotify(bool success, JsonData data, JsonData send)
        {
            if(OnGameRegistered != null)
            {
                OnGameRegistered(success);
            }
            if (success)
            {
                // The same reply data refreshes stamina first; item changes are then rewritten
                // before the player applies them.
                Singleton<StaminaManager>.GetInstance().RefreshStaminaInfo(data);

                JsonData changedData = BasicFunc.readJson(data, "changedData");
                ModifyStartGameChangedData(ref changedData, BasicFunc.readJson(send, "useItems"));
                Debug.Log(changedData.ToJson());

                Singleton<UserManager>.GetInstance().CurrentUserPlayer.OnChangedData(changedData, null);

                float delayTime = 0.0f;
                // A normal game waits 0.5 seconds before entering the dance room, while the
                // tutorial switches at once.
                if (!m_tutorialGameFlag)
                {
                    delayTime = 0.5f;
                }
                AnimationManager.AddAnimation<JDAnimationDelay>(this.gameObject, delayTime, (BaseAnimation ba)=>
                {
                    Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.TOUCH_DANCEROOM, null);
                    Singleton<EventManager>.GetInstance().SendEvent(EventSignal.TouchGameStart, null, false);
                });
            }
            else
            {
                // Shows the server's message for three seconds and stays on the current page.
                NotifyPanel.SendNotify("start game failed : " + data["message"], 3.0f, null);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the item part of the start reply so the player sees every booster sent in
        /// useItems as gained and then used. Response amounts are summed per id; for each sent
        /// item, any amount above that sum is added as a +offset entry and a -offset entry.
        /// Example: the reply lists A twice with count 1 and useItems asks for A count 3, so the
        /// sum is 2, the offset is 1, and +1 and -1 entries for A are appended after the two copied
        /// ones.
        /// </summary>
        private void ModifyStartGameChangedData(ref JsonData changedData, JsonData sendData)
        {
            List<ItemCountInfo> items = JalveVia.ItemManager.GetItemInfoByChangedData(changedData);
            Dictionary<string, int> itemList = new Dictionary<string, int>();
            for(int j=0; j<items.Count; j++)
            {
                var id = items[j].id;
                var count = items[j].count;
                if (itemList.ContainsKey(id))
                {
                    itemList[id] += count;
                }
                else
                {
                    itemList.Add(id, count);
                }
            }

            // The reply's original "Item" key is cleared and the rebuilt list is written under
            // "Items".
            changedData["Item"] = null;
            JsonData newChangedtData = new JsonData();
            for(int i=0; i<items.Count; i++)
            {
                JsonData newData = new JsonData();

                newData["itemID"] = items[i].id;
                newData["count"] = items[i].count;

                newChangedtData.Add(newData);
            }

            for(int i=0; i<sendData.Count; i++)
            {
                string id = BasicFunc.readAsString(sendData[i], "itemID", string.Empty);
                int count = BasicFunc.readAsInt(sendData[i], "count", 0);
                if (!itemList.ContainsKey(id))
                {
                    // Items the reply never mentioned start at 0, so their whole sent count
                    // becomes the offset.
                    itemList.Add(id, 0);
                }

                int offset = count - itemList[id];
                // A zero or negative offset adds nothing.
                if(offset > 0)
                {
                    JsonData newGotData = new JsonData();
                    newGotData["itemID"] = id;
                    newGotData["count"] = offset;

                    newChangedtData.Add(newGotData);

                    JsonData newUsedData = new JsonData();
                    newUsedData["itemID"] = id;
                    newUsedData["count"] = -offset;

                    newChangedtData.Add(newUsedData);
                }
            }

            changedData["Items"] = newChangedtData;
        }

        /// <summary>
        /// JSON of the last end request that timed out; null when nothing is waiting to be resent.
        /// </summary>
        string lastTouchGameEndNotSentSuccessfulMessage = null;
        /// <summary>
        /// Returns true when a stored request was sent again; clearing it straight away is fine
        /// because a new timeout in OnEndGameNotify stores it once more.
        /// </summary>
        public bool checkAndSendLastFailedEndTouchGameResult()
        {
            if(lastTouchGameEndNotSentSuccessfulMessage != null)
            {
                Singleton<ThreadHelperBase>.GetInstance().RequestResponse(lastTouchGameEndNotSentSuccessfulMessage, OnEndGameNotify, null);
                lastTouchGameEndNotSentSuccessfulMessage = null;
                return true;
            }
            return false;
        }
        public void SendEndGameMsg()
        {
            TouchGameStatistic statistic = TouchGameStatisticManager.GetInstance().GetStatistics();
            if (TutorialGameFlag)
            {
                statistic.isTutorial = true;
            }
            
            string msg = MessageHelperTouch.createEndGameObject(SongID.ToString(), GetSongLevelId(SongSubField), statistic);

            // Opens a waiting panel keyed "FUNC_ENDGAME"; OnEndGameNotify closes it with the same
            // key whatever the result.
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.StartWaitingPanel, new SimpleObject<string>("FUNC_ENDGAME"), false);

            Singleton<ThreadHelperBase>.GetInstance().RequestResponse(msg, OnEndGameNotify, null);

            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.TouchGameStatistic, statistic, false);
        }

        bool OnEndGameNotify(bool success, JsonData data, JsonData send)
        {
            // Cleared on every reply, so only a new timeout below can leave a request waiting.
            lastTouchGameEndNotSentSuccessfulMessage = null;
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.StopWaitingPanel, new SimpleObject<string>("FUNC_ENDGAME"), false);

            if (success)
            {
                Singleton<EventManager>.GetInstance().SendEvent(EventSignal.TouchGameEnd, null, false);

                MsgTouchDanceEndRes res = MessageManager.GetInstance().Deserialize<MsgTouchDanceEndRes>(data.ToJson());
                TouchGameStatisticManager.GetInstance().RewardCoin = res.rewardCoin;

                JsonData changedData = new JsonData();
                // The reward goes in as a changed-data entry keyed by the coin currency name,
                // through the same path the start reply uses for items.
                changedData[CurrencyType.Coin.ToString()] = res.rewardCoin;
                Singleton<UserManager>.GetInstance().CurrentUserPlayer.OnChangedData(changedData, null);

                GoToResult();
            }
            else
            {
                Debug.LogError("===== : " + data.ToJson());
                string error = BasicFunc.readAsString(data, "error", string.Empty);
                // A timeout keeps the sent request for a later retry and stays off the result
                // page; any other failure ends the game and shows the result anyway.
                if (error == "__timeout")
                {
                    lastTouchGameEndNotSentSuccessfulMessage = send.ToJson();
                }
                else
                {
                    Singleton<EventManager>.GetInstance().SendEvent(EventSignal.TouchGameEnd, null, false);
                    GoToResult();
                }
            }

            return true;
        }

        /// <summary>
        /// Maps difficulty names to 1, 2 and 3; any other value, null included, matches no case and
        /// gives 0.
        /// </summary>
        public int GetSongLevelId(string subField)
        {
            int id = 0;
            switch (subField)
            {
                case "easy": id = 1; break;
                case "normal": id = 2; break;
                case "hard": id = 3; break;
            }
            return id;
        }


        public void startGame()
        {
            // Does nothing when no song has been set.
            if(string.IsNullOrEmpty(m_songId))
            {
                return;
            }

            VideoDownloadHelper vdh = Singleton<VideoDownloadHelper>.GetInstance();
            if(vdh.IsVideoOnlyInStreamingAssets(m_songId, GameType.TOUCH))
            {
                // A video found only in streaming assets is copied to the download path first, and
                // playback starts in the copy's completion callback.
                vdh.CopyVideoToDownloadPath(m_songId, GameType.TOUCH, StartGameInternal, null);
            }
            else
            {
                StartGameInternal();
            }
        }

        public void StartGameInternal()
        {
            // Plays from whatever absolute path the download helper gives for the current song.
            DancerRoom2.getInstance().playVideo(Singleton<VideoDownloadHelper>.GetInstance().GetVideoAbsolutePlayPath(m_songId, GameType.TOUCH));
            OnStart();
        }

        public void CreateRecordfile()
        {

        }

        StreamWriter fs;
        public void Write2Recordfile(string line)
        {
           
        }

        public void CloseRecordfile()
        {
            
        }
    }
}
