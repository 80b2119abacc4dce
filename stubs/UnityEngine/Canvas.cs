// Stand-in for Unity's canvas types: Canvas and CanvasGroup as state holders, ICanvasRaycastFilter,
// RectTransformUtility's screen-to-rect mapping, and the text layout enums.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    /// <summary>
    /// Alpha and interactable state for a subtree; Selectable.IsInteractable reads interactable from
    /// every group above it.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Maps a screen point into the local space of rect. A canvas without a camera (overlay) has
        /// screen pixels as world units; with a camera the point is put at the rect's depth.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
            {
                return false;
            }
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                float depth = rect.position.z - cam.transform.position.z;
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }
}
