/*
 * Asset describing one skin variant through read-only properties: its prefab, a tint color that
 * defaults to white, an embedded gradient preset for destruction particles, and whether the model
 * has wheels.
 */
using Data;
using Data.ColorPresets;
using EditorExtensions.Attributes;
using UnityEngine;

namespace Skins
{
    [CreateAssetMenu(menuName = "Skins/Skin Data", fileName = "skinDat_")]
    public class SkinData : IdentifiedObject
    {
        [SerializeField] [RequireInput] private GameObject _prefab;
        
        [SerializeField] private Color _color = Color.white;
        
        [SerializeField] [Embed] [RequireInput] private ParticleGradientPreset _destructionParticlesGradient;
        
        [SerializeField] private bool _hasWheels = true;

        public GameObject Prefab => _prefab;

        public Color Color => _color;

        public ParticleGradientPreset DestructionParticlesGradient => _destructionParticlesGradient;

        public bool HasWheels => _hasWheels;
    }
}
