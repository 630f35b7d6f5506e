/*
 * A process-wide save store built before the first scene loads. It creates a default
 * GameDataSaveObject, replaces it from the PlayerPrefs key "gamedata" if that key holds JSON, then
 * PostProcessData fills in null lists and builds a HashSet and a Dictionary from the saved lists.
 * At runtime, skin unlocks and best percentages live only in those lookups, and Save copies them
 * back into the lists before serializing. Harvested plant counts are kept per plant id and cleared
 * whenever a level unlocks. UnlockNextLevel checks the next level's conditions against these
 * counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameData {
    /// <summary>
    /// All accessors, static and instance alike, read this one static object.
    /// </summary>
    public static GameDataSaveObject data;
    
    public static GameData Instance { get; private set; }

    public bool IsSfxOn {
        get => data.isSfxOn;
        set {
            data.isSfxOn = value;
            // The event fires after the value is stored, so listeners read the new state.
            Data.Hub.SFXMuteStateChanged.Fire(value);
        }
    }

    public static bool IsVibroOn {
        get => data.isVibroOn;
        set => data.isVibroOn = value;
    }

    public static string LastOpenLevel {
        get => data.LastOpenLevelId;
        // The protected setter is used by UnlockLevel.
        protected set => data.LastOpenLevelId = value;
    }

    public static string PlayerName {
        get => data.playerName;
        set { data.playerName = value; }
    }

    public static string CurrentSkinGroup {
        get => data.CurrentSkinGroup;
        set => data.CurrentSkinGroup = value;
    }

    public static Data.Persistent.LeaderboardData LeaderboardData {
        get => data.LeaderboardData;
        set {
            data.LeaderboardData = value;
            Data.Hub.WorldLeaderboardDataChanged.Fire(value);
        }
    }

    public static List<PlantMetaData> HarvestedPlants {
        get => data.HarvestedPlantsData;
        set => data.HarvestedPlantsData = value;
    }

    /// <summary>
    /// A plant with no record counts as 0.
    /// </summary>
    public int GetHarvestedPlantCount(Data.PlantData plantType) =>
        GetPlantDataFor(plantType)?.count ?? 0;

    /// <summary>
    /// This is a linear search that skips null entries and entries with an empty id. The first
    /// match wins.
    /// </summary>
    private PlantMetaData GetPlantDataFor(Data.PlantData plantType) {
        var items            = data.HarvestedPlantsData;
        PlantMetaData result = null;
        foreach (var item in items) {
            if (item == null) continue;
            var id = item.id;
            if (!string.IsNullOrEmpty(item.id) && id.Equals(plantType.Id)) {
                result = item;
                break;
            }
        }

        return result;
    }

    public void AddHarvestedPlant(Data.PlantData plantType, int count) {
        var item = GetPlantDataFor(plantType);
        // An existing record accumulates, for example 3 + 2 = 5. Otherwise a new record is
        // appended.
        if (item != null)
            item.count += count;
        else {
            var newOne = new PlantMetaData();
            newOne.id = plantType.Id;
            newOne.count = count;
            data.HarvestedPlantsData.Add(newOne);
        }
    }

    public void ClearHarvestedPlants() => data.HarvestedPlantsData.Clear();

    public static float GetBestPercentOfLevel(string levelId) {
        // A level with no record leaves result at its default of 0.
        data.BestLookup.TryGetValue(levelId, out var result);
        return result;
    }

    public static void SetBestPercentLevel(string level, float percent) {
        // The value only ever goes up. With a best of 40, setting 30 keeps 40 and setting 55
        // stores 55. An unrecorded level counts as 0, so any positive percent is stored.
        if (GetBestPercentOfLevel(level) < percent) data.BestLookup[level] = percent;
    }

    /// <summary>
    /// HashSet.Add ignores duplicates.
    /// </summary>
    public static void UnlockSkinGroup(string skinGroupId) => data.UnlockedSkinGroupsLookup.Add(skinGroupId);

    public static bool IsSkinUnlocked(string skinGroupId) => data.UnlockedSkinGroupsLookup.Contains(skinGroupId);

    /// <summary>
    /// Running BeforeSceneLoad means the data exists before any scene object's Awake.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Create() => GetOrCreateInstance();
    
    

    public static GameData GetOrCreateInstance() {
        if (Instance == null) {
            Instance = new GameData();
        }

        return Instance;
    }

    /// <summary>
    /// Load runs before PostProcessData because JsonUtility does not serialize HashSet or
    /// Dictionary. The lookups have to be rebuilt from the loaded lists.
    /// </summary>
    private GameData() {
        data = new GameDataSaveObject();
        Load();
        PostProcessData();
    }

    public void Save() {
        // The lists are cleared and refilled, so they mirror the lookups exactly at save time.
        var unlocked = data.UnlockedSkinGroups;
        unlocked.Clear();
        var unlockedLookup = data.UnlockedSkinGroupsLookup;
        unlocked.AddRange(unlockedLookup);

        var levelsToBest = data.LevelToBest;
        levelsToBest.Clear();
        foreach (var kvp in data.BestLookup)
            levelsToBest.Add(new LevelToBest {Id = kvp.Key, Best = kvp.Value});


        var json = data.GetJSON();
        PlayerPrefs.SetString("gamedata", json);
        PlayerPrefs.Save();
    }

    public void Load() {
        var json = PlayerPrefs.GetString("gamedata", "");
        // Without saved JSON, the freshly constructed default object stays in place.
        if (string.IsNullOrEmpty(json)) return;
        // This replaces the whole object. Fields absent from the JSON keep their defaults.
        data = JsonUtility.FromJson<GameDataSaveObject>(json);
    }

    private void PostProcessData() {
        var dataRef = data;
        if (dataRef.HarvestedPlantsData == null) data.HarvestedPlantsData = new List<PlantMetaData>();

        var unlockedSkinGroupsList = dataRef.UnlockedSkinGroups;
        if (unlockedSkinGroupsList == null) {
            unlockedSkinGroupsList = new List<string>();
            dataRef.UnlockedSkinGroups = unlockedSkinGroupsList;
        }
        
        // The lookup is rebuilt from the list every time, and duplicate ids collapse into one.
        var unlockedSkinGroupsLookup = new HashSet<string>();
        dataRef.UnlockedSkinGroupsLookup = unlockedSkinGroupsLookup;
        foreach (var sg in unlockedSkinGroupsList)
            unlockedSkinGroupsLookup.Add(sg);

        
        var bestLookup = new Dictionary<string, float>();
        dataRef.BestLookup = bestLookup;
        var levelsToBest = dataRef.LevelToBest;

        if (levelsToBest == null) {
            levelsToBest = new List<LevelToBest>();
            dataRef.LevelToBest = levelsToBest;
        }

        // If an id appears twice, the later entry's best overwrites the earlier one.
        foreach (var kvp in levelsToBest)
            bestLookup[kvp.Id] = kvp.Best;
    }

    public bool AllHarvested(List<UnlockPlantInfo> conditions) {
        var harvestedList = data.HarvestedPlantsData;
        // An empty condition list returns false, as does an empty harvest list. A level with no
        // conditions therefore never unlocks through this path.
        if (harvestedList == null || harvestedList.Count <= 0 || conditions.Count <= 0) return false;

        foreach (var condition in conditions) {
            var harvestedPlantMetadata = GetPlantDataFor(condition.PlantData);
            if (harvestedPlantMetadata == null)
                return false;
            // not enough plants
            if (harvestedPlantMetadata.count < condition.count)
                return false;
        }

        return true;
    }

    public bool UnlockNextLevel(LevelsSettings levelsSettings) {
        var lastOpenLevel    = LastOpenLevel;
        var currentLevelNum  = levelsSettings.GetLevelNumber(lastOpenLevel);
        var newLevelNum      = currentLevelNum + 1;
        // Past the last level this returns null, and UnlockNextLevel reports false.
        var newLevelData     = levelsSettings.GetLevelDataAt(newLevelNum);
        if (newLevelData == null) return false;
        
        var unlockConditions = newLevelData.unlockPlants;
        if (!AllHarvested(unlockConditions)) return false;
        
        // Unlocking clears the harvested counts, so progress toward the following level starts
        // from zero.
        UnlockLevel(newLevelData);
        return true;
    }

    void UnlockLevel(int level, LevelsSettings levelsSettings) {
        var levelCount      = levelsSettings.LevelsCount;
        // The level number is clamped to 1..LevelsCount. For example, asking for 7 with 5 levels
        // reopens level 5.
        var clampedLevelNum = Mathf.Clamp(level, 1, levelCount);
        var clampedLevel    = levelsSettings.GetLevelDataAt(clampedLevelNum);
        UnlockLevel(clampedLevel);
    }
    
    private void UnlockLevel(Data.Levels.LevelData levelData) {
        LastOpenLevel = levelData.LevelId;
        ClearHarvestedPlants();
    }
    
    
    /// <summary>
    /// This skips the harvest conditions entirely. At the last level, the clamp keeps the last
    /// level open.
    /// </summary>
    public void DebugUnlockNextLevel(LevelsSettings levelsSettings) {
        var lastOpenLevel   = LastOpenLevel;
        var currentLevelNum = levelsSettings.GetLevelNumber(lastOpenLevel);
        UnlockLevel(currentLevelNum + 1, levelsSettings);

    }




}
