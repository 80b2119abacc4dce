/*
 * A Button that sets its graphic to native size after the base press and release handling, so the
 * graphic matches the size of the sprite the state transition applied.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SpriteSwapButton : Button
{

    private void SetNativeSize()
    {
        MaskableGraphic graphic = gameObject.GetComponent<MaskableGraphic>();
        // Without a MaskableGraphic on the same object, nothing is resized.
        if (graphic != null)
        {
            graphic.SetNativeSize();
        }
    }

    public override void OnPointerDown(PointerEventData data)
    {
        base.OnPointerDown(data);
        SetNativeSize();
    }

    public override void OnPointerUp(PointerEventData data)
    {
        base.OnPointerUp(data);
        SetNativeSize();
    }
}
