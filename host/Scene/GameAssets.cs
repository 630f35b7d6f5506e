/*
 * Builds the scene's data assets in one pass: a shared audio prefab and the sounds played on it,
 * two plants, three skin groups of three skins each, three levels with a table mapping level
 * numbers to their ids, player names, leaderboard bands and the settings assets. Later steps
 * depend on what it leaves behind. BuildGameplayPrefabs reads Plants, _skins and Levels to attach
 * prefabs, so BuildAssets must run first.
 */
using System.Collections.Generic;
using System.Linq;
using Audio;
using Data;
using Data.Boosts;
using Data.ColorPresets;
using Data.Levels;
using Data.Players;
using Data.WorldLeaderboard;
using RuntimeSettings.SettingsTypes;
using SaveAdjustment;
using Skins;
using UnityEngine;

namespace Host.Scene
{
    /// <summary>
    /// The ScriptableObject data of the scene. The prefabs these assets point at (plant tiles, sheaves, carts, the
    /// world, the skin models) are made in Gameplay.cs and dropped into their slots there.
    /// </summary>
    public partial class MainScene
    {
        /// <summary>
        /// Every skin made by Skin is appended here in creation order, so classic_red is first.
        /// BuildGameplayPrefabs gives each entry a model, and the debug scene takes index 0.
        /// </summary>
        private readonly List<SkinData> _skins = new List<SkinData>();
        /// <summary>
        /// Every AudioEvent stores this prefab's AudioObject, so it is made before any Sound call.
        /// A Sound call before that would read a null field.
        /// </summary>
        private GameObject _audioObjectPrefab;
        /// <summary>
        /// Handed to every harvester that BuildHarvester makes later.
        /// </summary>
        private AudioEvent _engineSound;

        private void BuildAssets()
        {
            _audioObjectPrefab = PrefabObj("AudioObject");
            // With playOnAwake off, the source stays silent until something plays it, instead of
            // sounding when the prefab is instantiated.
            Add<AudioSource>(_audioObjectPrefab).playOnAwake = false;
            Add<AudioObject>(_audioObjectPrefab);
            _engineSound = Sound("ae_engine");

            // Wheat is added before corn. That order decides Plants[0], which is the debug scene's
            // sheaf type, and the order of the truck's cargo slots and the harvesters' particle
            // emitters.
            var wheat = Plant("wheat", 8, Sound("ae_gather_wheat"));
            var corn = Plant("corn", 10, Sound("ae_gather_corn", 0.9f, 1.1f));
            Plants.AddRange(new[] { wheat, corn });

            var classic = Group("classic", "skinClassic", null,
                Skin("classic_red", new Color(0.85f, 0.2f, 0.15f)),
                Skin("classic_blue", new Color(0.2f, 0.4f, 0.9f)),
                Skin("classic_green", new Color(0.25f, 0.7f, 0.3f)));
            // Only golden carries a boost, and Group turns that non-null BoostData into _hasBoost
            // true. golden_sand is the one skin built with hasWheels false.
            var golden = Group("golden", "skinGolden", Asset<BoostData>("boost_speed", ("_percentage", 0.05f), ("_description", "boostSpeed")),
                Skin("golden_sun", new Color(1f, 0.8f, 0.2f)),
                Skin("golden_amber", new Color(0.95f, 0.6f, 0.1f)),
                Skin("golden_sand", new Color(0.9f, 0.85f, 0.55f), hasWheels: false));
            var ruby = Group("ruby", "skinRuby", null,
                Skin("ruby_deep", new Color(0.6f, 0.05f, 0.15f)),
                Skin("ruby_rose", new Color(0.9f, 0.3f, 0.45f)),
                Skin("ruby_garnet", new Color(0.45f, 0.05f, 0.1f)));
            // The default group is the same asset as the first entry of the list.
            SkinGroups = Asset<SkinGroupList>("skinGroupLst_main", ("_skinGroups", new[] { classic, golden, ruby }), ("_defaultSkinGroup", classic));

            // Every level has two bots and plant chances that total 100. Level 1 lists no unlock
            // plants and no reward, level 2 lists one wheat and rewards golden, and level 3 lists
            // two of each plant and rewards ruby.
            Levels = Asset<LevelsSettings>("LevelsSettings", ("levels", new[]
            {
                Level("level1", 2, new[] { (wheat, 70), (corn, 30) }),
                Level("level2", 2, new[] { (wheat, 50), (corn, 50) }, new[] { (wheat, 1) }, golden),
                Level("level3", 2, new[] { (wheat, 30), (corn, 70) }, new[] { (wheat, 2), (corn, 2) }, ruby),
            }));
            // Each To string is one of the LevelId values given above, keyed by the numbers 1 to
            // 3.
            AdjustTable = Asset<LevelAdjustmentTable>("lat_main", ("_data", new[]
            {
                new AdjustData { From = 1, To = "level1" },
                new AdjustData { From = 2, To = "level2" },
                new AdjustData { From = 3, To = "level3" },
            }));

            Names = Asset<PlayerNames>("plNames_main", ("_names", new List<string>
            {
                "Harvey", "Combine King", "Wheatley", "Rusty", "Farmer Joe", "Cornelius", "Baler Bob", "Tractorina",
                "Hay Maker", "Silo Sam", "Barley Boss", "Field Marshal",
            }));
            // Score bands chain 0–50, 50–500 and 500 upward, so neighbouring bands share their
            // edge values. The progression bands chain the same way: 0–100, 100–1000 and 1000
            // upward.
            Leaderboard = Asset<LeaderboardSettings>("lbDat_main",
                ("_previousUsersData", new[]
                {
                    new LeaderboardVersionData { MinScore = 0, MaxScore = 50, PositionResult = 5000, PositionRng = 500 },
                    new LeaderboardVersionData { MinScore = 50, MaxScore = 500, PositionResult = 2000, PositionRng = 300 },
                    new LeaderboardVersionData { MinScore = 500, MaxScore = int.MaxValue, PositionResult = 500, PositionRng = -100 },
                }),
                ("_ratingProgression", new[]
                {
                    new LeaderboardProgressionData { PositionMin = 0, PositionMax = 100, StepMin = 1, StepMax = 5, MaxSheaves = 10 },
                    new LeaderboardProgressionData { PositionMin = 100, PositionMax = 1000, StepMin = 10, StepMax = 60, MaxSheaves = 15 },
                    new LeaderboardProgressionData { PositionMin = 1000, PositionMax = int.MaxValue, StepMin = 100, StepMax = 400, MaxSheaves = 20 },
                }));

            // Refers to the leaderboard asset built just above, so Leaderboard must be assigned
            // first.
            GameSettings = Asset<GameSettings>("gameSettings_main", ("_leaderboardSettings", Leaderboard));
            UiSettings = Asset<UISettings>("uiSettings_main");
            Monetization = Asset<MonetizationSettings>("monetizationSettings_main");
            Fx = Asset<FXSettings>("fxSettings_main");
            // Each slot gets its own clipless AudioEvent, and only the plant-flied sound varies
            // its pitch. _pitchAdjustments holds five steps from -0.2 to 0.2.
            Sfx = Asset<SFXSettings>("sfxSettings_main",
                ("_buttonClick", Sound("ae_button_click")), ("_harvesterExplosion", Sound("ae_harvester_explosion")),
                ("_plantFliedSFX", Sound("ae_plant_flied", 0.95f, 1.05f)), ("_playLevelUp", Sound("ae_level_up")),
                ("_gameOverPopup", Sound("ae_game_over")), ("_unlockedLevel", Sound("ae_level_unlocked")),
                ("_sheafCollected", Sound("ae_sheaf_collected")), ("_harvesterFell", Sound("ae_harvester_fell")),
                ("_giftOpen", Sound("ae_gift_open")), ("_pitchAdjustments", new[] { -0.2f, -0.1f, 0f, 0.1f, 0.2f }));
        }

