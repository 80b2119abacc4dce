/*
 * Provides an in-game debug panel whose inner showPanel is hidden in Awake and toggled by Switch.
 * Awake records this component in a static slot that GetInstance returns, and Start then wires the
 * controls. The add-currency dropdown lists currencies first and items after, and its click
 * handler uses the selected index to choose between an add-energy message and an add-currency
 * message, both sent through ConnectionManager. The other controls send a fixed order message, set
 * cheat flags on SongData and DanceGlobal, show device info, or disconnect and load the Robot
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class DebugPanel : MonoBehaviour
{

    /// <summary>
    /// Holds the DebugPanel whose Awake ran most recently, so a later instance replaces an earlier
    /// one.
    /// </summary>
    private static DebugPanel instance;

    [SerializeField] private GameObject showPanel;

    [SerializeField] private Image addCurrencyStart;
    [SerializeField] private Dropdown addCurrencyDropDown;
    [SerializeField] private InputField addCurrencyInputField;
    [SerializeField] private Button addCurrencyButton;

    [SerializeField] private Button testButton;
    [SerializeField] private Toggle cheatUnlockSongToggle;
    [SerializeField] private Toggle quickEndSong;

    [SerializeField] private Text deviceTxt;
    [SerializeField] private Button getButton;

    /// <summary>
    /// The dropdown options are built from this array first, so indexes 0 to coinList.Length-1 map
    /// directly onto these currencies.
    /// </summary>
    private CurrencyType[] coinList = {
        CurrencyType.Coin,
        CurrencyType.Diamond
    };

    /// <summary>
    /// These are appended after the currencies, so any dropdown index at or past coinList.Length
    /// falls into the energy branch below.
    /// </summary>
    private ItemType[] itemList = {
        ItemType.Energy
    };

    // Use this for initialization
    void Awake()
    {
        instance = this;

        showPanel.SetActive(false);
    }


    // Use this for initialization
    void Start()
    {
        AddCurrencyInit();
        TestInit();
        GetDeviceInit();
    }

    public static DebugPanel GetInstance()
    {
        return instance;
    }

    public void Switch()
    {
        showPanel.SetActive(!showPanel.activeSelf);
    }

    private void AddCurrencyInit()
    {
        List<string> optionDataList = new List<string>();

        for (int i = 0; i < coinList.Length; i++)
        {
            optionDataList.Add(EnumNameInProtocolHelper.ToServerName(coinList[i]));
        }

        for (int i = 0; i < itemList.Length; i++)
        {
            optionDataList.Add(EnumNameInProtocolHelper.ToServerName(itemList[i]));
        }

        addCurrencyDropDown.AddOptions(optionDataList);

        BasicFunc.AddButtonClickEvent(addCurrencyButton, () =>
        {
            int num;
            // Text that is not an integer stops here and nothing is sent; negative numbers parse
            // and are sent unchanged.
            if (!int.TryParse(addCurrencyInputField.text, out num))
            {
                Debug.LogWarning("invalid number");
                return;
            }

            // Example: with two currencies, index 2 is Energy and lands here; only num is passed,
            // not which item was picked.
            if (addCurrencyDropDown.value >= coinList.Length)
            {
                string msg = AlleRio.MessageHelper.GetInstance().createAddEnergyObject(num);
                ConnectionManager.GetInstance().SendMsg(msg);
            }
            else
            {
                CurrencyType currencyType = coinList[addCurrencyDropDown.value];
                string msg = AlleRio.MessageHelper.GetInstance().createAddCurrencyObject(currencyType, num);
                ConnectionManager.GetInstance().SendMsg(msg);
            }

        });
    }

    private void TestInit()
    {
        // The toggles are reset before their listeners are attached, so this reset does not write
        // to SongData or DanceGlobal.
        cheatUnlockSongToggle.isOn = false;
        quickEndSong.isOn = false;

        BasicFunc.AddButtonClickEvent(testButton, () =>
        {
            string msg = AlleRio.MessageHelper.GetInstance().createApplyOrderObject("External_Diamond_30", "com.zenvalor.External_Diamond_30", 1);
            ConnectionManager.GetInstance().SendMsg(msg);
        });

        cheatUnlockSongToggle.onValueChanged.AddListener(delegate (bool val)
        {
            SongData.GetInstance().cheatUnlockAllSong = val;
            cheatUnlockSongToggle.isOn = val;
        });

        quickEndSong.onValueChanged.AddListener(delegate (bool val)
        {
            AlleRio.DanceGlobal.GetInstance().quickEndSong = val;
            quickEndSong.isOn = val;
        });
    }

    private void GetDeviceInit()
    {
        BasicFunc.AddButtonClickEvent(getButton, () =>
        {
            string device = Umeng.Analytics.GetDeviceInfo();
            deviceTxt.text = device;
            Debug.Log("Umeng DeviceInfo:  " + device);
        });
    }

    public void EnterMultiClientMode()
    {
        ConnectionManager.GetInstance().Disconnect(false);
        // LoadScene here is not additive, and Switch then flips the panel, closing it if it was
        // open.
        SceneManager.LoadScene("Robot");

        Switch();
    }

}
