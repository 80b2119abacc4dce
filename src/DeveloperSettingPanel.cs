/*
 * Binds each Toggle under this panel to a boolean config entry named after the toggle's
 * GameObject. Awake loads each toggle's state from Config.Data and hooks later changes to write
 * back, saving to disk only outside the Unity editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeveloperSettingPanel : MonoBehaviourExtend
{
    void Awake()
    {
        ConfigInit();
    }

    private void ConfigInit()
    {
        Toggle[] toggles = GetComponentsInChildren<Toggle>();
        for (int i = 0; i < toggles.Length; i++)
        {
            // A per-iteration copy is needed because every closure would otherwise share the
            // single for-loop variable and see its final value.
            int curi = i;
            toggles[i].onValueChanged.AddListener((bool val) =>
            {
                SetValue(toggles[curi].gameObject.name, val);
            });
            // The listener is already attached here, so a change caused by loading the stored
            // value is written straight back to the config.
            toggles[i].isOn = GetValue(toggles[i].gameObject.name);
        }
    }

    private void SetValue(string argName, bool val)
    {
        Config.Data.SetValue(argName, val);
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
        {
            Config.Save();
        }
    }

    private bool GetValue(string argName)
    {
        // An entry that was never set reads as false; a stored value that is not a bool makes the
        // cast throw.
        object val = Config.Data.GetValue(argName);
        if (val == null)
            return false;
        return (bool)val;
    }
}
