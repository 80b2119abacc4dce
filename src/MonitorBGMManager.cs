/// <summary>
/// Picks the background music per page: LINK_ID_SHOW and MONITOR_START_GAME share the same title
/// loop, and every other page gets an empty path.
/// </summary>
public class MonitorBGMManager : BGMManager {
    protected override string GetBGM(PageEnum page) {
        switch(page) {
            case PageEnum.LINK_ID_SHOW:
                return AudioPathHelper.GetInstance().GetJDCMWebMusTitleLp();
            case PageEnum.MONITOR_START_GAME:
                return AudioPathHelper.GetInstance().GetJDCMWebMusTitleLp();
            default:
                break;
        }

        return string.Empty;
    }
}
