/*
 * Serializable description of one level: its world prefab, plant lists, bot count and an optional
 * skin group that the level unlocks.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using Skins;
using UnityEngine;

namespace Data.Levels
{
        [System.Serializable]
        public class LevelData
        {
                [SerializeField, Space] private SkinGroup _skinGroupToUnlock;
                [SerializeField, HideInInspector] private bool _hasSkinGroupToUnlock;
                
                public string LevelId;

                public GameObject levelWorldPrefab;

                public List<LevelPlantInfo> levelPlants = new List<LevelPlantInfo>();
                [Space]
                public List<UnlockPlantInfo> unlockPlants = new List<UnlockPlantInfo>();

                [Auto] public float ChancesSum;

                public int botsCount;

                public SkinGroup SkinGroupToUnlock => _skinGroupToUnlock;
                public bool HasSkinGroupToUnlock => _hasSkinGroupToUnlock;

                /// <summary>
                /// Joins the prefab name and the level id with an underscore, so a prefab named
                /// "Farm" and id "3" give "Farm_3". A missing prefab throws here.
                /// </summary>
                public string CombinedName => $"{levelWorldPrefab.name}_{LevelId}";
        }
}
