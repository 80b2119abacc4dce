/*
 * Routes incoming network messages to game systems. Init registers handlers by message name with
 * the ThreadHelperBase singleton: server responses and notifications through RegisterResponse, and
 * messages from linked devices through RegisterClientNotify. Each handler gets the received
 * JsonData and the request that caused it (send), parses fields and calls a manager singleton such
 * as GameManager, UserManager, OrderManager or PageController. Join-room messages go through
 * AppointToMode, which switches the game mode and feeds the same message back to ThreadHelperBase.
 * Init must run before messages arrive, because unregistered names have no handler here.
 */
using System;
using LitJson;
using UnityEngine;
using JalveVia;
using JalveVia.Mobile;

namespace AlleRio
{
    public class ThreadHelper : Singleton<ThreadHelper>
    {
        public ThreadHelperBase thb;
        
        /// <summary>
        /// Tags the message with clientMark, sets the game mode, then passes data and send back
        /// through FakeReceive. If the message reaches this method again with the mark already set,
        /// it is logged and dropped rather than passed on once more, which stops an endless loop.
        /// </summary>
        private void AppointToMode(GameMode gameMode, JsonData data, JsonData send)
        {
            if (data.Keys.Contains("clientMark"))
            {
                Debug.Log("Please implement " + data["func"] + " in its mode threadhelper");
                return;
            }
            
            data["clientMark"] = true;
            GameManager.GetInstance().SetGameMode(gameMode);
            Singleton<ThreadHelperBase>.GetInstance().FakeReceive(data, send);
        }
        
        public virtual void Init()
        {
            // Keeps the base helper in thb, and calls ClearRegisterFunc before registering so a
            // second Init does not build on earlier registrations.
            thb = Singleton<ThreadHelperBase>.GetInstance();
            thb.ClearRegisterFunc();

            #region server notify func
            
            thb.RegisterResponse("sync", OnResponseSync);
            thb.RegisterResponse("syncComplete", OnResponseSyncCompleted);
            thb.RegisterResponse("joinRoom", OnResponseJoinRoom);
            thb.RegisterResponse("leaveRoom", OnResponseLeaveRoom);
            thb.RegisterResponse("startDance", onResponseStartDance);
            thb.RegisterResponse("setReady", OnResponseSetReady);
            
            // Score is the only response registered with both a success handler and an error
            // handler.
            thb.RegisterResponse("score", OnResponseScore, OnResponseScoreError);
            
            thb.RegisterResponse("cashBuyOrders", OnResponseCashList);
            thb.RegisterResponse("cashBuyInit", OnResponseBuyCash);
            thb.RegisterResponse("cashBuyPayCallback", OnResponseBuyPayCallBack);
            thb.RegisterResponse("cashBuyResult", OnResponseBuyCashResult);
            thb.RegisterResponse("cashBuyCancel", OnResponseCancelCash);
            
            thb.RegisterResponse("addEnergy", OnResponseAddEnergy);
            thb.RegisterResponse("addCurrency", OnResponseAddCurrency);
            thb.RegisterResponse("questReward", OnResponseQuestReward);
            thb.RegisterResponse("notifyQuestComplete", OnNotifyQuestComplete);
            
            // These navigation messages register no success handler; only errors are handled, by
            // logging the server's message.
            thb.RegisterResponse("navigate", null, OnResponseSendNavigateError);
            thb.RegisterResponse("navigateInRoom", null, OnResponseSendNavigateError);
            thb.RegisterResponse("navigateInRoom", null, OnResponseSendNavigateError);

            // Avatar and item responses all apply the response's changedData block to the current
            // player.
            thb.RegisterResponse("avatarBuy", OnPlayerDataChanged);
            thb.RegisterResponse("avatarLevelUp", OnPlayerDataChanged); 
            thb.RegisterResponse("avatarRankUp", OnPlayerDataChanged);
            thb.RegisterResponse("avatarEquipt", OnPlayerDataChanged);
            thb.RegisterResponse("avatarBuySkin", OnPlayerDataChanged);
            thb.RegisterResponse("itemUse", OnPlayerDataChanged);
            thb.RegisterResponse("itemBuy", OnPlayerDataChanged);

            thb.RegisterResponse("notifyTouchRating", OnNotifyTouchRating);
            thb.RegisterResponse("notifyJoinRoom", OnNotifyJoinRoom);
            thb.RegisterResponse("notifySongCache", OnNotifySongCache);
            thb.RegisterResponse("notifyPlayerReady", OnNotifyPlayerReady);
            thb.RegisterResponse("notifyScreenDisconnect", OnNotifyScreenDislink);
            thb.RegisterResponse("notifyOwner", OnNotifyOwner);
            thb.RegisterResponse("notifyRoomClose", OnNotifyRoomClose);
            thb.RegisterResponse("notifyCancelDance", OnNotifyCancelDance);
            thb.RegisterResponse("multiDeviceLogin", OnNotifyMultiDeviceLogin);
            #endregion

            #region client notify func

            // Client notifications come from linked devices, and their payload is usually in the
            // "val" field.
            thb.RegisterClientNotify("songSync", OnClientNotifySongSync);
            thb.RegisterClientNotify("page", OnClientNotifyPageChange);
            thb.RegisterClientNotify("event", OnClientNotifyEvent);
            thb.RegisterClientNotify("videoDownload", OnClientNotifyVideoDownload);
            thb.RegisterClientNotify("danceTutorial", OnClientNotifyDanceTutorial);
            thb.RegisterClientNotify("videoSync", OnClientNotifyVideoSync);
            
            #endregion
        }

