// AppMode: the app's modes, each loaded as the scene "JDC_" + its name. NULL (no mode) is the
// lowest value; Entry..App fill the slots 1..5 that AppModeManager keeps per mode (it allows six,
// 0..5). GameMode (AppHome's way into the game) and LOADING (LoginPage's reload after login, which
// ends on [CHOOSE_SERVER, HOME]) are other names of Dance: both open Dance pages in JDC_Dance.
// Entry saves the int in PlayerPrefs "appMode", so the values are fixed.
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
    GameMode = Dance,
    LOADING = Dance,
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
