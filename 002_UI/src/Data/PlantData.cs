/*
 * Asset describing one plant type: its tile and sheaf prefabs, cost, modifiers, icon, gather sound
 * and particle counts, plus a weighted list of plant prefabs. GetPlantPrefab picks one of those
 * prefabs by comparing a roll from 0 to 99 against running totals of the chances.
 */
using System;
using System.Collections.Generic;
using Audio;
using UnityEngine;

namespace Data
{
        [CreateAssetMenu(fileName = "plantData_", menuName = "Plants/Plant Data")]
        public class PlantData : ScriptableObject
        {
                [SerializeField, EditorExtensions.Attributes.UniqueIdentifier] private string _id;

                [SerializeField] private UnityEngine.GameObject _plantTilePrefab;

                [Space, SerializeField] private bool _canBeInclined;

                [SerializeField, EditorExtensions.Attributes.FoldOutStart("Tile Editor Settings", 5)] private List<PlantPrefab> _plantPrefabs = new List<PlantPrefab>();
                [SerializeField] private long _plantCost;

                [SerializeField, EditorExtensions.Attributes.FoldOutEnd] private List<PlantModifier> _plantModifiers = new List<PlantModifier>();

                [Space, SerializeField] private Sprite _uiIcon;

                [Header("Sheafs")]
                [SerializeField] private UnityEngine.GameObject _sheafPrefab;

                [SerializeField] private UnityEngine.GameObject _cartProp;

                [Header("Sounds")]
                [SerializeField] private AudioEvent _gatherSound;

                [Header("FX")]
                [SerializeField] private int _plantParticleQuantity = 1;
                [SerializeField] private int _sheafParticleQuantity = 1;

                public string Id => _id;
                public List<PlantModifier> PlantModifiers => _plantModifiers;
                public long PlantCost => _plantCost;
                public int PlantParticleQuantity => _plantParticleQuantity;
                public int SheafParticleQuantity => _sheafParticleQuantity;
                public GameObject PlantTilePrefab => _plantTilePrefab;
                public Sprite UIIcon => _uiIcon;
                public GameObject SheafPrefab => _sheafPrefab;
                public bool CanBeInclined => _canBeInclined;
                public AudioEvent GatherSound => _gatherSound;

                public GameObject CartProp => _cartProp;
                
                public GameObject GetPlantPrefab()
                {
                        // With a single prefab the roll is skipped. An empty list reaches the
                        // fallback below and throws on index 0.
                        if (_plantPrefabs.Count > 1)
                        {
                                // Integer Range excludes its upper bound, so rolls run from 0 to
                                // 99 and chances act as percentages.
                                int roll = UnityEngine.Random.Range(0, 100);
                                int chance = 0;
                                
                                for (int i = 0; i < _plantPrefabs.Count; i++)
                                {
                                        // Example: chances 70 and 30 give cumulative 70 then 100;
                                        // a roll of 69 picks the first prefab, 70 the second.
                                        chance += _plantPrefabs[i].chance;

                                        if (roll < chance)
                                                return _plantPrefabs[i].plantPrefab;
                                }
                        }

                        // Fallback for when the chances add up to less than the roll: with chances
                        // 50 and 20, a roll of 85 matches neither, so the first prefab is
                        // returned. Entries whose chance starts beyond a running total of 100 are
                        // never picked.
                        return _plantPrefabs[0].plantPrefab;
                }
        }

        [Serializable]
        public class PlantModifier
        {
                /// <summary>
                /// Describes one modifier by its type, with a float range from valueFrom to
                /// valueTo; both bounds default to 0.
                /// </summary>
                public EPlantModifier plantModifierType;

                public float valueFrom = 0f;
                public float valueTo = 0f;
        }
}
