// Stand-in for UnityEngine.Physics (first part: the trigger pass the player loop calls each frame).
namespace UnityEngine
{
    public static partial class Physics
    {
        /// <summary>One physics step: trigger messages between overlapping colliders.</summary>
        internal static void Step() { }
    }

    public partial class Collider : Component { }
    public partial class Collider2D : Behaviour { }

    public partial struct RaycastHit
    {
        internal Collider m_Collider;
        public Collider collider => m_Collider;
    }
}