        /// <summary>A sound with no clips (the art is blank), played on the shared AudioObject prefab.</summary>
        private AudioEvent Sound(string name, float minPitch = 1f, float maxPitch = 1f) =>
            Asset<AudioEvent>(name, ("_pitch", new Vector2(minPitch, maxPitch)),
                ("_audioObjectPrefab", _audioObjectPrefab.GetComponent<AudioObject>()));

        /// <summary>
        /// Every plant gets the same two modifiers: RotateY spanning 0 to 360 and Scale spanning
        /// -0.1 to 0.2. Its prefab slots stay empty until BuildGameplayPrefabs fills them.
        /// </summary>
        private static PlantData Plant(string id, long cost, AudioEvent gatherSound) =>
            Asset<PlantData>("plantData_" + id, ("_id", id), ("_plantCost", cost), ("_gatherSound", gatherSound),
                ("_plantParticleQuantity", 2), ("_sheafParticleQuantity", 6),
                ("_plantModifiers", new[]
                {
                    new PlantModifier { plantModifierType = EPlantModifier.RotateY, valueFrom = 0f, valueTo = 360f },
                    new PlantModifier { plantModifierType = EPlantModifier.Scale, valueFrom = -0.1f, valueTo = 0.2f },
                }));

        private SkinData Skin(string id, Color color, bool hasWheels = true)
        {
            // The gradient runs from the skin colour at its start to black at its end, fully
            // opaque at both keys.
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(color, 0f), new GradientColorKey(Color.black, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            var skin = Asset<SkinData>("skinDat_" + id, ("_id", id), ("_color", color), ("_hasWheels", hasWheels),
                ("_destructionParticlesGradient", Asset<ParticleGradientPreset>("pgp_" + id, ("_gradient", gradient))));
            _skins.Add(skin);
            return skin;
        }

        /// <summary>
        /// The boost argument doubles as the flag: passing null leaves _hasBoost false.
        /// </summary>
        private static SkinGroup Group(string id, string nameKey, BoostData boost, params SkinData[] skins) =>
            Asset<SkinGroup>("skinGrp_" + id, ("_id", id), ("_skinName", nameKey), ("_skins", skins),
                ("_boost", boost), ("_hasBoost", boost != null));

        /// <summary>
        /// LevelData is made through Make rather than Asset. ChancesSum is the float total of the
        /// chances; for level 2 that is 50 + 50 = 100. A null unlock becomes an empty array, so
        /// unlockPlants is never built from null. A null reward sets _hasSkinGroupToUnlock false.
        /// </summary>
        private static LevelData Level(string id, int bots, (PlantData plant, int chance)[] plants,
            (PlantData plant, int count)[] unlock = null, SkinGroup reward = null) =>
            (LevelData)Make(typeof(LevelData), ("LevelId", id), ("botsCount", bots),
                ("levelPlants", plants.Select(p => new LevelPlantInfo { PlantData = p.plant, chance = p.chance })),
                ("ChancesSum", (float)plants.Sum(p => p.chance)),
                ("unlockPlants", (unlock ?? new (PlantData plant, int count)[0]).Select(p => new UnlockPlantInfo { PlantData = p.plant, count = p.count })),
                ("_skinGroupToUnlock", reward), ("_hasSkinGroupToUnlock", reward != null));
    }
}
