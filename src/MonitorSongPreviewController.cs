/*
 * Plays a looping song preview on the monitor. PlayPreview stops any current preview, records the
 * song ID and loads its clip asynchronously; the load callback then hands the clip to
 * RealPlayPreview. The fields isPlaying, isRealPlaying and currentPlayingSongID let that callback
 * discard a clip whose preview was stopped or replaced in the meantime. Any page change stops the
 * preview, except a change to the tutorial, coach-room or song-choice page.
 */
using UnityEngine;
using LitJson;

public class MonitorSongPreviewController : Singleton<MonitorSongPreviewController> {
    private bool isPlaying = false;
    private bool isRealPlaying = false;
    private string currentPlayingSongID = string.Empty;

    protected MonitorSongPreviewController() {
        EventManager.RegisterEvent(this, EventSignal.PageTransfered, OnPageTransfered);
    }

    private string GetSongPreviewPath() {
        return AudioPathHelper.GetInstance().GetSongPreview();
    }

    private void OnPageTransfered(BaseObject obj) {
        PageEnum page = ((SimpleObject<PageEnum>)obj).val;
        switch(page) {
            case PageEnum.DANCE_TUTORIAL:
            case PageEnum.MONITOR_COACH_ROOM:
            case PageEnum.CHOOSE_SONG_WITH_PLAYERS:
                break;

            default:
                StopPreview();
                break;
        }
    }

    public void PlayPreview(string songID) {
        StopPreview();

        isPlaying = true;
        currentPlayingSongID = songID;
        string songPreviewPath = Singleton<SongData>.GetInstance().GetSongPreviewSoundEffect(songID);
        Singleton<ResourceManager>.GetInstance().LoadResourceAsync<AudioClip>(songPreviewPath, ((obj) => {
            AudioClip clip = obj as AudioClip;
            RealPlayPreview(songID, clip);
        }));
    }

    public void StopPreview() {
        isPlaying = false;
        isRealPlaying = false;

        // StopBGM is given the song ID that is still recorded, before it is cleared.
        SoundManager.GetInstance().StopBGM(GetSongPreviewPath(), currentPlayingSongID);
        currentPlayingSongID = string.Empty;
    }

    /// <summary>
    /// Drops stale loads. Example: PlayPreview("A") then PlayPreview("B") before A's clip arrives;
    /// when A's callback runs, currentPlayingSongID is "B", so A is ignored. isRealPlaying keeps a
    /// second callback for the same song from starting playback twice.
    /// </summary>
    private void RealPlayPreview(string songID, AudioClip clip) {
        if(!isPlaying) {
            return;
        }

        if(currentPlayingSongID != songID) {
            return;
        }

        if(isRealPlaying) {
            return;
        }

        isRealPlaying = true;

        // entry and loopStart stay 0 when the song has no data or no AudioPreview entry; when
        // AudioPreview is present, both values go through float.Parse, which throws on non-numeric
        // text.
        float entry = 0;
        float loopStart = 0;
        JsonData songData = Singleton<SongData>.GetInstance().GetSongDataJson(songID);
        if(songData != null) {
            JsonData audioPreview = songData.ContainsKey("AudioPreview") ? songData["AudioPreview"] : null;
            if(audioPreview != null) {
                entry = float.Parse(audioPreview["entry"].ToString());
                loopStart = float.Parse(audioPreview["loopStart"].ToString());
            }
        }

        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMWebUiCoverRolloverRnd());
        SoundManager.GetInstance().PlayBGM(GetSongPreviewPath(), true, true, clip, songID, entry, loopStart);
    }
}
