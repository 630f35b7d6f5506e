/*
 * Asset that holds the ordered level list. Init builds lookups by id and by 1-based number, and it
 * must run before the lookup methods; until then they find nothing. When ids repeat, the later
 * level wins the id lookups.
 */
using System;
using System.Collections.Generic;
using Data;
using Data.Levels;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "LevelsSettings", menuName = "Create levels settings")]
public class LevelsSettings : ScriptableObject
{
    [SerializeField] private List<LevelData> levels = new List<LevelData>();

    private readonly Dictionary<int, LevelData> _numberLevelLookup = new Dictionary<int, LevelData>();
    private readonly Dictionary<string, LevelData> _levelLookup = new Dictionary<string, LevelData>();
    private readonly Dictionary<string, int> _levelNumberLookup = new Dictionary<string, int>();
    
    /// <summary>
    /// Not serialized, so the flag and the lookups it guards start empty whenever the asset is
    /// loaded.
    /// </summary>
    [NonSerialized] private bool _initialized;

    public int LevelsCount => levels.Count;
    public List<LevelData> Levels => levels;

    public void Init()
    {
        if (_initialized)
            return;
        
        for (int i = 0; i < levels.Count; i++)
        {
            var levelData = levels[i];
            var id = levelData.LevelId;
            _levelLookup[id] = levelData;
            _levelNumberLookup[id] = i + 1;
            _numberLevelLookup[i + 1] = levelData;
        }

        _initialized = true;
    }

    /// <summary>
    /// An empty or null id gives 1; an id missing from the lookup gives 0.
    /// </summary>
    public int GetLevelNumber(string levelId)
    {
        if (string.IsNullOrEmpty(levelId))
            return 1;

        _levelNumberLookup.TryGetValue(levelId, out var number);
        
        return number;
    }

    /// <summary>
    /// An unknown id reads number 0, which steps to 1, so the first level is returned.
    /// </summary>
    public LevelData GetNextLevel(LevelData levelData)
    {
        var id = levelData.LevelId;

        _levelNumberLookup.TryGetValue(id, out var newVal);

        newVal++;

        // Caps at LevelsCount; with 5 levels, level 4 returns level 5 and level 5 returns itself.
        if (newVal > LevelsCount)
            newVal = LevelsCount;

        _numberLevelLookup.TryGetValue(newVal, out var result);

        return result;

    }

    public LevelData GetLevelData(string levelId)
    {
        _levelLookup.TryGetValue(levelId, out var level);
        return level;
    }

    public LevelData GetLevelDataAt(int levelNumber)
    {
        _numberLevelLookup.TryGetValue(levelNumber, out var level);
        return level;
    }

    public List<UnlockPlantInfo> GetLevelUnlockPlants(int levelNumber)
    {
        return GetLevelDataAt(levelNumber).unlockPlants;
    }

    /// <summary>
    /// Picks a plant by weight: rolls in the range from 0 to ChancesSum and walks the running total
    /// of chances. Example: chances 2, 3 and 5 with a roll of 4 give 2 and then 5, so the second
    /// plant is chosen. If the roll passes every running total, a uniform random plant is returned
    /// instead.
    /// </summary>
    public PlantData GetLevelRandomPlant(string levelId)
    {
        var level = GetLevelData(levelId);
        if (level == null) return null;

        var sum = 0;

        var list = level.levelPlants;

        var roll = UnityEngine.Random.Range(0f, level.ChancesSum);

        for (var i = 0; i < list.Count; i++)
        {
            sum += list[i].chance;
            if (roll <= sum)
                return list[i].PlantData;
        }
        return list[UnityEngine.Random.Range(0, list.Count)].PlantData;
    }
}

[Serializable]
public class LevelPlantInfo
{
    public PlantData PlantData;
    public int chance;
}

[Serializable]
public class UnlockPlantInfo
{
    public PlantData PlantData;
    public int count;
}

[Serializable]
public class PlantPrefab
{
    public GameObject plantPrefab;
    public int chance;
}