        private void OnClientNotifySongSync(JsonData data, JsonData send)
        {
            // The song and catalog strings are required; the room's song is updated only if a room
            // exists, but the event carrying both strings is sent in every case.
            string song = data["song"].ToString();
            string songCatalog = data["catalog"].ToString();
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room != null)
            {
                room.SetSongID(song);
            }
            else
            {
                Debug.LogWarning("song sync? it's no room...");
            }
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.NotifySongSyncFromDevice, new SimpleObject<string, string>(song,songCatalog));
        }
        
        private void OnClientNotifyPageChange(JsonData data, JsonData send)
        {
            // "val" must hold an integer, which is cast straight to PageEnum; int.Parse throws on
            // text that is not a number.
            PageEnum pe = (PageEnum)int.Parse(data["val"].ToString());
            Singleton<PageController>.GetInstance().transferToNewPage(pe);
        }

        private void OnClientNotifyEvent(JsonData data, JsonData send)
        {
            bool on = true;
            RoomBase room = GameManager.GetInstance().GetRoom();
            // "val" is split on ':' into an event name and an optional argument, for example
            // "ContinuePlay:true" gives the name "ContinuePlay" and the argument "true".
            string[] events = data["val"]
                .ToString()
                .Split(':');

            if (events.Length == 0)
            {
                return;
            }

            // Event names that match no case are ignored.
            switch (events[0])
            {
                case "ContinuePlay":
                    // on is true only with exactly two parts and an argument that parses as true.
                    // "ContinuePlay:true" in BASIC mode opens the auto dance page, while
                    // "ContinuePlay" alone returns a party room to the lobby. bool.Parse throws if
                    // the argument is not a boolean.
                    on = events.Length == 2 && bool.Parse(events[1]) == on;
                    if (GameManager.GetInstance().GetGameMode() == GameMode.BASIC && on)
                    {
                        Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.MOBILE_AUTO_DANCE);
                    }
                    else if (room is TelsaNor.PartyModeRoom)
                    {
                        room.AdvanceStatusTo(RoomStatus.LOBBY);
                    }
                    break;
                case "QuitAutoDance":
                    if (room is TelsaNor.PartyModeRoom)
                    {
                        room.AdvanceStatusTo(RoomStatus.LOBBY);
                    }
                    break;
                case "GotoAvatarRoom":
                // Both navigation events first return a party room to the lobby and then pass the
                // event name on as a NavigateEvent.
                case "GotoChooseSongPage":
                    if (room is TelsaNor.PartyModeRoom)
                    {
                        room.AdvanceStatusTo(RoomStatus.LOBBY);
                    }
                    Singleton<EventManager>.GetInstance().SendEvent(EventSignal.NavigateEvent, new SimpleObject<string>(events[0]));
                    break;
                case "AutoDanceSyncShowButton":
                case "AutoDanceSyncHideButton":
                    Singleton<EventManager>.GetInstance().SendEvent(EventSignal.NavigateEvent, new SimpleObject<string>(events[0]));
                    break;
                case "OpenSaveOption":
                    Singleton<EventManager>.GetInstance().SendEvent(EventSignal.AutoDanceOpenSave, new SimpleObject<string>(events[0]));
                    break;
            }
        }

        private void OnClientNotifyVideoDownload(JsonData data, JsonData send)
        {
            string path = data["val"].ToString();
            Singleton<MonitorVideoDownloadInfo>.GetInstance().DownloadOK(path);
        }

        private void OnClientNotifyDanceTutorial(JsonData data, JsonData send)
        {
            // The tutorial step defaults to 0 when "step" is missing and is handed to the tutorial
            // page.
            int status = BasicFunc.readAsInt(data, "step", 0);
            
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.DANCE_TUTORIAL, new SimpleObject<int>(status));
        }

        private void OnClientNotifyVideoSync(JsonData data, JsonData send)
        {
            // The song start time read from "val" defaults to 0 when absent and is passed to
            // GameManager to adjust the start time.
            long songStartTime =  BasicFunc.readAsLong(data, "val", 0L);
            GameManager.GetInstance().AdjustGameStartTime(songStartTime);
        }

        private void OnResponseSync(JsonData data, JsonData send)
        {
            // Replies to the server's clock sync by reading the value at sync.o as a long and
            // sending back the sync object that MessageHelper builds from it.
            string res = MessageHelper.GetInstance().createSyncObject((long)data["sync"]["o"]);
            ConnectionManager.GetInstance().SendMsg(res, true);
        }
        
        private void OnResponseSyncCompleted(JsonData data,JsonData send)
        {
            // Both values must be present and parse as long; the latency goes to ConnectionManager
            // and the clock offset to TimeManager.
            long latency = long.Parse(data["latency"].ToString());
            long clockOffset = long.Parse(data["clockOffset"].ToString());
            ConnectionManager.GetInstance().Latency = latency;
            TimeManager.GetInstance().SetServerTimeOffset(clockOffset);
        }
        
        private void onResponseStartDance(JsonData data,JsonData send)
        {
            
        }

        private void OnResponseScoreError(JsonData data, JsonData send)
        {
        }

        private void OnResponseScore(JsonData data, JsonData send)
        {
            string sourceID = data["sender"].ToString();
            // The score is credited to the sender ID in the message, with the move details read
            // from the same JSON.
            GameManager.GetInstance().AddScore(sourceID, MoveInfo.ByJson(data));
        }

        private void OnNotifyScreenDislink(JsonData data, JsonData send)
        {
            // The link is dropped first and the page is changed afterwards.
            LinkManager.GetInstance().Dislink();
            DanceGlobal.GetInstance().TransferPageWhenLeavingRoom();
        }

        private void OnNotifyOwner(JsonData data,JsonData send)
        {
        }

        private void OnNotifyRoomClose(JsonData data,JsonData send)
        {
        }

        private void OnNotifyCancelDance(JsonData data,JsonData send)
        {
            // The game is cancelled before the page returns to the avatar choice page.
            GameManager.GetInstance().CancelGame();
            Singleton<PageController>.GetInstance().backToPage(PageEnum.CHOOSE_AVATAR);
        }

        private void OnNotifyMultiDeviceLogin(JsonData data, JsonData send)
        {
            // Shows a one-button notice, then logs out with the reason
            // AccountLoggedInByOtherDevice.
            NotifyView nf = NotifyPanel.SendNotify("其它设备正在登录你的账号").AddButton("知道了");
            GlobalBehaviour.LoginManager.logout("AccountLoggedInByOtherDevice");
        }

        private void OnResponseJoinRoom(JsonData data,JsonData send)
        {
            // The protocol's mode string is mapped to a GameMode before the message is dispatched
            // again.
            AppointToMode(EnumNameInProtocolHelper.ToGameMode(data["mode"].ToString()), data, send);
        }

        private void OnResponseLeaveRoom(JsonData data,JsonData send)
        {
            GameManager.GetInstance().CloseRoom();
        }

        private void OnResponseDanceEnd(JsonData data,JsonData send)
        {
            int total = int.Parse(data["total"].ToString());
            // final falls back to total when the response has no "final" key, so total 850 with no
            // final records 850 and 850.
            int final = data.Keys.Contains("final") ? int.Parse(data["final"].ToString()) : total;

            GameManager.GetInstance().PlayerGameEnd(Singleton<UserManager>.GetInstance().GetID(), new GameEndScoreInfo(total, final));
            Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.GAME_RESULT);
        }

        private void OnResponseSetReady(JsonData data,JsonData send)
        {
            string status = data["status"].ToString();
            string PlayerId = Singleton<UserManager>.GetInstance().GetID();

            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
            {
                Debug.LogWarning("room don't exist");
                return;
            }

            // Marks the local player ready or not, as the request asked, using the player ID from
            // the user manager rather than from the message.
            room.PlayerReady(PlayerId, BasicFunc.readAsBoolean(send, "ready", true));
        }

        private void OnResponseSendNavigateError(JsonData data, JsonData send)
        {
            // Logs the server's error message, or an empty string when it has none.
            Debug.LogWarning(BasicFunc.readAsString(data, "message", string.Empty));
        }

        private void OnResponseCashList(JsonData data, JsonData send)
        {
            // Each listed order is recorded with orderID, sn, itemID as the product ID, and
            // status, each defaulting to an empty string. The SDK's checked-orders call is made
            // whether or not an "orders" list was present.
            if (data.ContainsKey("orders"))
            {
                JsonData orders = BasicFunc.readJson(data, "orders");
                for (int i = 0; i < orders.Count; i++)
                {
                    string orderID = BasicFunc.readAsString(orders[i], "orderID", string.Empty);
                    string sn = BasicFunc.readAsString(orders[i], "sn", string.Empty);
                    string productID = BasicFunc.readAsString(orders[i], "itemID", string.Empty);
                    string status = BasicFunc.readAsString(orders[i], "status", string.Empty);
                    GlobalBehaviour.OrderManager.AddOrderInfo(orderID, sn, productID, status);
                }
            }
            GlobalBehaviour.ZenvaLorSDKManager.NtGetCheckedOrders();
        }

        private void OnResponseBuyCash(JsonData data, JsonData send)
        {
            bool hasError = data.Keys.Contains("error");
            if (data.ContainsKey("sdkReturn"))
            {
                JsonData sdkReturn = BasicFunc.readJson(data, "sdkReturn");
                // Only an SDK return that carries an orderID records an order as PAY_INIT_FINISH
                // and starts an SDK check, using the item ID from the request. Every other case
                // ends the shop's external purchase task and passes on whether the response had an
                // "error" key.
                if (sdkReturn.ContainsKey("orderID"))
                {
                    string orderID = BasicFunc.readAsString(sdkReturn, "orderID", string.Empty);
                    string sn = BasicFunc.readAsString(sdkReturn, "sn", string.Empty);
                    string productID = BasicFunc.readAsString(send, "itemID", string.Empty);
                    GlobalBehaviour.OrderManager.AddOrderInfo(orderID, sn, productID, OrderInfo.PAY_INIT_FINISH);
                    GlobalBehaviour.ZenvaLorSDKManager.NtCheckOrder(sn, productID);
                }
                else
                {
                    GlobalBehaviour.ShopManager.onClearBuyExternalTask(hasError, data, send);
                }
            }
            else
            {
                GlobalBehaviour.ShopManager.onClearBuyExternalTask(hasError, data, send);
            }
        }

        private void OnResponseBuyPayCallBack(JsonData data, JsonData send)
        {
        }

        private void OnResponseBuyCashResult(JsonData data, JsonData send)
        {
            // The order ID comes from the request, not the response. The payment method stays
            // "alipay" unless the SDK return names one.
            string orderID = BasicFunc.readAsString(send, "orderID", string.Empty);
            string pay_method = "alipay";
            bool retry = false;
            if (data.ContainsKey("changedData"))
            {
                // Changed player data is applied before any order status is updated.
                Singleton<UserManager>.GetInstance().CurrentUserPlayer.OnChangedData(data["changedData"]);
            }
            if (data.ContainsKey("sdkReturn"))
            {
                JsonData sdkReturn = BasicFunc.readJson(data, "sdkReturn");
                // With an SDK return the order is first marked PAY_FINISH and then
                // PAY_RESULT_RETRY if its retry flag is true.
                GlobalBehaviour.OrderManager.UpdateOrderStatus(orderID, OrderInfo.PAY_FINISH);
                if (sdkReturn.ContainsKey("retry"))
                {
                    retry = BasicFunc.readAsBoolean(sdkReturn, "retry", false);
                    if (retry)
                    {
                        GlobalBehaviour.OrderManager.UpdateOrderStatus(orderID, OrderInfo.PAY_RESULT_RETRY);
                    }
                }
                if (sdkReturn.ContainsKey("pay_method"))
                {
                    pay_method = BasicFunc.readAsString(sdkReturn, "pay_method", string.Empty);
                }
            }
            bool hasError = data.Keys.Contains("error");
            GlobalBehaviour.ShopManager.onClearBuyExternalTask(hasError, data, send);

            // A top-level retry key with an error also marks the order for retry, but only the SDK
            // return's flag decides whether the SDK is told to remove the order.
            if (hasError && data.Keys.Contains("retry"))
            {
                GlobalBehaviour.OrderManager.UpdateOrderStatus(orderID, OrderInfo.PAY_RESULT_RETRY);
            }
            // For example, an SDK return of {retry:true} gives PAY_FINISH, then PAY_RESULT_RETRY,
            // skips the SDK removal, and still drops the order from OrderManager below.
            if (!retry)
            {
                GlobalBehaviour.ZenvaLorSDKManager.NtRemoveFinishedOrder(orderID,pay_method);
            }
            GlobalBehaviour.OrderManager.RemoveOrder(orderID);
        }

        private void OnResponseCancelCash(JsonData data ,JsonData send)
        {
            bool hasError = data.Keys.Contains("error");
            string orderID = BasicFunc.readAsString(send, "orderID", string.Empty);
            // Removes the order named in the request and lets OrderManager check the next one.
            GlobalBehaviour.OrderManager.RemoveOrderAndCheckNext(orderID);
        }

        private void OnResponseAddEnergy(JsonData data, JsonData send)
        {
            // Energy is read from the capitalized "Energy" field and defaults to 0.
            OnPlayerEnergyChanged(data, send);
        }

        private void OnResponseAddCurrency(JsonData data, JsonData send)
        {
            OnPlayerDataChanged(data, send);
        }

        private void OnResponseQuestReward(JsonData data, JsonData send)
        {
            MsgQuestRewardRes res = MessageManager.GetInstance().Deserialize<MsgQuestRewardRes>(data.ToJson());
            MsgQuestRewardReq req = MessageManager.GetInstance().Deserialize<MsgQuestRewardReq>(send.ToJson());
            // The quest ID comes from the deserialized request. The quest is marked
            // REWARD_RECEIVED before the changedData block, which is read without a presence
            // check, is applied.
            string questID = req.questID;
            Singleton<QuestManager>.GetInstance().ChangeState(questID, QuestState.REWARD_RECEIVED);
            Singleton<UserManager>.GetInstance().CurrentUserPlayer.OnChangedData(data["changedData"]);
        }

        private void OnPlayerDataChanged(JsonData data, JsonData send)
        {
            UserManager.GetInstance().CurrentUserPlayer.OnChangedData(data["changedData"]);
        }

        private void OnPlayerEnergyChanged(JsonData data, JsonData send)
        {
            UserManager.GetInstance().CurrentUserPlayer.OnEnergyChanged(BasicFunc.readAsInt(data,"Energy", 0));
        }

        private void OnNotifyQuestComplete(JsonData data, JsonData send)
        {
            // A missing questID becomes an empty string, which is still marked FINISHED and sent
            // out in the event.
            string questID = BasicFunc.readString(data, "questID", string.Empty);
            Singleton<QuestManager>.GetInstance().ChangeState(questID, QuestState.FINISHED);
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.QuestFinishedToldByServer, new SimpleObject<string>(questID));
        }

        private void OnNotifyJoinRoom(JsonData data,JsonData send)
        {
            // Joins that the server announces are handled the same way as the player's own join
            // response.
            AppointToMode(EnumNameInProtocolHelper.ToGameMode(data["mode"].ToString()), data, send);
        }

        private void OnNotifySongCache(JsonData data,JsonData send)
        {
            string source = data["sender"].ToString();
            int percent = int.Parse(data["percent"].ToString());
            int estimate = int.Parse(data["estimate"].ToString());
        }

        private void OnNotifyPlayerReady(JsonData data,JsonData send)
        {
            string source = data["sender"].ToString();
            // coach and ready must both be present and parse. Unlike the set-ready response, the
            // player ID here is the message's sender.
            int coach = int.Parse(data["coach"].ToString());
            bool ready = bool.Parse(data["ready"].ToString());

            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
            {
                Debug.LogWarning("room don't exist");
                return;
            }

            room.PlayerReady(source, ready);
        }

        private void OnNotifyDanceEnd(JsonData data,JsonData send)
        {
            // All three fields are required here, whereas the local dance-end handler falls back
            // to total when final is missing.
            string PlayerCoachID = data["sender"].ToString();            
            int total = int.Parse(data["total"].ToString());
            int final = int.Parse(data["final"].ToString());

             GameManager.GetInstance().PlayerGameEnd(PlayerCoachID, new GameEndScoreInfo(total, final));
        }

        private void OnNotifyTouchRating(JsonData data,JsonData send)
        {
            // The whole message is passed on to the playing history.
            TelbeLia.PlayingHistory.GetInstance().OnNotifyTouchRating(data);
        }
    }
}
