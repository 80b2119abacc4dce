/*
 * Keeps payment orders by orderID, each with a status string, and sends the server requests that
 * move them along. The order list is requested from the server only once. An order in
 * pay_result_retry has its result re-queried at most once per ORDER_RETRY_INTERVAL.
 * RemoveOrderAndCheckNext cancels leftover orders one per call, then sends a deferred apply
 * request once none are left. Every request is a one-way SendMsg; nothing here waits for a reply.
 */
using UnityEngine;
using System.Collections.Generic;
using AlleRioCommon;

public class OrderInfo {

    /// <summary>
    /// 20 * 1000 = 20000, in whatever units TimeManager.GetCurrentTime returns.
    /// </summary>
    public static long ORDER_RETRY_INTERVAL = 20 * 1000;

    public static string PAY_INIT = "pay_init";
    public static string PAY_INIT_FINISH = "pay_init_finish";
    public static string PAY_ERROR = "pay_error";
    public static string PAY_FINISH = "pay_finish";
    public static string PAY_RESULT_RETRY = "pay_result_retry";

    public string orderID;
    public string snID;
    public string itemID;
    public string status;
    public long lastRetryTime;

    /// <summary>
    /// Checks and claims in one step: a true result also moves lastRetryTime forward. Example:
    /// lastRetryTime 0 and time 50000 give true and store 50000; a call at 60000 gives false, since
    /// 10000 &lt; 20000.
    /// </summary>
    public bool CanRetry(){
        long curTime = Singleton<TimeManager>.GetInstance().GetCurrentTime();
        if (curTime - lastRetryTime >= ORDER_RETRY_INTERVAL) {
            lastRetryTime = curTime;
            return true;
        }
        return false;
    }
}


public class OrderManager : MonoBaseManager
{
    Dictionary<string, OrderInfo> orderList = new Dictionary<string, OrderInfo>();

    /// <summary>
    /// Set before sending, so later calls send nothing even if that first request goes unanswered.
    /// </summary>
    private bool _hasGetOrderList = false;
    /// <summary>
    /// A deferred apply request. When _itemID is non-null, RemoveOrderAndCheckNext sends it once no
    /// order needs cancelling, then clears all three fields.
    /// </summary>
    private string _itemID;
    private string _goodsID;
    private int _goodsCount;

    public OrderManager()
    {

    }

    public void GetOrderListFromServer()
    {
        if (!_hasGetOrderList) {
            _hasGetOrderList = true;
            string strMsg = AlleRio.MessageHelper.GetInstance().createGetOrderListObject();
            ConnectionManager.GetInstance().SendMsg(strMsg);
        }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate orderID. The default "pay_init"
    /// equals OrderInfo.PAY_INIT.
    /// </summary>
    public void AddOrderInfo(string orderID, string snID, string itemID, string status = "pay_init")
    {
        OrderInfo info = new OrderInfo();
        info.orderID = orderID;
        info.snID = snID;
        info.itemID = itemID;
        info.status = status;

        orderList.Add(info.orderID, info);
    }

    public void UpdateOrderStatus(string orderID, string status)
    {
        OrderInfo info;
        // An unknown orderID leaves info null, so the call does nothing.
        orderList.TryGetValue(orderID, out info);
        if(info != null){
            info.status = status;
        }
    }

    public void UpdateOrderStatusWithSnID(string snID, string status)
    {
        // Linear scan that updates the first order whose snID matches; no match means no change.
        OrderInfo info = GetOrderInfoBySnID(snID);
        if(info != null){
            info.status = status;
        }
    }

    /// <summary>
    /// Returns the first retry-status order whose interval has passed. Thanks to &amp;&amp;,
    /// CanRetry, and with it the timestamp update, runs only for orders in retry status.
    /// </summary>
    public OrderInfo HasRetryOrder(){

        foreach(KeyValuePair<string, OrderInfo> item in orderList){
            if(item.Value.status == OrderInfo.PAY_RESULT_RETRY && item.Value.CanRetry()){
                return item.Value;
            }
        }

        return null;
    }

    public OrderInfo GetOrderInfoBySnID(string snID){
        foreach(KeyValuePair<string, OrderInfo> item in orderList){
            if(item.Value.snID == snID){
                return item.Value;
            }
        }
        return null;
    }

    public OrderInfo GetOrderInfoByOrderID(string orderID){
        foreach(KeyValuePair<string, OrderInfo> item in orderList){
            if(item.Value.orderID == orderID){
                return item.Value;
            }
        }
        return null;
    }


    /// <summary>
    /// Any status other than retry or finish, such as pay_init or pay_error, counts as an order
    /// still to cancel.
    /// </summary>
    private OrderInfo GetNeedCancelOrderInfo(){
        foreach(KeyValuePair<string, OrderInfo> item in orderList){
            if(item.Value.status != OrderInfo.PAY_RESULT_RETRY && item.Value.status != OrderInfo.PAY_FINISH){
                return item.Value;
            }
        }
        return null;
    }


    public void RemoveOrder(string orderID){
        if(orderList.ContainsKey(orderID)){
            orderList.Remove(orderID);
        }
    }


    public void CheckRetryOrder()
    {
        OrderInfo info = HasRetryOrder();
        if(info != null){

            // The waiting signal is raised only when an order is actually due for a retry.
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.WaitingForIap, null, true);

            string strMsg = AlleRio.MessageHelper.GetInstance().createBuyCashResultObject(info.orderID);
            ConnectionManager.GetInstance().SendMsg(strMsg);
        }
    }


    public void CheckAndApplyNewOrder(string itemID, string goodsID, int goodsCount)
    {
        string strMsg = AlleRio.MessageHelper.GetInstance().createApplyOrderObject(itemID, goodsID, goodsCount);
        ConnectionManager.GetInstance().SendMsg(strMsg);
    }


    /// <summary>
    /// Removes the given order, then sends at most one cancel. It returns true only when a cancel
    /// was sent; sending the deferred apply request still returns false.
    /// </summary>
    public bool RemoveOrderAndCheckNext(string orderId = "")
    {
        if (orderList.ContainsKey(orderId)){
            orderList.Remove(orderId);
        }

        OrderInfo info = GetNeedCancelOrderInfo();
        if(info != null){
            string strMsg = AlleRio.MessageHelper.GetInstance().createCancelOrderObject(info.orderID);
            ConnectionManager.GetInstance().SendMsg(strMsg);
            return true;
        }else{
            if(_itemID != null){
                string strMsg = AlleRio.MessageHelper.GetInstance().createApplyOrderObject(_itemID, _goodsID, _goodsCount);
                ConnectionManager.GetInstance().SendMsg(strMsg);
                _itemID = null;
                _goodsID = null;
                _goodsCount = 0;
            }
        }

        return false;
    }
}
