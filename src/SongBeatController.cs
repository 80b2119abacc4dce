/*
 * Calls a callback with each beat index as the supplied time passes the beat times loaded by Init.
 * Times are game milliseconds. ForceUpdate must be called repeatedly and fires at most one beat
 * per call. After the last beat it stops until Init is called again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

// need caller to use gametime
public class SongBeatController : ComponentObject
{
    // arg: beatend
    private BasicDelegateV<int> beater = null;

    private List<long> beatList = new List<long>();
    private bool beatStart = false;
    private int curBeat = 0;

    public SongBeatController()
    {
    }

    public void ForceUpdate(long curTime)
    {
        // -1 is treated as "no time available", and the call does nothing.
        if(curTime == -1L)
        {
            return;
        }
        if (!beatStart)
        {
            return;
        }
        if(curBeat >= beatList.Count)  // The last beat has already played.
        {
            beatStart = false;
            return;
        }
        long beatTime = beatList[curBeat];
        if (curTime >= beatTime)
        {
            if (beater != null)
            {
                beater(curBeat);
            }
            curBeat++;
        }
    }

    /// <summary>
    /// Parses every element of the JSON array as a long and restarts from beat 0, replacing any
    /// earlier list and callback.
    /// </summary>
    public void Init(JsonData data, BasicDelegateV<int> beater)
    {
        beatList.Clear();
        int count = data.Count;
        for (int i = 0; i < count; i++)
        {
            beatList.Add(long.Parse(data[i].ToString()));
        }
        beatStart = true;
        curBeat = 0;
        this.beater = beater;
    }
}
