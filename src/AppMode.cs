// AppMode: the app's modes, each loaded as the scene "JDC_" + its name. NULL (no mode) is the
// lowest value; Entry..App fill the slots 1..5 that AppModeManager keeps per mode (it allows six,
// 0..5). GameMode and LOADING are named by AppHome and LoginPage as their own targets and lie
// outside those slots. Entry saves the int in PlayerPrefs "appMode", so the values are fixed.
// AppModeExt.getPort gives the server port of a mode from the config: monitorPort (3001) for the TV
// screen (Monitor), phonePort (4001) for the phone modes.
public enum AppMode
{
    NULL = 0,
    Entry = 1,
    Dance = 2,
    Monitor = 3,
    Touch = 4,
    App = 5,
    GameMode = 6,
    LOADING = 7,
}

public static class AppModeExt
{
    public static string getPort(this AppMode mode)
    {
        if (mode == AppMode.Monitor)
        {
            return Config.Data.monitorPort;
        }
        return Config.Data.phonePort;
    }
}
