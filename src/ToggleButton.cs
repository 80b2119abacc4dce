/*
 * A toggle driven by a Button click. On its own it flips its selected state; inside a
 * ToggleButtonGroup it asks the group to turn it on, and the group then calls ChangeStateByGroup
 * on every member. onSetOn reports the state after every SetSelected, while onToggleClick reports
 * ON, CONFIRM or OFF only for changes made by the group. Registration happens in Start or
 * SetToggleButtonGroup and is undone in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ToggleButton : SelectionStatus
{

    public delegate void ToggleClickDelegate(ToggleState state);

    [SerializeField] ToggleButtonGroup toggleButtonGroup = null;

    [SerializeField] bool defaultOn = false;

    public ToggleClickDelegate onToggleClick;

    public BasicDelegateV<bool> onSetOn;

    public void SetToggleButtonGroup(ToggleButtonGroup toggleButtonGroup){
        this.toggleButtonGroup = toggleButtonGroup;

        // A null group puts the button in standalone mode, where each click flips its own state.
        if (toggleButtonGroup != null)
        {
            toggleButtonGroup.RegisterToggleButton(this);
        }
    }

    // Use this for initialization
    protected virtual void Awake()
    {


        button = gameObject.GetComponent<Button>();
        if (button == null)
        {
            button = gameObject.AddComponent<Button>();
        }
    }

    // Use this for initialization
    void Start()
    {

        updateStatus();
        if (toggleButtonGroup != null)
        {
            toggleButtonGroup.RegisterToggleButton(this);
        }

        // In a group, a click always goes through TurnOn, so clicking a selected member again
        // confirms it rather than turning it off.
        BasicFunc.AddButtonClickEvent(button, () =>
        {
            if (toggleButtonGroup != null)
            {
                toggleButtonGroup.TurnOn(this);
            }
            else
            {
                SetSelected(!isSelected);
            }
        });


        // defaultOn calls SetSelected directly, so onSetOn fires but onToggleClick does not, and
        // other group members are not turned off.
        if (defaultOn)
        {
            SetSelected(true);
        }
    }


    void OnDestroy()
    {
        if (toggleButtonGroup != null)
        {
            toggleButtonGroup.UnregisterToggleButton(this);
        }
    }


    public override void SetSelected(bool val)
    {
        base.SetSelected(val);

        if (onSetOn != null)
        {
            onSetOn(isSelected);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }


    public void ChangeStateByGroup(bool val)
    {
        // The old state is captured before SetSelected so it can be compared with the new one.
        // Example: clicking a selected member gives CONFIRM, clicking an unselected member gives
        // ON, the member that was on gets OFF, and members that stay off raise nothing.
        bool cur = isSelected;
        bool now = val;

        SetSelected(val);


        //off->on
        if (cur == false)
        {
            if (now == true && onToggleClick != null)
            {
                onToggleClick(ToggleState.ON);
            }
        }

        //on->confirm
        if (cur == true)
        {
            if (now == true && onToggleClick != null)
            {
                onToggleClick(ToggleState.CONFIRM);
            }
        }

        //on->off
        if (cur == true && now == false && onToggleClick != null)
        {
            onToggleClick(ToggleState.OFF);
        }
    }
}
