/*
 * Serializable save data holding audio, vibration and name settings, harvested plant counts, level
 * progress, leaderboard data and skin unlocks. GetJSON writes it with Unity's JsonUtility.
 */
using System.Collections.Generic;
using Data;
using Data.Persistent;
using UnityEngine;

[System.Serializable]
public class PlantMetaData
{
    public string id;
    public int count;
}

[System.Serializable]
public class GameDataSaveObject
{
    public bool isSfxOn = true;
    public bool isMusicOn = true;
    public bool isVibroOn = true;
    public string playerName = "Player";
    public List<PlantMetaData> HarvestedPlantsData = new List<PlantMetaData>();
    [System.Obsolete] public int lastOpenLevel = 1;
    [System.Obsolete] public List<float> bestPercentLevels;
    public string LastOpenLevelId;
    public List<LevelToBest> LevelToBest;
    public Dictionary<string, float> BestLookup = new Dictionary<string, float>();
    public LeaderboardData LeaderboardData;
    public List<string> UnlockedSkinGroups = new List<string>();
    public HashSet<string> UnlockedSkinGroupsLookup = new HashSet<string>();
    public string CurrentSkinGroup;

    
    public string GetJSON()
    {
        // JsonUtility does not serialize Dictionary or HashSet fields, so BestLookup and
        // UnlockedSkinGroupsLookup are left out of this string; their list counterparts are
        // written.
        return JsonUtility.ToJson(this);
    }

}
