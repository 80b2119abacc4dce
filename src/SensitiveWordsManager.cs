/*
 * Calls into an Android Java SDK through Unity's AndroidJavaClass bridge, so it only works in an
 * Android player. initService turns on the SDK's logging and initialises it with the application
 * context. checkNickname sends a nickname for review and maps the JSON reply onto
 * NicknameReturnData.
 */
using UnityEngine;

class SensitiveWordsManager : Singleton<SensitiveWordsManager>
{
    public void initService()
    {
        AndroidJavaClass EnvironmentManager = new AndroidJavaClass("com.zenvalor.environment.EnvironmentManager");
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
        EnvironmentManager.CallStatic("enableLog", true);
        EnvironmentManager.CallStatic("initSDK", context);
        EnvironmentManager.Dispose();
    }

    public string checkNickname(string nickname)
    {
        // Returns an empty string when no user is logged in or when the reply code is 200, and the
        // reply's message otherwise, so callers read empty as accepted.
        if (!GlobalBehaviour.ZenvaLorSDKManager.hasLoggedin())
        {
            return string.Empty;
        }

        AndroidJavaClass EnvironmentManager = new AndroidJavaClass("com.zenvalor.environment.EnvironmentManager");
        string reviewResult = EnvironmentManager.CallStatic<string>("reviewNickname", nickname);
        NicknameReturnData data = UnityEngine.JsonUtility.FromJson<NicknameReturnData>(reviewResult);
        if (data.code == 200)
        {
            return string.Empty;
        }
        else
        {
            string result = data.message;
            return result;
        }
    }

}

/// <summary>
/// Field names match the reply's JSON keys, which JsonUtility maps by name.
/// </summary>
class NicknameReturnData
{
    public int code;
    public string message;
    public string regularId;
}
