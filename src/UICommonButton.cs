/*
 * Base for buttons that can be disabled with a colour change. Disable flips the cached
 * Selectable's interactable flag and calls ChangeTheBGToGray or ChangeTheBGToColor, which
 * subclasses override to restyle the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICommonButton : MonoBehaviour
{
    private Selectable selectableObject;

    public Selectable GetSelectable()
    {
        // The lookup happens on first use; if no Selectable exists, the field stays null and the
        // lookup is repeated on the next call.
        if (selectableObject == null)
        {
            selectableObject = gameObject.GetComponent<Selectable>();
        }

        return selectableObject;
    }

	// Use this for initialization
	protected virtual void Awake ()
    {
		
	}

    // Use this for initialization
    protected virtual void Start()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void Disable(bool val)
    {
        // This returns early when the button is already in the requested state, so the colour
        // hooks run only on a real change; e.g. Disable(true) on a non-interactable button does
        // nothing.
        if (GetSelectable().interactable == (!val))
        {
            return;
        }

        GetSelectable().interactable = (!val);
        if (val)
        {
            ChangeTheBGToGray();
        }
        else
        { 
            ChangeTheBGToColor();
        }

    }

    protected virtual void ChangeTheBGToGray()
    {
    }


    protected virtual void ChangeTheBGToColor()
    {
    }

}
