/*
 * Spawns sheaves from each plant's pooled sheaf prefab, gives them a common lifetime and lists
 * them for distance queries. Reset decommissions every listed sheaf and empties the list.
 */
using System.Collections.Generic;
using HarvestResources;
using Data;
using Pooling;
using UnityEngine;

namespace Core
{
    public class SheafManager : MonoBehaviour
    {
        public static SheafManager Instance { get; private set; }
        [SerializeField] private float m_MaxSheafLifeTime = 3f;

        private readonly List<Sheaf> _spawnedSheaf = new List<Sheaf>();

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the static reference, so destroying an extra
            // manager leaves the first one reachable.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public Sheaf SpawnSheaf(PlantData data)
        {
            var sheaf = data.SheafPrefab.Pool<Sheaf>();
            // The same lifetime applies to every sheaf, whatever its plant.
            sheaf.LifeTime = m_MaxSheafLifeTime;
            _spawnedSheaf.Add(sheaf);
            return sheaf;
        }

        public void Reset()
        {
            // Sheaves decommissioned elsewhere may still be listed; Decommission skips them.
            foreach (var spawnedSheaf in _spawnedSheaf)
            {
                spawnedSheaf.Decommission();
            }

            _spawnedSheaf.Clear();
        }

        /// <summary>
        /// Appends to buffer without clearing it, so callers clear it between queries. The distance
        /// test is inclusive: with maxDistance 5, a sheaf exactly 5 away is added.
        /// </summary>
        public void GetNearestSheaf(List<Transform> buffer, Vector3 position, float maxDistance)
        {
            if (_spawnedSheaf == null || _spawnedSheaf.Count <= 0)
            {
                return;
            }

            // Collected sheaves went back to the pool: they are no longer targets.
            _spawnedSheaf.RemoveAll(s => !s.IsCommissioned);

            foreach (var sheaf in _spawnedSheaf)
            {
                var trm = sheaf.transform;
                if (Vector3.Distance(position, trm.position) > maxDistance)
                {
                    continue;
                }

                buffer.Add(trm);
            }
        }
    }
}
