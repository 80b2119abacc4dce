// The App scene (JDC_App): its start page and the pages it registers.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void AppPages()
        {
            Pages(AppMode.App, PageEnum.HOME,
                PageEnum.MOBILE_LOADING_PAGE, "page_loading",
                PageEnum.HOME, "page_app_home");
        }
    }
}
