// Stand-in for UnityEngine.Rigidbody and ForceMode: simple ballistic motion (velocity, gravity, a ground at y = 0) and impulses.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;

        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;   // world axis, radians per second

        public Rigidbody() { Physics.Register(this); }

        public float mass { get => m_Mass; set => m_Mass = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }

        /// <summary>A kinematic body is moved only through its transform; it keeps no velocity and takes no forces.</summary>
        public bool isKinematic
        {
            get => m_IsKinematic;
            set
            {
                m_IsKinematic = value;
                if (value) { m_Velocity = Vector3.zero; m_AngularVelocity = Vector3.zero; }
            }
        }

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }

        /// <summary>Pushes the body away from 'explosionPosition' (lowered by upwardsModifier, which lifts the push),
        /// fading linearly to nothing at 'explosionRadius'; bodies farther away are untouched. Applied as a force
        /// over one fixed step.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
        {
            if (m_IsKinematic) return;
            Vector3 position = transform.position;
            float distance = (position - explosionPosition).magnitude;
            float falloff = 1f;
            if (explosionRadius > 0f)
            {
                if (distance > explosionRadius) return;
                falloff = 1f - distance / explosionRadius;
            }
            Vector3 from = explosionPosition;
            from.y -= upwardsModifier;
            Vector3 away = position - from;
            away = away.sqrMagnitude > 1e-10f ? away.normalized : Vector3.up;
            m_Velocity += VelocityChange(away * (explosionForce * falloff), ForceMode.Force);
        }

        /// <summary>Spins the body; the body's mass stands in for its inertia.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            m_AngularVelocity += VelocityChange(torque, mode);
        }

        private Vector3 VelocityChange(Vector3 amount, ForceMode mode)
        {
            float m = m_Mass > 1e-7f ? m_Mass : 1e-7f;
            switch (mode)
            {
                case ForceMode.Force: return amount * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / m;
                default: return amount;
            }
        }

        /// <summary>One step of motion: gravity, then position and rotation; reaching the ground (y = 0) while
        /// going down stops the body.</summary>
        internal void Integrate(float dt)
        {
            Vector3 v = m_Velocity;
            if (m_UseGravity) v.y += Physics.GravityY * dt;
            bool spinning = m_AngularVelocity.sqrMagnitude > 0f;
            if (v.sqrMagnitude <= 0f && !spinning) { m_Velocity = v; return; }

            Transform t = transform;
            Vector3 from = t.position;
            Vector3 to = from + v * dt;
            if (v.y < 0f && to.y <= 0f)
            {
                to.y = Math.Min(from.y, 0f);
                v = Vector3.zero;
                m_AngularVelocity = Vector3.zero;
                spinning = false;
            }
            m_Velocity = v;
            t.position = to;
            if (spinning)
            {
                float rate = m_AngularVelocity.magnitude;
                t.rotation = Quaternion.AngleAxis(rate * dt * Mathf.Rad2Deg, m_AngularVelocity / rate) * t.rotation;
            }
        }
    }
}
