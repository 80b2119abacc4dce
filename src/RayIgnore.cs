/*
 * Rejects every canvas raycast at this object, so UI pointer events pass through it.
 */
using UnityEngine;

public class RayIgnore : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
