// Stand-in for UnityEngine.Collider (and the type-only Collider2D): enabled, isTrigger, world bounds, attached body.
namespace UnityEngine
{
    public partial class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public Collider() { Physics.Register(this); }

        /// <summary>A disabled collider takes no part in queries or trigger messages.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        /// <summary>World-aligned box around the collider; empty when it is disabled or its object inactive.</summary>
        public Bounds bounds
        {
            get
            {
                if (!IsLive || !TryGetWorldShape(out WorldShape s)) return new Bounds(Vector3.zero, Vector3.zero);
                return new Bounds((s.Min + s.Max) * 0.5f, s.Max - s.Min);
            }
        }

        /// <summary>The Rigidbody on this collider's object, else on its nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    foreach (var c in t.gameObject.ComponentList)
                        if (c is Rigidbody rb && !rb.m_Destroyed) return rb;
                return null;
            }
        }

        /// <summary>Alive, on an object, enabled, and the object active in the hierarchy.</summary>
        internal bool IsLive => !m_Destroyed && m_GameObject != null && m_Enabled && m_GameObject.activeInHierarchy;

        /// <summary>The collider's shape placed by its transform (position, rotation, lossy scale).</summary>
        internal bool TryGetWorldShape(out WorldShape shape)
        {
            Transform t = transform;
            if (t == null) { shape = default; return false; }
            Vector3 p = LocalCenter;
            Quaternion r = Quaternion.identity;
            Vector3 s = Vector3.one;
            for (; t != null; t = t.parent)
            {
                Quaternion lr = t.localRotation;
                Vector3 ls = t.localScale;
                p = lr * Vector3.Scale(ls, p) + t.localPosition;
                r = lr * r;
                s = Vector3.Scale(ls, s);
            }
            return BuildShape(p, r, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)), out shape);
        }

        internal virtual Vector3 LocalCenter => Vector3.zero;

        /// <summary>Builds the world shape from the centre's world point, the world rotation and the absolute lossy scale.</summary>
        internal virtual bool BuildShape(Vector3 center, Quaternion rotation, Vector3 scale, out WorldShape shape)
        {
            shape = default;
            return false;
        }
    }

    public partial class Collider2D : Behaviour { }
}
