/*
 * Asset storing one gradient and exposing it as a particle-system MinMaxGradient through Unity's
 * implicit conversion.
 */
using UnityEngine;

namespace Data.ColorPresets
{
    [CreateAssetMenu(menuName = "Color Presets/Particle Gradient Preset", fileName = "pgp_")]
    public class ParticleGradientPreset : ScriptableObject
    {
        [SerializeField] private Gradient _gradient = new Gradient();
        public ParticleSystem.MinMaxGradient Gradient => _gradient;
    }
}
