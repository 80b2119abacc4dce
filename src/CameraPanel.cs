// CameraPanel: the camera choice of the TV for the photo capture during a dance. The choice is kept
// in PlayerPrefs: "cameraEnabled" (1 by default) and the device name in "lastChoosedCamera"; the
// camera is used only where the device has one.
using UnityEngine;

public class CameraPanel
{
    public const string CAMERA_ENABLED_KEY = "cameraEnabled";
    public const string LAST_CHOOSED_CAMERA_KEY = "lastChoosedCamera";

    public static bool isCameraEnabled()
    {
        return PlayerPrefs.GetInt(CAMERA_ENABLED_KEY, 1) != 0 && Singleton<DeviceManager>.GetInstance().HasCamera();
    }

    /// <summary>
    /// The device chosen last, or the first one when that is gone.
    /// </summary>
    public static WebCamDevice getLastChoosedCamera()
    {
        WebCamDevice[] devices = WebCamTexture.devices;
        string name = PlayerPrefs.GetString(LAST_CHOOSED_CAMERA_KEY, string.Empty);
        for (int i = 0; i < devices.Length; i++)
        {
            if (devices[i].name == name)
            {
                return devices[i];
            }
        }
        return devices.Length > 0 ? devices[0] : default(WebCamDevice);
    }
}
