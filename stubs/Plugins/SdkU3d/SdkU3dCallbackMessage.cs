// Stand-in for the vendor SDK's callback component (BrivoRix.Unity3d.SdkU3dCallbackMessage). Like the
// SDK's own script it is compiled with the game (Game.csproj includes this file), because it hands the
// SDK's callbacks on to the game: the init callback becomes EventSignal.SDKInit; login done, logout,
// the manager's close and the order check go to GlobalBehaviour.ZenvaLorSDKManager.
using LitJson;
using UnityEngine;

namespace BrivoRix.Unity3d
{
    public class SdkU3dCallbackMessage : MonoBehaviour
    {
        public void OnSdkMsgCallback(string json)
        {
            JsonData msg = JsonMapper.ToObject(json);
            string type = msg.readAsString("callbackType");
            int code = msg.readAsInt("code");
            ZenvaLorSDKManager sdk = GlobalBehaviour.ZenvaLorSDKManager;
            Debug.Log("[SDK] " + json);
            switch (type)
            {
                case ConstProp.CALLBACKTYPE_OnFinishInit:
                    EventManager.GetInstance().SendEvent(EventSignal.SDKInit, null, true);
                    break;
                case ConstProp.CALLBACKTYPE_OnLoginDone:
                    if (code != ConstProp.OnLoginDone_OK)
                    {
                        sdk.OnLoginError(code);
                        break;
                    }
                    sdk.OnGetZenvaLorData(msg.readAsString("account_id"), msg.readAsString("uid"), msg.readAsInt("type"), msg.readAsString("sdkVersion"),
                        msg.readAsString("sessionId"), msg.readAsString("deviceId"), msg.readAsString("platformId"), msg.readAsString("loginChannel"), msg.readAsString("appChannel"),
                        msg.readAsString("udid"), msg.readAsString("channel"), msg.readAsString("ip"), msg.readAsString("origGuestUID"));
                    break;
                case ConstProp.CALLBACKTYPE_OnLogoutDone:
                    sdk.OnZenvaLorLogout();
                    break;
                case ConstProp.CALLBACKTYPE_OnLeaveSdk:
                    sdk.OnZenvaLorManagerClose();
                    break;
                case ConstProp.CALLBACKTYPE_OnOrderCheck:
                    if (code == 0)
                    {
                        sdk.SendCheckOrderFinish(msg.readAsString("orderId"));
                    }
                    else
                    {
                        sdk.HandleCheckOrderError(msg.readAsString("orderId"));
                    }
                    break;
            }
        }
    }
}
