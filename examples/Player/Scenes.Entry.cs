// The Entry scene (JDC_Entry): its start page and the pages it registers.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void EntryPages()
        {
            Pages(AppMode.Entry, PageEnum.GAME_MODE_SELECT,
                PageEnum.GAME_MODE_SELECT, "page_entry",
                PageEnum.MOBILE_LOADING_PAGE, "page_loading");
        }
    }
}
