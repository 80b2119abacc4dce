// The Monitor scene (JDC_Monitor): its start page and the pages it registers.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void MonitorPages()
        {
            Pages(AppMode.Monitor, PageEnum.MONITOR_START_GAME,
                PageEnum.MOBILE_LOADING_PAGE, "page_loading");
        }
    }
}
