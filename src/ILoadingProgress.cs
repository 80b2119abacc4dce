// ILoadingProgress: a page that shows the loading progress (Main, Entry, LoadingPage):
// SetLoadingProgress with a value 0..1 (others change only the text) and onLoadingFailed.
public interface ILoadingProgress
{
    void SetLoadingProgress(float progress, string info = null);

    void onLoadingFailed();
}
