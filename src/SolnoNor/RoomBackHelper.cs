/*
 * Asks for confirmation and, on OK, sends a select-song message with an empty ID and tells other
 * devices to open song choice. It then moves this device to the song choice page for the current
 * players.
 */
namespace SolnoNor
{
    public static class RoomBackHelper
    {
        private const string backChooseSongPageAsk = "您确定要返回选歌界面？";

        public static void BackConfirm()
        {
            PageEnum page = Singleton<PageController>.GetInstance().GetCurrentPage();
            BackChooseSongPageAsk();
        }

        private static void BackChooseSongPageAsk()
        {
            NotifyPanel.SendNotify(backChooseSongPageAsk, -1.0f, null).AddCancelButton().AddOKButton(() =>
            {
                string json = MessageHelper.GetInstance().createSelectSongObject(string.Empty);
                ConnectionManager.GetInstance().SendMsg(json);

                string notifyJson = MessageHelper.GetInstance().notifyOtherDevices ("event", "GotoChooseSongPage");
                ConnectionManager.GetInstance().SendMsg(notifyJson);

                Singleton<PageController>.GetInstance().transferToNewPage(PageEnum.CHOOSE_SONG_WITH_PLAYERS);
            });

        }
    }
}
