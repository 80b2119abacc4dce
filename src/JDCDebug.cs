/*
 * Thin static wrappers over Unity's Debug: IsDebug reports Debug.isDebugBuild, and Log forwards
 * its message to Debug.Log.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

public class JDCDebug : Singleton<JDCDebug>
{
    public static bool IsDebug()
    {
        return Debug.isDebugBuild;
    }

    public static bool IsEasyAutodanceDebug()
    {
        if(Debug.isDebugBuild)
        {
            return false;
        }
        return false;
    }

    public static void Log(object msg)
    {
        UnityEngine.Debug.Log(msg);
    }

    public static void LogTest(object msg)
    {
    }
}
