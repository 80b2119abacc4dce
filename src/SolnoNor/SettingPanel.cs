/*
 * Runs a settings popup with three tabs: base settings, a QC panel and an about panel. The base
 * tab holds music and volume levels from 0 to 10, and a choice of full-screen or windowed mode
 * with a windowed size from a fixed eight-entry table. Awake wires the buttons, dropdowns and
 * sliders to the Update*Value methods, which keep the label, the scaled bar, the slider and the
 * stored field in step. Dropdown choices only record screenValue and displayValue; the screen
 * changes only when confirm or default calls ChangeScreenOption, which also saves both choices
 * through LocalInfo for Start to restore.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SolnoNor
{
    public class SettingPanel : MonoBehaviourPopupPanel
    {
        enum SettingType
        {
            BASE,
            QC,
            ABOUT
        }

        //button list
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private GameObject disableDisplayMenu;
        [SerializeField]
        private Dropdown displayMenu;
        [SerializeField]
        private Dropdown screenMenu;
        [SerializeField]
        private Button musicPlusButton;
        [SerializeField]
        private Button musicMinusButton;
        [SerializeField]
        private Text musicTxt;
        [SerializeField]
        private Button volumePlusButton;
        [SerializeField]
        private Button volumeMinusButton;
        [SerializeField]
        private Text volumeTxt;
        [SerializeField]
        private GameObject musicPanelBG;
        [SerializeField]
        private GameObject volumePanelBG;
        [SerializeField]
        private Slider musicSlider;
        [SerializeField]
        private Slider volumeSlider;
        [SerializeField]
        private Text disableDisplayText;
        [SerializeField]
        private Button defaultButton;
        [SerializeField]
        private Button confirmButton;

        //setting type
        [SerializeField]
        private Button baseButton;
        [SerializeField]
        private Button qcButton;
        [SerializeField]
        private Button aboutButton;
        [SerializeField]
        private GameObject baseSettingPanel;
        [SerializeField]
        private GameObject qcSettingPanel;
        [SerializeField]
        private GameObject aboutPanel;
        [SerializeField]
        private Text versionTopRight;

        /// <summary>
        /// Levels move in whole steps between 0 and MAX_MUSIC or MAX_VOLUME, because the plus and
        /// minus buttons clamp them; both start at 5 until Start pushes them to the UI.
        /// </summary>
        private float musicValue = 5.0f;
        private float volumeValue = 5.0f;
        private int screenValue = 0;
        private int displayValue = 0;
        /// <summary>
        /// Full widths of the two level bars, read once in Awake and used as the 100% reference; a
        /// level of 3 on a 200-unit bar gives 3 / 10 * 200 = 60.
        /// </summary>
        private float orignalMusicWidth = 0f;
        private float orignalVolumeWidth = 0f;
        private const float MAX_MUSIC = 10f;
        private const float MAX_VOLUME = 10f;
        private const int DEFAULT_SCREEN = 0;
        /// <summary>
        /// Index into resolutions, so the default points at the 1920 x 1280 entry, the same size
        /// ChangeScreenOption uses for full screen.
        /// </summary>
        private const int DEFAULT_DISPLAY = 7;
        
        SettingType curType;

        /// <summary>
        /// Static and shared by every panel instance; Start calls Init when it is still null.
        /// </summary>
        public static Resolution[] resolutions;

        protected override void Awake()
        {
            base.Awake();

            // The tab buttons appear only for QC users, so other users stay on whichever tab the
            // device check below picks.
            qcButton.gameObject.SetActive(Config.Data.userIsQC);
            baseButton.gameObject.SetActive(Config.Data.userIsQC);
            aboutButton.gameObject.SetActive(Config.Data.userIsQC);

            BasicFunc.AddButtonClickEvent(aboutButton, delegate () {
                SetSettingType(SettingType.ABOUT);
            });

            BasicFunc.AddButtonClickEvent(qcButton, delegate () {
                SetSettingType(SettingType.QC);
            });
            
            BasicFunc.AddButtonClickEvent(baseButton, delegate () {
                SetSettingType(SettingType.BASE);
            });
            
            // iPad opens on the about tab, which hides the default and confirm buttons; other
            // devices open on base settings.
            if(DeviceManager.GetInstance().IsIpad())
            {
                SetSettingType(SettingType.ABOUT);
            }
            else
            {
                SetSettingType(SettingType.BASE);
            }

            BasicFunc.AddButtonClickEvent(backButton, delegate () {
                Close();
            });

            BasicFunc.AddButtonClickEvent(musicPlusButton, delegate () {
                if (musicValue < MAX_MUSIC)
                {
                    musicValue++;                   
                }
                UpdateMusicValue(musicValue);
            });
            
            BasicFunc.AddButtonClickEvent(musicMinusButton, delegate () {
                if (musicValue > 0)
                {
                    musicValue--;
                }
                UpdateMusicValue(musicValue);
            });

            BasicFunc.AddButtonClickEvent(volumePlusButton, delegate () {
                if (volumeValue < MAX_VOLUME)
                {
                    volumeValue++;
                }
                UpdateVolumeValue(volumeValue);
            });

            BasicFunc.AddButtonClickEvent(volumeMinusButton, delegate () {
                if (volumeValue > 0)
                {
                    volumeValue--;
                }
                UpdateVolumeValue(volumeValue);
            });
            
            BasicFunc.AddButtonClickEvent(defaultButton, delegate () {
                onDefaultClick();
            });

            BasicFunc.AddButtonClickEvent(confirmButton, delegate (){
                onConfirmClick();
            });

            displayMenu.onValueChanged.AddListener(delegate(int a) { UpdateDisplayValue(displayMenu.value); });
            screenMenu.onValueChanged.AddListener(delegate (int a) { UpdateScreenValue(screenMenu.value); });

            // Slider positions run from 0 to 1 and become whole levels: 0.37 * 10 = 3.7, floored
            // to 3, and the update then moves the slider to 0.3.
            musicSlider.onValueChanged.AddListener(delegate (float a) { UpdateMusicValue(Mathf.Floor(musicSlider.value*10)); });
            volumeSlider.onValueChanged.AddListener(delegate (float a) { UpdateVolumeValue(Mathf.Floor(volumeSlider.value*10)); });

            // Must be read before any Update*Value call scales the bars; Start's calls come after
            // Awake.
            orignalMusicWidth = musicPanelBG.GetComponent<RectTransform>().rect.width;
            orignalVolumeWidth = volumePanelBG.GetComponent<RectTransform>().rect.width;

            SetDisplayMenuDisable(Screen.fullScreen);
            
            versionTopRight.text = VersionManager.GetInstance().GetVersion() + VersionManager.GetInstance().GetReleaseMode();
            versionTopRight.gameObject.SetActive(!DeviceManager.GetInstance().IsIpad());
        }

        /// <summary>
        /// Only the base tab shows the default and confirm buttons, so screen changes cannot be
        /// applied from the QC or about tabs.
        /// </summary>
        void SetSettingType(SettingType type)
        {
            curType = type;
            baseSettingPanel.SetActive(type == SettingType.BASE);
            defaultButton.gameObject.SetActive(type == SettingType.BASE);
            confirmButton.gameObject.SetActive(type == SettingType.BASE);
            qcSettingPanel.SetActive(type == SettingType.QC);
            aboutPanel.SetActive(type == SettingType.ABOUT);
        }

        void SetDisplayMenuDisable(bool value)
        {
            displayMenu.gameObject.SetActive(!value);
            if(disableDisplayMenu!=null)disableDisplayMenu.gameObject.SetActive(value);
        }

        /// <summary>
        /// Builds the eight sizes that displayMenu indexes and that DEFAULT_DISPLAY and
        /// GetCurrentScreenResolution rely on.
        /// </summary>
        public static void Init()
        {
            resolutions = new Resolution[8];
            for (int i = 0; i < resolutions.Length; i++)
            {
                Resolution r = new Resolution();
                switch (i)
                {
                    case 0: r.width = 1024; r.height = 768; break;
                    case 1: r.width = 1152; r.height = 864; break;
                    case 2: r.width = 1280; r.height = 720; break;
                    case 3: r.width = 1280; r.height = 1024; break;
                    case 4: r.width = 1600; r.height = 900; break;
                    case 5: r.width = 1600; r.height = 1200; break;
                    case 6: r.width = 1920; r.height = 1080; break;
                    case 7: r.width = 1920; r.height = 1280; break;
                }
                resolutions.SetValue(r, i);
            }
        }

        void Start()
        {
            // Main fills the table only for Windows release players.
            if (resolutions == null)
            {
                Init();
            }
            // The dropdown must already hold at least as many options as the table, because only
            // their labels are rewritten here.
            for (int i = 0; i < resolutions.Length; i++)
            {
                displayMenu.options[i].text = ResToString(resolutions[i]);
                displayMenu.value = i;
            }

            // Restores the last saved mode and resolution index; assigning a dropdown value runs
            // its onValueChanged listener when the value changes, so screenValue and displayValue
            // follow.
            int fullscreen = LocalInfo.GetInt("monitorFullScreen", string.Empty);
            int displayIndex = LocalInfo.GetInt("monitorDisplayIndex", string.Empty);

            screenMenu.value = fullscreen;
            displayMenu.value = displayIndex;

            UpdateMusicValue(musicValue);
            UpdateVolumeValue(volumeValue);
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Picking full screen (0) resets displayValue to DEFAULT_DISPLAY; windowed (1) keeps the
        /// last chosen resolution index.
        /// </summary>
        void UpdateScreenValue(int value)
        {
            screenValue = value;
            switch (value)
            {
                case 0:
                    displayValue = DEFAULT_DISPLAY;                    
                    break;
                case 1:  
                    break;

            }
        }

        /// <summary>
        /// value must be a valid index into resolutions; the chosen size is also written to
        /// disableDisplayText.
        /// </summary>
        void UpdateDisplayValue(int value)
        {
            displayValue = value;
            disableDisplayText.text = ResToString(resolutions[value]);

        }

        /// <summary>
        /// Changes no audio level, whereas UpdateVolumeValue also passes the level to SoundManager
        /// as a 0 to 1 fraction, so 7 becomes 0.7.
        /// </summary>
        void UpdateMusicValue(float value)
        {
            musicTxt.text = value.ToString();

            float scaleWidth = value / MAX_MUSIC * orignalMusicWidth;
            BasicFunc.SetWidth(musicPanelBG, scaleWidth);
            musicSlider.value = value / MAX_MUSIC;

            musicValue = value;

        }

        void UpdateVolumeValue(float value)
        {
            SoundManager.GetInstance().SetAudioVolume(value/MAX_VOLUME);
            volumeTxt.text = value.ToString();
             
            float scaleWidth = value / MAX_VOLUME * orignalVolumeWidth;
             BasicFunc.SetWidth(volumePanelBG, scaleWidth);
             volumeSlider.value = value / MAX_VOLUME;

            volumeValue = value;
        }

        /// <summary>
        /// Maps the width of the last entry in Screen.resolutions, or 1920 when that list is empty,
        /// to a table index. An exact match returns that entry, and otherwise the first entry wider
        /// than the width is returned. For 1366 it returns 4 (1600 x 900), and for 1280 it returns
        /// 2, the first 1280 entry. Widths below 1024 or above 1920 fall through to 0.
        /// </summary>
        int GetCurrentScreenResolution()
        {
            int advance = 1920;
            if (Screen.resolutions.Length > 0)
            {
                advance = Screen.resolutions[Screen.resolutions.Length - 1].width;
            }
            for (int i = 1; i < resolutions.Length; i++)
            {
                int resOne = resolutions[i - 1].width;
                int resTwo = resolutions[i].width;
                if (advance == resOne)
                {
                    return i - 1;
                }
                else if (advance > resOne && advance <= resTwo)
                {
                    return i;
                }
            }
            return 0;
        }

        string ResToString(Resolution res)
        {
            return res.width + " x " + res.height;
        }

        /// <summary>
        /// A full-screen request with any size other than DEFAULT_DISPLAY becomes windowed mode at
        /// the index from GetCurrentScreenResolution, and screenMenu is moved to match.
        /// </summary>
        void ChangeScreenOption(int index, int display = DEFAULT_SCREEN)
        {
           if (display != DEFAULT_DISPLAY && index ==0)
            {
                index = 1;
                display = GetCurrentScreenResolution();

                screenMenu.value = index;
            }

            switch (index)
            { 
                // Full screen always uses 1920 x 1280 and hides the resolution dropdown.
                case 0:
                    Screen.fullScreen = true;
                    Screen.SetResolution(1920, 1280, true);
                    displayMenu.value = DEFAULT_DISPLAY;      
                    SetDisplayMenuDisable(true);
                    break;
                case 1:
                    Screen.fullScreen = false;
                    Screen.SetResolution(resolutions[display].width, resolutions[display].height, false);        
                    displayMenu.value = display;                
                    SetDisplayMenuDisable(false);
                    break;
            }
            // These saved values are what Start reads back; displayMenu.value is stored because
            // case 0 replaces the requested index with DEFAULT_DISPLAY.
            LocalInfo.SetInt("monitorFullScreen", index);
            LocalInfo.SetInt("monitorDisplayIndex", displayMenu.value);
        }

        void ChangeDisplayOption(int index)
        {
            LocalInfo.SetInt("monitorDisplayIndex", index);
            LocalInfo.SetInt("monitorFullScreen", screenMenu.value);
        }

        /// <summary>
        /// Resets both levels to 5 and goes full screen at the default size, then records that a
        /// first setting has been made.
        /// </summary>
        void onDefaultClick()
        {
            musicValue = 5.0f;
            UpdateMusicValue(musicValue);

            volumeValue = 5.0f;
            UpdateVolumeValue(volumeValue);

            ChangeScreenOption(DEFAULT_SCREEN, DEFAULT_DISPLAY);
            screenMenu.value = DEFAULT_SCREEN;
            displayMenu.value = DEFAULT_DISPLAY;

            LocalInfo.SetBool("monitorHasFirstSetting", true);
        }

        /// <summary>
        /// After full screen is picked, UpdateScreenValue has set displayValue to DEFAULT_DISPLAY,
        /// so the full-screen path is taken; after windowed is picked, the chosen size is used.
        /// </summary>
        void onConfirmClick()
        {
            UpdateMusicValue(musicValue);
            UpdateVolumeValue(volumeValue);

            ChangeScreenOption(screenValue, displayValue);
            LocalInfo.SetBool("monitorHasFirstSetting", true);
        }
    }
}
