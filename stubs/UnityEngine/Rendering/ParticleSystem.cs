// Stand-in for UnityEngine.ParticleSystem: simulates nothing; keeps the module values set on it (modules are views
// that write through to their system, as in Unity).
using System;

namespace UnityEngine
{
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        public MainModule main => new MainModule(this);

        /// <summary>
        /// No particles are spawned in this stub; Unity's Emit spawns 'count' particles, and the
        /// EmitParams overload also applies the given position and velocity.
        /// </summary>
        public void Emit(int count) { }

        public void Emit(EmitParams emitParams, int count) => Emit(count);

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient startColor
            {
                get => Owner.m_StartColor;
                set => Owner.m_StartColor = value;
            }

            private ParticleSystem Owner => m_System ?? throw new NullReferenceException("Do not create your own module instances, get them from a ParticleSystem instance");
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public bool applyShapeToPosition { get; set; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private ParticleSystemGradientMode m_Mode;
            [SerializeField] private Color m_Color;
            [SerializeField] private Gradient m_Gradient;

            public MinMaxGradient(Color color)
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_Color = color;
                m_Gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                m_Mode = ParticleSystemGradientMode.Gradient;
                m_Color = default;
                m_Gradient = gradient;
            }

            public ParticleSystemGradientMode mode
            {
                get => m_Mode;
                set => m_Mode = value;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }
}
