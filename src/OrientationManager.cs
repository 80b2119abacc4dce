/*
 * Sets the screen orientation from a device-type lookup: phones get portrait, while tablets and
 * PCs get landscape-left.
 */
using UnityEngine;

public static class OrientationManager {

    static public void SetOrientation(Direction dir)
    {
        // VERTICAL or any other Direction value maps to Portrait; only HORIZONTAL gives landscape.
        Screen.orientation = (dir == Direction.HORIZONTAL ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait);
    }

    static public void SwitchToDefaultOrientation()
    {
        SetOrientation(GetDefaultOrientation());
    }

    static public Direction GetDefaultOrientation()
    {
        DeviceManager.DeviceSimpleType deviceType = Singleton<DeviceManager>.GetInstance().GetDeviceSimpleType();
        // Starts as HORIZONTAL, so any device type not listed in the switch also falls back to
        // landscape.
        Direction ret = Direction.HORIZONTAL;
        switch (deviceType)
        {
            case DeviceManager.DeviceSimpleType.Android:
            case DeviceManager.DeviceSimpleType.IPhone:
                ret = Direction.VERTICAL;
                break;

            case DeviceManager.DeviceSimpleType.AndroidPad:
            case DeviceManager.DeviceSimpleType.IPad:
            case DeviceManager.DeviceSimpleType.PC:
                ret = Direction.HORIZONTAL;
                break;
        }
        return ret;
    }
}
