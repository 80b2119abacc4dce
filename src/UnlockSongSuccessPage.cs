/*
 * Popup announcing an unlocked song. SendArg loads the song's thumbnail and name and plays the
 * unlock sound. Clicking the button runs any registered close delegates and then closes the popup.
 * It also closes itself when a song is synced or selected from a device, or on any page transfer.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class UnlockSongSuccessPage : MonoBehaviourPopupPanel
{
    [SerializeField]
    Image songImage;
    [SerializeField]
    Text songName;
    [SerializeField]
    Button clickButton;
    BasicDelegateV onCloseDelegate;
    protected override void Awake()
    {
        base.Awake();

        clickButton.onClick.AddListener(
            () =>
            {
                // Delegates run before Close, so they see the popup while it is still open.
                if ( onCloseDelegate != null)
                {
                    onCloseDelegate();
                }
                this.Close();
            }
        );

        RegisterEvent(EventSignal.NotifySongSyncFromDevice, OnSongChanged);
        RegisterEvent(EventSignal.NotifySongSelectFromDevice, OnSongChanged);
        RegisterEvent(EventSignal.PageTransfered, OnPageTransfered);
    }


    public override void SendArg(BaseObject obj)
    {
        // A null argument leaves whatever song was shown before; otherwise it must be a
        // SimpleObject<string> holding the song id.
        if (obj == null)
            return;

        string songID = (obj as SimpleObject<string>).val;
        SongDataInfo songInfo = Singleton<SongData>.GetInstance().GetSong(songID);
        BasicFunc.LoadImage(songImage, Singleton<SongData>.GetInstance().getSongThumbImage(songID));
        songName.text = songInfo.name;

        SoundManager.GetInstance().PlayBGM(AudioPathHelper.GetInstance().GetJDCMPhUiSongUnlockOs(), false, false, null, string.Empty);
    }

    public void SetCloseDelegate(BasicDelegateV onClose)
    {
        // The delegate is combined with +=, so each call adds another handler and all of them run
        // on click; nothing here removes them.
        onCloseDelegate += onClose;
    }

    void OnSongChanged(BaseObject obj)
    {
        this.Close();
    }

    void OnPageTransfered(BaseObject obj)
    {
        this.Close();
    }
}
