// AutoDestroyTimer: ends a one-shot sound object after the given time: the callback gets the key
// (SoundManager then deletes the object), or, with no callback, the object destroys itself.
// Setting the time again restarts the count.
using System;
using UnityEngine;

public class AutoDestroyTimer : MonoBehaviour
{
    private float timeLeft = -1;
    private Action<string> finishCallBack;
    private string key;

    public void SetTime(float seconds, Action<string> callBack, string key)
    {
        timeLeft = seconds;
        finishCallBack = callBack;
        this.key = key;
    }

    void Update()
    {
        if (timeLeft < 0)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft > 0)
        {
            return;
        }
        timeLeft = -1;
        if (finishCallBack != null)
        {
            finishCallBack(key);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
