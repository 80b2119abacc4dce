/*
 * Shows a selectable UI element as on or off by toggling a normal panel and a highlight panel and
 * enabling the matching graphic lists. Awake caches the Image on each panel and the Button on this
 * object. When overrideButtonImage is set, updateStatus also points the button's target graphic at
 * the visible panel's Image, so the button's color transitions act on that Image.
 * checkUIValidation declares the components this setup needs. Every status update ends by calling
 * customSatusUpdate with this instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionStatus : MonoBehaviourUICheckable{

    [SerializeField]
    GameObject normalPanel;
    [SerializeField]
    GameObject highLightPanel;
    [SerializeField]
    Graphic[] normalGraphics;
    [SerializeField]
    Graphic[] highLightGraphics;

    [SerializeField]
    bool overrideButtonImage;

    public delegate void CustomStatusUpdate(SelectionStatus theChanged);

    public enum ToggleState
    {
        OFF,
        ON,
        CONFIRM
    }

    bool _isOn;

    public CustomStatusUpdate customSatusUpdate;

    protected Image normalPanelImage;
    protected Image highLightPanelImage;
    protected Button button;

    protected override UICheck checkUIValidation(UICheck uiCheck)
    {
        base.checkUIValidation(uiCheck);
        // The override path needs a Button on this object and an Image on both panels, because
        // updateStatus assigns those Images as the button's target graphic.
        if (overrideButtonImage)
        {
            uiCheck
                .hasComponent<Button>("Button")
                .contains(checkUI(highLightPanel).hasComponent<Image>("Image"), "highLightPanel")
                .contains(checkUI(normalPanel).hasComponent<Image>("Image"), "normalPanel")
                .containsAll(highLightGraphics)
                .containsAll(normalGraphics);
        }
        else
        {
            uiCheck
                .containsAll(highLightGraphics)
                .containsAll(normalGraphics);
        }
        
        return uiCheck;

    }

    #region monobehavior
    public bool isSelected
    {
        get
        {
            return _isOn;
        }
    }

	protected virtual void Awake () {
        if (normalPanel != null)
        {
            normalPanelImage = normalPanel.GetComponent<Image>();
        }
        if (highLightPanel != null)
        {
            highLightPanelImage = highLightPanel.GetComponent<Image>();
        }
        button = GetComponent<Button>();
        

    }

    void Start()
    {
        // Applies the initial off state, because SetSelected returns early when asked for the
        // value already held.
        updateStatus();
    }

    void OnDestroy()
    {

    }

    public virtual void SetSelected(bool val)
    {
        // Skipping repeated values also keeps customSatusUpdate from firing when nothing changed.
        if (isSelected == val) {
            //ignore the setting
            //it has been set to the same status as the original setting
            return;
        }
        _isOn = val;

        updateStatus();        
    }

    protected void updateStatus()
    {
        // Null panels are skipped, while the graphic arrays are iterated without such a check.
        if (normalPanel != null)
        {
            normalPanel.SetActive(!_isOn);
        }

        if (highLightPanel != null)
        {
            highLightPanel.SetActive(_isOn);
        }

        foreach (var normalGraphic in normalGraphics )
        {
            normalGraphic.enabled = !_isOn;
        }

        foreach (var graphic in highLightGraphics)
        {
            graphic.enabled = _isOn;
        }

        // If overrideButtonImage is set but a panel has no Image, the button's target graphic
        // becomes null.
        if (button != null && overrideButtonImage)
        {
            if (_isOn)
            {
                button.targetGraphic = highLightPanelImage;
            }
            else
            {
                button.targetGraphic = normalPanelImage;
            }
        }

        if (customSatusUpdate != null)
        {
            customSatusUpdate(this);
        }
    }

	void Update () {
	
	}
    #endregion
}
