using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class RobotConnectionThreadManager : Singleton<RobotConnectionThreadManager>
{
    private Thread receiveThread = null;
    private volatile bool stopRequested = false;
    private List<RobotConnection> rcms = new List<RobotConnection>();

    public int GetCount()
    {
        return rcms.Count;
    }

    ~RobotConnectionThreadManager()
    {
        StopThread();
    }

    public void StopThread()
    {
        Debug.Log("stop thread");
        if (receiveThread!= null)
        {
            // The loop ends on this request; the receive thread itself, stopping after an
            // exception, does not wait for its own end.
            stopRequested = true;
            if (receiveThread.IsAlive && receiveThread != Thread.CurrentThread)
            {
                receiveThread.Join();
            }
            receiveThread = null;
            stopRequested = false;
        }
    }

    public void AddRobot(RobotConnection rcm)
    {
        lock (rcms) rcms.Add(rcm);
        CreateThread();
    }

    public void RemoveRobot(RobotConnection rcm)
    {
        lock (rcms) rcms.Remove(rcm);
    }

    private void CreateThread()
    {
        if (receiveThread != null)
        {
            return;
        }
        Debug.Log("Create thread");
        receiveThread = new Thread(ReceiveDataThread);
        // The loop ends only when stopped, so it must not keep the program alive after quitting.
        receiveThread.IsBackground = true;
        receiveThread.Start();
    }

    //不需要同步Robot状态，断开后还没读取可以认为是意外掉线
    void ReceiveDataThread()
    {
        // A single thread polls the robots round-robin, one Read per pass. The sleep is 8 ms after
        // data arrived and 500 ms otherwise.
        try
        {
            int i = 0;
            bool has_received = false;
            while (!stopRequested)
            {
                if (!has_received)
                {
                    Thread.Sleep(500);
                }
                else
                {
                    Thread.Sleep(8);
                }
                has_received = false;
                // rcms is changed from the main thread, so the robot is picked under its lock; the
                // index is re-clamped each pass because the list can shrink.
                RobotConnection rcm;
                lock (rcms)
                {
                    if (rcms.Count == 0)
                    {
                        continue;
                    }
                    if (i >= rcms.Count)
                    {
                        i = 0;
                    }
                    rcm = rcms[i];
                }

                has_received = rcm.Read();

                ++i;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            StopThread();
        }
        Debug.Log("thread over");
    }




}
