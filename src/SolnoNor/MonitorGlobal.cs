/*
 * Monitor-side global object. Awake runs the base setup, publishes itself as the static instance,
 * initialises ThreadHelper and subscribes to page-navigation, dislink and song-sync events.
 * Forward and backward page moves each play their own UI sound through the BGM call, and a song
 * sync from a device sends the monitor back to the song-choice page unless it is already there.
 */
using UnityEngine;

namespace SolnoNor {
    public class MonitorGlobal : GlobalBase {
        private static MonitorGlobal instance;

        protected override void Awake() {
            base.Awake();
            instance = this;

            Singleton<ThreadHelper>.GetInstance().Init();

            RegisterEvent(EventSignal.MonitorPageForward, OnMonitorForwardEvent);
            RegisterEvent(EventSignal.MonitorPageBackward, OnMonitorBackwardEvent);
            RegisterEvent(EventSignal.Dislink, OnMobileDislink);

            RegisterEvent(EventSignal.NotifySongSyncFromDevice, OnSongSync);
        }

        /// <summary>
        /// Returns null until Awake has run.
        /// </summary>
        public static MonitorGlobal GetInstance() {
            return instance;
        }

        private void OnMonitorForwardEvent(BaseObject obj) {
            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMWebUiPageForwOs());
        }

        private void OnMonitorBackwardEvent(BaseObject obj) {
            SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMWebUiPageBackwOs());
        }

        private void OnSongSync(BaseObject obj) {
            if(Singleton<PageController>.GetInstance().GetCurrentPage() != PageEnum.CHOOSE_SONG_WITH_PLAYERS) {
                Singleton<PageController>.GetInstance().backToPage(PageEnum.CHOOSE_SONG_WITH_PLAYERS);
            }
        }

        private void OnMobileDislink(BaseObject obj) {
        }
    }
}
