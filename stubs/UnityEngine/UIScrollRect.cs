// Stands in for the Unity engine's UnityEngine.UI.ScrollRect (elastic movement, no inertia): a drag moves
// the content, pulled past an edge it follows the pointer less and less and springs back once released;
// onValueChanged reports the normalized position when it changes. The view is this object's rect.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public bool horizontal = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private bool m_Dragging;
        [NonSerialized] private Vector2 m_ContentStart, m_PointerDelta, m_PrevPosition;
        [NonSerialized] private Vector3 m_Velocity;

        const float Elasticity = 0.1f;

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>0 with the content's bottom at the view's bottom, 1 with its top at the view's top; beyond
        /// while pulled past an edge.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                Edges(out var vMin, out var vMax, out var cMin, out var cMax);
                return Normalized(vMin.y, vMax.y, cMin.y, cMax.y);
            }
            set
            {
                Edges(out var vMin, out var vMax, out var cMin, out var cMax);
                float hidden = (cMax.y - cMin.y) - (vMax.y - vMin.y);
                float delta = vMin.y - value * hidden - cMin.y;
                if (Math.Abs(delta) <= 0.01f) return;
                content.localPosition += new Vector3(0, delta, 0);
                m_Velocity.y = 0;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            m_Dragging = true;
            m_Velocity = Vector3.zero;
            m_ContentStart = content.localPosition;
            m_PointerDelta = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            if (!m_Dragging) OnBeginDrag(eventData);
            m_PointerDelta += eventData.delta;
            Vector2 target = m_ContentStart + new Vector2(horizontal ? m_PointerDelta.x : 0, m_PointerDelta.y);
            SetContent(target);
            // Past an edge the content only goes part of the way the pointer went.
            Edges(out var vMin, out var vMax, out var cMin, out var cMax);
            float ox = horizontal ? Offset(vMin.x, vMax.x, cMin.x, cMax.x) : 0, oy = Offset(vMin.y, vMax.y, cMin.y, cMax.y);
            SetContent(target + new Vector2(ox - Rubber(ox, vMax.x - vMin.x), oy - Rubber(oy, vMax.y - vMin.y)));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (!content) return;
            Edges(out var vMin, out var vMax, out var cMin, out var cMax);
            if (!m_Dragging)
            {
                var offset = new Vector3(horizontal ? Offset(vMin.x, vMax.x, cMin.x, cMax.x) : 0, Offset(vMin.y, vMax.y, cMin.y, cMax.y), 0);
                if (offset != Vector3.zero)
                {
                    Vector3 p = content.localPosition;
                    content.localPosition = Vector3.SmoothDamp(p, p + offset, ref m_Velocity, Elasticity);
                    Edges(out vMin, out vMax, out cMin, out cMax);
                }
                else m_Velocity = Vector3.zero;
            }
            var position = new Vector2(Normalized(vMin.x, vMax.x, cMin.x, cMax.x), Normalized(vMin.y, vMax.y, cMin.y, cMax.y));
            if (position != m_PrevPosition)
            {
                m_PrevPosition = position;
                m_OnValueChanged.Invoke(position);
            }
        }

        void SetContent(Vector2 xy)
        {
            content.localPosition = new Vector3(xy.x, xy.y, content.localPosition.z);
        }

        /// <summary>The view's rect and the content's rect in the view's space; a content smaller than the view
        /// counts as the view's size around its centre, as Unity's ScrollRect does.</summary>
        void Edges(out Vector2 vMin, out Vector2 vMax, out Vector2 cMin, out Vector2 cMax)
        {
            var view = (RectTransform)transform;
            Rect vr = view.rect, cr = content.rect;
            vMin = new Vector2(vr.xMin, vr.yMin);
            vMax = new Vector2(vr.xMax, vr.yMax);
            Vector3 a = view.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMin, cr.yMin, 0)));
            Vector3 b = view.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMax, cr.yMax, 0)));
            cMin = new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
            cMax = new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
            Widen(ref cMin.x, ref cMax.x, vr.width);
            Widen(ref cMin.y, ref cMax.y, vr.height);
        }

        static void Widen(ref float min, ref float max, float size)
        {
            float excess = size - (max - min);
            if (excess <= 0) return;
            min -= excess / 2f;
            max += excess / 2f;
        }

        static float Normalized(float vMin, float vMax, float cMin, float cMax)
        {
            float hidden = (cMax - cMin) - (vMax - vMin);
            if (hidden <= 0.0001f) return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / hidden;
        }

        /// <summary>How far the content must move to be back inside the view on this axis.</summary>
        static float Offset(float vMin, float vMax, float cMin, float cMax)
        {
            if (vMin - cMin < -0.001f) return vMin - cMin;
            if (vMax - cMax > 0.001f) return vMax - cMax;
            return 0;
        }

        static float Rubber(float over, float viewSize)
        {
            if (over == 0 || viewSize <= 0) return 0;
            return (1 - 1 / (Math.Abs(over) * 0.55f / viewSize + 1)) * viewSize * Math.Sign(over);
        }
    }
}
