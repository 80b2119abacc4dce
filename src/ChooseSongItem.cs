/*
 * Drives one entry in a song selection list. Init fills every cover image and name label from the
 * song data singleton, SetUnlock swaps the lock and play icons, and SetSelected switches between
 * the normal and highlighted panels. Every button in the entry sends its click through one shared
 * handler. That handler wraps the stored song ID and catalog in a SongClickedData and passes it to
 * the single listener set by SetClickListener. Init has to run before a click for the event to
 * carry real IDs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseSongItem : MonoBehaviourExtend
{
    [SerializeField]
    Button[] buttons;
    [SerializeField]
    GameObject[] lockImages;
    [SerializeField]
	GameObject[] playImages;
    [SerializeField]
    protected GameObject normalPanel;
    [SerializeField]
    protected GameObject highLightPanel;
    [SerializeField]
    protected Image[] songCovers;
    [SerializeField]
    protected Text[] songNames;

    protected BasicDelegateV<BaseObject> clickDelegate;
    
    protected string catalog;
    public string Catalog {
        get {
            return catalog;
        }
    }
    protected string songID;
    public string SongID{
        get{
            return songID;
        }
    }

    protected bool selected;
    private bool isUnlocked;

    protected virtual void Awake()
    {
        // Starting unselected makes the normal panel visible before Init or any selection call.
        SetSelected(false);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].onClick.AddListener(OnClick);
        }   
    }

    void SetEmpty()
    {
        normalPanel.SetActive(false);
        highLightPanel.SetActive(false);
    }

    /// <summary>
    /// Replaces the previous listener rather than adding to it, so only the listener set last is
    /// notified.
    /// </summary>
    public void SetClickListener(BasicDelegateV<BaseObject> func)
    {
        clickDelegate = func;
    }

    public void SetUnlock(bool val) {
        isUnlocked = val;
        // Lock icons show only while the entry is locked, and play icons only while it is
        // unlocked.
        for (int i = 0; i < lockImages.Length; i++) {
            lockImages [i].SetActive (!val);
        }
        for (int i = 0; i < playImages.Length; i++) {
            playImages [i].SetActive (val);
        }
    }

    void OnClick()
    {
        // With no listener set, clicks are ignored.
        if (clickDelegate != null)
        {
            // Each click builds a new event object that always carries the MOUSE_CLICK kind.
            clickDelegate(new SongClickedData(songID,catalog,SongClickedData.ClickType.MOUSE_CLICK));
        }
    }

    public virtual void Init(string songID, string catalog)
    {
        this.catalog = catalog;
        this.songID = songID;
        SongDataInfo songData = Singleton<SongData>.GetInstance().GetSong(songID);
        string coverPath = Singleton<SongData>.GetInstance().getSongThumbImage(songID);

        // All cover images get the same path, so every visual state of the entry shows the same
        // artwork.
        for (int i = 0; i < songCovers.Length; i++) {
            BasicFunc.LoadImage(songCovers[i], coverPath, false);
        }

        for (int i = 0; i < songNames.Length; i++) {
            songNames[i].text = songData.name;
        }
    }

    public virtual void SetSelected(bool val)
    {
        selected = val;
        if (val)
        {
            normalPanel.SetActive(false);
            highLightPanel.SetActive(true);
        }
        else
        {
            normalPanel.SetActive(true);
            highLightPanel.SetActive(false);
        }
    }
}
