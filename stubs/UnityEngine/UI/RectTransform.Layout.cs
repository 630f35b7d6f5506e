// Stand-in for the layout members of UnityEngine.RectTransform and for RectTransformUtility: a rectangle around the
// pivot, sized by sizeDelta plus the stretch between the anchors inside the parent's rectangle. No layout pass runs.
namespace UnityEngine
{
    public partial class RectTransform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => m_AnchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => m_AnchorMax = value;
        }

        /// <summary>The rectangle's size minus the part that comes from stretching between the anchors.</summary>
        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        /// <summary>The pivot's offset from the anchor point inside the parent. Kept in the Transform's local position
        /// (x, y), so setting either one moves the other, and Instantiate keeps it with the local position.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                Vector2 reference = AnchorReference();
                return new Vector2(local.x - reference.x, local.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space: its corner is at minus pivot times size.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 Size()
        {
            Vector2 size = m_SizeDelta;
            if (parent is RectTransform p)
            {
                Vector2 parentSize = p.Size();
                size.x += parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
                size.y += parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
            }
            return size;
        }

        // Where the anchored position is measured from, in the parent's local space: the point between the anchors
        // that matches the pivot, inside the parent's rectangle (the parent's own origin for a non-UI parent).
        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(pr.xMin + ax * pr.width, pr.yMin + ay * pr.height);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Maps a screen point onto the rectangle's plane, in its local space. With no camera (an overlay canvas)
        /// screen pixels are world units, so the point is taken straight into the rectangle's space. With a camera, the
        /// camera's view ray through the point is met with the rectangle's plane; false if it runs parallel to it.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (cam == null)
            {
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                Vector3 near = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
                Vector3 far = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.farClipPlane));
                Vector3 dir = far - near;
                Vector3 normal = rect.rotation * Vector3.forward;
                float denom = Vector3.Dot(dir, normal);
                if (Mathf.Abs(denom) < 1e-9f) return false;
                float t = Vector3.Dot(rect.position - near, normal) / denom;
                world = near + dir * t;
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
