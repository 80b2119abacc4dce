// Stand-in for Unity's ScrollRect: dragging and the wheel move content's anchoredPosition along the
// enabled axes; after a release the velocity carries on with inertia and decays each frame; Clamped and
// Elastic keep the content over the view (content taken as a child of the view, scale 1). Positions use
// screen pixels as canvas units. onValueChanged reports normalizedPosition when the content moves.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1.0f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;
        private bool m_Dragging;
        private Vector2 m_PointerStartCursor;
        private Vector2 m_ContentStartPosition;
        private Vector2 m_PrevPosition;
        private bool m_HasPrev;

        // Content and view edges in the view's local space.
        private float m_ViewMinX, m_ViewMinY, m_ViewMaxX, m_ViewMaxY;
        private float m_ContentMinX, m_ContentMinY, m_ContentMaxX, m_ContentMaxY;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }

        /// <summary>0 shows the content's left edge, 1 its right edge.</summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                float hidden = (m_ContentMaxX - m_ContentMinX) - (m_ViewMaxX - m_ViewMinX);
                // Only a content no larger than the view counts as fitting; Unity also treats a
                // content size approximately equal to the view's (Mathf.Approximately) as fitting.
                if (hidden <= 0f)
                {
                    return m_ViewMinX > m_ContentMinX ? 1f : 0f;
                }
                return (m_ViewMinX - m_ContentMinX) / hidden;
            }
            set
            {
                UpdateBounds();
                float hidden = (m_ContentMaxX - m_ContentMinX) - (m_ViewMaxX - m_ViewMinX);
                float shift = (m_ViewMinX - value * hidden) - m_ContentMinX;
                if (m_Content != null && Math.Abs(shift) > 0.01f)
                {
                    Vector2 pos = m_Content.anchoredPosition;
                    m_Content.anchoredPosition = new Vector2(pos.x + shift, pos.y);
                    m_Velocity = new Vector2(0f, m_Velocity.y);
                }
            }
        }

        /// <summary>0 shows the content's bottom edge, 1 its top edge.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                float hidden = (m_ContentMaxY - m_ContentMinY) - (m_ViewMaxY - m_ViewMinY);
                if (hidden <= 0f)
                {
                    return m_ViewMinY > m_ContentMinY ? 1f : 0f;
                }
                return (m_ViewMinY - m_ContentMinY) / hidden;
            }
            set
            {
                UpdateBounds();
                float hidden = (m_ContentMaxY - m_ContentMinY) - (m_ViewMaxY - m_ViewMinY);
                float shift = (m_ViewMinY - value * hidden) - m_ContentMinY;
                if (m_Content != null && Math.Abs(shift) > 0.01f)
                {
                    Vector2 pos = m_Content.anchoredPosition;
                    m_Content.anchoredPosition = new Vector2(pos.x, pos.y + shift);
                    m_Velocity = new Vector2(m_Velocity.x, 0f);
                }
            }
        }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            m_HasPrev = false;
            base.OnDisable();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            m_PointerStartCursor = eventData.position;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            Vector2 pointerDelta = eventData.position - m_PointerStartCursor;
            Vector2 position = m_ContentStartPosition + pointerDelta;
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position = position + offset;
            if (m_MovementType == MovementType.Elastic)
            {
                float x = offset.x != 0f ? position.x - RubberDelta(offset.x, m_ViewMaxX - m_ViewMinX) : position.x;
                float y = offset.y != 0f ? position.y - RubberDelta(offset.y, m_ViewMaxY - m_ViewMinY) : position.y;
                position = new Vector2(x, y);
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            m_Dragging = false;
        }

        /// <summary>The wheel moves the content by scrollDelta (up scrolls the content down), on one axis
        /// when only one is enabled.</summary>
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null)
            {
                return;
            }
            float dx = data.scrollDelta.x;
            float dy = -data.scrollDelta.y;
            if (m_Vertical && !m_Horizontal)
            {
                if (Math.Abs(dx) > Math.Abs(dy))
                {
                    dy = dx;
                }
                dx = 0f;
            }
            if (m_Horizontal && !m_Vertical)
            {
                if (Math.Abs(dy) > Math.Abs(dx))
                {
                    dx = dy;
                }
                dy = 0f;
            }
            Vector2 position = m_Content.anchoredPosition + new Vector2(dx * m_ScrollSensitivity, dy * m_ScrollSensitivity);
            if (m_MovementType == MovementType.Clamped)
            {
                position = position + CalculateOffset(position - m_Content.anchoredPosition);
            }
            SetContentAnchoredPosition(position);
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 current = m_Content.anchoredPosition;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && deltaTime > 0f && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                float vx = m_Velocity.x;
                float vy = m_Velocity.y;
                float x = StepAxis(current.x, offset.x, ref vx, deltaTime);
                float y = StepAxis(current.y, offset.y, ref vy, deltaTime);
                m_Velocity = new Vector2(vx, vy);
                Vector2 position = new Vector2(x, y);
                if (m_MovementType == MovementType.Clamped)
                {
                    position = position + CalculateOffset(position - current);
                }
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && deltaTime > 0f && m_HasPrev)
            {
                Vector2 moved = m_Content.anchoredPosition - m_PrevPosition;
                float t = Math.Min(1f, deltaTime * 10f);
                m_Velocity = new Vector2(m_Velocity.x + (moved.x / deltaTime - m_Velocity.x) * t, m_Velocity.y + (moved.y / deltaTime - m_Velocity.y) * t);
            }
            // Only a change of anchoredPosition raises onValueChanged here, and the first frame
            // just records the position; Unity also raises it when the view's or content's bounds
            // change while the position stays put.
            if (!m_HasPrev || m_Content.anchoredPosition != m_PrevPosition)
            {
                if (m_HasPrev)
                {
                    m_OnValueChanged.Invoke(normalizedPosition);
                }
                m_PrevPosition = m_Content.anchoredPosition;
                m_HasPrev = true;
            }
        }

        /// <summary>One frame on one axis: an elastic overshoot springs back, otherwise inertia decays the speed.</summary>
        private float StepAxis(float position, float offset, ref float speed, float deltaTime)
        {
            if (m_MovementType == MovementType.Elastic && offset != 0f)
            {
                // Each frame closes a fixed share of the overshoot, 1 - e^(-deltaTime/elasticity),
                // and zeroes the speed; an elasticity of 0 or less snaps back at once. Example:
                // elasticity 0.1 and deltaTime 0.0167 close about 15% of the gap per frame. Unity
                // instead runs Mathf.SmoothDamp over the elasticity time, keeps the speed between
                // frames and triples the time right after a wheel scroll.
                float k = m_Elasticity > 0f ? 1f - (float)Math.Exp(-deltaTime / m_Elasticity) : 1f;
                speed = 0f;
                return position + offset * k;
            }
            if (m_Inertia)
            {
                speed *= (float)Math.Pow(m_DecelerationRate, deltaTime);
                if (Math.Abs(speed) < 1f)
                {
                    speed = 0f;
                }
                return position + speed * deltaTime;
            }
            speed = 0f;
            return position;
        }

        private void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 current = m_Content.anchoredPosition;
            if (!m_Horizontal)
            {
                position = new Vector2(current.x, position.y);
            }
            if (!m_Vertical)
            {
                position = new Vector2(position.x, current.y);
            }
            if (position != current)
            {
                m_Content.anchoredPosition = position;
            }
        }

        private static float RubberDelta(float overStretching, float viewSize)
        {
            if (viewSize <= 0f)
            {
                return 0f;
            }
            float sign = Math.Sign(overStretching);
            return (1f - (1f / ((Math.Abs(overStretching) * 0.55f / viewSize) + 1f))) * viewSize * sign;
        }

        /// <summary>How far the content, moved by delta, must shift back to cover the view.</summary>
        private Vector2 CalculateOffset(Vector2 delta)
        {
            if (m_MovementType == MovementType.Unrestricted || m_Content == null)
            {
                return Vector2.zero;
            }
            UpdateBounds();
            float ox = 0f;
            float oy = 0f;
            // Any gap, however small, yields an offset here; Unity treats gaps of up to 0.001
            // units on either edge as none.
            if (m_Horizontal)
            {
                float min = m_ContentMinX + delta.x;
                float max = m_ContentMaxX + delta.x;
                if (min > m_ViewMinX)
                {
                    ox = m_ViewMinX - min;
                }
                else if (max < m_ViewMaxX)
                {
                    ox = m_ViewMaxX - max;
                }
            }
            if (m_Vertical)
            {
                float min = m_ContentMinY + delta.y;
                float max = m_ContentMaxY + delta.y;
                if (max < m_ViewMaxY)
                {
                    oy = m_ViewMaxY - max;
                }
                else if (min > m_ViewMinY)
                {
                    oy = m_ViewMinY - min;
                }
            }
            return new Vector2(ox, oy);
        }

        /// <summary>
        /// Places the content's rect in the view from its anchors, pivot and anchoredPosition; content
        /// smaller than the view is widened around its pivot, as in Unity.
        /// </summary>
        private void UpdateBounds()
        {
            RectTransform view = viewRect;
            if (view == null)
            {
                return;
            }
            Rect viewBounds = view.rect;
            m_ViewMinX = viewBounds.xMin;
            m_ViewMinY = viewBounds.yMin;
            m_ViewMaxX = viewBounds.xMax;
            m_ViewMaxY = viewBounds.yMax;
            // With no content, the content bounds are set equal to the view's, so nothing
            // overshoots. Unity uses an empty box at the origin instead.
            if (m_Content == null)
            {
                m_ContentMinX = m_ViewMinX;
                m_ContentMinY = m_ViewMinY;
                m_ContentMaxX = m_ViewMaxX;
                m_ContentMaxY = m_ViewMaxY;
                return;
            }
            RectTransform parent = m_Content.parent as RectTransform;
            Rect parentRect = parent != null ? parent.rect : viewBounds;
            Vector2 pivot = m_Content.pivot;
            Vector2 anchorMin = m_Content.anchorMin;
            Vector2 anchorMax = m_Content.anchorMax;
            Rect contentRect = m_Content.rect;
            Vector2 anchored = m_Content.anchoredPosition;
            // The pivot is placed from the parent rect, anchors, pivot and anchoredPosition, so
            // rotation and scale are ignored. Unity maps the content's world corners into the
            // view's local space, where both count.
            float pivotX = parentRect.xMin + parentRect.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x) + anchored.x;
            float pivotY = parentRect.yMin + parentRect.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y) + anchored.y;
            float width = contentRect.width;
            float height = contentRect.height;
            float viewWidth = m_ViewMaxX - m_ViewMinX;
            float viewHeight = m_ViewMaxY - m_ViewMinY;
            float centerX = pivotX + (0.5f - pivot.x) * width;
            float centerY = pivotY + (0.5f - pivot.y) * height;
            if (viewWidth > width)
            {
                centerX -= (viewWidth - width) * (pivot.x - 0.5f);
                width = viewWidth;
            }
            if (viewHeight > height)
            {
                centerY -= (viewHeight - height) * (pivot.y - 0.5f);
                height = viewHeight;
            }
            m_ContentMinX = centerX - width * 0.5f;
            m_ContentMaxX = centerX + width * 0.5f;
            m_ContentMinY = centerY - height * 0.5f;
            m_ContentMaxY = centerY + height * 0.5f;
        }
    }
}
