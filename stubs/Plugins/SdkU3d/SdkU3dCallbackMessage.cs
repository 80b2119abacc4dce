// Stand-in for the vendor SDK's callback component (BrivoRix.Unity3d.SdkU3dCallbackMessage). Like the
// SDK's own script it is compiled with the game (Game.csproj includes this file), because it hands the
// SDK's callbacks on to the game's event bus: the init callback becomes EventSignal.SDKInit.
using LitJson;
using UnityEngine;

namespace BrivoRix.Unity3d
{
    public class SdkU3dCallbackMessage : MonoBehaviour
    {
        public void OnSdkMsgCallback(string json)
        {
            JsonData msg = JsonMapper.ToObject(json);
            string type = msg.ContainsKey("callbackType") ? (string)msg["callbackType"] : "";
            Debug.Log("[SDK] " + json);
            if (type == "OnFinishInit")
            {
                EventManager.GetInstance().SendEvent(EventSignal.SDKInit, null, true);
            }
        }
    }
}
