// The Touch scene (JDC_Touch): its start page and the pages it registers.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void TouchPages()
        {
            Pages(AppMode.Touch, PageEnum.TOUCH_SELECT_MAP,
                PageEnum.MOBILE_LOADING_PAGE, "page_loading");
        }
    }
}
