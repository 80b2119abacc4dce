/*
 * Keeps its registered ToggleButtons in a list; TurnOn switches the given button on and every
 * other one off through ChangeStateByGroup, in registration order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleButtonGroup : MonoBehaviour
{

    private List<ToggleButton> toggles = new List<ToggleButton>();

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RegisterToggleButton(ToggleButton toggle)
    {
        // There is no duplicate check, so a button registered twice gets ChangeStateByGroup twice
        // per TurnOn, and each Remove drops one entry.
        toggles.Add(toggle);
    }
    public void UnregisterToggleButton(ToggleButton toggle)
    {
        toggles.Remove(toggle);
    }

    public void TurnOn(ToggleButton toggle)
    {
        for (int i = 0; i < toggles.Count; ++i)
        {
            if (toggles[i] == toggle)
            {
                toggles[i].ChangeStateByGroup(true);
            }
            else
            {
                toggles[i].ChangeStateByGroup(false);
            }
        }
    }


}
