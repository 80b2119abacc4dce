// AssetBundleDownloadOverState: how a bundle download step ended, reported to LoadingManager:
// one bundle finished, only an update of the list, an error, or cancelled.
public enum AssetBundleDownloadOverState
{
    ONE_BUNDLE_FINISH = 0,
    JUST_UPDATE = 1,
    ERROR = 2,
    CANCEL = 3,
}
