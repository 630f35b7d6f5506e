/*
 * Fills a level's map with plant tiles and answers bounds queries through BoundsManager.
 * GenerateField gives each of the level's plants one randomly chosen spawn group and fills the
 * remaining groups with random plants of the level. It then announces the set of placed plants
 * through the Hub and reads the bot count for the current level.
 */
using System.Collections.Generic;
using Data;
using GM;
using UnityEngine;

namespace Core
{
    public class PlayField : MonoBehaviour
    {
        [System.Serializable]
        public class PlantsSpawnDot
        {
            public Transform spawnDot;
            public float angle;
        }

        [System.Serializable]
        public class GroupPlantsSpawnDots
        {
            [SerializeField] private Transform _autoAssignFrom;

            [Space]
            public List<PlantsSpawnDot> spawnDots = new List<PlantsSpawnDot>();
        }

        [SerializeField] private List<Transform> harvesterSpawnDots;

        [SerializeField] private List<GroupPlantsSpawnDots> groupsPlantsSpawnDots =
            new List<GroupPlantsSpawnDots>();

        [SerializeField] private BoundsManager m_Bounds;

        private readonly HashSet<PlantData> _spawnedPlants = new HashSet<PlantData>();
        /// <summary>
        /// Static and cleared in every SetupPlants call, so it holds only the groups that are still
        /// free during one call.
        /// </summary>
        private static readonly List<GroupPlantsSpawnDots> Buffer = new List<GroupPlantsSpawnDots>();

        public List<Transform> HarvesterSpawnDots => harvesterSpawnDots;
        public int AICount { get; private set; }

        public void GenerateField(LevelsSettings levelsSettings)
        {
            SetupPlants(levelsSettings);
            AICount = levelsSettings.GetLevelData(IngameManager.Instance.CurrentLevelId).botsCount;
        }

        public bool CheckPointInBounds(Vector3 pos, float radius, out Vector3 fixedPos)
        {
            return m_Bounds.CheckPointInBounds(pos, radius, out fixedPos);
        }

        public void CheckWalls(ref BoundsManager.CloseWalls walls, Vector3 pos, Vector3 forward, float radius)
        {
            m_Bounds.GetNearestWalls(ref walls, pos, radius);
        }

        public Bounds GetWorldBounds()
        {
            return m_Bounds.GetOuterWalls();
        }

        private void SetupPlants(LevelsSettings levelsSettings)
        {
            var currentId = IngameManager.Instance.CurrentLevelId;

            Buffer.Clear();
            Buffer.AddRange(groupsPlantsSpawnDots);
            _spawnedPlants.Clear();
            foreach (var levelPlant in levelsSettings.GetLevelData(currentId).levelPlants)
            {
                // Each level plant needs a free group: once Buffer is empty, Random.Range(0, 0)
                // returns 0 and Buffer[0] throws. Removing the chosen group keeps two plants from
                // sharing it.
                var random = Random.Range(0, Buffer.Count);
                var plantData = levelPlant.PlantData;
                var group = Buffer[random];
                var prefab = plantData.PlantTilePrefab;
                FillGroupWithPlantTile(prefab, group.spawnDots);
                Buffer.RemoveAt(random);
                // Because this is a HashSet, a plant placed in several groups is announced once.
                _spawnedPlants.Add(plantData);
            }

            // fill leftover map dots with random plants
            foreach (var group in Buffer)
            {
                var plantData = levelsSettings.GetLevelRandomPlant(currentId);
                _spawnedPlants.Add(plantData);
                var plantPrefab = plantData.PlantTilePrefab;
                FillGroupWithPlantTile(plantPrefab, group.spawnDots);
            }

            Hub.SpawnedPlants.Fire(_spawnedPlants);
        }

        private void FillGroupWithPlantTile(GameObject prefab, List<PlantsSpawnDot> points)
        {
            foreach (var dot in points)
            {
                // Parented without keeping the world position, so the tile takes the dot's frame.
                var instantiated = Instantiate(prefab, dot.spawnDot, false);
                var trm = instantiated.transform;
                trm.localScale = Vector3.one;
                var rot = trm.localRotation;
                // Replaces the whole rotation with a yaw. An angle of 90 turns the tile a quarter
                // turn about the dot's up axis and drops any pitch or roll from the prefab.
                rot.eulerAngles = new Vector3(0f, dot.angle, 0f);
                trm.localRotation = rot;
                // Every tile prefab needs a PlantsTile component; its cost is registered once per
                // placed tile.
                ResourcesSystem.TrackCost(instantiated.GetComponent<PlantsTile>().TotalPlantCost);
            }
        }
    }
}
