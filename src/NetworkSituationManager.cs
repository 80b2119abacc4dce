/*
 * Keeps a rolling average ping: each GetServerTime event adds a sample of current server time
 * minus the client's sent value, held with the newest ten and a running sum.
 */
using UnityEngine;
using System.Collections;

public class NetworkSituationManager : Singleton<NetworkSituationManager>
{
    private const int PING_COUNT = 10;
    long pingSum = 0;
    System.Collections.Generic.Queue<long> pingQueue = new System.Collections.Generic.Queue<long>();

    protected NetworkSituationManager()
    {
        EventManager.RegisterEvent(this, EventSignal.GetServerTime, OnGetServerTime);
    }

    void OnGetServerTime(BaseObject obj)
    {
        long client_send = (obj as SimpleObject<long>).val;
        long server_deal = Singleton<TimeManager>.GetInstance().GetServerTime();
        AddPing(server_deal - client_send);
    }

    void AddPing(long val)
    {
        pingQueue.Enqueue(val);
        pingSum += val;
        // Drops the oldest samples once past ten, so the sum always matches the queue contents.
        while (pingQueue.Count > PING_COUNT)
        {
            pingSum -= pingQueue.Dequeue();
        }
    }

    public long GetAveragePing()
    {
        if (pingQueue.Count == 0)
            return 0;
        // Integer division truncates, e.g. a sum of 25 over 10 samples gives 2.
        return pingSum / pingQueue.Count;
    }
}
