using System.Collections.Generic;
using Audio;
using CameraSpace;
using Core;
using Data;
using Data.Players;
using Data.WorldLeaderboard;
using EditorExtensions.Attributes;
using GM;
using Harvesters;
using Inputs;
using RuntimeSettings;
using RuntimeSettings.SettingsTypes;
using SaveAdjustment;
using Skins;
using Spawners;
using UI.MainMenu;
using UnityEngine;
using Visibility;
using WorldLeaderboard;

namespace Host.Scene
{
    /// <summary>
    /// The game's scene as Unity would load it, built in code: systems, the player's harvester, the camera, the UI,
    /// the prefabs they clone and the ScriptableObject data (see GameAssets.cs, Gameplay.cs, Ui.cs).
    /// </summary>
    public partial class MainScene : SceneBuilder
    {
        // ----- data assets (GameAssets.cs) -----
        public readonly List<PlantData> Plants = new List<PlantData>();
        public LevelsSettings Levels;
        public LevelAdjustmentTable AdjustTable;
        public SkinGroupList SkinGroups;
        public PlayerNames Names;
        public LeaderboardSettings Leaderboard;
        public GameSettings GameSettings;
        public UISettings UiSettings;
        public MonetizationSettings Monetization;
        public FXSettings Fx;
        public SFXSettings Sfx;

        // ----- scene objects -----
        public GameObject Systems;
        public GameManager GameManager;
        public HarvesterMachine Player;
        public GameObject BotPrefab;
        public Camera MainCamera;
        public Camera UiCamera;
        public HarvesterUI MenuHarvester;

        public override void Build()
        {
            QualitySettings.SetQualityLevel(1, true); // the project's level (shadows); 0 is the game's low-quality fallback
            if (AiTest)
            {
                BuildAiTest();
                return;
            }
            BuildSystems();
            BuildAssets();
            BuildGameplayPrefabs();
            Player = BuildHarvester("Player", null, isPlayer: true);
            BotPrefab = BuildHarvester("Bot", Prefabs, isPlayer: false).gameObject;
            BuildCamera();
            BuildUi();
            WireSystems();
            foreach (var root in new[] { Systems.transform, Player.transform, MainCamera.transform, Prefabs })
                AutoFill.Fill(root.gameObject);
            AutoFillUi();
        }

        private void BuildSystems()
        {
            // GameManager wakes first: others read GameManager.Instance in their Awake.
            Systems = Obj("Systems");
            GameManager = Add<GameManager>(Systems);
            Add<GameConfigManage>(Systems);
            ApplyConfig(GameConfig.Instance);
            Add<SettingsManager>(Systems);
            Add<IngameManager>(Systems, ("playFieldRoot", Obj("PlayFieldRoot").transform));
            Add<SheafManager>(Systems);
            Add<ResourcesSystem>(Systems);
            Add<CleanupSystem>(Systems);
            Add<PauseSystem>(Systems);
            Add<Matchmaker>(Systems);
            Add<LevelSettingsUpdater>(Systems);
            Add<SkinSystem>(Systems);
            Add<WorldLeaderboardSystem>(Systems);
            Add<SoundSystem>(Systems);
            Add<AIPlayersManager>(Systems);
            Add<HarvesterSpawner>(Systems, ("m_SafeSpawnRadius", 10f), ("_sqrSafeSpawnRadius", 100f));
            Add<GameInput>(Systems);
            var compass = Add<DebugCompas>(Obj("DebugCompas", Systems.transform));
            Add<GamePlayControl>(Systems, ("m_DebugCompas", compass));
            Add<VisibilitySystem>(Systems);
            Set(GameManager, "_ingameLight", Obj("IngameLight", Systems.transform));
            Set(GameManager, "_uiLight", Obj("UiLight", Systems.transform));
        }

        /// <summary>The tuning values the inspector holds for this scene.</summary>
        private static void ApplyConfig(GameConfig config)
        {
            config.RoundTime = 60f;
            config.Harvest.AmountPerTruck = 40;
            config.Controls.MinSpeed = config.Controls.MaxSpeed = 20f;
            config.Controls.MinTurnRadius = config.Controls.MaxTurnRadius = 3f;
        }

        private void BuildCamera()
        {
            var camGo = Obj("Main Camera", null, new Vector3(0f, 40f, -40f));
            camGo.tag = "MainCamera";
            camGo.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
            MainCamera = Add<Camera>(camGo);
            var skinCamera = Add<SkinCamera>(camGo, ("_camera", MainCamera));
            Add<CameraController>(camGo,
                ("machine", Player), ("trackedObject", Player.transform), ("_transform", camGo.transform), ("_camera", MainCamera),
                ("_skinCamera", skinCamera),
                ("distanceCurve", AnimationCurve.Linear(0f, 30f, 1f, 60f)), ("heightCurve", AnimationCurve.Linear(0f, 30f, 1f, 60f)));
            var uiCamGo = Obj("UI Camera", null, new Vector3(0f, 0f, -10f));
            UiCamera = Add<Camera>(uiCamGo);
            Add<UICamera>(uiCamGo, ("_camera", UiCamera), ("_cameraTrm", uiCamGo.transform));
        }

        /// <summary>References from the systems to objects made after them, as the inspector holds them.</summary>
        private void WireSystems()
        {
            var s = Systems;
            Set(GameManager, "playerMachine", Player);
            Set(s.GetComponent<SettingsManager>(), "GameSettings", GameSettings);
            Set(s.GetComponent<SettingsManager>(), "UISettings", UiSettings);
            Set(s.GetComponent<SettingsManager>(), "MonetizationSettings", Monetization);
            Set(s.GetComponent<SettingsManager>(), "FXSettings", Fx);
            Set(s.GetComponent<SettingsManager>(), "SFXSettings", Sfx);
            Set(s.GetComponent<LevelSettingsUpdater>(), "_currentSettings", Levels);
            Set(s.GetComponent<LevelSettingsUpdater>(), "_table", AdjustTable);
            Set(s.GetComponent<SkinSystem>(), "_skinGroups", SkinGroups);
            Set(s.GetComponent<SkinSystem>(), "_playerHarvesterUI", MenuHarvester);
            Set(s.GetComponent<SoundSystem>(), "_sfxSettings", Sfx);
            Set(s.GetComponent<SoundSystem>(), "_cameraTrm", MainCamera.transform);
            Set(s.GetComponent<AIPlayersManager>(), "_prefab", BotPrefab);
            Set(s.GetComponent<HarvesterSpawner>(), "_playerMachine", Player);
            Set(s.GetComponent<HarvesterSpawner>(), "_aiManager", s.GetComponent<AIPlayersManager>());
            Set(s.GetComponent<HarvesterSpawner>(), "_playerNames", Names);
            Set(s.GetComponent<GamePlayControl>(), "input", s.GetComponent<GameInput>());
            Set(s.GetComponent<GamePlayControl>(), "player", Player);
            Set(s.GetComponent<VisibilitySystem>(), "_visibilityTestCamera", MainCamera);
        }
    }
}
