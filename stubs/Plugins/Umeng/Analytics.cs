// Stand-in for the Umeng Analytics Unity plug-in: GetDeviceInfo answers with this machine's device
// id as the JSON text the plug-in gives for registering a test device.
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static string GetDeviceInfo()
        {
            return "{\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"mac\":\"\"}";
        }
    }
}
