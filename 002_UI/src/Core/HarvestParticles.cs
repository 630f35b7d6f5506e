/*
 * Emits harvest particles at a world position, using a particle system chosen by plant type. Awake
 * builds a lookup from the inspector list of plant and emitter pairs. OnHarvest finds the emitter
 * for the given plant and emits that plant's particle count, using the sheaf count when isSheaf is
 * true.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;

namespace Core
{
        public class HarvestParticles : MonoBehaviour
        {
                [SerializeField] private Transform m_Root;

                [SerializeField] private List<PlantSettings> m_PlantEmitters = new List<PlantSettings>();
                
                private readonly Dictionary<PlantData, PlantSettings> _lookup = new Dictionary<PlantData, PlantSettings>();

                private ParticleSystem.EmitParams _emitArgs;

                private void Awake()
                {
                        // A later entry with the same plant replaces an earlier one, and an entry
                        // without a plant asset makes the dictionary throw on its null key.
                        foreach (var emitter in m_PlantEmitters)
                                _lookup[emitter.PlantData] = emitter;
                }

                public void OnHarvest(PlantData data, Vector3 pos, bool isSheaf)
                {
                        // Plants without a configured emitter are skipped silently.
                        if (!_lookup.TryGetValue(data, out var settings))
                                return;

                        // The emit parameters are a reused field, so each call overwrites position
                        // and velocity before emitting. Applying the shape spreads particles by
                        // the emitter's shape around pos.
                        _emitArgs.position = pos;
                        _emitArgs.applyShapeToPosition = true;
                        
                        _emitArgs.velocity = m_Root.up;
                        
                        settings.Emitter.Emit(_emitArgs, isSheaf ? data.SheafParticleQuantity : data.PlantParticleQuantity);
                }
        }

        [System.Serializable]
        public class PlantSettings
        {
                public PlantData PlantData;
                public ParticleSystem Emitter;
        }
}
