// AppDownloadHelper: where the app can be downloaded, as the settings reply's
// "appDownloadAddress" last set it in Config (the shipped config's value before that).
public class AppDownloadHelper : Singleton<AppDownloadHelper>
{
    private AppDownloadHelper()
    {
    }

    public string GetAppDownloadAddress()
    {
        return Config.Data.appDownloadAddress;
    }
}
