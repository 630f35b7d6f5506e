// Stand-in for UnityEngine.BoxCollider, SphereCollider and CapsuleCollider: their local shape data and world placement.
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override Vector3 LocalCenter => m_Center;

        internal override bool BuildShape(Vector3 center, Quaternion rotation, Vector3 scale, out WorldShape shape)
        {
            Vector3 half = Vector3.Scale(scale, m_Size) * 0.5f;
            shape = WorldShape.Box(center, rotation, new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)));
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Vector3 LocalCenter => m_Center;

        internal override bool BuildShape(Vector3 center, Quaternion rotation, Vector3 scale, out WorldShape shape)
        {
            // A sphere stays round: the largest scale axis sets its size.
            float grow = Math.Max(scale.x, Math.Max(scale.y, scale.z));
            shape = WorldShape.Sphere(center, Math.Abs(m_Radius) * grow);
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        public float radius { get => m_Radius; set => m_Radius = value; }
        /// <summary>Full length along the capsule's axis, end caps included.</summary>
        public float height { get => m_Height; set => m_Height = value; }
        /// <summary>The local axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get => m_Direction; set => m_Direction = value; }

        /// <summary>
        /// Unlike Unity's CapsuleCollider, this stub has no public center property. The serialized
        /// m_Center is reached only through LocalCenter, so scripts cannot read or set a capsule's
        /// centre.
        /// </summary>
        internal override Vector3 LocalCenter => m_Center;

        internal override bool BuildShape(Vector3 center, Quaternion rotation, Vector3 scale, out WorldShape shape)
        {
            int axis = m_Direction == 0 ? 0 : m_Direction == 2 ? 2 : 1;
            Vector3 localAxis = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            float along = axis == 0 ? scale.x : axis == 1 ? scale.y : scale.z;
            float across = axis == 0 ? Math.Max(scale.y, scale.z) : axis == 1 ? Math.Max(scale.x, scale.z) : Math.Max(scale.x, scale.y);
            float r = Math.Abs(m_Radius) * across;
            float halfCore = Math.Max(Math.Abs(m_Height) * along * 0.5f - r, 0f);
            Vector3 offset = (rotation * localAxis) * halfCore;
            shape = WorldShape.Capsule(center - offset, center + offset, r);
            return true;
        }
    }
}
