// Stand-in for UnityEngine.RaycastHit and LayerMask: what a ray query reports, and the layer bit mask queries filter by.
using System;

namespace UnityEngine
{
    public partial struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Normal;

        public Collider collider => m_Collider;
        public Vector3 normal => m_Normal;
    }

    /// <summary>Bit i set = layer i included.</summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }
}
