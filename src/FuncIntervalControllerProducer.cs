/*
 * Builds per-caller throttles: each Controller keeps its own accumulated frame time and, once it
 * reaches interval seconds, calls func on every invocation until func returns true.
 */
using UnityEngine;

public class FuncIntervalControllerProducer
{
    public delegate void Controller(BasicDelegate<bool> func);
    public static Controller Create(float interval)
    {
        float intervalVar = 0.0f;
        var ret = new Controller((BasicDelegate<bool> func) =>
        {
            intervalVar += Time.deltaTime;
            if (intervalVar >= interval)
            {
                bool success = false;
                if (func != null)
                {
                    success = func();
                }

                // A false result or a null func keeps the timer full, so func is retried on the
                // next call.
                if (success == true)
                {
                    intervalVar = 0.0f;
                }
            }
        });

        return ret;
    }
}
